using System;
using System.Collections.Generic;
using System.Linq;
using TriPos.Shared.Common;
using TriPos.Shared.Logging;

namespace TriPos.Shared.Utilities
{
    public class EmvUtility
    {
        /// <summary>
        /// Matched as prefixes of the card AID, so longer AIDs that begin with one of these also
        /// count as debit.
        /// </summary>
        private static readonly string[] GlobalDebitAids = { "A0000000043060", "A0000000033010", "A000000333010101", "A00000002501" };
        private static readonly string[] CommonUsDebitAids = { "A0000001524010", "A0000000042203", "A0000000980840", "A00000002504" };
        private static readonly string[] CadDebitAids = { "A0000002771010" };

        private const string DinersDiscoverCommonUsDebitAid = "A0000001524010";
        private const string MasterCardMaestroCommonUsDebitAid = "A0000000042203";
        private const string VisaCommonUsDebitAid = "A0000000980840";
        private const string InternationalMaestro = "A0000000043060";
        private const string VisaInterlink = "A0000000033010";
        private const string DiscoverCreditAid = "A0000001523010";
        private const string InteracCadDebitAid = "A0000002771010";
        private const string UnionPayDebitAid = "A000000333010101";
        private const string WEXAid = "A0000007681010";
        private const string AmexCommonUsDebitAid = "A00000002504";
        private const string AmexDebitAid = "A00000002501";

        // Reference RIDs (first 5 bytes of AIDs)
        private static readonly string[] VisaRids = { "A000000003", "A000000098" };
        private static readonly string[] MasterCardRids = { "A000000004" };
        private static readonly string[] AmericanExpressRids = { "A000000025" };
        /// <summary>
        /// The first RID appears twice; a repeat has no effect on prefix matching.
        /// </summary>
        private static readonly string[] DiscoverRids = { "A000000152", "A000000324", "A000000152" };
        private static readonly string[] InteracRids = { "A000000277" };
        private static readonly string[] WEXRids = { "A000000768" };
        /// <summary>
        /// Order matters only if two brands share a prefix, since GetBrandForAid takes the first
        /// match; an AID matching no RID maps to the default value, Unknown.
        /// </summary>
        private static readonly Dictionary<EmvBrand, string[]> EmvBrandRids = new Dictionary<EmvBrand, string[]>
        {
            { EmvBrand.Visa, VisaRids },
            { EmvBrand.MasterCard, MasterCardRids },
            { EmvBrand.AmericanExpress, AmericanExpressRids },
            { EmvBrand.Discover, DiscoverRids },
            { EmvBrand.Interac, InteracRids },
            { EmvBrand.WEX, WEXRids },
        };

        public enum EmvBrand
        {
            Unknown,
            Visa,
            MasterCard,
            AmericanExpress,
            Discover,
            Interac,
            WEX,
        }

        /// <summary>
        /// Retrieve OfflineProcessingResult enumeration value from given TerminalVerificationResult tag
        /// </summary>
        /// <param name="tags">TLV collection</param>
        /// <returns>OfflineProcessingResult</returns>
        public static OfflineProcessingResult CheckOfflineResult(TlvCollection tags)
        {
            var message = string.Empty;
            // Every missing, empty or unreadable input falls back to going online rather than
            // deciding offline.
            if (tags == null)
            {
                Log.Warn("Offline processing result tags is null");
                return OfflineProcessingResult.ContinueOnline;
            }
            if (tags.Count == 0)
            {
                Log.Warn("Offline processing result tags is empty");
                return OfflineProcessingResult.ContinueOnline;
            }
            if (!tags.ContainsKey(EmvTag.CryptogramInformationData))
            {
                Log.Warn("Offline processing result tags does not contain cryptogram information data");
                return OfflineProcessingResult.ContinueOnline;
            }

            // CID is bits 7-6 of the CID tag data.
            byte[] dataCid = tags[EmvTag.CryptogramInformationData];
            if (dataCid.Length < 1)
            {
                Log.Warn("Offline processing result cryptogram information data is empty");
                Log.Certification("Offline processing result cryptogram information data is empty");
                return OfflineProcessingResult.ContinueOnline;
            }
            // Only the top two bits are kept, e.g. 0x80 | 0x01 gives 0x80 (ARQC); the one
            // remaining value 0xC0 reaches the default below.
            int cryptogramInformationData = (dataCid[0] & 0xC0);
            switch (cryptogramInformationData)
            {
                case 0x00:
                    message = string.Format("CID: AAC ({0:X2}) [Declined offline]", cryptogramInformationData);
                    Log.Trace(message);
                    Log.Certification(message);
                    return OfflineProcessingResult.DeclinedOffline;
                case 0x40:
                    message = string.Format("CID: TC ({0:X2}) [Approved offline]", cryptogramInformationData);
                    Log.Trace(message);
                    Log.Certification(message);
                    return OfflineProcessingResult.ApprovedOffline;
                case 0x80:
                    message = string.Format("CID: ARQC ({0:X2}) [Continue online]", cryptogramInformationData);
                    Log.Trace(message);
                    Log.Certification(message);
                    return OfflineProcessingResult.ContinueOnline;
            }
            message = string.Format("CID: ? ({0:X2}) [Unknown value, defaulting to 'continue online']", cryptogramInformationData);
            Log.Trace(message);
            Log.Certification(message);

            return OfflineProcessingResult.ContinueOnline;
        }

