using Xamarin.Essentials;
using Timely.Forms.ViewModels;
using Timely.Forms.Services;
using Timely.Forms.Code;
using Timely.Calculator;
using MvvmHelpers.Commands;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Timely.Forms {
	[XamlCompilation (XamlCompilationOptions.Compile)]
	public partial class MainPage : ContentPage {

		public MainPage () {
			InitializeComponent();
		}

	}
}
