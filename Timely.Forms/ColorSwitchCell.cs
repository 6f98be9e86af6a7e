using Xamarin.Forms;

namespace Timely.Forms
{
	public class ColorSwitchCell : SwitchCell
	{
		public static readonly BindableProperty TextColorProperty = BindableProperty.Create(nameof(TextColor), typeof(Xamarin.Forms.Color), typeof(ColorSwitchCell), Xamarin.Forms.Color.Black, BindingMode.OneWay, null, null, null, null, null);
		public Xamarin.Forms.Color TextColor
		{
			get => (Color)GetValue(TextColorProperty);
		}
	}
}
