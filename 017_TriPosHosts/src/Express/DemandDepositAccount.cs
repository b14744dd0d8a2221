/*
 * Describes a checking account for Express messages, with account, routing and check numbers as
 * strings. Its two enums travel as hidden int properties, where int.MinValue stands for null so
 * the element is omitted.
 */
using System.ComponentModel;
using System.Xml.Serialization;

namespace TriPos.Hosts.Express
{
    public class DemandDepositAccount
    {
        public string AccountNumber { get; set; }

        public string CheckNumber { get; set; }

        [XmlIgnore]
        public DemandDepositAccountCheckType? CheckType { get; set; }

        /// <summary>
        /// XmlIgnore makes the serializer skip this property, so the element name given here is
        /// unused. DDAAccountType is read and written only through ExpressEnumIntDdaAccountType.
        /// </summary>
        [XmlIgnore]
        [XmlElement(ElementName = "DDAAccountType")]
        public DemandDepositAccountDdaAcountType? DdaAccountType { get; set; }

        public string RoutingNumber { get; set; }

        public string TruncatedAccountNumber { get; set; }

        public string TruncatedRoutingNumber { get; set; }

        #region Enum int Express Properties

        [EditorBrowsable(EditorBrowsableState.Never)]
        [ExpressBrowsable(false)]
        [XmlElement(ElementName = "CheckType")]
        [DefaultValue(int.MinValue)]
        public int ExpressEnumIntCheckType
        {
            get
            {
                if (CheckType.HasValue)
                    return (int) CheckType.Value;

                return int.MinValue;
            }
            set
            {
                // int.MinValue clears the check type. Other numbers are cast without a range
                // check.
                if (value == int.MinValue)
                    CheckType = null;
                else
                    CheckType = (DemandDepositAccountCheckType) value;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        [ExpressBrowsable(false)]
        [XmlElement(ElementName = "DDAAccountType")]
        [DefaultValue(int.MinValue)]
        public int ExpressEnumIntDdaAccountType
        {
            get
            {
                if (DdaAccountType.HasValue)
                    return (int) DdaAccountType.Value;

                return int.MinValue;
            }
            set
            {
                // Same rule for the account type: undefined numbers are cast and kept.
                if (value == int.MinValue)
                    DdaAccountType = null;
                else
                    DdaAccountType = (DemandDepositAccountDdaAcountType) value;
            }
        }

        #endregion
    }
}
