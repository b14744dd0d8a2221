/*
 * Holds up to four healthcare amount entries, labelled First through Fourth, plus one overall
 * flag, for XML serialization with System.Xml.Serialization. Each entry has an account type,
 * amount, sign, amount type and currency code. Every enum-valued field is stored as a nullable
 * enum marked XmlIgnore. A hidden int proxy exposes it to the serializer and writes the element
 * under the enum's name. The proxy maps null to int.MinValue and back, and
 * DefaultValue(int.MinValue) makes XmlSerializer skip the element when the enum is unset.
 */
using System.ComponentModel;
using System.Xml.Serialization;

namespace TriPos.Hosts.Express
{
    #pragma warning disable 1591
    public class Healthcare
    {
        /// <summary>
        /// Serialization-only proxy for HealthcareFirstAccountType. EditorBrowsable(Never) hides it
        /// from IntelliSense, and the XmlElement name lets the XML keep the plain element name
        /// while the typed property is ignored.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [ExpressBrowsable(false)]
        [XmlElement(ElementName = "HealthcareFirstAccountType")]
        [DefaultValue(int.MinValue)]
        public int ExpressEnumIntHealthcareFirstAccountType {
            // Reads the enum as its underlying integer, or int.MinValue when unset. For example, a
            // null account type yields int.MinValue, which equals the DefaultValue, so no element
            // is emitted.
            get
            {
                    return HealthcareFirstAccountType.HasValue ? (int) HealthcareFirstAccountType.Value : int.MinValue;
                
            }
            set
            {
                // int.MinValue is the unset sentinel and restores null. Any other integer is cast
                // without a range check, so 7 becomes (HelthcareAccountType)7 whether or not a
                // member has that value.
                if (value == int.MinValue)
                {
                    HealthcareFirstAccountType = null;
                }
                else
                {
                    HealthcareFirstAccountType = (HelthcareAccountType) value;
                }
            }
        }

        /// <summary>
        /// Typed value that callers use. Null means the field is absent from the XML, and the proxy
        /// above is its only serialized form.
        /// </summary>
        [XmlIgnore]
        public HelthcareAccountType? HealthcareFirstAccountType { get; set; }

        /// <summary>
        /// Amounts default to 0.00, so a zero amount matches the DefaultValue and XmlSerializer
        /// omits HealthcareFirstAmount. On read, a missing element leaves it at 0.
        /// </summary>
        [DefaultValue(typeof(decimal), "0.00")]
        public decimal HealthcareFirstAmount { get; set; }

        /// <summary>
        /// Same null-to-int.MinValue proxy pattern, here for the HealthcareAmountSign of the first
        /// entry.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [ExpressBrowsable(false)]
        [XmlElement(ElementName = "HealthcareFirstAmountSign")]
        [DefaultValue(int.MinValue)]
        public int ExpressEnumIntHealthcareFirstAmountSign
        {
            get
            {
                return HealthcareFirstAmountSign.HasValue ? (int)HealthcareFirstAmountSign.Value : int.MinValue;
            }
            set
            {
                if (value == int.MinValue)
                {
                    HealthcareFirstAmountSign = null;
                }
                else
                {
                    HealthcareFirstAmountSign = (HealthcareAmountSign) value;
                }
            }
        }

        [XmlIgnore]
        public HealthcareAmountSign? HealthcareFirstAmountSign { get; set; }

        [EditorBrowsable(EditorBrowsableState.Never)]
        [ExpressBrowsable(false)]
        [XmlElement(ElementName = "HealthcareFirstAmountType")]
        [DefaultValue(int.MinValue)]
        public int ExpressEnumIntHealthcareFirstAmountType
        {
            get
            {
                return HealthcareFirstAmountType.HasValue ? (int)HealthcareFirstAmountType.Value : int.MinValue;
            }
            set
            {
                if (value == int.MinValue)
                {
                    HealthcareFirstAmountType = null;
                }
                else
                {
                    HealthcareFirstAmountType = (HealthcareAmountType) value;
                }
            }
        }
        [XmlIgnore]
        public HealthcareAmountType? HealthcareFirstAmountType { get; set; }

        /// <summary>
        /// Free-form currency code with no DefaultValue or validation; when null, XmlSerializer
        /// writes no element for it.
        /// </summary>
        public string HealthcareFirstCurrencyCode { get; set; }

