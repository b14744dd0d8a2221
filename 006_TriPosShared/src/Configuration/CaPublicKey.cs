/*
 * Describes one certificate authority public key loaded from XML. The RID, modulus and stored
 * SHA-1 hash are hex strings, while the byte index and uint exponent are serialized through hex
 * wrapper properties. The hash check rebuilds the byte sequence RID, index, modulus, exponent,
 * hashes it with SHA-1 and compares the result with the stored hash. Equality and ordering both go
 * through ToString, so two keys match when every field it prints matches; Environment is not part
 * of that text.
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Xml.Serialization;
using TriPos.Shared.Extensions;

namespace TriPos.Shared.Configuration
{
    /// <summary>
    /// Certificate Authority Key.
    /// </summary>
    [Serializable]
    public class CaPublicKey : IComparable
    {
        public const string EnvironmentCert = "cert";
        public const string EnvironmentProd = "prod";

        public CaPublicKey()
        {
            Environment = EnvironmentCert;
        }

        [XmlAttribute("environment")]
        public string Environment { get; set; }

        [XmlElement("issuer", IsNullable = true)]
        public string Issuer { get; set; }

        [XmlElement("rid", IsNullable = true)]
        public string Rid { get; set; }

        [XmlElement("modulus", IsNullable = true)]
        public string Modulus { get; set; }

        [XmlIgnore]
        public int Length
        {
            get
            {
                // Bit length from the hex modulus: 256 hex characters are 128 bytes, giving 1024;
                // a null modulus gives 0.
                return (null != Modulus) ? ((Modulus.Length / 2) * 8) : 0;
            }
        }

        [XmlIgnore]
        public uint Exponent { get; set; }

        [XmlElement("sha1Hash", IsNullable = true)]
        public string Sha1Hash { get; set; }

        [XmlElement("", IsNullable = false)]
        public DateTime ExpirationDate { get; set; }

        [XmlIgnore]
        public byte Index { get; set; }

        /// <summary>
        /// Index itself is ignored by XmlSerializer; this wrapper is what reads and writes the
        /// index element.
        /// </summary>
        [XmlElement("index", IsNullable = false)]
        [System.ComponentModel.Browsable(false)]
        public HexXmlByte HexXmlByteIndex
        {
            get
            {
                return new HexXmlByte(Index);
            }
            set
            {
                Index = value.Value;
            }
        }

        /// <summary>
        /// Same arrangement for Exponent, whose own property is excluded from the XML.
        /// </summary>
        [XmlElement("exponent", IsNullable = false)]
        [System.ComponentModel.Browsable(false)]
        public HexXmlUint HexXmlUintExponent
        {
            get
            {
                return new HexXmlUint(Exponent);
            }
            set
            {
                Exponent = value.Value;
            }
        }

        public bool IsSha1HashValid()
        {
            byte[] calculatedSha1Hash = CalculateSha1Hash();
            byte[] sha1HashBytes = Sha1Hash.HexToByteArray();

            // Differing lengths fail at once; equal lengths are then compared byte by byte at
            // matching positions.
            if (calculatedSha1Hash.Length != sha1HashBytes.Length)
            {
                return false;
            }
            else
            {
                return !calculatedSha1Hash.Where((t, compareIndex) => t != sha1HashBytes[compareIndex]).Any();
            }
        }

        public override string ToString()
        {
            // Index prints as exactly two hex digits and Exponent as at least two, so 65537
            // appears as 10001.
            return Issuer + ", " + Rid + ", " + Index.ToString("X2") + ", " + Modulus + ", " + Exponent.ToString("X2") + ", " + Sha1Hash + ", " + ExpirationDate.ToShortDateString();
        }

        #region IComparable Members

        public override bool Equals(object obj)
        {
            // True only when CompareTo finds identical ToString text, which also covers the
            // expiration date and stored hash.
            return (CompareTo(obj) == 0);
        }

        public override int GetHashCode()
        {
            // Sums the 20 hash bytes; keys equal under Equals share RID, index, modulus and
            // exponent, so they get the same sum.
            byte[] bytes = CalculateSha1Hash();
            int hashCode = 0;
            foreach (var temp in bytes)
            {
                hashCode += temp;
            }

            return hashCode;
        }

        public int CompareTo(object obj)
        {
            var left = obj as CaPublicKey;
            // A null or non-CaPublicKey argument sorts this key after it.
            if (null == left)
            {
                return 1;
            }

            // Comparison uses string.CompareTo, which is culture-sensitive, over the full printed
            // text.
            return ToString().CompareTo(left.ToString());
        }

        #endregion

        #region Private Methods

        [XmlIgnore]
        public byte[] ExponentBytes
        {
            get
            {
                // Produces big-endian bytes with leading zero bytes dropped: 3 gives {03}, 65537
                // gives {01, 00, 01}, and 0 still gives one byte {00}.
                uint exponent = Exponent;
                int exponentTempLength = 1;  //start it at one, because we don't need to consider 255

                // Counts how many further bytes are needed after the lowest one.
                exponent = exponent >> 8;
                while (exponent > 0)
                {
                    ++exponentTempLength;
                    exponent = exponent >> 8;
                }

                byte[] exponentBytes = new byte[exponentTempLength];
                exponent = Exponent;

                exponentTempLength = exponentTempLength - 1;
                while (exponentTempLength >= 0)
                {
                    // Fills from the last slot backward so the most significant byte lands first.
                    exponentBytes[exponentTempLength] = (byte)(exponent & 0xFF);
                    --exponentTempLength;
                    exponent = exponent >> 8;
                }

                return exponentBytes;
            }
        }

        private byte[] CalculateSha1Hash()
        {
            byte[] ridBytes = Rid.HexToByteArray();
            byte[] modulusBytes = Modulus.HexToByteArray();
            byte[] exponentBytes = ExponentBytes;

            // Now put all the pieces together.
            byte[] temp = new byte[ridBytes.Length + 1 + modulusBytes.Length + exponentBytes.Length];

            // The ID of the CA public key.
            var position = 0;
            Array.Copy(ridBytes, temp, ridBytes.Length);
            position += ridBytes.Length;

            // The 1-byte CA public key index.
            temp[position++] = Index;

            // The CA public key modulus.
            Array.Copy(modulusBytes, 0, temp, position, modulusBytes.Length);
            position += modulusBytes.Length;

            // The CA public key exponent.
            Array.Copy(exponentBytes, 0, temp, position, exponentBytes.Length);

            // Send it on through to the hash.
            var sha1 = SHA1.Create();

            return sha1.ComputeHash(temp);
        }

        #endregion
    }
}
