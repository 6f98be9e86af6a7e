/*
 * Loads the default theme's XAML-declared resources into this resource dictionary.
 */
namespace Timely.Forms.Resources
{
    using Xamarin.Forms;

    public partial class DefaultTheme : ResourceDictionary
    {
        public DefaultTheme()
        {
            InitializeComponent();
        }
    }
}
