/*
 * Loads the circular theme's XAML-declared resources into this resource dictionary.
 */
namespace Timely.Forms.Resources
{
    using Xamarin.Forms;

    public partial class CircularTheme : ResourceDictionary
    {
        public CircularTheme()
        {
            InitializeComponent();
        }
    }
}
