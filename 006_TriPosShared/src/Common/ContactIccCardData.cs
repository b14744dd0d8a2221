/*
 * Contact chip card data whose fields are all derived on demand from an EMV TLV tag collection.
 * Properties read Tags through GetHexEmvTagOrNull and GetUtf8EmvTagOrNull, which return null when
 * Tags is null or the tag is absent. The static Convert methods strip trailing F padding from the
 * hex and turn the track-2 equivalent into the '='-separated form.
 */
using TriPos.Shared.Extensions;
using TriPos.Shared.Models;
using TriPos.Shared.Utilities;
using System;

namespace TriPos.Shared.Common
{
    public class ContactIccCardData : CardData, IIccCardData
    {
        public ContactIccCardData()
        {
            EntryMode = TransactionDataEntryModeDto.ContactIcc;
        }

        public string Cryptogram
        {
            get
            {
                // Raw hex of the cryptogram information tag, or null when the tag is absent.
                var info = this.GetHexEmvTagOrNull(EmvTag.CryptogramInformationData);
                // Called even when the information tag is missing; its result is only used when
                // info is present.
                var result = EmvUtility.CheckOfflineResult(Tags);
                // When the information tag exists, its hex is replaced by TC, ARQC or AAC for the
                // three matching offline results. Any other result keeps the raw hex.
                if (!string.IsNullOrEmpty(info))
                {
                    if(result == OfflineProcessingResult.ApprovedOffline)
                    { 
                        info = "TC";
                    }    
                    else if (result == OfflineProcessingResult.ContinueOnline)
                    {
                        info = "ARQC";
                    }    
                    else if(result == OfflineProcessingResult.DeclinedOffline)
                    { 
                        info = "AAC";
                    }
                }
                var appCryptogram = this.GetHexEmvTagOrNull(EmvTag.ApplicationCryptogram);
                // Returns the type and the application cryptogram hex joined by a space, for
                // example "ARQC 0123456789ABCDEF". Returns null when either tag is missing.
                return !string.IsNullOrEmpty(info) && !string.IsNullOrEmpty(appCryptogram) ? info + " " + appCryptogram : null;
            }
        }

        public string IssuerCodeTableIndex => this.GetHexEmvTagOrNull(EmvTag.IssuerCodeTableIndex);

        /// <summary>
        /// Returns null when Tags is null or holds no PAN tag; otherwise the hex PAN with its
        /// trailing F padding removed.
        /// </summary>
        public string AccountNumber => Tags == null || !Tags.ContainsKey(EmvTag.ApplicationPrimaryAccountNumber)
            ? null
            : ConvertIccAccountNumber(Tags[EmvTag.ApplicationPrimaryAccountNumber]);

        /// <summary>
        /// Tries the card's AID first, then the terminal's AID, then the dedicated file name.
        /// Returns null when none of the three is present.
        /// </summary>
        public string ApplicationIdentifier
        {
            get
            {
                string value = this.GetHexEmvTagOrNull(EmvTag.ApplicationIdentifierCard);

                if (!string.IsNullOrEmpty(value))
                    return value;

                value = this.GetHexEmvTagOrNull(EmvTag.ApplicationIdentifierTerminal);

                if (!string.IsNullOrEmpty(value))
                    return value;

                return this.GetHexEmvTagOrNull(EmvTag.DedicatedFileName);
            }
        }

        public string ApplicationLabel => this.GetUtf8EmvTagOrNull(EmvTag.ApplicationLabel);

        public string ApplicationPreferredName => this.GetUtf8EmvTagOrNull(EmvTag.ApplicationPreferredName);

        public string ApplicationTransactionCounter => this.GetHexEmvTagOrNull(EmvTag.ApplicationTransactionCounter);

        /// <summary>
        /// Falls back to the extended name only when the short name tag is absent, not when it is
        /// present but empty.
        /// </summary>
        public string CardholderName => this.GetUtf8EmvTagOrNull(EmvTag.CardholderName)
                                        ?? this.GetUtf8EmvTagOrNull(EmvTag.CardholderNameExtended);

        public TlvCollection Tags { get; set; }

        public string Track2Equivalent => Tags == null || !Tags.ContainsKey(EmvTag.Track2EquivalentData)
            ? null
            : ConvertIccTrack2EquivalentData(Tags[EmvTag.Track2EquivalentData]);

        public static string ConvertIccAccountNumber(byte[] iccAccountNumber)
        {
            return ConvertIccAccountNumber(iccAccountNumber.ToHexString());
        }

        /// <summary>
        /// Null, empty or whitespace input is returned as is. Otherwise trailing F/f padding is
        /// removed: "4761739001010119F" becomes "4761739001010119".
        /// </summary>
        public static string ConvertIccAccountNumber(string iccAccountNumber)
        {
            if (string.IsNullOrWhiteSpace(iccAccountNumber))
                return iccAccountNumber;

            return iccAccountNumber.TrimEnd('F', 'f');
        }

        public static string ConvertIccTrack2EquivalentData(byte[] iccTrack2Equivalent)
        {
            return ConvertIccTrack2EquivalentData(iccTrack2Equivalent.ToHexString());
        }

        /// <summary>
        /// Trims the trailing F padding, then replaces the first D or d with '='. For example,
        /// "4761739001010119D2512201F" becomes "4761739001010119=2512201". Null, empty or
        /// whitespace input is returned unchanged.
        /// </summary>
        public static string ConvertIccTrack2EquivalentData(string iccTrack2Equivalent)
        {
            if (string.IsNullOrWhiteSpace(iccTrack2Equivalent))
                return iccTrack2Equivalent;

            string result = iccTrack2Equivalent.TrimEnd('F', 'f');

            // Only the first separator is replaced; without one, the trimmed hex is returned as
            // is.
            int fieldSeparatorIndex = result.IndexOfAny(new[] { 'D', 'd' });
            if (fieldSeparatorIndex >= 0)
            {
                result = result.Substring(0, fieldSeparatorIndex) + "=" + result.Substring(fieldSeparatorIndex + 1);
            }

            return result;
        }

        /// <summary>
        /// Gets an EMV tag value formatted as a hex string. Returns null if the EMV tag is not
        /// present.
        /// </summary>
        public string GetHexEmvTagOrNull(EmvTag tag)
        {
            return Tags != null && Tags.ContainsKey(tag)
                ? Tags[tag].ToHexString()
                : null;
        }

        /// <summary>
        /// Gets an EMV tag value formatted as a UTF-8 string. Returns null if the EMV tag is not
        /// present.
        /// </summary>
        public string GetUtf8EmvTagOrNull(EmvTag tag)
        {
            return Tags != null && Tags.ContainsKey(tag)
                ? Tags[tag].ToUtf8String()
                : null;
        }
    }
}
