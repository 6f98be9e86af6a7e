/*
 * Extends EntryCell with a bindable text color that is black by default.
 */
using Xamarin.Forms;

namespace Timely.Forms
{
	public class ColorEntryCell : EntryCell
	{
		public static readonly BindableProperty TextColorProperty = BindableProperty.Create(nameof(TextColor), typeof(Color), typeof(ColorEntryCell), Color.Black);
		public Color TextColor
		{
			// Returns the stored value, cast to the Color type the property was registered with.
			get => (Color)GetValue(TextColorProperty);
		}
	}
}
