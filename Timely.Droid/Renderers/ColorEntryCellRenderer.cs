/*
 * Applies a ColorEntryCell's TextColor to the text box in the Android cell view that the base
 * renderer builds, and uses black when the cell is not a ColorEntryCell.
 */
using Android.Content;
using Android.Views;
using Android.Widget;
using Timely.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: Xamarin.Forms.ExportCell(typeof(ColorEntryCell), typeof(Timely.Droid.Renderers.ColorEntryCellRenderer))]

namespace Timely.Droid.Renderers
{
    [Android.Runtime.Preserve(AllMembers = true)]
    public class ColorEntryCellRenderer : EntryCellRenderer
    {
        protected override global::Android.Views.View GetCellCore(global::Xamarin.Forms.Cell item, global::Android.Views.View convertView, ViewGroup parent, Context context)
        {
            var entryCell = Cell as ColorEntryCell;
            var result = base.GetCellCore(item, convertView, parent, context);
            // Expects a LinearLayout whose second child is the EditText. If the view is shaped
            // differently, it is returned unchanged.
            if (result is LinearLayout linear && linear.ChildCount > 1) {
                if (linear.GetChildAt(1) is EditText editText) {
                    editText.SetTextColor((entryCell?.TextColor ?? Xamarin.Forms.Color.Black).ToAndroid());
                }
            }
            return result;
        }
    }
}