        /// <summary>
        /// Proxy for HealthcareFlag, the one field not tied to a numbered entry. It carries a
        /// BooleanType enum rather than bool, so an unset flag, held as null, is distinct from
        /// every BooleanType value and is omitted.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [ExpressBrowsable(false)]
        [XmlElement(ElementName = "HealthcareFlag")]
        [DefaultValue(int.MinValue)]
        public int ExpressEnumIntHealthcareFlag
        {
            get
            {
                return HealthcareFlag.HasValue ? (int)HealthcareFlag.Value : int.MinValue;
            }
            set
            {
                if (value == int.MinValue)
                {
                    HealthcareFlag = null;
                }
                else
                {
                    HealthcareFlag = (BooleanType) value;
                }
            }
        }
        [XmlIgnore]
        public BooleanType? HealthcareFlag { get; set; }

        /// <summary>
        /// Fourth entry's account-type proxy. Members are declared in alphabetical element-name
        /// order, so Fourth precedes Second and Third, and reordering them can change the order of
        /// elements XmlSerializer writes.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [ExpressBrowsable(false)]
        [XmlElement(ElementName = "HealthcareFourthAccountType")]
        [DefaultValue(int.MinValue)]
        public int ExpressEnumIntHealthcareFourthAccountType
        {
            get
            {
                return HealthcareFourthAccountType.HasValue ? (int)HealthcareFourthAccountType.Value : int.MinValue;
            }
            set
            {
                if (value == int.MinValue)
                {
                    HealthcareFourthAccountType = null;
                }
                else
                {
                    HealthcareFourthAccountType = (HelthcareAccountType) value;
                }
            }
        }
        [XmlIgnore]
        public HelthcareAccountType? HealthcareFourthAccountType { get; set; }

        /// <summary>
        /// Fourth amount, omitted from the XML when zero like the other entries' amounts.
        /// </summary>
        [DefaultValue(typeof(decimal), "0.00")]
        public decimal HealthcareFourthAmount { get; set; }

        /// <summary>
        /// Fourth entry's sign proxy: reading returns (int)HealthcareFourthAmountSign, and writing
        /// int.MinValue clears it.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [ExpressBrowsable(false)]
        [XmlElement(ElementName = "HealthcareFourthAmountSign")]
        [DefaultValue(int.MinValue)]
        public int ExpressEnumIntHealthcareFourthAmountSign
        {
            get
            {
                return HealthcareFourthAmountSign.HasValue ? (int)HealthcareFourthAmountSign.Value : int.MinValue;
            }
            set
            {
                if (value == int.MinValue)
                {
                    HealthcareFourthAmountSign = null;
                }
                else
                {
                    HealthcareFourthAmountSign = (HealthcareAmountSign) value;
                }
            }
        }
        [XmlIgnore]
        public HealthcareAmountSign? HealthcareFourthAmountSign { get; set; }

        /// <summary>
        /// Fourth entry's amount-type proxy, mapping between HealthcareAmountType? and int with
        /// int.MinValue for null.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [ExpressBrowsable(false)]
        [XmlElement(ElementName = "HealthcareFourthAmountType")]
        [DefaultValue(int.MinValue)]
        public int ExpressEnumIntHealthcareFourthAmountType
        {
            get
            {
                return HealthcareFourthAmountType.HasValue ? (int)HealthcareFourthAmountType.Value : int.MinValue;
            }
            set
            {
                if (value == int.MinValue)
                {
                    HealthcareFourthAmountType = null;
                }
                else
                {
                    HealthcareFourthAmountType = (HealthcareAmountType) value;
                }
            }
        }
        [XmlIgnore]
        public HealthcareAmountType? HealthcareFourthAmountType { get; set; }

        /// <summary>
        /// Fourth currency code, a plain string kept as-is.
        /// </summary>
        public string HealthcareFourthCurrencyCode { get; set; }

        /// <summary>
        /// Second entry begins here. Its proxies follow the identical pattern, so a change to the
        /// sentinel or the casting must be repeated across all thirteen proxies in the class.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [ExpressBrowsable(false)]
        [XmlElement(ElementName = "HealthcareSecondAccountType")]
        [DefaultValue(int.MinValue)]
        public int ExpressEnumIntHealthcareSecondAccountType
        {
            get
            {
                return HealthcareSecondAccountType.HasValue ? (int)HealthcareSecondAccountType.Value : int.MinValue;
            }
            set
            {
                if (value == int.MinValue)
                {
                    HealthcareSecondAccountType = null;
                }
                else
                {
                    HealthcareSecondAccountType = (HelthcareAccountType) value;
                }
            }
        }
        [XmlIgnore]
        public HelthcareAccountType? HealthcareSecondAccountType { get; set; }

        /// <summary>
        /// Second amount. XmlSerializer does the parsing of the element text into decimal, and 0 is
        /// the omitted default.
        /// </summary>
        [DefaultValue(typeof(decimal), "0.00")]
        public decimal HealthcareSecondAmount { get; set; }