        /// <summary>
        /// Retrieve CvmPerformed enumeration value
        /// </summary>
        /// <param name="tags">TLV container</param>
        /// <param name="pinVerified">true if offline PIN verified, false if not or cannot determine</param>
        /// <param name="pinRequired">not used</param>
        /// <returns>CVM Performed</returns>
        public static CvmPerformed GetCvmPerformed(TlvCollection tags, out bool pinVerified, bool pinRequired = false)
        {
            // The caller's pinRequired value is ignored here; it is only an output of the overload
            // it calls, which runs as not contactless.
            return GetCvmPerformed(tags, out pinVerified, out pinRequired);

        }
        /// <summary>
        /// Retrieve CvmPerformed enumeration value
        /// </summary>
        /// <param name="tags">TLV container</param>
        /// <param name="pinVerified">true if offline PIN verified, false if not or cannot determine</param>
        /// <param name="pinRequired">true if an online PIN is required for a contactless transaction</param>
        /// <param name="isEMVContactless">true if the request is emv Contactless </param>
        /// <returns>CVM Performed</returns>
        public static CvmPerformed GetCvmPerformed(TlvCollection tags, out bool pinVerified, out bool pinRequired, bool isEMVContactless = false)
        {
            // Outputs are reset first so every early return reports no PIN and no CVM.
            pinVerified = false;
            pinRequired = false;
            CvmPerformed cvmPerformed = CvmPerformed.None;
            // You can either determine the CVM performed from the CVMResults tag (x9F34), or the
            // Ingenico-specific SignatureRequired tag (xDF25). Ingenico's tag does not have as much
            // flexibility as the EMV tag, since Ingenico only has constants of "Yes" and "No".

            if (tags != null && tags.ContainsKey(EmvTag.CardholderVerificationMethodResults))
            {
                var cvmData = tags[EmvTag.CardholderVerificationMethodResults];
                // The first and third bytes are both read, so results shorter than three bytes
                // give None.
                if (cvmData.Length < 3)
                {
                    return cvmPerformed;
                }

                // The low six bits of the first byte are the method code; the top two bits are
                // dropped before matching.
                var cvmResultsTag = (byte)(cvmData[0] & 0x3F);
                var cvmConditionCodeTag = cvmData[2];

                switch (cvmResultsTag)
                {
                    // CVM list not found
                    case 0x31:
                        Log.Debug($"CVM: none ({cvmResultsTag:X2})");
                        cvmPerformed = CvmPerformed.None;
                        break;
                    // Signature
                    case 0x1E:
                        Log.Debug($"CVM: signature ({cvmResultsTag:X2})");
                        cvmPerformed = CvmPerformed.Signature;
                        break;
                    // Plain text offline PIN
                    case 0x01:
                        Log.Debug($"CVM: plain text offline PIN ({cvmResultsTag:X2})");
                        // PIN counts as verified only when the third byte is 0x02.
                        pinVerified = cvmConditionCodeTag == 0x02;
                        if (pinVerified)
                        {
                            cvmPerformed = CvmPerformed.OfflinePin;
                        }
                        break;
                    // Plain text offline PIN + signature
                    case 0x03:
                        Log.Debug($"CVM: plain text offline PIN and signature ({cvmResultsTag:X2})");
                        // For PIN with signature, any third byte except 0x01 counts as verified,
                        // and Signature is set either way.
                        pinVerified = cvmConditionCodeTag != 0x01;
                        if (pinVerified)
                        {
                            cvmPerformed = CvmPerformed.OfflinePin;
                        }
                        cvmPerformed |= CvmPerformed.Signature;
                        break;
                    // Enciphered online PIN
                    case 0x02:
                        Log.Debug($"CVM: enciphered online PIN ({cvmResultsTag:X2})");
                        // Both branches mark the PIN as verified; only contactless also sets
                        // pinRequired.
                        if (isEMVContactless)
                        {
                            pinRequired = true;
                            cvmPerformed = CvmPerformed.OnlinePin;
                            pinVerified = true;
                        }
                        else
                        {
                            cvmPerformed = CvmPerformed.OnlinePin;
                            pinVerified = true;
                        }
                        break;
                    // Enciphered offline PIN
                    case 0x04:
                        Log.Debug($"CVM: enciphered offline PIN ({cvmResultsTag:X2})");
                        pinVerified = cvmConditionCodeTag == 0x02;
                        if (pinVerified)
                        {
                            cvmPerformed = CvmPerformed.OfflinePin;
                        }
                        break;
                    // Enciphered offline PIN + signature
                    case 0x05:
                        Log.Debug($"CVM: enciphered offline PIN and signature ({cvmResultsTag:X2})");
                        pinVerified = cvmConditionCodeTag != 0x01;
                        if (pinVerified)
                        {
                            cvmPerformed = CvmPerformed.OfflinePin;
                        }
                        cvmPerformed |= CvmPerformed.Signature;
                        break;
                    default:
                        Log.Warn($"CVM: UNKNOWN ({cvmResultsTag:X2})");
                        break;
                }
            }
            else
            {
                // Used only when the standard CVM results tag is absent.
                if (tags != null && tags.ContainsKey(EmvTag.IngenicoSignatureRequiredTag))
                {
                    // The tag bytes are compared as hex text, so a single byte 0x31 means
                    // signature.
                    if (BitConverter.ToString(tags[EmvTag.IngenicoSignatureRequiredTag]).Replace("-", "") == "31")
                    {
                        // Writes a synthetic CVM results value into the caller's collection so
                        // later readers see a signature CVM.
                        tags.Add(EmvTag.CardholderVerificationMethodResults, new byte[] { 0x1E, 0x00, 0x00 });
                        Log.Debug($"CVM: signature ({0x1E:X2})");
                        cvmPerformed = CvmPerformed.Signature;
                    }
                    return cvmPerformed;
                }

            }

            return cvmPerformed;
        }
        /// <summary>
        /// Determines whether an ICC (chip & pin) card is a Global or Common U.S. debit card.
        /// </summary>
        /// <param name="contactIccCardData">ICC card data</param>
        /// <returns>true if Global or Common U.S. debit card</returns>
        public static bool IsIccCardDebit(ContactIccCardData contactIccCardData)
        {
            // Throws if the card data is null; a null or blank AID is not debit.
            return IsCommonUsDebitAid(contactIccCardData.ApplicationIdentifier) || IsGlobalDebitAid(contactIccCardData.ApplicationIdentifier) || IsCadDebitAid(contactIccCardData.ApplicationIdentifier);
        }

