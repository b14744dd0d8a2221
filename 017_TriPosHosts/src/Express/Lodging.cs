/*
 * Holds lodging stay details for XML serialization. Dates are kept as strings in the serialized
 * form, with XmlIgnore'd DateTime views that convert through the YYYYMMDD helpers. The four enum
 * fields use hidden int proxies in which int.MinValue stands for an unset nullable value and keeps
 * the element out of the XML. Several fields, such as duration, extra charges and room tax, stay
 * raw strings with no parsing here.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;
using TriPos.Shared.Extensions;

namespace TriPos.Hosts.Express
{
    #pragma warning disable 1591
    public class Lodging
    {
        public string LodgingAgreementNumber { get; set; }

        /// <summary>
        /// Proxy for LodgingChargeType; with DefaultValue(int.MinValue), an unset charge type is
        /// not serialized.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [ExpressBrowsable(false)]
        [XmlElement(ElementName = "LodgingChargeType")]
        [DefaultValue(int.MinValue)]
        public int ExpressEnumIntLodgingChargeType
        {
            get
            {
                return LodgingChargeType.HasValue ? (int)LodgingChargeType.Value : int.MinValue;
            }
            set
            {
                if (value == int.MinValue)
                {
                    LodgingChargeType = null;
                }
                else
                {
                    // The property shares its enum type's name. In a cast the name is bound as a
                    // type, so this converts to the enum, not to the property.
                    LodgingChargeType = (LodgingChargeType) value;
                }
            }
        }
        [XmlIgnore]
        public LodgingChargeType? LodgingChargeType { get; set; }

        public string LodgingCheckInDate { get; set; }

        [XmlIgnore]
        public DateTime LodgingCheckInDateEx {
            // Swallows any conversion exception and returns DateTime.MinValue, so a bad or missing
            // check-in string reads as the minimum date rather than failing.
            get
            {
                try
                {
                    return LodgingCheckInDate.DateTimeFromYYYYMMDD();
                }
                catch
                {
                }
                return DateTime.MinValue;
            }
            // Setting the DateTime rewrites LodgingCheckInDate through ToYYYYMMDD, so the string
            // is the single stored value.
            set { LodgingCheckInDate = value.ToYYYYMMDD(); }
        }

        public string LodgingCheckOutDate { get; set; }

        [XmlIgnore]
        public DateTime LodgingCheckOutDateEx {
            // Same fallback as check-in, returning DateTime.MinValue whenever the conversion
            // throws.
            get
            {
                try
                {
                    return LodgingCheckOutDate.DateTimeFromYYYYMMDD();
                }
                catch
                {
                }
                return DateTime.MinValue;
            }
            set { LodgingCheckOutDate = value.ToYYYYMMDD(); }
        }


        public string LodgingClientCode { get; set; }

        public string LodgingCustomerName { get; set; }

        /// <summary>
        /// Duration and extra-charge fields are kept as raw strings; nothing here parses or totals
        /// them.
        /// </summary>
        public string LodgingDuration { get; set; }

        public string LodgingExtraChargesAmounts { get; set; }

        public string LodgingExtraChargesDetail { get; set; }

        /// <summary>
        /// No-show indicator proxy. The nullable LodgingNoShowIndicator, not this int, is the
        /// member callers set.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [ExpressBrowsable(false)]
        [XmlElement(ElementName = "LodgingNoShowIndicator")]
        [DefaultValue(int.MinValue)]
        public int ExpressEnumIntLodgingNoShowIndicator
        {
            get
            {
                return LodgingNoShowIndicator.HasValue ? (int)LodgingNoShowIndicator.Value : int.MinValue;
            }
            set
            {
                if (value == int.MinValue)
                {
                    LodgingNoShowIndicator = null;
                }
                else
                {
                    LodgingNoShowIndicator = (LodgingNoShowIndicator) value;
                }
            }
        }
        [XmlIgnore]
        public LodgingNoShowIndicator? LodgingNoShowIndicator { get; set; }

        /// <summary>
        /// Prestigious-property proxy: any integer other than int.MinValue is cast into
        /// LodgingPrestigiousPropertyCode unchecked.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [ExpressBrowsable(false)]
        [XmlElement(ElementName = "LodgingPrestigiousPropertyCode")]
        [DefaultValue(int.MinValue)]
        public int ExpressEnumIntLodgingPrestigiousPropertyCode
        {
            get
            {
                return LodgingPrestigiousPropertyCode.HasValue ? (int)LodgingPrestigiousPropertyCode.Value : int.MinValue;
            }
            set
            {
                if (value == int.MinValue)
                {
                    LodgingPrestigiousPropertyCode = null;
                }
                else
                {
                    LodgingPrestigiousPropertyCode = (LodgingPrestigiousPropertyCode) value;
                }
            }
        }
        [XmlIgnore]
        public LodgingPrestigiousPropertyCode? LodgingPrestigiousPropertyCode { get; set; }

        /// <summary>
        /// Room amount is a decimal that is omitted when zero, while LodgingRoomTax below is a
        /// plain string.
        /// </summary>
        [DefaultValue(typeof(decimal), "0.00")]
        public decimal LodgingRoomAmount { get; set; }

        public string LodgingRoomTax { get; set; }

        /// <summary>
        /// Special-program proxy, the last of the four enum proxies, following the same sentinel
        /// mapping.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [ExpressBrowsable(false)]
        [XmlElement(ElementName = "LodgingSpecialProgramCode")]
        [DefaultValue(int.MinValue)]
        public int ExpressEnumIntLodgingSpecialProgramCode
        {
            get
            {
                return LodgingSpecialProgramCode.HasValue ? (int)LodgingSpecialProgramCode.Value : int.MinValue;
            }
            set
            {
                if (value == int.MinValue)
                {
                    LodgingSpecialProgramCode = null;
                }
                else
                {
                    LodgingSpecialProgramCode = (LodgingSpecialProgramCode) value;
                }
            }
        }
        [XmlIgnore]
        public LodgingSpecialProgramCode? LodgingSpecialProgramCode { get; set; }
    }
    #pragma warning restore 1591
}
