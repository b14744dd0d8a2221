/*
 * Lists card data encryption formats, of which the first eight carry fixed numbers 0 to 7.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace TriPos.Shared.Common
{
    public enum CardDataEncryption
    {
        None = 0,
        DataVariantEpsFormat = 1,
        PinVariantEpsFormat = 2,
        PinVariantMercuryFormat = 3,
        DataVariantEpsMxFormat = 4,
        DataVariantEpsCxpiFormat = 5,
        DataVariantOnGuardFormat = 6,
        DataVariantUppGeneric3DesDukptFormat = 7,

        /// <summary>
        /// Members from here on have no explicit value, so they continue from 8, ending with Vsd at
        /// 23.
        /// </summary>
        CLSpanFormat,
        Clear,
        Dukpt,
        Emv,
        EncryptSDE,
        EncryptVSRED,
        Ingenico_Aes_Dukpt,
        Ingenico_TDES_DUKPT,
        Ksn3Des,
        MaskedTlvEncrypted,
        PinPadDukptTdes,
        Tdes,
        TdesDukpt,
        TdesDukptKeyed,
        TdesDukptMagnePrint,
        Vsd,
    }
}