        /// <summary>
        /// Determines whether an ICC (chip & tap) card is a Global or Common U.S. debit card.
        /// </summary>
        /// <param name="contactlessIccCardData">ICC card data</param>
        /// <returns>true if Global or Common U.S. debit card</returns>
        public static bool IsIccCardDebit(ContactlessIccCardData contactlessIccCardData)
        {
            return IsCommonUsDebitAid(contactlessIccCardData.ApplicationIdentifier) || IsGlobalDebitAid(contactlessIccCardData.ApplicationIdentifier) || IsCadDebitAid(contactlessIccCardData.ApplicationIdentifier);
        }

        /// <summary>
        /// Determines whether the passed in Application Identifier is a debit AID.
        /// </summary>
        /// <param name="aid">Application Identifier</param>
        /// <returns>true if Application Identifier is via list</returns>
        public static bool IsDebitAid(string aid)
        {
            return IsGlobalDebitAid(aid) || IsCommonUsDebitAid(aid) || IsCadDebitAid(aid);
        }

        /// <summary>
        /// Determines whether the passed in Application Identifier is a Global Debit AID.
        /// </summary>
        /// <param name="aid">Application Identifier</param>
        /// <returns>true if Global Debit AID</returns>
        public static bool IsGlobalDebitAid(string aid)
        {
            return !string.IsNullOrWhiteSpace(aid) && GlobalDebitAids.Any(aid.StartsWith);
        }

