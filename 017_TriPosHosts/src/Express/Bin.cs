/*
 * Models the BIN element. Its BINTypeCode enum is written as a number through a hidden int
 * property, where int.MinValue means null so the element is omitted.
 */
using System.ComponentModel;
using System.Xml.Serialization;

namespace TriPos.Hosts.Express
{
    [XmlRoot(ElementName = "BIN")]
    public class Bin
    {
        [XmlElement(ElementName = "BINDecorator")]
        public string BinDecorator { get; set; }

        /// <summary>
        /// XmlIgnore makes the serializer skip this property, so its element name goes unused.
        /// ExpressEnumIntBinTypeCode carries BINTypeCode.
        /// </summary>
        [XmlIgnore]
        [XmlElement(ElementName = "BINTypeCode")]
        public BinTypeCode? BinTypeCode { get; set; }

        [XmlElement(ElementName = "BINTypeValue")]
        public string BinTypeValue { get; set; }

        #region Enum int Express Properties

        [EditorBrowsable(EditorBrowsableState.Never)]
        [ExpressBrowsable(false)]
        [XmlElement(ElementName = "BINTypeCode")]
        [DefaultValue(int.MinValue)]
        public int ExpressEnumIntBinTypeCode
        {
            get
            {
                if (BinTypeCode.HasValue)
                    return (int) BinTypeCode.Value;

                return int.MinValue;
            }
            set
            {
                // Any number except int.MinValue is cast to BinTypeCode without a range check.
                if (value == int.MinValue)
                    BinTypeCode = null;
                else
                    BinTypeCode = (BinTypeCode) value;
            }
        }

        #endregion
    }
}
