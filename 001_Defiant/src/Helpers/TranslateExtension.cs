/*
 * A XAML markup extension that looks up its Text key in the DefiantResources embedded resources,
 * using the culture from the registered ILocalize service. If the key has no entry, the key itself
 * is shown.
 */
using Defiant.Interface;
using Defiant.Resources;
using System;
using System.Reflection;
using System.Globalization;
using System.Resources;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Defiant.Helpers
{
    [ContentProperty("Text")]
    public class TranslateExtension : IMarkupExtension
    {
        private readonly CultureInfo ci;
        private const string ResourceId = "Defiant.Resources.DefiantResources";

        public TranslateExtension()
        {
            // The culture is resolved once per instance, when XAML creates the extension.
            ci = DependencyService.Get<ILocalize>().GetCultureInfo();
        }

        public string Text { get; set; }

        public object ProvideValue(IServiceProvider serviceProvider)
        {
            // A missing key yields an empty string and skips the resource lookup.
            if (Text == null)
            {
                return string.Empty;
            }
            var resMgr = new ResourceManager(ResourceId, typeof(TranslateExtension).GetTypeInfo().Assembly);
            var translation = resMgr.GetString(Text, ci);

            // For example, Text "Foo" with no resource entry displays "Foo".
            if (translation == null)
            {
                translation = Text;
            }

            return translation;
        }
    }
}
