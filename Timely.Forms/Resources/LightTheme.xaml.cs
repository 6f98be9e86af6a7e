/*
 * Code-behind for a Xamarin.Forms resource dictionary whose entries come from XAML.
 */
namespace Timely.Forms.Resources
{
    using Xamarin.Forms;

    public partial class LightTheme : ResourceDictionary
    {
        public LightTheme()
        {
            // Loads the XAML-declared resources into this dictionary.
            InitializeComponent();
        }
    }
}
