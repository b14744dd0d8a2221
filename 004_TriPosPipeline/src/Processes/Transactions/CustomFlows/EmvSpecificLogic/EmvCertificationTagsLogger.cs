/*
 * Writes selected EMV tag values and single bits from ICC card data to both the trace log and the
 * certification log. LogEmvTagsForCertification is the entry point; it wraps the work so that any
 * exception is logged instead of propagating. The work picks the contact or contactless card data
 * and stops with a logged error if neither applies or its Tags is null. It then logs each whole
 * tag from TagsToLogForCertification, followed by each bit listed in BitsToLogForCertification,
 * writing MISSING for any absent tag.
 */
using System;
using System.Collections.Generic;
using TriPos.Shared.Common;
using TriPos.Shared.Extensions;
using TriPos.Shared.Logging;
using TriPos.Shared.Utilities;

namespace TriPos.Pipeline.Processes.Transactions.CustomFlows.EmvSpecificLogic
{
    public class EmvCertificationTagsLogger
    {
        /// <summary>
        /// Logged in full, in this order, by both whole-tag overloads.
        /// </summary>
        public static readonly EmvTag[] TagsToLogForCertification = new[]
        {
            EmvTag.CardRiskManagementDataObjectList1, EmvTag.CardRiskManagementDataObjectList2, EmvTag.CardholderVerificationMethodList,
            EmvTag.CertificationAuthorityPublicKeyIndexCard, EmvTag.IssuerApplicationData, EmvTag.TerminalVerificationResults,
            EmvTag.TransactionStatusInformation
        };

        /// <summary>
        /// BytePosition and BitPosition are 1-based, and bit 8 is the most significant bit of its
        /// byte, as GetEmvTagBit shows. The three CVR entries read byte 5 of IssuerApplicationData,
        /// although their messages label it CVR byte 2.
        /// </summary>
        private static readonly List<EmvBitToLog> BitsToLogForCertification = new List<EmvBitToLog>
        {
            new EmvBitToLog {Message = "TSI Byte 1 Bit 8", Tag = EmvTag.TransactionStatusInformation, BytePosition = 1, BitPosition = 8},
            new EmvBitToLog {Message = "TVR Byte 1 Bit 8", Tag = EmvTag.TerminalVerificationResults, BytePosition = 1, BitPosition = 8},
            new EmvBitToLog {Message = "TVR Byte 1 Bit 7", Tag = EmvTag.TerminalVerificationResults, BytePosition = 1, BitPosition = 7},
            new EmvBitToLog {Message = "TVR Byte 4 Bit 8", Tag = EmvTag.TerminalVerificationResults, BytePosition = 4, BitPosition = 8},

            new EmvBitToLog {Message = "CVR Byte 2 bit 4", Tag = EmvTag.IssuerApplicationData, BytePosition = 5, BitPosition = 4},
            new EmvBitToLog {Message = "CVR Byte 2 bit 3 (Offline PIN Verification performed)", Tag = EmvTag.IssuerApplicationData, BytePosition = 5, BitPosition = 3},
            new EmvBitToLog {Message = "CVR Byte 2 bit 2 (Offline PIN Verification did not fail)", Tag = EmvTag.IssuerApplicationData, BytePosition = 5, BitPosition = 2}
        };

        private struct EmvBitToLog
        {
            public string Message;
            public EmvTag Tag;
            public int BytePosition;
            public int BitPosition;
        }

        /// <summary>
        /// Never lets an exception escape: anything thrown while logging is caught and written to
        /// the error and certification logs with only its message, so a failure here does not reach
        /// the caller.
        /// </summary>
        public static void LogEmvTagsForCertification(CardData cardData)
        {
            try
            {
                DoLogEmvTagsForCertification(cardData);
            }
            catch (Exception exception)
            {
                var error = "Exception thrown attempting to logs tags for certifcation: " + exception.Message;
                Log.Error(error);
                Log.Certification(error);
            }
        }

