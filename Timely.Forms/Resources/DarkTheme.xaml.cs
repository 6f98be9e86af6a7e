/*
 * Loads the dark theme's XAML-declared resources into this resource dictionary.
 */
namespace Timely.Forms.Resources
{
    using Xamarin.Forms;

    public partial class DarkTheme : ResourceDictionary
    {
        public DarkTheme()
        {
            InitializeComponent();
        }
    }
}
