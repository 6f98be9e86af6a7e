/*
 * Runs a time-aware calculator screen: ButtonTapped appends each key's ButtonCode to _input,
 * GetExpression renders those codes to ExpressionText, and Execute or a Days/Hours/Minutes/Seconds
 * key evaluates the rendered text with a Tardis. A successful evaluation stores the result in
 * _previousResult and leaves _input holding only PreviousResult, so the next key continues from
 * that result or, for a digit, starts afresh. Evaluations that run the Tardis add a Calculation to
 * DisplayHistory, which HistoryTapped can restore. Preference properties write through to the
 * preference service, and SettingItemTapped handles clipboard, theme, rating and feedback actions.
 */
using MvvmHelpers;
using MvvmHelpers.Commands;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Timely.Calculator;
using Timely.Forms.Code;
using Timely.Forms.Resources;
using Timely.Forms.Services;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Timely.Forms.ViewModels
{
    public class MainViewModel : BaseViewModel
    {
        #region Fields
        private readonly IButtonService _buttonService;
        private readonly IPrefService _prefService;
        /// <summary>
        /// Shared buffer that GetExpression fills and empties on every call, so calls must not
        /// overlap.
        /// </summary>
        private readonly StringBuilder _expressionBuilder;
        private readonly Tardis _blueBox;
        private readonly string _zeroString;
        /// <summary>
        /// Key codes of the expression being typed; after an evaluation it holds just
        /// ButtonCode.PreviousResult, a placeholder for the last result.
        /// </summary>
        private readonly List<ButtonCode> _input;
        private readonly string _email;
        private readonly string _androidId;
        private readonly string _appleId;
        /// <summary>
        /// Created on the first evaluation error and updated on later ones; its text becomes the
        /// body of a feedback email.
        /// </summary>
        private LastException _lastException;
        private string _expressionText = string.Empty;
        private string _expressionHistoryText = string.Empty;
        /// <summary>
        /// _previousResult is the last evaluated value; while _previousFormattedResult holds a
        /// time-key conversion of it, that conversion is shown and used in its place.
        /// </summary>
        private Warp _previousResult;
        private Warp _previousFormattedResult;
        private ObservableCollection<Calculation> _displayHistory;
        private AsyncCommand<SettingItem> _settingItemTappedCommand;
        private MvvmHelpers.Commands.Command _clearHistoryCommand;
        private MvvmHelpers.Commands.Command<ButtonCode> _buttonTappedCommand;
        private MvvmHelpers.Commands.Command<Calculation> _historyTappedCommand;
        #endregion

        public event EventHandler<SettingItem> SettingItemSelected;

        #region Constructors, Destructors
        public MainViewModel()
        {
            _email = "support@calculator.example";
            _androidId = "YOUR_ANDROID_PACKAGE_ID";
            _appleId = "YOUR_APPLE_APP_ID";

            _buttonService = DependencyService.Resolve<IButtonService>();
            _prefService = DependencyService.Resolve<IPrefService>();
            _expressionBuilder = new StringBuilder();
            _blueBox = new Tardis(CultureInfo.CurrentCulture, _buttonService.TimeSeparator);
            _zeroString = Tardis.ZeroString;
            _input = new List<ButtonCode>();
            _lastException = null;

            ExpressionText = _zeroString;
            DisplayHistory = new ObservableCollection<Calculation>();
        }
        #endregion

        #region Properties
        /// <summary>
        /// Like the preference properties below, this persists through _prefService and raises
        /// PropertyChanged only when the value differs; true locks the display to portrait and
        /// false releases the lock.
        /// </summary>
        public bool PortraitLock
        {
            get => _prefService.PortraitLock;
            set
            {
                if (_prefService.PortraitLock != value)
                {
                    _prefService.PortraitLock = value;
                    ThemeManager.SetOrientation(value ? DeviceOrientation.Portrait : DeviceOrientation.None);
                    OnPropertyChanged(nameof(PortraitLock));
                }
            }
        }

        public TimeShortFormatType TimeShortFormat
        {
            get => _prefService.TimeShortFormat;
            set
            {
                if (_prefService.TimeShortFormat != value)
                {
                    _prefService.TimeShortFormat = value;
                    OnPropertyChanged(nameof(TimeShortFormat));
                }
            }
        }

        public int Decimals
        {
            get => _prefService.Decimals;
            set
            {
                if (_prefService.Decimals != value)
                {
                    _prefService.Decimals = value;
                    OnPropertyChanged(nameof(Decimals));
                }
            }
        }

        public bool DigitGrouping
        {
            get => _prefService.DigitGrouping;
            set
            {
                if (_prefService.DigitGrouping != value)
                {
                    _prefService.DigitGrouping = value;
                    OnPropertyChanged(nameof(DigitGrouping));
                }
            }
        }

        /// <summary>
        /// The three day-length parts form the TimeSpan that the Days key multiplies by, so 8, 0, 0
        /// makes 2 Days equal 16 hours.
        /// </summary>
        public int DayLengthHours
        {
            get => _prefService.DayLengthHours;
            set
            {
                if (_prefService.DayLengthHours != value)
                {
                    _prefService.DayLengthHours = value;
                    OnPropertyChanged(nameof(DayLengthHours));
                }
            }
        }

        public int DayLengthMinutes
        {
            get => _prefService.DayLengthMinutes;
            set
            {
                if (_prefService.DayLengthMinutes != value)
                {
                    _prefService.DayLengthMinutes = value;
                    OnPropertyChanged(nameof(DayLengthMinutes));
                }
            }
        }

        public int DayLengthSeconds
        {
            get => _prefService.DayLengthSeconds;
            set
            {
                if (_prefService.DayLengthSeconds != value)
                {
                    _prefService.DayLengthSeconds = value;
                    OnPropertyChanged(nameof(DayLengthSeconds));
                }
            }
        }

        public char DecimalSeparator => _buttonService.DecimalSeparator;
        public char TimeSeparator => _buttonService.TimeSeparator;

        public string ExpressionText
        {
            get => _expressionText;
            set => SetProperty(ref _expressionText, value);
        }

        public string ExpressionHistoryText
        {
            get => _expressionHistoryText;
            set => SetProperty(ref _expressionHistoryText, value);
        }

        public ObservableCollection<Calculation> DisplayHistory
        {
            get => _displayHistory;
            set => SetProperty(ref _displayHistory, value);
        }

        /// <summary>
        /// Each command is created on first read, and the same instance is returned afterwards.
        /// </summary>
        public AsyncCommand<SettingItem> SettingItemTappedCommand
        {
            get => _settingItemTappedCommand ?? (_settingItemTappedCommand = new AsyncCommand<SettingItem>(SettingItemTapped));
        }

        public MvvmHelpers.Commands.Command ClearHistoryCommand
        {
            get => _clearHistoryCommand ?? (_clearHistoryCommand = new MvvmHelpers.Commands.Command(ClearHistory));
        }

        public MvvmHelpers.Commands.Command<ButtonCode> ButtonTappedCommand
        {
            get => _buttonTappedCommand ?? (_buttonTappedCommand = new MvvmHelpers.Commands.Command<ButtonCode>(ButtonTapped));
        }

        public MvvmHelpers.Commands.Command<Calculation> HistoryTappedCommand
        {
            get => _historyTappedCommand ?? (_historyTappedCommand = new MvvmHelpers.Commands.Command<Calculation>(HistoryTapped));
        }
        #endregion

        #region Methods
        /// <summary>
        /// SettingItemSelected is raised for every item before it is handled, including items the
        /// switch does not act on.
        /// </summary>
        private async Task SettingItemTapped(SettingItem item)
        {
            SettingItemSelected?.Invoke(this, item);

            switch (item)
            {
                case SettingItem.Cut:
                    await Clipboard.SetTextAsync(ExpressionText);
                    // Clear runs through the normal key path, so after Cut the display falls back
                    // to the zero string.
                    ButtonTappedCommand.Execute(ButtonCode.Clear);
                    break;
                case SettingItem.Copy:
                    await Clipboard.SetTextAsync(ExpressionText);
                    break;
                case SettingItem.Paste:
                    var str = await Clipboard.GetTextAsync();
                    if (!string.IsNullOrEmpty(str))
                    {
                        try
                        {
                            // The old expression and history line are discarded before parsing, so
                            // a paste that throws leaves the exception message on screen rather
                            // than the old expression.
                            _input.Clear();
                            ExpressionText = string.Empty;
                            ExpressionHistoryText = string.Empty;
                            _input.AddRange(str.ToButtonCodes(_buttonService));
                            ExpressionText = GetExpression(_input);
                        }
                        catch (Exception ex)
                        {
                            ExpressionText = ex.Message;
                        }
                    }
                    break;
                case SettingItem.Theme:
                    ChangeTheme();
                    break;
                case SettingItem.RateApp:
                    AppRating();
                    break;
                case SettingItem.SendFeedback:
                    // The body stays empty unless an evaluation has failed during this view
                    // model's lifetime.
                    var message = string.Empty;
                    if (_lastException != null)
                    {
                        message = _lastException.GetString();
                    }

                    await Email.ComposeAsync(AppResources.TimelyFeedback, message, _email);
                    break;
            }
        }

        private void ChangeTheme()
        {
            // The stored theme number is incremented and taken modulo 2, so 0 becomes 1 and 1
            // becomes 0; only those two values are ever passed on.
            ThemeManager.ChangeTheme((AppTheme)((Preferences.Get(nameof(AppTheme), (int)AppTheme.Default) + 1) % 2));
        }

        private void AppRating()
        {
            // Only iOS and Android have a store id; on any other platform nothing is opened.
            var id = string.Empty;
            if (DeviceInfo.Platform == DevicePlatform.iOS)
            {
                id = _appleId;
            }
            else if (DeviceInfo.Platform == DevicePlatform.Android)
            {
                id = _androidId;
            }

            if (!string.IsNullOrEmpty(id))
            {
                Plugin.StoreReview.CrossStoreReview.Current.OpenStoreReviewPage(id);
            }
        }

        private void ClearHistory()
        {
            DisplayHistory.Clear();
        }

        private void HistoryTapped(Calculation calculation)
        {
            // Restores the entry's full code list, including a leading PreviousResult, together
            // with the value that placeholder stood for. Clearing the formatted value makes
            // GetExpression and a later evaluation use calculation.Previous as it is.
            _input.Clear();
            _input.AddRange(calculation.Input);
            _previousResult = calculation.Previous;
            _previousFormattedResult = null;
            ExpressionText = GetExpression(_input);
            ExpressionHistoryText = string.Empty;
        }

        private void ButtonTapped(ButtonCode bc)
        {
            // The zero string stands for empty input, so it is dropped before the text is rebuilt.
            if (ExpressionText == _zeroString)
            {
                ExpressionText = string.Empty;
            }

            // After a result, typing a digit starts a new expression, while an operator keeps the
            // PreviousResult placeholder so the result carries into the next calculation.
            if (_input.LastOrDefault() == ButtonCode.PreviousResult && bc >= ButtonCode.Zero && bc <= ButtonCode.Nine)
            {
                _input.Clear();
            }

            // Only plain input keys that CanApplyCode accepts are appended; the command keys are
            // handled by the switch below.
            if ((bc != ButtonCode.Backspace && bc != ButtonCode.Clear && bc != ButtonCode.Execute && bc != ButtonCode.Days &&
                bc != ButtonCode.Hours && bc != ButtonCode.Minutes && bc != ButtonCode.Seconds) && _input.CanApplyCode(bc))
            {
                if (!_input.Any())
                {
                    // A leading sign or separator gets a zero in front, so pressing the decimal
                    // separator first yields 0 followed by the separator.
                    if (bc == ButtonCode.Add || bc == ButtonCode.Subtract || bc == ButtonCode.DecimalSeparator || bc == ButtonCode.TimeSeparator)
                    {
                        _input.Add(ButtonCode.Zero);
                    }
                }
                else if (_input.Count == 1 && _input[0] == ButtonCode.Zero && bc >= ButtonCode.One && bc <= ButtonCode.Nine)
                {
                    // A lone leading zero is replaced by the first digit from 1 to 9, so 0 then 5
                    // gives 5 rather than 05.
                    _input.RemoveAt(0);
                }

                _input.Add(bc);
            }

            switch (bc)
            {
                case ButtonCode.Clear:
                    _input.Clear();
                    break;
                case ButtonCode.Backspace:
                    // Backspace leaves a trailing left parenthesis in place.
                    if (_input.Any() && _input.LastOrDefault() != ButtonCode.LParentheses)
                    {
                        _input.RemoveAt(_input.Count - 1);
                    }
                    break;
                case ButtonCode.Days:
                case ButtonCode.Hours:
                case ButtonCode.Minutes:
                case ButtonCode.Seconds:
                case ButtonCode.Execute:
                    // Evaluation is skipped when there is no input or only an opening parenthesis.
                    if (_input.Count != 0)
                    {
                        if (!(_input.Count == 1 && _input[0] == ButtonCode.LParentheses))
                        {
                            try
                            {
                                // FixupExpression is applied to _input before anything reads it,
                                // so both the evaluated text and the codes stored in history come
                                // from the adjusted list.
                                _input.FixupExpression();

                                var typeString = string.Empty;
                                var dayLengthSpan = new TimeSpan(DayLengthHours, DayLengthMinutes, DayLengthSeconds);
                                var inputCodes = _input;

                                //Previous result
                                Warp lastResult = null;
                                Warp formattedResult = null;
                                // A leading PreviousResult is not evaluated as text; it is cut off
                                // and the previous value reaches the Tardis through the config
                                // instead, so [PreviousResult, Add, Five] evaluates only the text
                                // for Add, Five.
                                if (_input.FirstOrDefault() == ButtonCode.PreviousResult)
                                {
                                    inputCodes = _input.GetRange(1, _input.Count - 1);
                                    lastResult = _previousResult;
                                    formattedResult = _previousFormattedResult;
                                }

                                // When nothing follows the placeholder, as when Execute or a time
                                // key is pressed right after a result, the previous value is
                                // reused and no history entry is added.
                                var result = _previousResult;
                                if (inputCodes.Any())
                                {
                                    //Evaluate expression
                                    var config = new TardisConfig()
                                    {
                                        TimeShortFormat = TimeShortFormat,
                                        PreviousResult = formattedResult ?? lastResult,
                                    };

                                    result = _blueBox.Evaluate(GetExpression(inputCodes), config);

                                    _previousResult = result;
                                    _previousFormattedResult = null;
                                    // The text shown before evaluation becomes the history line,
                                    // and the history entry keeps a copy of the codes so later
                                    // edits to _input leave it intact.
                                    ExpressionHistoryText = ExpressionText;
                                    var item = new Calculation(formattedResult ?? lastResult, result, _input.ToList(), ExpressionText);

                                    DisplayHistory.Add(item);
                                }

                                //Time button pressed
                                if (bc == ButtonCode.Days || bc == ButtonCode.Hours || bc == ButtonCode.Minutes || bc == ButtonCode.Seconds)
                                {
                                    // A time key turns a plain number into a duration of that many
                                    // units: 1.5 then Hours gives 1.5 × 36,000,000,000 ticks,
                                    // which is one hour thirty minutes. Days uses the configured
                                    // day length instead of 24 hours.
                                    var durationTicks = 0.0;
                                    switch (bc)
                                    {
                                        case ButtonCode.Days:
                                            typeString = "D";
                                            durationTicks = Convert.ToDouble(dayLengthSpan.Ticks);
                                            break;
                                        case ButtonCode.Hours:
                                            typeString = "H";
                                            durationTicks = Convert.ToDouble(TimeSpan.TicksPerHour);
                                            break;
                                        case ButtonCode.Minutes:
                                            durationTicks = Convert.ToDouble(TimeSpan.TicksPerMinute);
                                            typeString = "M";
                                            break;
                                        case ButtonCode.Seconds:
                                            durationTicks = Convert.ToDouble(TimeSpan.TicksPerSecond);
                                            typeString = "S";
                                            break;
                                    }

                                    // A result that already has a TimeSpan is not converted; only
                                    // the unit letter in typeString affects how it is shown.
                                    if (result.GetTimeSpan() == null)
                                    {
                                        var actualTicks = Convert.ToInt64(result.GetNumber() * durationTicks);

                                        // The conversion goes into _previousFormattedResult while
                                        // _previousResult keeps the plain number, so the converted
                                        // value is what is displayed and carried forward while the
                                        // number stays available.
                                        result = _previousFormattedResult = new Warp(TimeSpan.FromTicks(actualTicks), _buttonService.TimeSeparator);
                                    }
                                }
                                else
                                {
                                    // Execute promotes a pending time conversion to the previous
                                    // result, so 90 then Minutes then Execute makes the
                                    // one-hour-thirty duration the value that later keys build on.
                                    result = _previousFormattedResult ?? result;
                                    _previousResult = result;
                                    _previousFormattedResult = null;
                                }

                                // The grouping format applies only to numeric results with
                                // DigitGrouping on; otherwise the unit letter, or an empty string
                                // for Execute, is passed as the format.
                                ExpressionText = result.ToString(result.GetNumber() != null && DigitGrouping ? "#,##0.##########" : typeString, Decimals, TimeShortFormat);
                                // Leaving only the placeholder lets the next key continue from
                                // this result.
                                _input.Clear();
                                _input.Add(ButtonCode.PreviousResult);
                            }
                            catch (Exception ex)
                            {
                                // The log entry carries the rendered input as it stood when the
                                // exception was thrown.
                                var data = new Dictionary<string, string>()
                                {
                                    { nameof(ExpressionText), GetExpression(_input) },
                                };

                                Logger.Error(ex, data);
                                // Only an exception whose exact type is OverflowException shows
                                // the overflow message; any other type, including derived types,
                                // shows the general error.
                                ExpressionText = ex.GetType() == typeof(OverflowException) ? AppResources.Overflow : AppResources.Error;
                                if (_lastException == null)
                                {
                                    _lastException = new LastException(ex, _input.ToList());
                                }
                                else
                                {
                                    _lastException.Update(ex, _input.ToList());
                                }
                                // With _input emptied, the next key starts a new expression, while
                                // the error text stays on screen because the final re-render skips
                                // evaluation keys.
                                _input.Clear();
                            }
                        }
                    }
                    break;
            }

            // Evaluation keys keep the result or error text set above; every other key, Clear
            // included, re-renders from _input, which gives the zero string when _input is empty.
            if (bc != ButtonCode.Execute && bc != ButtonCode.Days && bc != ButtonCode.Hours && bc != ButtonCode.Minutes && bc != ButtonCode.Seconds)
            {
                ExpressionText = GetExpression(_input);
                ExpressionHistoryText = string.Empty;
            }
        }

        /// <summary>
        /// Each code with a character mapping adds that character, a PreviousResult adds the
        /// formatted previous value, and other codes add nothing; with DigitGrouping on, group
        /// separators are then inserted into typed integer runs.
        /// </summary>
        private string GetExpression(IList<ButtonCode> codes)
        {
            if (!codes.Any())
            {
                return _zeroString;
            }

            var resultNumberIndex = 0;

            foreach (var bc in codes)
            {
                if (_buttonService.TryGetChar(bc, out char c))
                {
                    _expressionBuilder.Append(c);
                }
                else if (bc == ButtonCode.PreviousResult)
                {
                    var previousResult = _previousFormattedResult ?? _previousResult;
                    _expressionBuilder.Append(previousResult.ToString(previousResult.GetNumber() != null && DigitGrouping ? "#,##0.##########" : string.Empty, Decimals, TimeShortFormat));
                    // Records where the previous-result text ends: with that text L characters
                    // long, a later code at list index j sits at builder index L - 1 + j, provided
                    // every other code added one character.
                    resultNumberIndex = _expressionBuilder.Length - 1;
                }
            }

            if (DigitGrouping)
            {
                // Walks the codes right to left so each insertion only shifts text already
                // handled. When previous-result text is present, its code at index 0 is skipped
                // because that text is already formatted.
                for (int i = resultNumberIndex > 0 ? 1 : 0, j = codes.Count() - 1; j >= i; j--)
                {
                    var currentIndex = j;
                    if (codes[j] >= ButtonCode.Zero && codes[j] <= ButtonCode.Nine)
                    {
                        var firstNumberIndex = currentIndex;
                        // Scans left over the digit run; reaching a decimal separator shrinks the
                        // run to one digit, so fractional digits are never grouped and 1234.567
                        // becomes 1,234.567.
                        for (var k = j; k >= i; k--)
                        {
                            if (codes[k] >= ButtonCode.Zero && codes[k] <= ButtonCode.Nine)
                            {
                                firstNumberIndex = k;
                            }
                            else if (codes[k] == ButtonCode.DecimalSeparator)
                            {
                                firstNumberIndex = currentIndex;
                                break;
                            }
                            else
                            {
                                break;
                            }
                        }

                        var numberLength = currentIndex - firstNumberIndex + 1;
                        j -= numberLength;
                        if (numberLength > 3)
                        {
                            for (var l = 3; l < numberLength; l += 3)
                            {
                                // Positions count back from the run's last digit in steps of
                                // three: for 12345 at the start of the input, currentIndex 4 and l
                                // = 3 give position 2, producing 12,345.
                                var position = currentIndex - l + resultNumberIndex + 1;
                                _expressionBuilder.Insert(position, _buttonService.GroupSeparator);
                            }
                        }
                    }
                }
            }

            var result = _expressionBuilder.ToString();
            // The shared buffer is emptied before returning so the next call starts clean; text
            // that is still empty falls back to the zero string.
            _expressionBuilder.Clear();

            if (string.IsNullOrEmpty(result))
            {
                return _zeroString;
            }

            return result;
        }
        #endregion
    }
}
