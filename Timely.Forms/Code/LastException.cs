/*
 * Keeps the most recent exception together with the ButtonCode input that raised it, and formats
 * both as a two-line report.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Timely.Calculator;

namespace Timely.Forms.Code
{
    public class LastException
    {
        public Exception RaisedException { get; private set; }
        public IList<ButtonCode> ExceptionalInput { get; private set; }

        public LastException(Exception exception, IList<ButtonCode> input) => Update(exception, input);

        public void Update(Exception exception, IList<ButtonCode> input)
        {
            RaisedException = exception;
            // Stores the list reference, so later changes to that list show up in GetString.
            ExceptionalInput = input;
        }

        public string GetString()
        {
            var str = "Last error: " + RaisedException.Message + Environment.NewLine;
            // Each code is written as its integer value, joined by commas.
            str += "Input: " + string.Join(",", ExceptionalInput.Cast<int>());
            return str;
        }
    }
}
