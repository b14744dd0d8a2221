/*
 * Maps the program's country, currency and language enums to .NET CultureInfo objects and short
 * language strings, and maps cultures or preference strings back to LanguageCode. The two Create
 * overloads assemble a culture name such as "fr-ca" from a language part and a region part, while
 * GetCultureInfo picks from a fixed set of named cultures. Every member is static and keeps no
 * state, so the calls can come in any order.
 */
using System.Globalization;
using TriPos.Shared.Models;

namespace TriPos.Shared.Common
{
    public class CultureInfoUtility
    {
        public const string CultureLanguageEnglish = "en";
        public const string CultureLanguageFrench = "fr";
        public const string CultureLanguageSpanish = "es";
        public const string CultureLanguageIe = "ie";

        public const string CultureCountryUs = "us";
        public const string CultureCountryUsa = "usa";
        public const string CultureCountryCa = "ca";
        public const string CultureCountryCan = "can";

        public const string CultureEnglishUsa = "en-us";
        public const string CultureEnglishCan = "en-ca";
        public const string CultureFrenchCan = "fr-ca";


		/// <summary>
		/// String indexes handed out by GetLanguageCodeIndex, one for each of its two languages.
		/// </summary>
		public const string DefaultLanguageEnglishIndex = "1"; 
		public const string DefaultLanguageFrenchIndex = "3"; 

		/// <summary>
		/// Builds "language-region" from the two enums, e.g. Can and French give "fr-ca", Usa and
		/// English give "en-us". A country other than Can or Usa leaves just the language, such as
		/// "es", a neutral culture; if neither switch matches, the name stays empty and new
		/// CultureInfo("") yields the invariant culture.
		/// </summary>
		public static CultureInfo Create(CountryCode countryCode, LanguageCode languageCode)
        {
            var culture = string.Empty;

            switch (languageCode)
            {
                case LanguageCode.English:
                    culture = CultureLanguageEnglish;
                    break;
                case LanguageCode.French:
                    culture = CultureLanguageFrench;
                    break;
                case LanguageCode.Spanish:
                    culture = CultureLanguageSpanish;
                    break;
            }
            switch (countryCode)
            {
                case CountryCode.Can:
                    culture = culture + "-" + "ca";
                    break;
                case CountryCode.Usa:
                    culture = culture + "-" + "us";
                    break;
            }
            return new CultureInfo(culture);
        }

        /// <summary>
        /// Same language step as the country overload, but the region comes from the currency: Cad
        /// gives "-ca", Usd gives "-us", and any other currency leaves only the language part.
        /// </summary>
        public static CultureInfo Create(CurrencyCodeDto currencyCode, LanguageCode languageCode)
        {
            var culture = string.Empty;

            switch (languageCode)
            {
                case LanguageCode.English:
                    culture = CultureLanguageEnglish;
                    break;
                case LanguageCode.French:
                    culture = CultureLanguageFrench;
                    break;
                case LanguageCode.Spanish:
                    culture = CultureLanguageSpanish;
                    break;
            }

            switch (currencyCode)
            {
                case CurrencyCodeDto.Cad:
                    culture = culture + "-" + "ca";
                    break;
                // Euro picks a region that matches the language: English gives "en-ie", French
                // "fr-fr", Spanish "es-es".
                case CurrencyCodeDto.Eur: //Identify the culture based on language
                    switch (languageCode)
                    {
                        case LanguageCode.English:
                            culture = culture + "-" + "ie";
                            break;
                        case LanguageCode.French:
                            culture = culture + "-" + "fr";
                            break;
                        case LanguageCode.Spanish:
                            culture = culture + "-" + "es";
                            break;
                    }
                    break;
                case CurrencyCodeDto.Usd:
                    culture = culture + "-" + "us";
                    break;
            }
            return new CultureInfo(culture);
        }

        /// <summary>
        /// Returns the two-letter code for the language, or an empty string for a language other
        /// than English, French or Spanish.
        /// </summary>
        public static string GetLanguageName(LanguageCode languageCode)
        {
            string culture = string.Empty;

            switch (languageCode)
            {
                case LanguageCode.English:
                    culture = CultureLanguageEnglish;
                    break;
                case LanguageCode.French:
                    culture = CultureLanguageFrench;
                    break;
                case LanguageCode.Spanish:
                    culture = CultureLanguageSpanish;
                    break;
            }

            return culture;
        }

        /// <summary>
        /// Only the culture's two-letter ISO language is read, so "fr-ca" and "fr-fr" both give
        /// French; any other language, the invariant culture included, falls back to English.
        /// </summary>
        public static LanguageCode GetLanguageName(CultureInfo cultureInfo)
        {
            LanguageCode language = LanguageCode.English;

            switch (cultureInfo.TwoLetterISOLanguageName)
            {
                case CultureLanguageFrench:
                    language = LanguageCode.French;
                    break;
                case CultureLanguageSpanish:
                    language = LanguageCode.Spanish;
                    break;
                case CultureLanguageEnglish:
                default:
                    language = LanguageCode.English;
                    break;
            }

            return language;
        }

        /// <summary>
        /// The match is exact and case-sensitive on "fr" and "en" only; "FR", "fr-ca", "es" or null
        /// all return defaultLanguageCode.
        /// </summary>
        public static LanguageCode GetLanguageCode(string languagePreference, LanguageCode defaultLanguageCode)
		{

			switch (languagePreference)
			{
				case CultureLanguageFrench:
					return LanguageCode.French;
				case CultureLanguageEnglish:
					return LanguageCode.English;
				default:
					return defaultLanguageCode;
			}
		}

		/// <summary>
		/// Unlike Create, this returns shared read-only instances from CultureInfo.GetCultureInfo.
		/// Usa always gives en-us whatever the language; Can gives fr-ca only for French and en-ca
		/// otherwise; any other country returns the current culture.
		/// </summary>
		public static CultureInfo GetCultureInfo(CountryCode countryCode, LanguageCode languageCode)
        {
            if (countryCode == CountryCode.Usa)
            {
                return CultureInfo.GetCultureInfo(CultureEnglishUsa);
            }

            if (countryCode == CountryCode.Can)
            {
                switch (languageCode)
                {
                    case LanguageCode.English:
                        return CultureInfo.GetCultureInfo(CultureEnglishCan);
                    case LanguageCode.French:
                        return CultureInfo.GetCultureInfo(CultureFrenchCan);
                    default:
                        return CultureInfo.GetCultureInfo(CultureEnglishCan);
                }
            }

            return CultureInfo.CurrentCulture;
        }

		/// <summary>
		/// French gets DefaultLanguageFrenchIndex and every other language gets
		/// DefaultLanguageEnglishIndex, so Spanish also receives the English index.
		/// </summary>
		public static string GetLanguageCodeIndex(LanguageCode languageCode)
		{
			var languageIndex = DefaultLanguageEnglishIndex;
			switch (languageCode)
			{

				case LanguageCode.English:
					languageIndex = DefaultLanguageEnglishIndex;
					break;
				case LanguageCode.French:
					languageIndex = DefaultLanguageFrenchIndex;
					break;
				default:
					languageIndex = DefaultLanguageEnglishIndex;
					break;
			}
			return languageIndex;
		}
	}
}
