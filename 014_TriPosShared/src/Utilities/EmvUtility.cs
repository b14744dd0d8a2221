using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using TriPos.Shared.Common;
using TriPos.Shared.Logging;

namespace TriPos.Shared.Utilities
{
    /// <summary>
    /// Static class containing Utility methods for working with EMV card data.  Provides methods to check
    /// if an Application Identifier is Global or Common US Debit and if a chip card is a debit card.
    /// </summary>
    public class EmvUtility
    {
        private const string DinersDiscoverCommonUsDebitAid = "A0000001524010";
        private const string MasterCardMaestroCommonUsDebitAid = "A0000000042203";
        private const string VisaCommonUsDebitAid = "A0000000980840";
        private const string InternationalMaestro = "A0000000043060";
        private const string VisaInterlink = "A0000000033010";
        private const string DiscoverCreditAid = "A0000001523010";

        /// <summary>
        /// Evaluates the offline result status byte as provided by the chip card.
        /// </summary>
        /// <param name="tags">Tag collection from chip card.</param>
        /// <returns>Offline processing result.</returns>
        public static OfflineProcessingResult CheckOfflineResult(TlvCollection tags)
        {
            string result = string.Empty;

            if (tags == null)
            {
                Log.Warn("Offline processing result tags is null");
            }
            else if (tags.Count == 0)
            {
                Log.Warn("Offline processing result tags is empty");
            }
            else if (!tags.ContainsKey(EmvTag.CryptogramInformationData))
            {
                Log.Warn("Offline processing result tags does not contain cryptogram information data");
            }
            else
            {
                byte[] value = tags[EmvTag.CryptogramInformationData];

                if (value.Length < 1)
                {
                    Log.Warn("Offline processing result cryptogram information data is empty");
                    Log.Certification("Offline processing result cryptogram information data is empty");
                }
                else
                {
                    // Only the top two bits of the first CID byte decide the result: 00 is AAC, 01
                    // is TC, 10 is ARQC. The value 11 goes to the default branch.
                    int resultCode = value[0] & 0xc0; // 1100 0000

                    switch (resultCode)
                    {
                        case 0x00: // 0000 0000
                            result = string.Format("CID: AAC ({0:X2}) [Declined offline]", resultCode);
                            Log.Trace(result);
                            Log.Certification(result);
                            return OfflineProcessingResult.DeclinedOffline;
                        case 0x40:  // 0100 0000
                            result = string.Format("CID: TC ({0:X2}) [Approved offline]", resultCode);
                            Log.Trace(result);
                            Log.Certification(result);
                            return OfflineProcessingResult.ApprovedOffline;
                        case 0x80: // 1000 0000
                            result = string.Format("CID: ARQC ({0:X2}) [Continue online]", resultCode);
                            Log.Trace(result);
                            Log.Certification(result);
                            break;
                        default:
                            result = string.Format("CID: ? ({0:X2}) [Unknown value, defaulting to 'continue online']", resultCode);
                            Log.Trace(result);
                            Log.Certification(result);
                            break;
                    }
                }
            }

            return OfflineProcessingResult.ContinueOnline;
        }

        /// <summary>
        /// Parses the CVM results tag and returns a bit flag specifying the CVM used during the 
        /// card processing.
        /// </summary>
        /// <param name="tags">Collection of tags.</param>
        /// <param name="pinVerified">
        ///   Offline PIN verification was successfully performed by the chip 
        ///   card (or) Online PIN verification was successfully performed by 
        ///   online request.
        /// </param>
        /// <param name="pinRequired">
        ///   Offline PIN is required or Online PIN is required online request.
        /// </param>
        /// <returns>Cardholder verification method performed on the chip.</returns>
        public static CvmPerformed GetCvmPerformed(TlvCollection tags, out bool pinVerified, bool pinRequired = false)
        {
            return GetCvmPerformed(tags, out pinVerified, out pinRequired, false);
        }
        
