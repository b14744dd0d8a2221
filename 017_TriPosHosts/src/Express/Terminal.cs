namespace TriPos.Hosts.Express
{
    using System;
    using System.ComponentModel;
    using System.Xml.Serialization;
    using Shared.Common;

    /// <summary>
    ///     Terminal and cardholder information.
    /// </summary>
    public class Terminal
    {
        /// <summary>
        /// Manufacturer-provided terminal model.
        /// </summary>
        [XmlElement(ElementName = "TerminalModel")]
        public string TerminalModel { get; set; }

        /// <summary>
        /// Manufacturer-provided terminal kernel version.
        /// </summary>
        [XmlElement(ElementName = "TerminalEMVKernelVersion")]
        public string TerminalEMVKernelVersion { get; set; }

        /// <summary>
        /// Indicates whether the CVV data was read from the stripe and sent in this request.
        /// </summary>
        [XmlIgnore]
        [XmlElement(ElementName = "CVVPresenceCode")]
        public TerminalCvvPresenceCode? CvvPresenceCode { get; set; }

        /// <summary>
        /// Indicates whether the merchant or cardholder keys the CVV value.
        /// </summary>
        [XmlIgnore]
        [XmlElement(ElementName = "CVVResponseType")]
        public TerminalCvvResponseType? CvvResponseType { get; set; }

        /// <summary>
        /// Indicates whether the magnetic stripe was electronically read and sent in this request.
        /// </summary>
        [XmlIgnore]
        public TerminalCardInputCode? CardInputCode { get; set; }

        /// <summary>
        /// Indicates whether the card is present for the transaction.
        /// </summary>
        [XmlIgnore]
        public TerminalCardPresentCode? CardPresentCode { get; set; }

        /// <summary>
        /// Indicates whether the cardholder is present for the transaction.
        /// </summary>
        [XmlIgnore]
        public TerminalCardHolderPresentCode? CardholderPresentCode { get; set; }

        /// <summary>
        /// Indicates whether the merchant wants to combine two requests, such as verify followed by a credit return, into one.
        /// </summary>
        [XmlIgnore]
        public TerminalConsentCode? ConsentCode { get; set; }

        /// <summary>
        /// Merchant-assigned lane number.
        /// </summary>
        [XmlElement(ElementName = "LaneNumber")]
        public string LaneNumber { get; set; }

        /// <summary>
        /// Indicates whether the request is MOTO (Mail Order/Telephone order).
        /// </summary>
        [XmlIgnore]
        [XmlElement(ElementName = "MotoECICode")]
        public TerminalMotoEciCode? MotoEciCode { get; set; }

        /// <summary>
        /// Indicates the terminal's card-handling capabilities.
        /// </summary>
        [XmlIgnore]
        public TerminalCapabilityCode? TerminalCapabilityCode { get; set; }

        /// <summary>
        /// Indicates the point-to-point or end-to-end encryption format used if the transaction is not KeyedNonSecure.
        /// </summary>
        [XmlIgnore]
        public TerminalEncryptionFormat? TerminalEncryptionFormat { get; set; }

        /// <summary>
        /// Indicates the terminal environment.
        /// </summary>
        [XmlIgnore]
        public TerminalEnvironmentCode? TerminalEnvironmentCode { get; set; }

        /// <summary>
        /// Terminal ID Value.
        /// </summary>
        [XmlElement(ElementName = "TerminalID")]
        public string TerminalId { get; set; }

        /// <summary>
        /// Manufacturer-provided terminal serial number.
        /// </summary>
        public string TerminalSerialNumber { get; set; }

        /// <summary>
        /// Indicates whether this transaction is being driven by a device.
        /// Note:  Express has no way to verify that the transaction was truly device driven.
        /// The value Swiped tells Express that a swipe device (MSR) was used.
        /// The value Driven tells Express that a chip-reading terminal was used.
        /// </summary>
        [XmlIgnore]
        public TerminalType? TerminalType { get; set; }

        /// <summary>
        /// CVV presence on card.
        /// </summary>
        [XmlElement(ElementName = "CVVPresenceCode")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [ExpressBrowsable(false)]
        [DefaultValue(Int32.MinValue)]
        public int ExpressEnumIntCvvPresenceCode
        {
            // The XmlIgnore on CvvPresenceCode takes precedence over its XmlElement attribute, so
            // this int property is the one that carries the CVVPresenceCode element.
            get
            { return CvvPresenceCode.HasValue ? (int)CvvPresenceCode.Value : Int32.MinValue; }
            // An incoming Int32.MinValue clears CvvPresenceCode. Any other value is cast unchecked
            // to TerminalCvvPresenceCode.
            set
            { if (value == Int32.MinValue) CvvPresenceCode = null; else CvvPresenceCode = (TerminalCvvPresenceCode)value; }
        }

        /// <summary>
        /// CVV Response Type.
        /// </summary>
        [XmlElement(ElementName = "CVVResponseType")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [ExpressBrowsable(false)]
        [DefaultValue(Int32.MinValue)]
        public int ExpressEnumIntCvvResponseType
        {
            // This int property is the one that carries the CVVResponseType element, because
            // CvvResponseType itself is XmlIgnore'd.
            get
            { return CvvResponseType.HasValue ? (int)CvvResponseType.Value : Int32.MinValue; }
            // An incoming Int32.MinValue clears the value. Other values are cast without
            // validation.
            set
            { if (value == Int32.MinValue) CvvResponseType = null; else CvvResponseType = (TerminalCvvResponseType)value; }
        }

        /// <summary>
        /// Card input code.
        /// </summary>
        [XmlElement(ElementName = "CardInputCode")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [ExpressBrowsable(false)]
        [DefaultValue(Int32.MinValue)]
        public int ExpressEnumIntCardInputCode
        {
            // Int32.MinValue marks an unset CardInputCode, and DefaultValue then keeps the element
            // out of the XML.
            get
            { return CardInputCode.HasValue ? (int)CardInputCode.Value : Int32.MinValue; }
            // This casts to TerminalCardInputCode without a range check.
            set
            { if (value == Int32.MinValue) CardInputCode = null; else CardInputCode = (TerminalCardInputCode)value; }
        }

        /// <summary>
        /// Card presence code.
        /// </summary>
        [XmlElement(ElementName = "CardPresentCode")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [ExpressBrowsable(false)]
        [DefaultValue(Int32.MinValue)]
        public int ExpressEnumIntCardPresentCode
        {
            // This maps CardPresentCode using the Int32.MinValue sentinel for null.
            get
            { return CardPresentCode.HasValue ? (int)CardPresentCode.Value : Int32.MinValue; }
            set
            { if (value == Int32.MinValue) CardPresentCode = null; else CardPresentCode = (TerminalCardPresentCode)value; }
        }

        /// <summary>
        /// Card holder presence code.
        /// </summary>
        [XmlElement(ElementName = "CardholderPresentCode")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [ExpressBrowsable(false)]
        [DefaultValue(Int32.MinValue)]
        public int ExpressEnumIntCardholderPresentCode
        {
            // This maps CardholderPresentCode using the Int32.MinValue sentinel for null.
            get
            { return CardholderPresentCode.HasValue ? (int)CardholderPresentCode.Value : Int32.MinValue; }
            set
            { if (value == Int32.MinValue) CardholderPresentCode = null; else CardholderPresentCode = (TerminalCardHolderPresentCode)value; }
        }

        /// <summary>
        /// Consent code.
        /// </summary>
        [XmlElement(ElementName = "ConsentCode")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [ExpressBrowsable(false)]
        [DefaultValue(Int32.MinValue)]
        public int ExpressEnumIntConsentCode
        {
            // This maps ConsentCode using the Int32.MinValue sentinel for null.
            get
            { return ConsentCode.HasValue ? (int)ConsentCode.Value : Int32.MinValue; }
            set
            { if (value == Int32.MinValue) ConsentCode = null; else ConsentCode = (TerminalConsentCode)value; }
        }

        /// <summary>
        /// Mail Order/Telephone order code.
        /// </summary>
        [XmlElement(ElementName = "MotoECICode")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [ExpressBrowsable(false)]
        [DefaultValue(Int32.MinValue)]
        public int ExpressEnumIntMotoEciCode
        {
            // This int property carries the MotoECICode element, because MotoEciCode is
            // XmlIgnore'd.
            get
            { return MotoEciCode.HasValue ? (int)MotoEciCode.Value : Int32.MinValue; }
            set
            { if (value == Int32.MinValue) MotoEciCode = null; else MotoEciCode = (TerminalMotoEciCode)value; }
        }

        /// <summary>
        /// Terminal capability code.
        /// </summary>
        [XmlElement(ElementName = "TerminalCapabilityCode")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [ExpressBrowsable(false)]
        [DefaultValue(Int32.MinValue)]
        public int ExpressEnumIntTerminalCapabilityCode
        {
            // This maps TerminalCapabilityCode using the Int32.MinValue sentinel for null.
            get
            { return TerminalCapabilityCode.HasValue ? (int)TerminalCapabilityCode.Value : Int32.MinValue; }
            set
            { if (value == Int32.MinValue) TerminalCapabilityCode = null; else TerminalCapabilityCode = (TerminalCapabilityCode)value; }
        }

        /// <summary>
        /// Terminal encryption format.
        /// </summary>
        [XmlElement(ElementName = "TerminalEncryptionFormat")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [ExpressBrowsable(false)]
        [DefaultValue(Int32.MinValue)]
        public int ExpressEnumIntTerminalEncryptionFormat
        {
            // This maps TerminalEncryptionFormat using the Int32.MinValue sentinel for null.
            get
            { return TerminalEncryptionFormat.HasValue ? (int)TerminalEncryptionFormat.Value : Int32.MinValue; }
            set
            { if (value == Int32.MinValue) TerminalEncryptionFormat = null; else TerminalEncryptionFormat = (TerminalEncryptionFormat)value; }
        }

        /// <summary>
        /// Terminal environment code.
        /// </summary>
        [XmlElement(ElementName = "TerminalEnvironmentCode")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [ExpressBrowsable(false)]
        [DefaultValue(Int32.MinValue)]
        public int ExpressEnumIntTerminalEnvironmentCode
        {
            // This maps TerminalEnvironmentCode using the Int32.MinValue sentinel for null.
            get
            { return TerminalEnvironmentCode.HasValue ? (int)TerminalEnvironmentCode.Value : Int32.MinValue; }
            set
            { if (value == Int32.MinValue) TerminalEnvironmentCode = null; else TerminalEnvironmentCode = (TerminalEnvironmentCode)value; }
        }

        /// <summary>
        /// Terminal type code.
        /// </summary>
        [XmlElement(ElementName = "TerminalType")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [ExpressBrowsable(false)]
        [DefaultValue(Int32.MinValue)]
        public int ExpressEnumIntTerminalType
        {
            // This maps TerminalType using the Int32.MinValue sentinel for null.
            get
            { return TerminalType.HasValue ? (int)TerminalType.Value : Int32.MinValue; }
            // An incoming Int32.MinValue clears TerminalType. Other values are cast unchecked.
            set
            { if (value == Int32.MinValue) TerminalType = null; else TerminalType = (TerminalType)value; }
        }

        /// <summary>
        /// Value assigned to the terminal by Express (only applies to Express Network reporting).
        /// </summary>
        [XmlElement(ElementName = "StoreCardID")]
        public string StoreCardId { get; set; }

        /// <summary>
        /// Password for the terminal assigned by the merchant or Express.
        /// </summary>
        [XmlElement(ElementName = "StoreCardPassword")]
        public string StoreCardPassword { get; set; }
    }
}
