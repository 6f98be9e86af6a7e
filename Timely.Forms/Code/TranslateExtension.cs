/*
 * XAML markup extension that looks up the Text key in the AppResources table for the culture
 * reported by ILocalise. The resource manager and the ILocalise service are each resolved lazily
 * once and shared by all instances, while each instance captures the culture when it is
 * constructed.
 */
using System;
using System.Globalization;
using System.Reflection;
using System.Resources;
using Timely.Forms.Resources;
using Timely.Forms.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Timely.Forms.Code
{
    [ContentProperty("Text")]
    public class TranslateExtension : IMarkupExtension
    {
        private static readonly Lazy<ResourceManager> ResMgr = new Lazy<ResourceManager>(() => new ResourceManager("Timely.Forms.Resources.AppResources", typeof(TranslateExtension).GetTypeInfo().Assembly));
        private static readonly Lazy<ILocalise> Localise = new Lazy<ILocalise>(() => DependencyService.Get<ILocalise>());
        private readonly CultureInfo _ci;

        public TranslateExtension()
        {
            _ci = Localise.Value.GetCurrentCultureInfo();
        }

        public string Text { get; set; }

        public object ProvideValue(IServiceProvider serviceProvider)
        {
            // A missing Text yields an empty string rather than a lookup.
            if (Text == null)
                return string.Empty;
            var translation = ResMgr.Value.GetString(Text, _ci);
            if (translation == null)
            {
                translation = Text; // returns the key, which GETS DISPLAYED TO THE USER
            }

            return translation;
        }
    }
}