        /// <summary>
        /// Both out flags are reset first, so callers always get defined values even when the tags
        /// are missing or too short.
        /// </summary>
        public static CvmPerformed GetCvmPerformed(TlvCollection tags, out bool pinVerified, out bool pinRequired,
            bool isEMVContactless = false)
        {
            pinVerified = false;
            pinRequired = false;

            CvmPerformed performed = CvmPerformed.None;

            if (tags == null || !tags.ContainsKey(EmvTag.CardholderVerificationMethodResults))
            {
                // With no CVM Results tag, a value of 0x31 in the Ingenico signature tag counts as
                // signature. A synthetic CVM Results entry is then added to the caller's
                // collection, so a second call on the same tags takes the normal path.
                if (tags != null && tags.ContainsKey(EmvTag.IngenicoSignatureRequiredTag))
                {
                    string hexValue = BitConverter.ToString(tags[EmvTag.IngenicoSignatureRequiredTag]).Replace("-", "");
                    if (hexValue == "31")
                    {
                        // The first byte is decimal 30, the same code as 'case 30' below, so later
                        // parsing reads it as signature.
                        tags.Add(EmvTag.CardholderVerificationMethodResults, new byte[] { 30, 0, 0 });
                        Log.Debug(String.Format("CVM: signature ({0:X2})", 30));
                        performed = CvmPerformed.Signature;
                    }

                    return performed;
                }

                return performed;
            }

            byte[] value = tags[EmvTag.CardholderVerificationMethodResults];


            // The method reads bytes 0 and 2, so values shorter than 3 bytes give None with both
            // flags false.
            if (value.Length < 3) return performed;

            // The top two bits hold flags and are masked off; the low six bits are the method
            // code, for example 0x5E gives 30 (signature).
            byte cvm = (byte) (value[0] & 0x3F);
            byte condition = value[2];

            switch (cvm)
            {
                // Condition Code 1 - PIN Successful 2 - PIN Unsuccessful
                case 1:
                    Log.Debug(string.Format("CVM: plain text offline PIN ({0:X2})", cvm));
                    // Only a condition byte of 0x02 counts as verified for PIN-only methods. For
                    // the PIN-and-signature methods (3 and 5), any value other than 0x01 counts as
                    // verified.
                    pinVerified = condition == 0x02;
                    if (pinVerified)
                    {
                        performed = CvmPerformed.OfflinePin;
                    }
                    break;
                case 2:
                    Log.Debug(String.Format("CVM: enciphered online PIN ({0:X2})", cvm));
                    // Both branches mark online PIN as performed and verified; only contactless
                    // also sets pinRequired.
                    if (isEMVContactless)
                    {
                        pinRequired = true;
                        performed = CvmPerformed.OnlinePin;
                        pinVerified = true;
                    }
                    else
                    {
                        performed = CvmPerformed.OnlinePin;
                        pinVerified = true;
                    }
                    break;
                case 3:
                    Log.Debug(String.Format("CVM: plain text offline PIN and signature ({0:X2})", cvm));
                    pinVerified = condition != 0x01;
                    if (pinVerified)
                    {
                        performed = CvmPerformed.OfflinePin;
                    }
                    // Signature is added to the flags even when the PIN part failed.
                    performed |= CvmPerformed.Signature;
                    break;
                case 4:
                    Log.Debug(String.Format("CVM: enciphered offline PIN ({0:X2})", cvm));
                    pinVerified = condition == 0x02;
                    if (pinVerified)
                    {
                        performed = CvmPerformed.OfflinePin;
                    }
                    break;
                case 5:
                    Log.Debug(String.Format("CVM: enciphered offline PIN and signature ({0:X2})", cvm));
                    pinVerified = condition != 0x01;
                    if (pinVerified)
                    {
                        performed = CvmPerformed.OfflinePin;
                    }
                    performed |= CvmPerformed.Signature;
                    break;
                case 30:
                    Log.Debug(String.Format("CVM: signature ({0:X2})", cvm));
                    performed = CvmPerformed.Signature;
                    break;
                case 31:
                    Log.Debug(String.Format("CVM: none ({0:X2})", cvm));
                    performed = CvmPerformed.None;
                    break;
                default:
                    Log.Warn(String.Format("CVM: UNKNOWN ({0:X2})", cvm));
                    break;
            }

            return performed;
        }

