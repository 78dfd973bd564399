/*
 * Converts the device's Java default locale into a .NET CultureInfo by swapping underscores for
 * hyphens; a resulting name that .NET does not know makes the CultureInfo constructor throw.
 */
using System.Globalization;
using Defiant.Interface;

[assembly: Xamarin.Forms.Dependency(typeof(Defiant.Droid.Implementation.Localize))]

namespace Defiant.Droid.Implementation
{
    public class Localize : ILocalize
    {
        public Localize()
        {
        }
        
        public CultureInfo GetCultureInfo()
        {
            var androidLocale = Java.Util.Locale.Default;
            var netLanguage = androidLocale.ToString().Replace("_", "-").Trim(new[] { '-' }); // turns pt_BR into pt-BR
            return new CultureInfo(netLanguage);
        }
    }
}
