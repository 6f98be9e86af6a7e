/*
 * Builds the settings popup in code: a title, a single-section table of actions and options, and a
 * clock label, all inside a rounded frame anchored to the bottom. The bindings have no explicit
 * source, so they resolve against whatever BindingContext the page is given. Command cells and
 * buttons pass a SettingItem to SettingItemTappedCommand.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Enums;
using MvvmHelpers.Commands;
using Timely.Forms.ViewModels;
using Timely.Forms.Code;
using Timely.Calculator;
using Plugin.StoreReview;
using Xamarin.Essentials;
using Rg.Plugins.Popup.Services;

namespace Timely.Forms
{
    public partial class SettingsPage : PopupPage
    {
        public SettingsPage()
        {
            InitializeComponent();
        }

        protected override bool OnBackButtonPressed()
        {
            // Returns true, which reports the back press as handled.
            return true;
        }

        protected override bool OnBackgroundClicked()
        {
            return false;
        }

        /// <summary>
        /// The day-length row has six columns weighted 1, .5, 1, .5, 1, .5, totalling 4.5 stars.
        /// Each picker therefore takes 1/4.5 of the width and each unit letter half of that, while
        /// the title spans all six columns. Android gets 30-point side margins, iOS 20, and other
        /// platforms none.
        /// </summary>
        void InitializeComponent()
        {
            Animation = new ScaleAnimation
            {
                DurationIn = 300,
                DurationOut = 300,
                EasingIn = Easing.SinOut,
                EasingOut = Easing.SinIn,
                HasBackgroundAnimation = true,
                PositionIn = MoveAnimationOptions.Bottom,
                PositionOut = MoveAnimationOptions.Bottom,
                ScaleIn = 1.2,
                ScaleOut = 0.8
            };

            var enumToIntConverter = (IValueConverter)Application.Current.Resources["EnumToIntConverter"];
            var intToStringConverter = (IValueConverter)Application.Current.Resources["IntToStringConverter"];

            // Title
            var titleLabel = new Label
            {
                Padding = new Thickness(4, 8, 4, 8),
                FontAttributes = FontAttributes.Bold,
                HorizontalOptions = LayoutOptions.Center,
                Text = Translate("TimelyCalculator"),
                VerticalTextAlignment = TextAlignment.Center
            };
            titleLabel.SetDynamicResource(Label.TextColorProperty, "PrimaryTextColor");
            var versionTap = new TapGestureRecognizer { NumberOfTapsRequired = 2 };
            versionTap.Tapped += VersionTapped;
            titleLabel.GestureRecognizers.Add(versionTap);

            var section = new TableSection();

            // Copy / Paste
            var copyPasteGrid = new Grid { ColumnSpacing = 0 };
            copyPasteGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            copyPasteGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1) });
            copyPasteGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            copyPasteGrid.Children.Add(CreateCopyPasteButton("Copy", SettingItem.Copy), 0, 0);
            copyPasteGrid.Children.Add(new BoxView
            {
                Margin = new Thickness(0, 10, 0, 10),
                WidthRequest = 1,
                Color = Color.FromRgb(161, 161, 161)
            }, 1, 0);
            copyPasteGrid.Children.Add(CreateCopyPasteButton("Paste", SettingItem.Paste), 2, 0);
            section.Add(new ViewCell { View = copyPasteGrid });

            // History
            var historyCell = new TextCell { Text = Translate("History") };
            historyCell.Tapped += HistoryTapped;
            historyCell.SetDynamicResource(TextCell.TextColorProperty, "PrimaryTextColor");
            section.Add(historyCell);

            // Theme
            section.Add(CreateCommandCell("Theme", SettingItem.Theme));

            // Portrait lock
            PortraitLockCell = new ColorSwitchCell { Text = Translate("PortraitLock") };
            PortraitLockCell.SetBinding(SwitchCell.OnProperty, new Binding("PortraitLock"));
            PortraitLockCell.SetDynamicResource(ColorSwitchCell.TextColorProperty, "PrimaryTextColor");
            section.Add(PortraitLockCell);

            // Short time format
            var shortTimeGrid = new Grid
            {
                Margin = new Thickness(16, 0, 8, 0),
                ColumnSpacing = 0
            };
            shortTimeGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            shortTimeGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            var shortTimeLabel = new Label
            {
                Text = Translate("ShortTime"),
                VerticalOptions = LayoutOptions.Center
            };
            shortTimeLabel.SetDynamicResource(Label.TextColorProperty, "PrimaryTextColor");
            shortTimeGrid.Children.Add(shortTimeLabel, 0, 0);
            ShortTimeFormatPicker = new Picker
            {
                Title = Translate("ShortTimeFormat"),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.End,
                VerticalOptions = LayoutOptions.Center
            };
            ShortTimeFormatPicker.SetDynamicResource(VisualElement.BackgroundColorProperty, "SettingsBackgroundColor");
            ShortTimeFormatPicker.SetBinding(Picker.SelectedIndexProperty,
                new Binding("TimeShortFormat", converter: enumToIntConverter, converterParameter: typeof(TimeShortFormatType)));
            shortTimeGrid.Children.Add(ShortTimeFormatPicker, 1, 0);
            section.Add(new ViewCell { View = shortTimeGrid });

            // Decimal places
            var decimalsCell = new ColorEntryCell
            {
                HorizontalTextAlignment = TextAlignment.End,
                Keyboard = Keyboard.Numeric,
                Label = Translate("DecimalPlaces")
            };
            decimalsCell.SetDynamicResource(EntryCell.LabelColorProperty, "PrimaryTextColor");
            decimalsCell.SetBinding(EntryCell.TextProperty, new Binding("Decimals"));
            decimalsCell.SetDynamicResource(ColorEntryCell.TextColorProperty, "PrimaryTextColor");
            section.Add(decimalsCell);

            // Digit grouping
            var digitGroupingCell = new ColorSwitchCell { Text = Translate("DigitGrouping") };
            digitGroupingCell.SetBinding(SwitchCell.OnProperty, new Binding("DigitGrouping"));
            digitGroupingCell.SetDynamicResource(ColorSwitchCell.TextColorProperty, "PrimaryTextColor");
            section.Add(digitGroupingCell);

            // Day length
            var dayLengthGrid = new Grid
            {
                Margin = new Thickness(6, 0, 6, 0),
                ColumnSpacing = 0,
                RowSpacing = 0,
                VerticalOptions = LayoutOptions.Center
            };
            dayLengthGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            dayLengthGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(.5, GridUnitType.Star) });
            dayLengthGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            dayLengthGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(.5, GridUnitType.Star) });
            dayLengthGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            dayLengthGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(.5, GridUnitType.Star) });
            dayLengthGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            dayLengthGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            var dayLengthLabel = new Label
            {
                HorizontalOptions = LayoutOptions.Center,
                Text = Translate("DayLength")
            };
            dayLengthLabel.SetDynamicResource(Label.TextColorProperty, "PrimaryTextColor");
            Grid.SetColumnSpan(dayLengthLabel, 6);
            dayLengthGrid.Children.Add(dayLengthLabel);

            HoursPicker = CreateDayLengthPicker("Hours", "DayLengthHours", intToStringConverter);
            dayLengthGrid.Children.Add(HoursPicker, 0, 1);
            dayLengthGrid.Children.Add(CreateUnitLabel("H"), 1, 1);
            MinutesPicker = CreateDayLengthPicker("Minutes", "DayLengthMinutes", intToStringConverter);
            dayLengthGrid.Children.Add(MinutesPicker, 2, 1);
            dayLengthGrid.Children.Add(CreateUnitLabel("M"), 3, 1);
            SecondsPicker = CreateDayLengthPicker("Seconds", "DayLengthSeconds", intToStringConverter);
            dayLengthGrid.Children.Add(SecondsPicker, 4, 1);
            dayLengthGrid.Children.Add(CreateUnitLabel("S"), 5, 1);

            DayLengthViewCell = new ViewCell { View = dayLengthGrid };
            section.Add(DayLengthViewCell);

            // Rate / Feedback
            section.Add(CreateCommandCell("RateApp", SettingItem.RateApp));
            section.Add(CreateCommandCell("SendFeedback", SettingItem.SendFeedback));

            SettingsTable = new TableView
            {
                HasUnevenRows = true,
                Intent = TableIntent.Settings,
                Root = new TableRoot { section }
            };
            SettingsTable.SetDynamicResource(VisualElement.BackgroundColorProperty, "SettingsBackgroundColor");

            ClockLabel = new Label
            {
                Margin = new Thickness(0, 0, 0, 4),
                HorizontalOptions = LayoutOptions.Center
            };

            var innerStack = new StackLayout { Spacing = 0 };
            innerStack.Children.Add(titleLabel);
            innerStack.Children.Add(SettingsTable);
            innerStack.Children.Add(ClockLabel);

            var frame = new Frame
            {
                Margin = new Thickness(0),
                Padding = new Thickness(0),
                CornerRadius = 25,
                Content = innerStack
            };
            frame.SetDynamicResource(VisualElement.BackgroundColorProperty, "SettingsBackgroundColor");

            var margin = new Thickness();
            if (Device.RuntimePlatform == Device.Android)
                margin = new Thickness(30, 60, 30, 26);
            else if (Device.RuntimePlatform == Device.iOS)
                margin = new Thickness(20, 60, 20, 26);

            var outerStack = new StackLayout
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.End,
                WidthRequest = 260,
                Margin = margin
            };
            outerStack.Children.Add(frame);

            Content = outerStack;
        }

        static string Translate(string key)
        {
            // Resolves the text through TranslateExtension with no service provider, so only the
            // key reaches it.
            return (string)new TranslateExtension { Text = key }.ProvideValue(null);
        }

        static Button CreateCopyPasteButton(string textKey, SettingItem item)
        {
            var button = new Button
            {
                CommandParameter = item,
                Text = Translate(textKey)
            };
            button.SetBinding(Button.CommandProperty, new Binding("SettingItemTappedCommand"));
            button.SetDynamicResource(VisualElement.StyleProperty, "CopyPasteStyle");
            return button;
        }

        static TextCell CreateCommandCell(string textKey, SettingItem item)
        {
            var cell = new TextCell
            {
                CommandParameter = item,
                Text = Translate(textKey)
            };
            cell.SetBinding(TextCell.CommandProperty, new Binding("SettingItemTappedCommand"));
            cell.SetDynamicResource(TextCell.TextColorProperty, "PrimaryTextColor");
            return cell;
        }

        static Picker CreateDayLengthPicker(string titleKey, string path, IValueConverter converter)
        {
            var picker = new Picker
            {
                Title = Translate(titleKey),
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            picker.SetDynamicResource(VisualElement.BackgroundColorProperty, "SettingsBackgroundColor");
            // Binds SelectedItem through the shared converter, passing "D2", the standard
            // two-digit integer format string.
            picker.SetBinding(Picker.SelectedItemProperty, new Binding(path, converter: converter, converterParameter: "D2"));
            return picker;
        }

        static Label CreateUnitLabel(string text)
        {
            return new Label
            {
                HorizontalOptions = LayoutOptions.Center,
                Text = text,
                VerticalOptions = LayoutOptions.Center
            };
        }
    }
}