        /// <summary>
        /// Application transaction will be a debit transaction if the Application Identifier is a Global Debit AID or a Common US Debit AID.
        /// </summary>
        /// <param name="contactIccCardData"><see cref="ContactIccCardData"/> object to check for debit.</param>
        /// <returns>True if the card is a debit card; otherwise, false.</returns>
        public static bool IsIccCardDebit(ContactIccCardData contactIccCardData)
        {
            return IsCommonUsDebitAid(contactIccCardData.ApplicationIdentifier) || IsGlobalDebitAid(contactIccCardData.ApplicationIdentifier);
        }

        /// <summary>
        /// Application transaction will be a debit transaction if the Application Identifier is a Global Debit AID or a Common US Debit AID.
        /// </summary>
        /// <param name="contactlessIccCardData"><see cref="ContactlessIccCardData"/> object to check for debit.</param>
        /// <returns>True if the card is a debit card; otherwise, false.</returns>
        public static bool IsIccCardDebit(ContactlessIccCardData contactlessIccCardData)
        {
            return IsCommonUsDebitAid(contactlessIccCardData.ApplicationIdentifier) || IsGlobalDebitAid(contactlessIccCardData.ApplicationIdentifier);
        }

        /// <summary>
        /// Checks if the <paramref name="aid"/> is a common US debit or global debit AID used by
        /// debit card applications.
        /// </summary>
        /// <param name="aid">Application Identifier string.</param>
        /// <returns>True if the AID is valid debit AID; otherwise, false.</returns>
        public static bool IsDebitAid(string aid)
        {
            return IsGlobalDebitAid(aid) ||
                IsCommonUsDebitAid(aid);
        }

        /// <summary>
        /// Checks if the <paramref name="aid"/> is a global debit AID used by
        /// debit card applications.
        /// </summary>
        /// <param name="aid">Application Identifier string.</param>
        /// <returns>True if the AID is valid debit AID; otherwise, false.</returns>
        public static bool IsGlobalDebitAid(string aid)
        {
            // Prefix match, so longer AIDs that start with a listed AID also count. Null or blank
            // input gives false.
            return !string.IsNullOrWhiteSpace(aid) &&
                GlobalDebitAids.Any(aid.StartsWith);
        }

        /// <summary>
        /// Checks if the <paramref name="aid"/> is a common US debit AID used by
        /// debit card applications.
        /// </summary>
        /// <param name="aid">Application Identifier string.</param>
        /// <returns>True if the AID is valid debit AID; otherwise, false.</returns>
        public static bool IsCommonUsDebitAid(string aid)
        {
            return !string.IsNullOrWhiteSpace(aid) &&
                CommonUsDebitAids.Any(aid.StartsWith);
        }

        /// <summary>
        /// Exact match only; an AID with a suffix after the Discover credit AID returns false.
        /// </summary>
        public static bool IsCashbackAllowedOnCreditAid(string aid)
        {
            if (aid == DiscoverCreditAid)
            {
                return true;
            }

            return false;
        }

        public static EmvBrand GetBrandForAid(string aid)
        {
            if (string.IsNullOrEmpty(aid))
            {
                return EmvBrand.Unknown;
            }

            // First brand whose RID list is a prefix of the AID; no match yields
            // default(EmvBrand), which is Unknown.
            var getBrand =EmvBrandRids
                .Where(emvBrandRids => emvBrandRids.Value.Any(aid.StartsWith))
                .Select(emvBrandRids => emvBrandRids.Key)
                .FirstOrDefault();
            return getBrand;
        }

