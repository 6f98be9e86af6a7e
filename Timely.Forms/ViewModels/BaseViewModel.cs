/*
 * Gives every view model a logger, resolved once from the Xamarin.Forms dependency service at
 * construction.
 */
using Timely.Forms.Services;
using Xamarin.Forms;

namespace Timely.Forms.ViewModels
{
    public class BaseViewModel : MvvmHelpers.BaseViewModel
    {
        protected readonly ILogger Logger;

        public BaseViewModel()
        {
            Logger = DependencyService.Resolve<ILogger>();
        }
    }
}
