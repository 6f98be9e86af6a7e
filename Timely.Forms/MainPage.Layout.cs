/*
 * Builds the main page in code: a two-line display on top, six rows of keypad buttons, and a
 * history list that sits in a zero-width column until landscape widens it. Each key carries its
 * ButtonCode as command parameter and binds to the view model's ButtonTappedCommand. History cells
 * bind their tap to HistoryTappedCommand. Colours, fonts and styles are set as dynamic resources,
 * so a changed resource value reaches the controls without rebuilding them. The fields are kept
 * for MainPage.xaml.cs, which resizes and refreshes them.
 */
using System.Collections.Generic;
using Timely.Calculator;
using Timely.Forms.Code;
using Timely.Forms.Services;
using Timely.Forms.ViewModels;
using Xamarin.Forms;

namespace Timely.Forms
{
    public partial class MainPage : ContentPage
    {
        /// <summary>
        /// Also serves as the BindingContext of the whole page. It is created once, in
        /// InitializeComponent.
        /// </summary>
        private MainViewModel Vm;
        private Grid MainLayoutGrid;
        private ColumnDefinition HistoryColumn;
        private ListView HistoryList;
        private ScrollView DisplayScrollView;
        private Grid DisplayGrid;
        private Label ExpressionDisplay;

        /// <summary>The keypad, row by row below the display.</summary>
        private static readonly ButtonCode[][] KeyRows =
        {
            new[] { ButtonCode.LParentheses, ButtonCode.RParentheses, ButtonCode.Days, ButtonCode.Hours, ButtonCode.Minutes, ButtonCode.Seconds },
            new[] { ButtonCode.Clear, ButtonCode.Backspace, ButtonCode.Percent, ButtonCode.Divide },
            new[] { ButtonCode.Seven, ButtonCode.Eight, ButtonCode.Nine, ButtonCode.Multiply },
            new[] { ButtonCode.Four, ButtonCode.Five, ButtonCode.Six, ButtonCode.Subtract },
            new[] { ButtonCode.One, ButtonCode.Two, ButtonCode.Three, ButtonCode.Add },
            new[] { ButtonCode.DecimalSeparator, ButtonCode.Zero, ButtonCode.TimeSeparator, ButtonCode.Execute },
        };

        /// <summary>The keys that IButtonService has no character for.</summary>
        private static readonly Dictionary<ButtonCode, string> KeyTexts = new Dictionary<ButtonCode, string>
        {
            { ButtonCode.Days, "D" },
            { ButtonCode.Hours, "H" },
            { ButtonCode.Minutes, "M" },
            { ButtonCode.Seconds, "S" },
            { ButtonCode.Clear, "C" },
            { ButtonCode.Backspace, "⌫" },
            { ButtonCode.Execute, "=" },
        };

        /// <summary>
        /// Must run before anything reads the fields, so the constructor calls it first. The grid
        /// gets KeyRows.Length + 1 = 7 rows. Row 0 holds the display across both columns. Rows 1–6
        /// hold the key rows in column 1, and the history list spans them in column 0. The first
        /// key row takes its spacing from BracketSeparatorWidth.
        /// </summary>
        private void InitializeComponent()
        {
            BindingContext = Vm = new MainViewModel();
            this.SetDynamicResource(BackgroundColorProperty, "PageBackgroundColor");

            // Display: the last expression above the current one; a tap opens the settings
            var historyLabel = new Label { HorizontalOptions = LayoutOptions.End };
            historyLabel.SetBinding(Label.TextProperty, nameof(MainViewModel.ExpressionHistoryText));
            historyLabel.SetDynamicResource(Label.FontSizeProperty, "DisplayFontSize");
            historyLabel.SetDynamicResource(Label.TextColorProperty, "PrimaryTextColor");

            ExpressionDisplay = new Label { HorizontalOptions = LayoutOptions.End };
            ExpressionDisplay.SetDynamicResource(Label.FontSizeProperty, "DisplayFontSize");
            ExpressionDisplay.SetDynamicResource(Label.TextColorProperty, "PrimaryTextColor");

            DisplayGrid = new Grid { RowSpacing = 0 };
            DisplayGrid.Children.Add(historyLabel, 0, 0);
            DisplayGrid.Children.Add(ExpressionDisplay, 0, 1);
            DisplayGrid.SizeChanged += DisplayGridSizeChanged;
            var displayTap = new TapGestureRecognizer();
            displayTap.Tapped += DisplayTapped;
            DisplayGrid.GestureRecognizers.Add(displayTap);

            DisplayScrollView = new ScrollView
            {
                Orientation = ScrollOrientation.Horizontal,
                Content = DisplayGrid
            };

            // A display row and six rows of keys; the history column opens in landscape
            HistoryColumn = new ColumnDefinition { Width = new GridLength(0, GridUnitType.Star) };
            MainLayoutGrid = new Grid { ColumnSpacing = 0, RowSpacing = 0 };
            MainLayoutGrid.SetDynamicResource(View.MarginProperty, "ContentMargin");
            MainLayoutGrid.ColumnDefinitions.Add(HistoryColumn);
            MainLayoutGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(6, GridUnitType.Star) });
            for (var row = 0; row <= KeyRows.Length; row++)
                MainLayoutGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            MainLayoutGrid.Children.Add(DisplayScrollView, 0, 2, 0, 1);

