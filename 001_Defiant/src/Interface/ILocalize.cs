/*
 * Contract for obtaining the device's current culture for localization.
 */
using System.Globalization;

namespace Defiant.Interface
{
    public interface ILocalize
    {
        CultureInfo GetCultureInfo();
    }
}
