/*
 * Holds the merchant currency code as a string and exposes it as a CurrencyCodeDto, falling back
 * to Usd.
 */
using System.ComponentModel;
using System.Xml.Serialization;
using TriPos.Shared.Common;

namespace TriPos.Shared.Configuration
{
    public class MerchantConfig : CloneShallowBase<MerchantConfig>, IConfigSection
    {
        public MerchantConfig()
        {
            CurrencyCodeBacking = "840";
        }

        /// <summary>
        /// DefaultValue makes XmlSerializer omit this element whenever it equals the constructor's
        /// value.
        /// </summary>
        [XmlElement("currencyCode")]
        [DefaultValue(typeof(string), "840")]
        public string CurrencyCodeBacking { get; set; }

        public CurrencyCodeDto CurrencyCode => ServiceStack.StringExtensions.ToEnumOrDefault(CurrencyCodeBacking, CurrencyCodeDto.Usd);
    }
}
