using System.Globalization;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace TriPos.Shared.Configuration
{
    /// <summary>
    /// Adapter around a single byte that can not only (de)serialize as hex, but acts as a byte via implicit conversions
    /// </summary>
    public class HexXmlByte : IXmlSerializable
    {
        /// <summary>
        /// Default constructor required by Xml serialization
        /// </summary>
        public HexXmlByte()
        {
        }

        /// <summary>
        /// Construct given a raw byte
        /// </summary>
        public HexXmlByte(byte value)
            : this()
        {
            Value = value;
        }

        public byte Value { get; set; }

        /// <summary>
        /// A null HexXmlByte causes a NullReferenceException here instead of giving 0.
        /// </summary>
        public static implicit operator byte(HexXmlByte hexXmlByte)
        {
            return hexXmlByte.Value;
        }

        public static implicit operator HexXmlByte(byte value)
        {
            return new HexXmlByte(value);
        }

        public XmlSchema GetSchema()
        {
            return null;
        }

        /// <summary>
        /// Reads the element text as hex with no "0x" prefix; surrounding whitespace is trimmed
        /// first. "1F" gives 31, and a value above FF throws OverflowException.
        /// </summary>
        public void ReadXml(XmlReader reader)
        {
            Value = byte.Parse(reader.ReadElementContentAsString().Trim(), NumberStyles.AllowHexSpecifier);
        }

        public void WriteXml(XmlWriter writer)
        {
            // Writes two upper-case hex digits, so 10 is written as 0A and reads back as the same
            // byte.
            writer.WriteValue(Value.ToString("X2"));
        }
    }

    /// <summary>
    /// Adapter around an unsigned 32-bit value that can not only (de)serialize as hex, but acts as an unsigned 32-bit via implicit
    /// conversions
    /// </summary>
    public class HexXmlUint : IXmlSerializable
    {
        /// <summary>
        /// Default constructor required by Xml serialization
        /// </summary>
        public HexXmlUint()
        {
        }

        /// <summary>
        /// Construct given a raw unsigned 32-bit
        /// </summary>
        public HexXmlUint(uint value)
            : this()
        {
            Value = value;
        }

        public uint Value { get; set; }

        public static implicit operator uint(HexXmlUint hexXmlUint)
        {
            return hexXmlUint.Value;
        }

        public static implicit operator HexXmlUint(uint value)
        {
            return new HexXmlUint(value);
        }

        public XmlSchema GetSchema()
        {
            return null;
        }

        public void ReadXml(XmlReader reader)
        {
            // Same hex rules as HexXmlByte, with a range up to FFFFFFFF.
            Value = uint.Parse(reader.ReadElementContentAsString().Trim(), NumberStyles.AllowHexSpecifier);
        }

        public void WriteXml(XmlWriter writer)
        {
            // X2 is only a minimum width, so 255 is written as FF and 4096 as 1000; it still reads
            // back exactly.
            writer.WriteValue(Value.ToString("X2"));
        }
    }
}
