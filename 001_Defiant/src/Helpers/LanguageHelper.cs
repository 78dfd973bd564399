/*
 * Picks one of four language-specific values from the device culture, which is read once from the
 * platform ILocalize service when the helper is constructed.
 */
using System;
using System.Linq;
using System.Globalization;
using Defiant.Resources;
using Defiant.Interface;
using Xamarin.Forms;

namespace Defiant.Helpers
{
    public class LanguageHelper<T>
    {
        readonly CultureInfo _ci;

        public LanguageHelper()
        {
            _ci = DependencyService.Get<ILocalize>().GetCultureInfo();

        }

        /// <summary>
        /// The checks run Spanish, then French, then Chinese, and the first match wins; English is
        /// the fallback, including when no culture was returned.
        /// </summary>
        public T OnLanguage(T english, T spanish, T french, T chinese)
        {
            if (IsSpanish())
            {
                return spanish;
            }

            if (IsFrench())
            {
                return french;
            }

            if (IsChinese())
            {
                return chinese;
            }

            return english;
        }

        public bool IsSpanish()
        {
            // Matches on a substring of the culture's English name, so any regional variant such
            // as "Spanish (Mexico)" counts.
            return _ci != null && _ci.EnglishName.Contains("Spanish");
        }

        public bool IsFrench()
        {
            return _ci != null && _ci.EnglishName.Contains("French");
        }

        public bool IsChinese()
        {
            return _ci != null && _ci.EnglishName.Contains("Chinese");
        }
    }
}
