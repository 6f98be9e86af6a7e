namespace Timely.Forms.Code
{
    /// <summary>A platform language tag such as "de-CH".</summary>
    public class PlatformCulture
    {
        public PlatformCulture(string platformCultureString)
        {
            LanguageCode = platformCultureString.Split('-')[0];
        }

        /// <summary>The language alone, such as "de".</summary>
        public string LanguageCode { get; }
    }
}