        /// <summary>
        /// Determines whether the passed in Application Identifier is a Common U.S. Debit AID.
        /// </summary>
        /// <param name="aid">Application Identifier</param>
        /// <returns>true if Common U.S. Debit AID</returns>
        public static bool IsCommonUsDebitAid(string aid)
        {
            return !string.IsNullOrWhiteSpace(aid) && CommonUsDebitAids.Any(aid.StartsWith);
        }

        /// <summary>
        /// Determines whether the passed in Application Identifier is a CAD Debit AID.
        /// </summary>
        /// <param name="aid">Application Identifier</param>
        /// <returns>true if CAD Debit AID</returns>
        public static bool IsCadDebitAid(string aid)
        {
            return !string.IsNullOrWhiteSpace(aid) && CadDebitAids.Any(aid.StartsWith);
        }

        /// <summary>
        /// Determines whether the passed in Application Identifier is an Interac Debit AID.
        /// </summary>
        /// <param name="aid">Application Identifier</param>
        /// <returns>true if Interac Debit AID</returns>
        public static bool IsInteracAid(string aid)
        {
            return !string.IsNullOrWhiteSpace(aid) && aid.StartsWith(InteracCadDebitAid);
        }

        /// <summary>
        /// Determines whether cashback is allowed based on card AID
        /// </summary>
        /// <param name="aid">Application Identifier</param>
        /// <returns>true if AID passed as parameter is a Discover</returns>
        public static bool IsCashbackAllowedOnCreditAid(string aid)
        {
            // Exact match, so a longer AID that starts with the Discover credit AID is not
            // accepted.
            return aid == DiscoverCreditAid;
        }

        /// <summary>
        /// Get EMV brand type for an AID
        /// </summary>
        /// <param name="aid">Application Identifier</param>
        /// <returns>EmvBrand</returns>
        public static EmvBrand GetBrandForAid(string aid)
        {
            if (string.IsNullOrEmpty(aid))
            {
                return EmvBrand.Unknown;
            }
            // Prefix match on the RID; if no brand matches, FirstOrDefault returns the default
            // value, Unknown.
            return EmvBrandRids.Where(emvBrandRids => emvBrandRids.Value.Any(aid.StartsWith)).Select(emvBrandRids => emvBrandRids.Key).FirstOrDefault();
        }


        /// <summary>
        /// Positions are 1-based: byte 1 is the first byte and bit 1 the least significant, e.g.
        /// (value, 2, 8) reads the top bit of the second byte. Out-of-range positions give an empty
        /// string.
        /// </summary>
        public static string GetEmvTagBit(byte[] emvTagValue, int bytePosition, int bitPosition)
        {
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
        /// <summary>
        /// bitNumber is 0-based from the least significant bit.
        /// </summary>
        public static string GetBit(byte b, int bitNumber)
        {
            if ((b & (1 << bitNumber)) == 0)
            {
                return "0";
            }

            return "1";
        }
        /// <summary>
        /// Determines whether is master card,maestro debit aid or not based on AID Not Aidtype
        /// </summary>
        /// <param name="cardData"></param>
        /// <returns> true if MasterCardMaestored debit aid </returns>
        /// <remarks>Added for PA-DSS Encrypted paymentManager Requirements </remarks>
        public static bool IsAidMasterCardMaestroDebitAid(CardData cardData)
        {
            if (cardData == null)
            {
                return false;
            }
            var applicationIdentifier = string.Empty;
            // Only the two encrypted ICC types carry an AID; any other card type is treated as
            // having none and returns false.
            if (cardData is EncryptedContactIccCardData)
            {
                applicationIdentifier = ((EncryptedContactIccCardData)cardData).ApplicationIdentifier;
            }

            if (cardData is EncryptedContactlessIccCardData)
            {
                applicationIdentifier = ((EncryptedContactlessIccCardData)cardData).ApplicationIdentifier;
            }

            if (string.IsNullOrEmpty(applicationIdentifier) || applicationIdentifier.Length < MasterCardMaestroCommonUsDebitAid.Length)
            {
                return false;
            }

            // Compares only the first 14 characters, which is also the length of the international
            // Maestro AID.
            var aid = applicationIdentifier.Substring(0, MasterCardMaestroCommonUsDebitAid.Length);
            return aid.Equals(MasterCardMaestroCommonUsDebitAid) || aid.Equals(InternationalMaestro);
        }
    }
}
