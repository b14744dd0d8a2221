/*
 * Turns the tag-bearing EMV responses from an Ingenico RBA or UPP pin pad into a tag collection,
 * then maps the non-EMV status tags in that collection to outcomes. HandleEmvResponseWithTags is
 * the entry point. It identifies the response type from an ASCII prefix, keeps only the text after
 * the first field separator, and hands that text to ParseRbaEmvTags. It then passes the resulting
 * collection to CheckNonEmvTags, which either logs and returns or raises a PinPadException,
 * handing error codes to CheckNonEmvTagErrorResponseCode. The transport is the only shared state,
 * and it is used only to drain a pending card-status packet from UPP devices.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using TriPos.PinPads.Common;
using TriPos.PinPads.Exceptions;
using TriPos.PinPads.Transport;
using TriPos.Shared.Common;
using TriPos.Shared.Extensions;
using TriPos.Shared.Logging;
using TriPos.Shared.Resources;

namespace TriPos.PinPads.Ingenico
{
    /// <summary>
    /// The transport passed to the constructor is the only state, and only
    /// Catch09CardStatusResponse reads from it.
    /// </summary>
    public class GetIngenicoEMVTagResponse
    {
        protected IPinPadTransport Transport { get; set; }

        public GetIngenicoEMVTagResponse(IPinPadTransport transport)
        {
            Transport = transport;
        }

        /// <summary>
        /// Parses separator-delimited blocks of the form &lt;T|D&gt;&lt;hex tag&gt;:&lt;hex
        /// length&gt;:&lt;a|h&gt;&lt;data&gt; into a collection mapping each tag to its bytes.
        /// Blank input gives an empty collection, and blank blocks, such as one left by a trailing
        /// separator, are skipped. A block that fails the checks below raises PinPadException with
        /// the block text in the message.
        /// </summary>
        internal TlvCollection ParseRbaEmvTags(string emvTags)
        {
            var tags = new TlvCollection();
            if (string.IsNullOrWhiteSpace(emvTags))
            {
                // no tags, return empty collection
                return tags;
            }

            var blocks = emvTags.Split(PinPadTransport.StringFs, StringSplitOptions.None);
            foreach (var block in blocks)
            {
                if (string.IsNullOrWhiteSpace(block))
                {
                    continue;
                }
                // Splitting into at most three parts keeps any colons inside the data in the third
                // part.
                var components = block.Split(":", 3, StringSplitOptions.None);
                if (components.Length < 3)
                {
                    throw new PinPadException(PinPadErrorCode.Error, "Invalid RBA tag block " + block);
                }
                var valueIndicator = components[0];
                // T and D prefixes are accepted and treated alike; the first character only gates
                // the block, and the rest is the tag id.
                if (valueIndicator[0] != 'T' && valueIndicator[0] != 'D')
                {
                    throw new PinPadException(PinPadErrorCode.Error, string.Format("Invalid RBA tag value indicator ({0}) at index {1}", valueIndicator[0], block));
                }

                // tag id is in hex
                if (!uint.TryParse(valueIndicator.Substring(1), System.Globalization.NumberStyles.AllowHexSpecifier, null, out var tagId))
                {
                    throw new PinPadException(PinPadErrorCode.Error, "Invalid RBA tag value (" + valueIndicator + ") at index " + block);
                }

                // length is in hex
                var tagLengthString = components[1];
                if (!int.TryParse(tagLengthString, System.Globalization.NumberStyles.AllowHexSpecifier, null, out var length))
                {
                    throw new PinPadException(PinPadErrorCode.Error, "Invalid RBA tag length (" + tagLengthString + ") at index " + block);
                }
                // A zero length marks a tag the device reported as absent, so it is logged and
                // left out, and callers see it as missing rather than as an empty value.
                if (length == 0)
                {
                    // skip missing tags
                    Log.Info(string.Format("EMV tag {0} (0x{1:X2}) missing", (EmvTag)tagId, (int)tagId));
                    continue;
                }
                var dataIndicator = components[2];
                byte[] value;
                switch (dataIndicator[0])
                {
                    case 'a':
                        // For ASCII data the length counts characters, one byte each, so
                        // 'T1003:01:aA' yields the single byte for 'A'; any characters past the
                        // counted span are ignored.
                        value = Encoding.ASCII.GetBytes(dataIndicator.Substring(1, length));
                        break;
                    case 'h':
                        // For hex data the length counts bytes, so twice as many hex digits are
                        // read: 'T9F02:06:h000000001000' reads 12 digits into 6 bytes.
                        length = length * 2;
                        value = dataIndicator.Substring(1, length).HexToByteArray();
                        break;
                    default:
                        throw new PinPadException(PinPadErrorCode.Error, string.Format("Invalid RBA tag data format indicator ({0}) at index {1}", dataIndicator[0], block));
                }
                tags.Add((EmvTag)tagId, value);
            }

            return tags;
        }

        /// <summary>
        /// Acts only on authorization request and confirmation responses, and any other type
        /// returns at once. A, D and C are logged and the method returns normally. E defers to the
        /// error-code check, while F and any unrecognised code throw.
        /// </summary>
        internal async Task CheckNonEmvTags(EmvResponseWithTagsType responseType, TlvCollection tags, bool isUppDevice)
        {
            if (responseType != EmvResponseWithTagsType.AuthorizationRequest && responseType != EmvResponseWithTagsType.AuthorizationConfirmation)
            {
                return;
            }
            // A missing confirmation code is not treated as an error: it is logged and the method
            // returns as if the response were acceptable.
            if (!tags.ContainsKey(EmvTag.ConfirmationResponseCode))
            {
                Log.Info(string.Format("IngenicoRBA or IngenicoUPP tags does not contain non-EMV tag 0x1003"));
                return;
            }
            // The tag bytes are compared as ASCII text, so a code matches only if it is exactly
            // that single uppercase letter with no padding.
            var ConfirmationResponseCodeString = tags[EmvTag.ConfirmationResponseCode].ToAsciiString();
            Log.Info(string.Format("IngenicoRBA or IngenicoUPP non-EMV tag ConfirmationResponseCode(0x{0:X2})={1}", (int)EmvTag.ConfirmationResponseCode, ConfirmationResponseCodeString));
            switch (ConfirmationResponseCodeString)
            {
                case "A":
                    Log.Info(string.Format("IngenicoRBA or IngenicoUPP non-EMV tag ConfirmationResponseCode(0x{0:X2}) indicates approved", (int)EmvTag.ConfirmationResponseCode));
                    break;
                case "D":
                    Log.Info(string.Format("IngenicoRBA or IngenicoUPP non-EMV tag ConfirmationResponseCode(0x{0:X2}) indicates declined", (int)EmvTag.ConfirmationResponseCode));
                    break;
                case "C":
                    Log.Info(string.Format("IngenicoRBA or IngenicoUPP non-EMV tag ConfirmationResponseCode(0x{0:X2}) indicates completed", (int)EmvTag.ConfirmationResponseCode));
                    break;
                case "E":
                    Log.Info(string.Format("IngenicoRBA or IngenicoUPP non-EMV tag ConfirmationResponseCode(0x{0:X2}) indicates error", (int)EmvTag.ConfirmationResponseCode));
                    await CheckNonEmvTagErrorResponseCode(tags, isUppDevice);
                    break;
                case "F":
                    // Fallback is reported through the UseMagneticStripe error code rather than
                    // the generic one, so callers can tell it apart.
                    throw new PinPadException(PinPadErrorCode.UseMagneticStripe, string.Format("IngenicoRBA or IngenicoUPP non-EMV tag ConfirmationResponseCode(0x{0:X2}) indicates fallback to MSR", (int)EmvTag.ConfirmationResponseCode, ConfirmationResponseCodeString));
                default:
                    throw new PinPadException(PinPadErrorCode.Error, string.Format("IngenicoRBA or IngenicoUPP non-EMV tag ConfirmationResponseCode(0x{0:X2}) indicates UNKNOWN", (int)EmvTag.ConfirmationResponseCode, ConfirmationResponseCodeString));
            }
        }

        /// <summary>
        /// Every path ends in a PinPadException: a missing ErrorResponseCode tag throws, each
        /// listed code throws, and the default covers unrecognised codes. Codes with a matching
        /// PinPadErrorCode use it (timeout, application or card blocked, cancelled, chip error, not
        /// supported, card removed), and the rest use the generic Error code with a descriptive
        /// message.
        /// </summary>
        internal async Task CheckNonEmvTagErrorResponseCode(TlvCollection tags, bool isUppDevice)
        {
            if (!tags.ContainsKey(EmvTag.ErrorResponseCode))
            {
                throw new PinPadException(PinPadErrorCode.Error, string.Format("IngenicoRBA or IngenicoUPP tags does not contain non-EMV tag 0x{0:X2}", (int)EmvTag.ErrorResponseCode));
            }
            var errorResponseCode = tags[EmvTag.ErrorResponseCode].ToAsciiString();
            Log.Info(string.Format("IngenicoRBA or IngenicoUPP non-EMV tag ErrorResponseCode(0x{0:X2})={1}", (int)EmvTag.ErrorResponseCode, errorResponseCode));
            switch (errorResponseCode)
            {
                case "CRSF":
                    throw new PinPadException(PinPadErrorCode.Error, string.Format("IngenicoRBA or IngenicoUPP non-EMV tag ErrorResponseCode(0x{0:X2}) indicates confirmation response sent failed", (int)EmvTag.ErrorResponseCode));
                case "FATAL":
                    throw new PinPadException(PinPadErrorCode.Error, string.Format("IngenicoRBA or IngenicoUPP non-EMV tag ErrorResponseCode(0x{0:X2}) indicates fatal", (int)EmvTag.ErrorResponseCode));
                case "T2CF":
                    throw new PinPadException(PinPadErrorCode.Error, string.Format("IngenicoRBA or IngenicoUPP non-EMV tag ErrorResponseCode(0x{0:X2}) indicates track 2 consistency check failed", (int)EmvTag.ErrorResponseCode));
                case "TPSF":
                    throw new PinPadException(PinPadErrorCode.Error, string.Format("IngenicoRBA or IngenicoUPP non-EMV tag ErrorResponseCode(0x{0:X2}) indicates transaction preparation sent failed", (int)EmvTag.ErrorResponseCode));
                case "UITMO":
                    throw new PinPadException(PinPadErrorCode.Timeout, ErrorMessages.TransactionTimeout + string.Format(" : IngenicoRBA or IngenicoUPP non-EMV tag ErrorResponseCode(0x{0:X2})", (int)EmvTag.ErrorResponseCode));
                case "APBLK":
                    throw new PinPadException(PinPadErrorCode.ApplicationBlocked, string.Format("IngenicoRBA or IngenicoUPP non-EMV tag ErrorResponseCode(0x{0:X2}) indicates application is blocked", (int)EmvTag.ErrorResponseCode));
                case "ARRT":
                    throw new PinPadException(PinPadErrorCode.Error, string.Format("IngenicoRBA or IngenicoUPP non-EMV tag ErrorResponseCode(0x{0:X2}) indicates authorization response received timeout", (int)EmvTag.ErrorResponseCode));
                case "ARSF":
                    throw new PinPadException(PinPadErrorCode.Error, string.Format("IngenicoRBA or IngenicoUPP non-EMV tag ErrorResponseCode(0x{0:X2}) indicates authorization request sent failed", (int)EmvTag.ErrorResponseCode));
                case "CABLK":
                    throw new PinPadException(PinPadErrorCode.CardBlocked, string.Format("IngenicoRBA or IngenicoUPP non-EMV tag ErrorResponseCode(0x{0:X2}) indicates card or application blocked", (int)EmvTag.ErrorResponseCode));
                case "CAN":
                    throw new PinPadException(PinPadErrorCode.Cancelled, ErrorMessages.TransactionCancelled + string.Format(" : IngenicoRBA or IngenicoUPP non-EMV tag ErrorResponseCode(0x{0:X2})", (int)EmvTag.ErrorResponseCode));
                case "CDIV":
                    // CDIV maps to ChipError, while CDIVN, whose message says fallback is not
                    // allowed, uses the generic Error code.
                    throw new PinPadException(PinPadErrorCode.ChipError, ErrorMessages.InvalidCardRead + string.Format(" : IngenicoRBA or IngenicoUPP non-EMV tag ErrorResponseCode(0x{0:X2})", (int)EmvTag.ErrorResponseCode));
                case "CDIVN":
                    throw new PinPadException(PinPadErrorCode.Error, ErrorMessages.InvalidCardRead + string.Format(" : IngenicoRBA or IngenicoUPP non-EMV tag ErrorResponseCode(0x{0:X2}) , fallback not allowed", (int)EmvTag.ErrorResponseCode));
                case "CEXP":
                    throw new PinPadException(PinPadErrorCode.Error, string.Format("IngenicoRBA or IngenicoUPP non-EMV tag ErrorResponseCode(0x{0:X2}) indicates card or application expired", (int)EmvTag.ErrorResponseCode));
                case "CNSUP":
                    throw new PinPadException(PinPadErrorCode.CardNotSupported, string.Format("IngenicoRBA or IngenicoUPP non-EMV tag ErrorResponseCode(0x{0:X2}) indicates card not supported", (int)EmvTag.ErrorResponseCode));
                case "CRPRE":
                    // On UPP devices, a pending card-status packet is read off the transport
                    // before throwing, so it is not left waiting for the next read.
                    if (isUppDevice)
                    {
                        await Catch09CardStatusResponse();
                    }
                    throw new PinPadException(PinPadErrorCode.CardRemoved, ErrorMessages.CardRemoved + string.Format(" : IngenicoRBA or IngenicoUPP non-EMV tag ErrorResponseCode(0x{0:X2})", (int)EmvTag.ErrorResponseCode));
                default:
                    throw new PinPadException(PinPadErrorCode.Error, string.Format("IngenicoRBA or IngenicoUPP non-EMV tag ErrorResponseCode(0x{0:X2})={1} indicates UNKNOWN", (int)EmvTag.ErrorResponseCode, errorResponseCode));
            }
        }

        /// <summary>
        /// Reads and discards a pending 0x09 (card status) response from a UPP device.
        /// </summary>
        internal async Task Catch09CardStatusResponse()
        {
            // Any exception from the read is swallowed, so a missing or failed packet never
            // replaces the card-removed error the caller throws next.
            try
            {
                await Transport.ReadPacketAsync(500, true).ConfigureAwait(false);
            }
            catch
            {
                //Don't care, ignore it
            }
        }

        /// <summary>
        /// Handles a single packet: only the text after its first separator is parsed, so every tag
        /// must arrive in this packet.
        /// </summary>
        internal async Task HandleEmvResponseWithTags(byte[] response, bool isUppDevice)
        {
            // Track2EquivalentData's prefix is listed but left out of the allowed types below, so
            // a '33.02.' response fails the type check and throws.
            Dictionary<EmvResponseWithTagsType, string> GetEmvResponseWithTagsTypes = new Dictionary<EmvResponseWithTagsType, string>
            {
                { EmvResponseWithTagsType.Track2EquivalentData, "33.02." },
                { EmvResponseWithTagsType.AuthorizationRequest, "33.03." },
                { EmvResponseWithTagsType.AuthorizationConfirmation, "33.05." }
            };
            
            var allowedResponseTypes = new[]
                            {
                                EmvResponseWithTagsType.AuthorizationRequest,
                                EmvResponseWithTagsType.AuthorizationConfirmation,
                            };

            var emvResponseWithTagsTypeDictionary = allowedResponseTypes
                            .ToDictionary(allowedEmvResponseWithTagsType => allowedEmvResponseWithTagsType,
                                allowedEmvResponseWithTagsType => GetEmvResponseWithTagsTypes[allowedEmvResponseWithTagsType]);

            GetEmvResponseWithTagsResponse result = null;
            var tagStringBuilder = new StringBuilder();

            var tlvDataString = response.ToAsciiString();
            // Each allowed prefix is tested with StartsWith against the whole ASCII text; for
            // example, '33.05.' followed by a separator and 'T1003:01:aC' matches
            // AuthorizationConfirmation.
            foreach (var responseType in emvResponseWithTagsTypeDictionary)
            {
                if (tlvDataString.StartsWith(responseType.Value))
                {
                    result = new GetEmvResponseWithTagsResponse
                    {
                        Type = responseType.Key
                    };
                    break;
                }
            }

            if (result == null)
            {
                throw new PinPadException(PinPadErrorCode.Error, ErrorMessages.InvalidResponse + " : IngenicoRBA or IngenicoUPP EMV response with tags first packet has invalid type t=" + tlvDataString);
            }

            var fsIndex = tlvDataString.IndexOf(PinPadTransport.StringFs);
            // A successful prefix match rules out index 0, so in practice this rejects a response
            // that has no separator, where IndexOf returns -1.
            if (fsIndex <= 0)
            {
                throw new PinPadException(PinPadErrorCode.Error, "IngenicoRBA or IngenicoUPP EMV response with tags is missing separator");
            }
            var firstTags = tlvDataString.Substring(fsIndex + 1);
            // Trailing ASCII 28 (field separator) characters are trimmed from the tag text before
            // parsing.
            firstTags = firstTags.TrimEnd(Convert.ToChar((byte)28));
            tagStringBuilder.Append(firstTags);

            //now we have collected all the tags.
            result.Tags = ParseRbaEmvTags(tagStringBuilder.ToString());

            // The caller learns the outcome only through normal completion or a PinPadException
            // raised by this check.
            await CheckNonEmvTags(result.Type, result.Tags, isUppDevice);
        }
    }
}
