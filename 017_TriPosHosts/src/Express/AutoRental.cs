/*
 * Holds auto-rental details for an Express message, mostly plain strings written under their own
 * element names. Each of the four nullable enums is kept out of the XML. A hidden int property
 * carries it instead under the enum's element name, with int.MinValue standing for no value. Those
 * int properties carry DefaultValue(int.MinValue), so XmlSerializer omits the element when the
 * enum is null. When reading, a missing element leaves the enum at null.
 */
using System.ComponentModel;
using System.Xml.Serialization;

namespace TriPos.Hosts.Express
{
    public class AutoRental
    {
        public string AutoRentalAgreementNumber { get; set; }

        [DefaultValue(typeof (decimal), "0.00")]
        public decimal? AutoRentalAuditAdjustmentAmount { get; set; }

        [XmlIgnore]
        public AutoRentalAuditAdjustmentCode? AutoRentalAuditAdjustmentCode { get; set; }

        public string AutoRentalCustomerName { get; set; }

        public string AutoRentalDistance { get; set; }

        [XmlIgnore]
        public AutoRentalDistanceUnit? AutoRentalDistanceUnit { get; set; }

        public string AutoRentalDropoffDate { get; set; }

        public string AutoRentalDuration { get; set; }

        public string AutoRentalExtraChargesDetail { get; set; }

        [XmlIgnore]
        public AutoRentalNoShowIndicator? AutoRentalNoShowIndicator { get; set; }

        public string AutoRentalPickupCity { get; set; }

        public string AutoRentalPickupCountryCode { get; set; }

        public string AutoRentalPickupDate { get; set; }

        public string AutoRentalPickupTime { get; set; }

        public string AutoRentalPickupLocation { get; set; }

        public string AutoRentalPickupState { get; set; }

        public string AutoRentalReturnCity { get; set; }

        public string AutoRentalReturnCountryCode { get; set; }

        public string AutoRentalReturnDate { get; set; }

        public string AutoRentalReturnTime { get; set; }

        [XmlElement(ElementName = "AutoRentalReturnLocationID")]
        public string AutoRentalReturnLocationId { get; set; }

        public string AutoRentalReturnState { get; set; }

        /// <summary>
        /// The rate decimals have no DefaultValue, so they are always written, as 0 when never set.
        /// </summary>
        public decimal AutoRentalDailyRentalRate { get; set; }

        public decimal AutoRentalWeeklyRentalRate { get; set; }

        /// <summary>
        /// Like the rates, always written, with 0 when unset.
        /// </summary>
        public decimal AutoRentalInsuranceCharges { get; set; } = default(decimal);

        [XmlIgnore]
        public AutoRentalVehicleClassCode? AutoRentalVehicleClassCode { get; set; }

        #region Enum int Express Properties

        /// <summary>
        /// EditorBrowsable hides this from IntelliSense. Reading returns the enum's underlying
        /// number, for example 2 for a member whose value is 2, or int.MinValue when the enum is
        /// null.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [ExpressBrowsable(false)]
        [XmlElement(ElementName = "AutoRentalAuditAdjustmentCode")]
        [DefaultValue(int.MinValue)]
        public int ExpressEnumIntAutoRentalAuditAdjustmentCode
        {
            get
            {
                if (AutoRentalAuditAdjustmentCode.HasValue)
                    return (int) AutoRentalAuditAdjustmentCode.Value;

                return int.MinValue;
            }
            // int.MinValue clears the enum. Any other number is cast straight to the enum with no
            // range check, so an undefined code such as 99 is stored as it is rather than
            // rejected.
            set
            {
                if (value == int.MinValue)
                    AutoRentalAuditAdjustmentCode = null;
                else
                    AutoRentalAuditAdjustmentCode = (AutoRentalAuditAdjustmentCode) value;
            }
        }

        /// <summary>
        /// Same null-to-int.MinValue mapping, applied to the distance unit.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [ExpressBrowsable(false)]
        [XmlElement(ElementName = "AutoRentalDistanceUnit")]
        [DefaultValue(int.MinValue)]
        public int ExpressEnumIntAutoRentalDistanceUnit
        {
            get
            {
                if (AutoRentalDistanceUnit.HasValue)
                    return (int) AutoRentalDistanceUnit.Value;

                return int.MinValue;
            }
            set
            {
                if (value == int.MinValue)
                    AutoRentalDistanceUnit = null;
                else
                    AutoRentalDistanceUnit = (AutoRentalDistanceUnit) value;
            }
        }

        /// <summary>
        /// Same mapping for the no-show indicator; an incoming int.MinValue clears it.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [ExpressBrowsable(false)]
        [XmlElement(ElementName = "AutoRentalNoShowIndicator")]
        [DefaultValue(int.MinValue)]
        public int ExpressEnumIntAutoRentalNoShowIndicator
        {
            get
            {
                if (AutoRentalNoShowIndicator.HasValue)
                    return (int) AutoRentalNoShowIndicator.Value;

                return int.MinValue;
            }
            set
            {
                if (value == int.MinValue)
                    AutoRentalNoShowIndicator = null;
                else
                    AutoRentalNoShowIndicator = (AutoRentalNoShowIndicator) value;
            }
        }

        /// <summary>
        /// Same mapping for the vehicle class code; a value with no enum member is still cast and
        /// kept.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [ExpressBrowsable(false)]
        [XmlElement(ElementName = "AutoRentalVehicleClassCode")]
        [DefaultValue(int.MinValue)]
        public int ExpressEnumIntAutoRentalVehicleClassCode
        {
            get
            {
                if (AutoRentalVehicleClassCode.HasValue)
                    return (int) AutoRentalVehicleClassCode.Value;

                return int.MinValue;
            }
            set
            {
                if (value == int.MinValue)
                    AutoRentalVehicleClassCode = null;
                else
                    AutoRentalVehicleClassCode = (AutoRentalVehicleClassCode) value;
            }
        }

        #endregion
    }
}