        /// <summary>
        /// Positions are 1-based, with bit 1 as the least significant bit. Out-of-range positions
        /// give an empty string rather than "0" or "1".
        /// </summary>
        public static string GetEmvTagBit(byte[] emvTagValue, int bytePosition, int bitPosition)
        {
            // Example: byte 2, bit 8 reads emvTagValue[1] & 0x80.
            bytePosition--;
            bitPosition--;

            if (bytePosition < 0 || bytePosition > emvTagValue.Length - 1)
            {
                return string.Empty;
            }

            if (bitPosition < 0 || bitPosition > 7)
            {
                return string.Empty;
            }

            return GetBit(emvTagValue[bytePosition], bitPosition);
        }

        public static string GetBit(byte b, int bitNumber)
        {
            return (b & (1 << bitNumber)) == 0 ? "0" : "1";
        }

        /// <summary>
        ///  Whether the AID of a chip card is a MasterCard Maestro common US debit AID or an International Maestro AID.
        /// </summary>
        /// <param name="cardData"></param>
        /// <returns></returns>
        public static bool IsAidMasterCardMaestroDebitAid(CardData cardData)
        {
            if (cardData == null)
            {
                return false;
            }

            var aid = string.Empty;

            // Only encrypted contact and contactless chip data carry an AID here; other card types
            // keep the empty string and return false.
            if (cardData is EncryptedContactIccCardData)
            {
                aid = ((EncryptedContactIccCardData) cardData).ApplicationIdentifier;
            }

            if (cardData is EncryptedContactlessIccCardData)
            {
                aid = ((EncryptedContactlessIccCardData) cardData).ApplicationIdentifier;
            }

            if (aid == null || aid.Length < MasterCardMaestroCommonUsDebitAid.Length)
            {
                return false;
            }

            // Compares the first 14 characters against both Maestro AIDs; this works because both
            // constants have the same length.
            var maestroAid = aid.Substring(0, MasterCardMaestroCommonUsDebitAid.Length);

            if (maestroAid.Equals(MasterCardMaestroCommonUsDebitAid) || maestroAid.Equals(InternationalMaestro))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        #region [AIDs and RIDs]

        // Rids are first 5 bytes of AIDs: http://emvlab.org/emvtags/search/a/aid/

        private static readonly string[] GlobalDebitAids =
        {
            InternationalMaestro,
            VisaInterlink
        };

        private static readonly string[] CommonUsDebitAids =
        {
            DinersDiscoverCommonUsDebitAid,
            MasterCardMaestroCommonUsDebitAid,
            VisaCommonUsDebitAid
        };

        private static readonly string[] VisaRids =
        {
            "A000000003", // VISA Classic
            "A000000098", // VISA Debit
        };

        private static readonly string[] MasterCardRids =
        {
            "A000000004", // MAESTRO International MasterCard
        };

        private static readonly string[] AmericanExpressRids =
        {
            "A000000025", // AMEX
        };

        private static readonly string[] DiscoverRids =
        {
            "A000000152", // discover
            "A000000324",
            "A000000152",
        };

        /// <summary>
        /// Lookup order follows this initializer, and the RID prefixes do not overlap, so each AID
        /// maps to at most one brand.
        /// </summary>
        private static readonly Dictionary<EmvBrand, string[]> EmvBrandRids = new Dictionary<EmvBrand, string[]>
        {
            {EmvBrand.Visa, VisaRids}, {EmvBrand.MasterCard, MasterCardRids}, {EmvBrand.AmericanExpress, AmericanExpressRids},
            {EmvBrand.Discover, DiscoverRids},
        };

        public enum EmvBrand
        {
            [EnumDescription("UNKNOWN", "Unknown")]
            Unknown,

            [EnumDescription("VS", "Visa")]
            Visa,

            [EnumDescription("MC", "Master Card")]
            MasterCard,

            [EnumDescription("AX", "American Express")]
            AmericanExpress,

            [EnumDescription("DS", "Discover")]
            Discover
        }
        #endregion
    }
}
