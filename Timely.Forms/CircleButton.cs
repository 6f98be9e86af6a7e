/*
 * Extends Button with a bindable flag that defaults to false.
 */
using Xamarin.Forms;

namespace Timely.Forms
{
	public class CircleButton : Button
	{
		public static readonly BindableProperty NoCircleProperty = BindableProperty.Create(nameof(NoCircle), typeof(bool), typeof(CircleButton), false);
		public bool NoCircle
		{
			// Reads from the bindable store, where bindings and styles write their values.
			get => (bool)GetValue(NoCircleProperty);
		}
	}
}
