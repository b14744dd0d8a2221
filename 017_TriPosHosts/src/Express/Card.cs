/*
 * Holds card data for an Express message as strings under acronym element names: plain and
 * encrypted track data, CVV, AVS, CAVV, EMV data and a PIN block. Two enums use hidden carrier
 * properties. EncryptedEmvFormat travels as an int, with int.MinValue for null. EncryptedFormat
 * travels as a numeric string, which is null when the enum is unset.
 */
using System.ComponentModel;
using System.Xml.Serialization;
using TriPos.Shared.Extensions;

namespace TriPos.Hosts.Express
{
    public class Card
    {
        [XmlElement(ElementName = "AVSResponseCode")]
        public string AvsResponseCode { get; set; }

        [XmlElement(ElementName = "CAVV")]
        public string Cavv { get; set; }

        [XmlElement(ElementName = "CAVVResponseCode")]
        public string CavvResponseCode { get; set; }

        [XmlElement(ElementName = "CVV")]
        public string Cvv { get; set; }

        [XmlElement(ElementName = "CVVResponseCode")]
        public string CvvResponseCode { get; set; }

        public string CardDataKeySerialNumber { get; set; }

        public string CardLogo { get; set; }

        public string CardNumber { get; set; }

        public string CardNumberMasked { get; set; }

        public string CardholderName { get; set; }

        [XmlElement(ElementName = "EMVData")]
        public string EmvData { get; set; }

        [XmlElement(ElementName = "EMVDataKeySerialNumber")]
        public string EmvDataKeySerialNumber { get; set; }

        public string EncryptedCardData { get; set; }

        [XmlElement(ElementName = "EncryptedEMVData")]
        public string EncryptedEmvData { get; set; }

        /// <summary>
        /// Kept out of the XML; ExpressEnumIntEncryptedEmvFormat carries it.
        /// </summary>
        [XmlIgnore]
        public EncryptedEmvFormat? EncryptedEmvFormat { get; set; }

        /// <summary>
        /// Kept out of the XML; ExpressEnumStringEncryptedFormat carries it as text.
        /// </summary>
        [XmlIgnore]
        public CardEncryptedFormat? EncryptedFormat { get; set; }

        public string EncryptedTrack1Data { get; set; }

        public string EncryptedTrack2Data { get; set; }

        public string ExpirationMonth { get; set; }

        public string ExpirationYear { get; set; }

        public string KeySerialNumber { get; set; }

        public string MagneprintData { get; set; }

        [XmlElement(ElementName = "PINBlock")]
        public string PinBlock { get; set; }

        public string Track1Data { get; set; }

        public string Track2Data { get; set; }

        public string Track3Data { get; set; }

        public string TruncatedCardNumber { get; set; }

        [XmlElement(ElementName = "XID")]
        public string Xid { get; set; }

        #region Enum int Express Properties

        [EditorBrowsable(EditorBrowsableState.Never)]
        [ExpressBrowsable(false)]
        [XmlElement(ElementName = "EncryptedFormat")]
        [DefaultValue(int.MinValue)]
        public string ExpressEnumStringEncryptedFormat
        {
            // Writes the enum's underlying number as text, so a value of 2 becomes "2". A null
            // return means XmlSerializer writes no element.
            get
            {
                if (EncryptedFormat.HasValue)
                    return ((int) EncryptedFormat.Value).ToString();
                
                return null;
            }
            set
            {
                // Whatever ToEnumOrNull returns, including null, replaces the previous format.
                EncryptedFormat = value.ToEnumOrNull<CardEncryptedFormat>(true);
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        [ExpressBrowsable(false)]
        [XmlElement(ElementName = "EncryptedEMVFormat")]
        [DefaultValue(int.MinValue)]
        public int ExpressEnumIntEncryptedEmvFormat
        {
            // Returns the EMV format's underlying number, or int.MinValue when unset, so the
            // element is omitted.
            get
            {
                if (EncryptedEmvFormat.HasValue)
                    return (int) EncryptedEmvFormat.Value;

                return int.MinValue;
            }
            set
            {
                // Numbers other than int.MinValue are cast without checking that the enum defines
                // them.
                if (value == int.MinValue)
                    EncryptedEmvFormat = null;
                else
                    EncryptedEmvFormat = (EncryptedEmvFormat) value;
            }
        }

        #endregion
    }
}
