/*
 * Writes each EMV tag in a collection to the trace output, choosing the value format by tag. Label
 * and name tags are written as ASCII text. The application identifier and account number are
 * written with ToHexString(). Track 2 equivalent data goes through ContactIccCardData's converter,
 * and every other tag uses ToHexString(true). Each line's category is the tag name followed by its
 * numeric key in hex.
 */
using System.Diagnostics;
using TriPos.Shared.Common;
using TriPos.Shared.Extensions;

namespace TriPos.PinPads.Utilities
{
    public class DebugUtilities
    {
        /// <summary>
        /// Calls to this method, including evaluation of their arguments, are left out of builds
        /// where the DEBUG symbol is not defined.
        /// </summary>
        [Conditional("DEBUG")]
        public static void TraceEmvTags(TlvCollection emvTags)
        {
            foreach (var emvTag in emvTags)
            {
                switch (emvTag.Key)
                {
                    case EmvTag.ApplicationLabel:
                    case EmvTag.CardholderName:
                    case EmvTag.CardholderNameExtended:
                    case EmvTag.ApplicationPreferredName:
                    case EmvTag.InterfaceDeviceSerialNumber:
                        // The X2 format pads the key to at least two hex digits, so a key of 0x5A
                        // shows as "5A" and longer keys print all their digits.
                        Trace.WriteLine(emvTag.Value.ToAsciiString(), string.Format("{0} ({1})", emvTag.Key.ToString(),
                            ((uint)emvTag.Key).ToString("X2")));
                        break;
                    case EmvTag.ApplicationIdentifierCard:
                    case EmvTag.ApplicationPrimaryAccountNumber:
                        Trace.WriteLine(emvTag.Value.ToHexString(), string.Format("{0} ({1})", emvTag.Key.ToString(),
                            ((uint)emvTag.Key).ToString("X2")));
                        break;
                    case EmvTag.Track2EquivalentData:
                        Trace.WriteLine(ContactIccCardData.ConvertIccTrack2EquivalentData(emvTag.Value),
                            string.Format("{0} ({1})", emvTag.Key.ToString(), ((uint)emvTag.Key).ToString("X2")));
                        break;
                    default:
                        Trace.WriteLine(emvTag.Value.ToHexString(true), string.Format("{0} ({1})", emvTag.Key.ToString(),
                            ((uint)emvTag.Key).ToString("X2")));
                        break;
                }
            }
        }
    }
}
