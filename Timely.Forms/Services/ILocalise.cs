/*
 * Reads and sets the current culture and supplies its time separator character.
 */
using System.Globalization;

namespace Timely.Forms.Services
{
    public interface ILocalise
    {
        CultureInfo GetCurrentCultureInfo();
        void SetLocale(CultureInfo ci);
        char TimeSeparator();
    }
}
