using Xamarin.Forms;

namespace Timely.Forms
{
	public class ColorEntryCell : EntryCell
	{
		public static readonly BindableProperty TextColorProperty = BindableProperty.Create(nameof(TextColor), typeof(Xamarin.Forms.Color), typeof(ColorEntryCell), Xamarin.Forms.Color.Black, BindingMode.OneWay, null, null, null, null, null);
		public Xamarin.Forms.Color TextColor
		{
			get => (Xamarin.Forms.Color)GetValue(TextColorProperty);
		}
	}
}
