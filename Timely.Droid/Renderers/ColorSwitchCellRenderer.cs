/*
 * Applies a ColorSwitchCell's TextColor to the label in the Android switch cell view that the base
 * renderer builds, and uses black when the cell is not a ColorSwitchCell.
 */
using Android.Content;
using Android.Views;
using Android.Widget;
using Timely.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportCell(typeof(ColorSwitchCell), typeof(Timely.Droid.Renderers.ColorSwitchCellRenderer))]

namespace Timely.Droid.Renderers
{
    [Android.Runtime.Preserve(AllMembers = true)]
    public class ColorSwitchCellRenderer : SwitchCellRenderer
    {
        protected override global::Android.Views.View GetCellCore(global::Xamarin.Forms.Cell item, global::Android.Views.View convertView, ViewGroup parent, Context context)
        {
            var switchCell = Cell as ColorSwitchCell;
            var result = base.GetCellCore(item, convertView, parent, context);
            if (result is LinearLayout linear && linear.ChildCount > 1) {
                // Expects the label to be the first child of a LinearLayout that is itself the
                // second child of the outer layout. If any step does not match, the view is
                // returned unchanged.
                if (linear.GetChildAt(1) is LinearLayout secondContainer && secondContainer.ChildCount > 0) {
                    if (secondContainer.GetChildAt(0) is TextView firstText) {
                        firstText.SetTextColor((switchCell?.TextColor ?? Color.Black).ToAndroid());
                    }
                }
            }
            return result;
        }
    }
}
