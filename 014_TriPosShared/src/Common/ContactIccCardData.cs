/*
 * Turns a chip card's EMV tag collection into readable card fields. Every property reads the
 * settable Tags through GetHexEmvTagOrNull, GetUtf8EmvTagOrNull or a direct ContainsKey check, so
 * each yields null while Tags is unset or the tag is absent. When a tag repeats, the first entry
 * wins, because the TlvCollection indexer returns the first match. Static converters, which also
 * work on raw values, strip trailing F padding and rewrite the track 2 separator. The constructor
 * marks the entry mode as contact chip.
 */
using TriPos.Shared.Extensions;
using TriPos.Shared.Models;
using TriPos.Shared.Utilities;

namespace TriPos.Shared.Common
{
    public class ContactIccCardData : CardData, IIccCardData
    {
        public ContactIccCardData()
        {
            EntryMode = TransactionDataEntryModeDto.ContactIcc;
        }

        /// <summary>
        /// Returns the cryptogram type and value joined by a space. For example, when EmvUtility
        /// reports ContinueOnline the result is "ARQC " followed by the cryptogram hex. The hex of
        /// the cryptogram information tag is replaced by TC, ARQC or AAC only when that tag is
        /// present; for any other offline result the raw hex stays as the prefix. Returns null when
        /// either tag is missing or empty.
        /// </summary>
        public string Cryptogram
        {
            get
            {
                var cryptogramType = GetHexEmvTagOrNull(EmvTag.CryptogramInformationData);
                var offlineResult = EmvUtility.CheckOfflineResult(Tags);
                if (!string.IsNullOrEmpty(cryptogramType))
                {
                    switch (offlineResult)
                    {
                        case OfflineProcessingResult.ApprovedOffline:
                            cryptogramType = "TC";
                            break;
                        case OfflineProcessingResult.ContinueOnline:
                            cryptogramType = "ARQC";
                            break;
                        case OfflineProcessingResult.DeclinedOffline:
                            cryptogramType = "AAC";
                            break;
                    }
                }
                var cryptogram = GetHexEmvTagOrNull(EmvTag.ApplicationCryptogram);
                if (string.IsNullOrEmpty(cryptogramType) || string.IsNullOrEmpty(cryptogram))
                {
                    return null;
                }

                return cryptogramType + " " + cryptogram;
            }
        }

        public string IssuerCodeTableIndex
        {
            get { return GetHexEmvTagOrNull(EmvTag.IssuerCodeTableIndex); }
        }

        /// <summary>
        /// Takes the raw account bytes and trims the trailing F padding through
        /// ConvertIccAccountNumber. For example, hex "1234567890123F" becomes "1234567890123".
        /// </summary>
        public string AccountNumber
        {
            get
            {
                return Tags == null || !Tags.ContainsKey(EmvTag.ApplicationPrimaryAccountNumber) ?
                    null :
                    ConvertIccAccountNumber(Tags[EmvTag.ApplicationPrimaryAccountNumber]);
            }
        }

        /// <summary>
        /// Tries the card application identifier first, then the terminal one, then the dedicated
        /// file name. An empty hex value counts as missing.
        /// </summary>
        public string ApplicationIdentifier
        {
            get
            {
                var appIdentifier = GetHexEmvTagOrNull(EmvTag.ApplicationIdentifierCard);
                if (!string.IsNullOrEmpty(appIdentifier))
                {
                    return appIdentifier;
                }

                appIdentifier = GetHexEmvTagOrNull(EmvTag.ApplicationIdentifierTerminal);
                if (!string.IsNullOrEmpty(appIdentifier))
                {
                    return appIdentifier;
                }

                return GetHexEmvTagOrNull(EmvTag.DedicatedFileName);
            }
        }

        public string ApplicationLabel
        {
            get { return GetUtf8EmvTagOrNull(EmvTag.ApplicationLabel); }
        }

        public string ApplicationPreferredName
        {
            get { return GetUtf8EmvTagOrNull(EmvTag.ApplicationPreferredName); }
        }

        public string ApplicationTransactionCounter
        {
            get { return GetHexEmvTagOrNull(EmvTag.ApplicationTransactionCounter); }
        }

        /// <summary>
        /// Falls back to the extended name only when the first lookup returns null. A non-null
        /// empty string is returned as it is.
        /// </summary>
        public string CardholderName
        {
            get
            {
                return GetUtf8EmvTagOrNull(EmvTag.CardholderName)
                ?? GetUtf8EmvTagOrNull(EmvTag.CardholderNameExtended);
            }
        }

        public TlvCollection Tags { get; set; }

        public string Track2Equivalent
        {
            get
            {
                return Tags == null || !Tags.ContainsKey(EmvTag.Track2EquivalentData) ?
                    null :
                    ConvertIccTrack2EquivalentData(Tags[EmvTag.Track2EquivalentData]);
            }
        }

        public static string ConvertIccAccountNumber(byte[] iccAccountNumber)
        {
            return ConvertIccAccountNumber(iccAccountNumber.ToHexString());
        }

        /// <summary>
        /// Null, empty or whitespace input is returned unchanged. Otherwise trailing F or f pad
        /// digits are removed, so "1234FF" gives "1234".
        /// </summary>
        public static string ConvertIccAccountNumber(string iccAccountNumber)
        {
            return string.IsNullOrWhiteSpace(iccAccountNumber)
                ? iccAccountNumber
                : iccAccountNumber.TrimEnd('F', 'f');
        }

        public static string ConvertIccTrack2EquivalentData(byte[] iccTrack2Equivalent)
        {
            return ConvertIccTrack2EquivalentData(iccTrack2Equivalent.ToHexString());
        }

        /// <summary>
        /// Trims trailing F padding, then replaces only the first D or d with "=". For example,
        /// "1234D2512101F" gives "1234=2512101". Null, empty or whitespace input comes back
        /// unchanged.
        /// </summary>
        public static string ConvertIccTrack2EquivalentData(string iccTrack2Equivalent)
        {
            if (string.IsNullOrWhiteSpace(iccTrack2Equivalent))
            {
                return iccTrack2Equivalent;
            }

            var parsed = iccTrack2Equivalent.TrimEnd('F', 'f');
            var delim = parsed.IndexOfAny(new[] { 'D', 'd' });
            if (delim >= 0)
            {
                parsed = parsed.Substring(0, delim) + "=" + parsed.Substring(delim + 1);
            }

            return parsed;
        }

        /// <summary>
        /// Both helpers return null when Tags is null or lacks the tag. ContainsKey and the indexer
        /// each scan the list, so a lookup walks it twice.
        /// </summary>
        public string GetHexEmvTagOrNull(EmvTag tag)
        {
            return Tags != null && Tags.ContainsKey(tag) ? Tags[tag].ToHexString() : null;
        }

        public string GetUtf8EmvTagOrNull(EmvTag tag)
        {
            return Tags != null && Tags.ContainsKey(tag) ? Tags[tag].ToUtf8String() : null;
        }
    }
}
