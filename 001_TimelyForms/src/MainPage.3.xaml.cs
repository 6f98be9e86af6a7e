using System.Collections.Generic;
using Timely.Forms.Code;
using Xamarin.Forms;

namespace Timely.Forms
{
    public partial class MainPage : ContentPage
    {
        private ViewCell LoadDataTemplate()
        {
            var tapGestureRecognizer = new TapGestureRecognizer();
            tapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandProperty,
                new Binding("HistoryTappedCommand", source: Vm));
            tapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));

            var expressionLabel = new Label();
            expressionLabel.SetDynamicResource(Label.FontSizeProperty, "HistoryFontSize");
            expressionLabel.SetBinding(Label.FormattedTextProperty,
                new Binding(nameof(Calculation.Expression),
                    converter: FindStaticResource<IValueConverter>("ExpToFormattedConverter")));
            expressionLabel.SetDynamicResource(Label.TextColorProperty, "HistoryTextColor");

            var resultLabel = new Label
            {
                Margin = new Thickness(5, 0, 0, 0)
            };
            resultLabel.SetDynamicResource(Label.FontSizeProperty, "HistoryResultFontSize");
            resultLabel.SetBinding(Label.TextProperty, new Binding(nameof(Calculation.Result)));
            resultLabel.SetDynamicResource(Label.TextColorProperty, "HistoryTextColor");

            var stackLayout = new StackLayout
            {
                Padding = new Thickness(5, 0),
                Orientation = StackOrientation.Horizontal,
                Spacing = 0
            };
            stackLayout.GestureRecognizers.Add(tapGestureRecognizer);
            stackLayout.Children.Add(expressionLabel);
            stackLayout.Children.Add(resultLabel);

            var scrollView = new ScrollView
            {
                Orientation = ScrollOrientation.Horizontal,
                Content = stackLayout
            };

            return new ViewCell
            {
                View = scrollView
            };
        }

        private T FindStaticResource<T>(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
            {
                return (T)value;
            }

            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
            {
                return (T)value;
            }

            throw new KeyNotFoundException($"StaticResource not found for key {key}");
        }
    }
}