        [EditorBrowsable(EditorBrowsableState.Never)]
        [ExpressBrowsable(false)]
        [XmlElement(ElementName = "HealthcareSecondAmountSign")]
        [DefaultValue(int.MinValue)]
        public int ExpressEnumIntHealthcareSecondAmountSign
        {
            get
            {
                return HealthcareSecondAmountSign.HasValue ? (int)HealthcareSecondAmountSign.Value : int.MinValue;
            }
            // If the element is absent, the serializer never calls this setter, so
            // HealthcareSecondAmountSign keeps its null default and the getter reports
            // int.MinValue.
            set
            {
                if (value == int.MinValue)
                {
                    HealthcareSecondAmountSign = null;
                }
                else
                {
                    HealthcareSecondAmountSign = (HealthcareAmountSign) value;
                }
            }
        }
        [XmlIgnore]
        public HealthcareAmountSign? HealthcareSecondAmountSign { get; set; }

        /// <summary>
        /// Second entry's amount-type proxy. Its getter and setter round-trip every integer except
        /// int.MinValue, which always means null.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [ExpressBrowsable(false)]
        [XmlElement(ElementName = "HealthcareSecondAmountType")]
        [DefaultValue(int.MinValue)]
        public int ExpressEnumIntHealthcareSecondAmountType
        {
            get
            {
                return HealthcareSecondAmountType.HasValue ? (int)HealthcareSecondAmountType.Value : int.MinValue;
            }
            set
            {
                if (value == int.MinValue)
                {
                    HealthcareSecondAmountType = null;
                }
                else
                {
                    HealthcareSecondAmountType = (HealthcareAmountType) value;
                }
            }
        }
        [XmlIgnore]
        public HealthcareAmountType? HealthcareSecondAmountType { get; set; }

        public string HealthcareSecondCurrencyCode { get; set; }

        /// <summary>
        /// Third entry's account-type proxy, typed HelthcareAccountType like the other three
        /// account types.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [ExpressBrowsable(false)]
        [XmlElement(ElementName = "HealthcareThirdAccountType")]
        [DefaultValue(int.MinValue)]
        public int ExpressEnumIntHealthcareThirdAccountType
        {
            get
            {
                return HealthcareThirdAccountType.HasValue ? (int)HealthcareThirdAccountType.Value : int.MinValue;
            }
            set
            {
                if (value == int.MinValue)
                {
                    HealthcareThirdAccountType = null;
                }
                else
                {
                    HealthcareThirdAccountType = (HelthcareAccountType) value;
                }
            }
        }
        [XmlIgnore]
        public HelthcareAccountType? HealthcareThirdAccountType { get; set; }

        /// <summary>
        /// Third amount, with the same 0.00 default.
        /// </summary>
        [DefaultValue(typeof(decimal), "0.00")]
        public decimal HealthcareThirdAmount { get; set; }

        /// <summary>
        /// Third entry's sign proxy. Assigning int.MinValue from code clears
        /// HealthcareThirdAmountSign, just as a missing element would leave it.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [ExpressBrowsable(false)]
        [XmlElement(ElementName = "HealthcareThirdAmountSign")]
        [DefaultValue(int.MinValue)]
        public int ExpressEnumIntHealthcareThirdAmountSign
        {
            get
            {
                return HealthcareThirdAmountSign.HasValue ? (int)HealthcareThirdAmountSign.Value : int.MinValue;
            }
            set
            {
                if (value == int.MinValue)
                {
                    HealthcareThirdAmountSign = null;
                }
                else
                {
                    HealthcareThirdAmountSign = (HealthcareAmountSign) value;
                }
            }
        }
        [XmlIgnore]
        public HealthcareAmountSign? HealthcareThirdAmountSign { get; set; }

        /// <summary>
        /// Third entry's amount-type proxy, the last of the enum proxies in the class.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [ExpressBrowsable(false)]
        [XmlElement(ElementName = "HealthcareThirdAmountType")]
        [DefaultValue(int.MinValue)]
        public int ExpressEnumIntHealthcareThirdAmountType
        {
            get
            {
                return HealthcareThirdAmountType.HasValue ? (int)HealthcareThirdAmountType.Value : int.MinValue;
            }
            set
            {
                if (value == int.MinValue)
                {
                    HealthcareThirdAmountType = null;
                }
                else
                {
                    HealthcareThirdAmountType = (HealthcareAmountType) value;
                }
            }
        }
        [XmlIgnore]
        public HealthcareAmountType? HealthcareThirdAmountType { get; set; }

        /// <summary>
        /// Third currency code, the final member and, like the others, an unvalidated string.
        /// </summary>
        public string HealthcareThirdCurrencyCode { get; set; }
    }
    #pragma warning restore 1591
}
