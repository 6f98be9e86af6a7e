/*
 * Wraps a TimeSpan so expression trees can compute with it as a count of ticks. The implicit
 * conversions from long, double and decimal build a Flux from a tick count, and the explicit ones
 * read the ticks back. Expression.Convert uses these operators when Operation turns a Flux into
 * long or double and turns the result back into a Flux. Parsing and formatting pass straight to
 * TimeSpan.
 */
using System;
using System.Globalization;
using System.Linq.Expressions;

namespace Timely.Calculator
{
    struct Flux : IFormattable
    {
        public readonly TimeSpan Capacitor;
        private static void LinkerCrap()
        {
            double d1 = 1, d2 = 1;
            _ = d1 / d2;
            _ = d1 % d2;
            long l1 = 1, l2 = 1;
            _ = l1 / l2;
            _ = l1 % l2;
        }

        public Flux(string input, IFormatProvider formatProvider)
        {
            Capacitor = TimeSpan.Parse(input, formatProvider);
        }
        public Flux(string input)
        {
            Capacitor = TimeSpan.Parse(input, CultureInfo.CurrentCulture);
        }
        public Flux(TimeSpan span)
        {
            Capacitor = span;
        }


        public override string ToString()
        {
            return Capacitor.ToString();
        }
        public string ToString(string format)
        {
            return Capacitor.ToString(format);
        }
        public string ToString(string format, IFormatProvider provider)
        {
            return Capacitor.ToString(format, provider);
        }


        public static Flux operator -(Flux f) => new Flux(f.Capacitor.Negate());

        public static implicit operator Flux(long ticks) => new Flux(TimeSpan.FromTicks(ticks));
        public static explicit operator long(Flux f) => f.Capacitor.Ticks;

        /// <summary>
        /// Convert.ToInt64 rounds to the nearest whole tick, with halves going to even, so 2.5
        /// gives 2 and 3.5 gives 4; values beyond the long range throw OverflowException.
        /// </summary>
        public static implicit operator Flux(double ticks) => new Flux(TimeSpan.FromTicks(Convert.ToInt64(ticks)));
        public static explicit operator double(Flux f) => f.Capacitor.Ticks;

        public static implicit operator Flux(decimal ticks) => new Flux(TimeSpan.FromTicks(Convert.ToInt64(ticks)));
        public static explicit operator decimal(Flux f) => f.Capacitor.Ticks;

    }
}
