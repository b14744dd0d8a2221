using System.ComponentModel;
using System.Xml.Serialization;
using TriPos.Shared.Common;
using TriPos.Shared.Extensions;
using TriPos.Shared.Logging;

namespace TriPos.Shared.Configuration
{
    /// <summary>
    ///     This class represents the merchant configuration.
    /// </summary>
    public class MerchantConfig : CloneShallowBase<MerchantConfig>, IConfigSection
    {
        /// <summary>
        ///     Initializes a new instance of the <see cref="MerchantConfig" /> class.
        /// </summary>
        public MerchantConfig()
        {
            // Set in the constructor so an element missing from the XML still yields this code;
            // DefaultValue alone only affects serialization, not the initial value.
            this.CurrencyCodeBacking = "840";
        }

        /// <summary>
        ///     Gets or sets the currency code.
        /// </summary>
        [XmlElement("currencyCode")]
        [DefaultValue("840")]
        public string CurrencyCodeBacking { get; set; }

        /// <summary>
        ///     Gets the parsed value of the BackingField
        /// </summary>
        public CurrencyCodeDto CurrencyCode => this.CurrencyCodeBacking.ToEnumOrDefault(defaultValue: CurrencyCodeDto.Usd);
    }
}
