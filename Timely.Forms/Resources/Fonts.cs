/*
 * Builds a resource dictionary of named font sizes, scaled from the platform's Large and Medium
 * label sizes, for use by styles.
 */
namespace Timely.Forms.Resources
{
    using Xamarin.Forms;

    public class Fonts : ResourceDictionary
    {
        public Fonts()
        {
            double displayFontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label));
            double buttonFontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label));
            // Phones scale by 1.2 on iOS and 1.35 elsewhere, and tablets double. A Large size of
            // 20 on an Android phone becomes 27, which makes OpButtonFontSize 33.75.
            if (Device.Idiom != TargetIdiom.Tablet)
            {
                displayFontSize *= Device.RuntimePlatform == Device.iOS ? 1.2 : 1.35;
                buttonFontSize *= Device.RuntimePlatform == Device.iOS ? 1.2 : 1.35;
            }
            else
            {
                displayFontSize *= 2;
                buttonFontSize *= 2;
            }

            Add("DisplayFontSize", displayFontSize);
            Add("ButtonFontSize", displayFontSize);
            Add("OpButtonFontSize", displayFontSize * 1.25);
            Add("SmallButtonFontSize", buttonFontSize * 0.8);
            Add("TimeButtonFontSize", displayFontSize * 0.7);
            Add("HistoryFontSize", displayFontSize);
            Add("HistoryResultFontSize", buttonFontSize * 0.8);
        }
    }
}
