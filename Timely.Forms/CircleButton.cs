using Xamarin.Forms;

namespace Timely.Forms
{
	public class CircleButton : Button
	{
		public static readonly BindableProperty NoCircleProperty = BindableProperty.Create(nameof(NoCircle), typeof(bool), typeof(CircleButton), false, BindingMode.OneWay, null, null, null, null, null);
		public bool NoCircle
		{
			get => (bool)GetValue(NoCircleProperty);
		}
	}
}
