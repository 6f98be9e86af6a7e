namespace Timely.Calculator
{
    /// <summary>Defines all the possible values a button on the timecalculator keyboard could have.</summary>
    public enum ButtonCode
    {
        /// <summary>The zero.</summary>
        Zero = 0,

        /// <summary>The one.</summary>
        One = 1,

        /// <summary>The two.</summary>
        Two = 2,

        /// <summary>The three.</summary>
        Three = 3,

        /// <summary>The four.</summary>
        Four = 4,

        /// <summary>The five.</summary>
        Five = 5,

        /// <summary>The six.</summary>
        Six = 6,

        /// <summary>The seven.</summary>
        Seven = 7,

        /// <summary>The eight.</summary>
        Eight = 8,

        /// <summary>The nine.</summary>
        Nine = 9,

        /// <summary>The divide.</summary>
        Divide = 10,

        /// <summary>The multiply.</summary>
        Multiply = 11,

        /// <summary>The add.</summary>
        Add = 12,

        /// <summary>The Subtract operation.</summary>
        Subtract = 13,

        /// <summary>The percentage.</summary>
        Percent = 14,

        /// <summary>The days.</summary>
        Days = 15,

        /// <summary>The hours.</summary>
        Hours = 16,

        /// <summary>The minutes.</summary>
        Minutes = 17,

        /// <summary>The seconds.</summary>
        Seconds = 18,

        /// <summary>The decimal separator.</summary>
        DecimalSeparator = 19,

        /// <summary>The group separator.</summary>
        GroupSeparator = 20,

        /// <summary>The time separator.</summary>
        TimeSeparator = 21,

        /// <summary>The clear.</summary>
        Clear = 22,

        /// <summary>The backspace.</summary>
        Backspace = 23,

        /// <summary>The left parentheses.</summary>
        LParentheses = 24,

        /// <summary>The right parentheses.</summary>
        RParentheses = 25,

        /// <summary>The equals to execute the result.</summary>
        Execute = 26,

        /// <summary>The no operation.</summary>
        NoOp = int.MinValue,

        /// <summary>Uses the previous result.</summary>
        PreviousResult = int.MaxValue
    }
}