        private static void DoLogEmvTagsForCertification(CardData cardData)
        {
            var contactIccCardData = cardData as ContactIccCardData;
            var contactlessIccCardData = cardData as ContactlessIccCardData;

            // A null cardData also lands here, since both as-casts yield null.
            if (contactIccCardData == null && contactlessIccCardData == null)
            {
                var message = "Cannot log EMV tags for certification because card data is not ICC card data.";
                Log.Error(message);
                Log.Certification(message);
                return;
            }

            if (contactIccCardData != null && contactIccCardData.Tags == null)
            {
                var message = "Cannot log EMV tags for certification because contact card data tags is null.";
                Log.Error(message);
                Log.Certification(message);
                return;
            }

            if (contactlessIccCardData != null && contactlessIccCardData.Tags == null)
            {
                var message = "Cannot log EMV tags for certification because contactless card data tags is null.";
                Log.Error(message);
                Log.Certification(message);
                return;
            }

            // The contact branch wins whenever the card data is ContactIccCardData, so the
            // contactless branch runs only when that cast failed.
            if (contactIccCardData != null)
            {
                LogEmvWholeTagsForCertification(contactIccCardData);
                LogEmvBitsForCertification(contactIccCardData);
            }
            else
            {
                LogEmvWholeTagsForCertification(contactlessIccCardData);
                LogEmvBitsForCertification(contactlessIccCardData);
            }
        }

        private static void LogEmvWholeTagsForCertification(ContactIccCardData contactIccCardData)
        {
            foreach (var tag in TagsToLogForCertification)
            {
                var value = contactIccCardData.Tags.ContainsKey(tag) ? contactIccCardData.Tags[tag].ToHexString(true) : "MISSING";
                // {(uint)tag:X2} prints the enum's numeric value in uppercase hex padded to at
                // least two digits, so a value of 0x5 shows as 05 and larger values keep all their
                // digits.
                var message = $"{tag} ({(uint)tag:X2}): {value}";

                Log.Trace(message);
                Log.Certification(message);
            }
        }

        private static void LogEmvWholeTagsForCertification(ContactlessIccCardData contactlessIccCardData)
        {
            foreach (var tag in TagsToLogForCertification)
            {
                var value = contactlessIccCardData.Tags.ContainsKey(tag) ? contactlessIccCardData.Tags[tag].ToHexString(true) : "MISSING";
                var message = $"{tag} ({(uint)tag:X2}): {value}";

                Log.Trace(message);
                Log.Certification(message);
            }
        }

        private static void LogEmvBitsForCertification(ContactIccCardData contactIccCardData)
        {
            foreach (var specialCaseTag in BitsToLogForCertification)
            {
                // Contact data uses EmvUtility.GetEmvTagBit, while the contactless overload below
                // calls this class's own GetEmvTagBit.
                var value = contactIccCardData.Tags.ContainsKey(specialCaseTag.Tag)
                    ? EmvUtility.GetEmvTagBit(contactIccCardData.Tags[specialCaseTag.Tag], specialCaseTag.BytePosition, specialCaseTag.BitPosition)
                    : "MISSING";

                var message = specialCaseTag.Message + ": " + value;
                Log.Trace(message);
                Log.Certification(message);
            }
        }

        private static void LogEmvBitsForCertification(ContactlessIccCardData contactlessIccCardData)
        {
            foreach (var specialCaseTag in BitsToLogForCertification)
            {
                var value = contactlessIccCardData.Tags.ContainsKey(specialCaseTag.Tag)
                    ? GetEmvTagBit(contactlessIccCardData.Tags[specialCaseTag.Tag], specialCaseTag.BytePosition, specialCaseTag.BitPosition)
                    : "MISSING";

                var message = specialCaseTag.Message + ": " + value;
                Log.Trace(message);
                Log.Certification(message);
            }
        }

        /// <summary>
        /// Both positions are 1-based and shifted down before checking; an out-of-range byte or bit
        /// gives an empty string instead of throwing. For example, byte 1 bit 8 reads index 0 with
        /// mask 1 &lt;&lt; 7, the top bit, while byte 5 of a 4-byte value returns an empty string.
        /// </summary>
        public static string GetEmvTagBit(byte[] emvTagValue, int bytePosition, int bitPosition)
        {
            bytePosition--; bitPosition--;
            if ((bytePosition < 0)
                || bytePosition > (emvTagValue.Length - 1))
            {
                return string.Empty;
            }

            if ((bitPosition < 0)
                || bitPosition > 7)
            {
                return string.Empty;
            }

            return GetBit(emvTagValue[bytePosition], bitPosition);
        }

        public static string GetBit(byte b, int bitNumber)
        {
            // bitNumber is 0-based here, with 0 the least significant bit.
            if ((b & (1 << bitNumber)) == 0)
            {
                return "0";
            }

            return "1";
        }
    }
}
