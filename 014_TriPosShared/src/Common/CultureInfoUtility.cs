/*
 * Builds a CultureInfo from a language plus either a country or a currency. It joins a two-letter
 * language code with a region suffix, so "fr" and "-CA" become "fr-CA".
 */
using System.Globalization;
using ModelsSvcDTO = TriPos.Shared.Models;

namespace TriPos.Shared.Common
{
    public class CultureInfoUtility
    {
        public static CultureInfo Create(CountryCode countryCode, LanguageCode languageCode)
        {
            string identifier = string.Empty;

            // A language outside the three cases leaves the identifier empty, so any region suffix
            // appended next stands alone, for example "-US".
            switch (languageCode)
            {
                case LanguageCode.English:
                    identifier = "en";
                    break;
                case LanguageCode.French:
                    identifier = "fr";
                    break;
                case LanguageCode.Spanish:
                    identifier = "es";
                    break;
            }

            // An unmatched country adds no suffix, which leaves a neutral culture such as "en".
            switch (countryCode)
            {
                case CountryCode.Can:
                    identifier += "-CA";
                    break;
                case CountryCode.Usa:
                    identifier += "-US";
                    break;
            }

            // An empty identifier yields the invariant culture. A bare suffix like "-CA" is not a
            // valid culture name, and the constructor throws CultureNotFoundException.
            return new CultureInfo(identifier);
        }

        public static CultureInfo Create(CurrencyCodeDto currencyCode, LanguageCode languageCode)
        {
            string identifier = string.Empty;

            switch (languageCode)
            {
                case LanguageCode.English:
                    identifier = "en";
                    break;
                case LanguageCode.French:
                    identifier = "fr";
                    break;
                case LanguageCode.Spanish:
                    identifier = "es";
                    break;
            }

            switch (currencyCode)
            {
                case CurrencyCodeDto.Cad:
                    identifier += "-CA";
                    break;
                case CurrencyCodeDto.Eur:
                    // Euro maps to no single region, so the suffix follows the language: English
                    // gives "en-IE", French gives "fr-FR" and Spanish gives "es-ES".
                    switch (languageCode)
                    {
                        case LanguageCode.English:
                            identifier += "-IE";
                            break;
                        case LanguageCode.French:
                            identifier += "-FR";
                            break;
                        case LanguageCode.Spanish:
                            identifier += "-ES";
                            break;
                    }
                    break;
                // Example: Spanish with Usd gives "es-US".
                case CurrencyCodeDto.Usd:
                    identifier += "-US";
                    break;
            }
            return new CultureInfo(identifier);
        }
    }
}
