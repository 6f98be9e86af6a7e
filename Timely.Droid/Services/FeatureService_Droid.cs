/*
 * Measures how wide a string would draw on Android in a given font family and size. It configures
 * a throwaway TextView and measures with its Paint.
 */
using Android.App;
using Android.Content.Res;
using Android.Graphics;
using Android.Widget;
using Timely.Forms.Services;

[assembly: Xamarin.Forms.Dependency(typeof(Timely.Droid.Services.FeatureService_Droid))]

namespace Timely.Droid.Services
{
    [Android.Runtime.Preserve(AllMembers = true)]
    public class FeatureService_Droid : IFeatureService
    {
        public double CalculateTextWidth(string text, string fontFamily, double size)
        {
            var bounds = new Rect();
            var textView = new TextView(Application.Context);
            Typeface font = Typeface.Create(fontFamily, TypefaceStyle.Normal);
            textView.SetTypeface(font, TypefaceStyle.Normal);
            // TextView.TextSize is read as scaled pixels, so size goes through the same scaling as
            // displayed text.
            textView.TextSize = (float)size;
            textView.Paint.GetTextBounds(text, 0, text.Length, bounds);
            // The bounds are in pixels, so dividing by scaled density converts back. For example,
            // 150 px at scaled density 3 returns 50. The text must not be null, because its Length
            // is read.
            return bounds.Width() / Resources.System.DisplayMetrics.ScaledDensity;
        }
    }
}
