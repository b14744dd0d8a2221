using System;
using System.Xml.Serialization;
using Newtonsoft.Json;
using TriPos.Shared.Common;
using TriPos.Shared.Logging;

namespace TriPos.Shared.Configuration
{
    /// <summary>
    ///     This class represents the lane store configuration.
    /// </summary>
    public class LaneStoreConfig
    {
        /// <summary>
        ///     Gets or sets a bool value indicating whether CTLS MSD is allowed.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        [XmlElement("contactlessMsdEnabled", IsNullable = true)]
        public bool? ContactlessMsdEnabled { get; set; }

        /// <summary>
        ///     Gets or sets a bool value indicating whether CTLS EMV is allowed.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        [XmlElement("contactlessEmvEnabled", IsNullable = true)]
        public bool? ContactlessEmvEnabled { get; set; }

        /// <summary>
        ///     Gets or sets a bool value indicating whether quick chip is allowed.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        [XmlElement("quickChipEnabled", IsNullable = true)]
        public bool? QuickChipEnabled { get; set; }

        /// <summary>
        ///     Gets or sets the number of seconds before quick chip timeout returns without an action.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        [XmlElement("quickChipDataLifetime", IsNullable = true)]
        public uint? QuickChipDataLifetime { get; set; }

        /// <summary>
        ///     Gets or sets the ProcessorName.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        [XmlElement("processor", IsNullable = true)]
        public ProcessorName? Processor { get; set; }

        /// <summary>
        ///     Gets or sets the CountryCode.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        [XmlElement("countryCode", IsNullable = true)]
        public CountryCode? Countrycode { get; set; }

        /// <summary>
        ///     Gets or sets the CurrencyCodeDto.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        [XmlElement("currencyCode", IsNullable = true)]
        public CurrencyCodeDto? CurrencyCode { get; set; }

        /// <summary>
        ///     Gets or sets the LanguageCode.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        [XmlElement("language", IsNullable = true)]
        public LanguageCode? Language { get; set; }

        /// <summary>
        ///     Gets or sets the Tip prompt.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        [XmlElement("isTipPromptAllowed", IsNullable = true)]
        public bool? IsTipPromptAllowed { get; set; }

        /// <summary>
        ///     Gets or sets the confirm total amount screen.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        [XmlElement("isConfirmTotalAmountScreenDisplayed", IsNullable = true)]
        public bool? IsConfirmTotalAmountScreenDisplayed { get; set; }

        /// <summary>
        ///     Gets or sets the confirm credit surcharge screen.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        [XmlElement("isConfirmCreditSurchargeScreenDisplayed", IsNullable = true)]
        public bool? IsConfirmCreditSurchargeScreenDisplayed { get; set; }

        /// <summary>
        ///     func to create a default LaneStoreConfig
        /// </summary>
        public static Func<LaneStoreConfig> CreateDefault =>
            () => new LaneStoreConfig
            {
                TransactionAmountLimit = 10M,
                ContactlessMsdEnabled = true,
                ContactlessEmvEnabled = false,
                QuickChipEnabled = false,
                QuickChipDataLifetime = 240,
                Processor = ProcessorName.Gallaria,
                Countrycode = CountryCode.Usa,
                CurrencyCode = CurrencyCodeDto.Usd,
                Language = LanguageCode.English,
                IsTipPromptAllowed = false,
                IsConfirmTotalAmountScreenDisplayed = true,
                IsConfirmCreditSurchargeScreenDisplayed = false,
                ContactlessEventDelayTime = 1
            };

        /// <summary>
        ///     Gets or sets a decimal value for Transaction Amount Limit.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        [XmlElement("transactionAmountLimit")]
        public decimal TransactionAmountLimit { get; set; } = 10M;

        /// <summary>
        ///     Gets or sets the Contactless event delay time.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        [XmlElement("ContactlessEventDelayTime", IsNullable = true)]
        public double? ContactlessEventDelayTime { get; set; } = 1;
    }
}
