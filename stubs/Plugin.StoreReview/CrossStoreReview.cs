// Stand-in for the Plugin.StoreReview package, which no registry here serves: it hands the store
// page of an app to Timely's stand-in device, which prints it. Nothing is bought.
using System;

namespace Plugin.StoreReview
{
    public class CrossStoreReview
    {
        public static CrossStoreReview Current { get; } = new CrossStoreReview();

        public void OpenStoreReviewPage(string appId)
        {
            Console.WriteLine($"store page: market://details?id={appId}");
        }
    }
}
