/*
 * Extends SwitchCell with a bindable text color that is black by default.
 */
using Xamarin.Forms;

namespace Timely.Forms
{
	public class ColorSwitchCell : SwitchCell
	{
		public static readonly BindableProperty TextColorProperty = BindableProperty.Create(nameof(TextColor), typeof(Color), typeof(ColorSwitchCell), Color.Black);
		public Color TextColor
		{
			// Reads TextColorProperty's current value, whether it comes from the default, a
			// binding or a style.
			get => (Color)GetValue(TextColorProperty);
		}
	}
}