            HistoryList = new ListView
            {
                HasUnevenRows = true,
                IsVisible = false,
                ItemTemplate = new DataTemplate(LoadDataTemplate)
            };
            HistoryList.SetDynamicResource(BackgroundColorProperty, "HistoryBackgroundColor");
            HistoryList.SetBinding(ItemsView<Cell>.ItemsSourceProperty, nameof(MainViewModel.DisplayHistory));
            MainLayoutGrid.Children.Add(HistoryList, 0, 1, 1, KeyRows.Length + 1);

            for (var row = 0; row < KeyRows.Length; row++)
            {
                var rowGrid = new Grid { ColumnSpacing = 0 };
                if (row == 0)
                    rowGrid.SetDynamicResource(Grid.ColumnSpacingProperty, "BracketSeparatorWidth");
                for (var column = 0; column < KeyRows[row].Length; column++)
                    rowGrid.Children.Add(CreateKey(KeyRows[row][column]), column, 0);
                MainLayoutGrid.Children.Add(rowGrid, 1, row + 1);
            }

            Content = MainLayoutGrid;
        }

        /// <summary>
        /// The label comes from IButtonService when it has a character for the code, otherwise from
        /// KeyTexts. A code found in neither makes the dictionary indexer throw
        /// KeyNotFoundException.
        /// </summary>
        private CircleButton CreateKey(ButtonCode code)
        {
            var key = new CircleButton
            {
                CommandParameter = code,
                Text = DependencyService.Resolve<IButtonService>().TryGetChar(code, out var c) ? c.ToString() : KeyTexts[code]
            };
            // No source is given, so the path resolves against the inherited page BindingContext,
            // the MainViewModel.
            key.SetBinding(Button.CommandProperty, nameof(MainViewModel.ButtonTappedCommand));
            key.SetDynamicResource(StyleProperty, KeyStyle(code));
            return key;
        }

        private static string KeyStyle(ButtonCode code)
        {
            // The range test assumes Days, Hours, Minutes and Seconds are consecutive in
            // ButtonCode. Digits, separators and any other code fall to NumberButtonStyle.
            if (code >= ButtonCode.Days && code <= ButtonCode.Seconds)
                return "TimeButtonStyle";
            switch (code)
            {
                case ButtonCode.Divide:
                case ButtonCode.Multiply:
                case ButtonCode.Add:
                case ButtonCode.Subtract:
                case ButtonCode.Execute:
                    return "OpButtonStyle";
                case ButtonCode.Percent:
                    return "PercentButtonStyle";
                case ButtonCode.Clear:
                case ButtonCode.Backspace:
                    return "ClrButtonStyle";
                case ButtonCode.LParentheses:
                case ButtonCode.RParentheses:
                    return "SmallButtonStyle";
                default:
                    return "NumberButtonStyle";
            }
        }

        /// <summary>
        /// Called by the DataTemplate for each history cell. The cell's binding context is the
        /// history item, a Calculation, not the page view model.
        /// </summary>
        private ViewCell LoadDataTemplate()
        {
            var tapGestureRecognizer = new TapGestureRecognizer();
            // The source is set to Vm explicitly because the cell's own context is the item. The
            // "." binding then passes that item as the command parameter.
            tapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandProperty,
                new Binding("HistoryTappedCommand", source: Vm));
            tapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));

            var expressionLabel = new Label();
            expressionLabel.SetDynamicResource(Label.FontSizeProperty, "HistoryFontSize");
            // The converter is looked up each time a cell is built, and FindStaticResource throws
            // if the key is missing.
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

            // Lets a long expression scroll sideways instead of wrapping.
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

        /// <summary>
        /// Looks in the page's own resources first, then in the application's. The cast throws
        /// InvalidCastException if the stored value is not a T.
        /// </summary>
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
