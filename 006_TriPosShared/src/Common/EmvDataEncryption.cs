using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace TriPos.Shared.Common
{
    /// <summary>
    /// Encryption of card data(none, enciphered with a variant key, or the value zero (0x30), followed by
    /// the 16 hexadecimal digits of the secondary account number(SAN))
    /// </summary>
    public enum EmvDataEncryption
    {
        /// <summary>
        /// No explicit values: the numbers follow declaration order, and this is not aligned with
        /// CardDataEncryption, e.g. PinVariantMercuryFormat is 2 here but 3 there.
        /// </summary>
        None,
        DataVariantEpsMxFormat, //Data Variant --> Eps MX format
        PinVariantMercuryFormat, //PIN Variant --> Mercury format
        DataVariantTrack2Data, //Data Variant -->Track2 data
        DataVariantUppFormat, //Data Variant -->UPP format
        DataVariantUppGeneric3DesDukptFormat, //Data Variant -->UPP Generic 3DES Dukpt format

        Aes128,
        Dukpt,
        Emv,
        EmvTdes,
        PinPadDukptTdes,
        SredKey,
        Tdes,
        TdesDukpt,
        TdesPkcs7,
        TdesPkcs7Hmac,
    }
}
