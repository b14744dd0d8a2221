/*
 * Reads the status of a Cxx pin pad response and turns failures into PinPadException. The first 3
 * bytes are an ASCII command and the next 2 an ASCII status code. CheckCode returns the code for
 * success, for amount and for the two codes a caller may allow, and throws for the rest. For the
 * card blocked, bad EMV data and server request codes it first reads the additional error
 * information: a two-byte length at bytes 5 and 6, then that many bytes from byte 7. Those bytes
 * hold FS-separated fields for an error number, the selected AID, missing required tags and
 * missing optional tags, and when they are present a more specific exception replaces the generic
 * one.
 */
using System;
using System.Globalization;
using System.Text;
using TriPos.PinPads.Exceptions;
using TriPos.Shared.Common;
using TriPos.Shared.Extensions;
using TriPos.Shared.Logging;
using TriPos.Shared.Resources;
using TriPos.Shared.Utilities;

namespace TriPos.PinPads.PaymentDevices.Verifone
{
    public class CxxResponse
    {
        public const int CommandLength = 3;
        public const int CodeLength = 2;
        public const int LengthCount = 2;
        /// <summary>
        /// With a 3-byte command and a 2-byte code, the length takes bytes 5 and 6, so the
        /// additional data starts at byte 7.
        /// </summary>
        public const int LengthHighByteIndex = 5;
        public const int LengthLowByteIndex = 6;

        /// <summary>
        /// Within this class it is used only to tag log entries.
        /// </summary>
        public Guid RequestGuid { get; set; }

        public CxxResponse(Guid requestGuid)
        {
            RequestGuid = requestGuid;
        }

        /// <summary>
        /// Check Cxx response for success or throw error
        /// </summary>
        /// <param name="response">Cxx response response</param>
        /// <returns></returns>
        public string CheckCode(byte[] response, bool allowCardSwiped = false, bool allowCardSwipedDuringFallback = false)
        {
            var command = response.ToAsciiString(0, CommandLength);
            // The code is compared as a two-character string against the CxxCodes constants.
            var code = response.ToAsciiString(CommandLength, CodeLength);
            switch (code)
            {
                // Both codes count as success, and the code is returned so the caller can tell
                // them apart.
                case CxxCodes.Success:
                case CxxCodes.Amount:
                    Log.Debug($"VeriFoneXPI {command} response is success", RequestGuid);
                    return code;
                case CxxCodes.Timeout:
                    throw new PinPadException(PinPadErrorCode.Timeout, $"{ErrorMessages.TransactionTimeout} : VeriFoneXPI {command}");
                case CxxCodes.Cancelled:
                    throw new PinPadException(PinPadErrorCode.Cancelled, $"{ErrorMessages.TransactionCancelled} : VeriFoneXPI {command}");
                case CxxCodes.ChipReaderError:
                    throw new PinPadException(PinPadErrorCode.ChipReaderError, $"VeriFoneXPI {command} response is chip reader error");
                case CxxCodes.UseChipReader:
                    throw new PinPadException(PinPadErrorCode.UseChipReader, $"VeriFoneXPI {command} response is use chip reader");
                case CxxCodes.UseMagStripe:
                    // A swipe is accepted only when the caller passes allowCardSwiped; otherwise
                    // it is reported as use magnetic stripe.
                    if (allowCardSwiped)
                    {
                        Log.Debug($"VeriFoneXPI {command} response is card was swiped", RequestGuid);
                        return code;
                    }
                    else
                    {
                        // This path uses the card-removed message text while reporting the use
                        // magnetic stripe code.
                        throw new PinPadException(PinPadErrorCode.UseMagneticStripe, $"{ErrorMessages.CardRemoved} : VeriFoneXPI {command} response is use magnetic stripe");
                    }
                case CxxCodes.RemovedCard:
                    throw new PinPadException(PinPadErrorCode.CardRemoved, $"{ErrorMessages.CardRemoved} : VeriFoneXPI {command}");
                case CxxCodes.BlockedCard:
                    // CheckAdditionalErrorInformation throws whenever the response carries
                    // additional data, so the exception below is reached only when the length
                    // field is zero.
                    CheckAdditionalErrorInformation(response);
                    throw new PinPadException(PinPadErrorCode.CardBlocked, $"VeriFoneXPI {command} response is card blocked");
                case CxxCodes.NotSupportedCard:
                    throw new PinPadException(PinPadErrorCode.CardNotSupported, $"VeriFoneXPI {command} response is card not supported");
                case CxxCodes.BadSwipeCard:
                    // A swipe during fallback is accepted only when the caller allows it; by
                    // default this code is a bad card error.
                    if (allowCardSwipedDuringFallback)
                    {
                        Log.Debug($"VeriFoneXPI {command} response is card was swiped during fallback", RequestGuid);
                        return code;
                    }
                    else
                    {
                        throw new PinPadException(PinPadErrorCode.BadCard, $"VeriFoneXPI {command} response is bad card");
                    }
                case CxxCodes.EmptyCandidateList:
                    throw new PinPadException(PinPadErrorCode.CandidateListEmpty, $"VeriFoneXPI {command} response is candidate list empty");
                case CxxCodes.FailedAuthentication:
                    throw new PinPadException(PinPadErrorCode.IssuerAuthenticationFailed, $"VeriFoneXPI {command} response is issuer authentication failed");
                case CxxCodes.BadEmvData:
                    // Bad EMV data and server request codes also try the additional data first,
                    // which can turn them into a more specific error such as card blocked or
                    // application blocked.
                    CheckAdditionalErrorInformation(response);
                    throw new PinPadException(PinPadErrorCode.ChipError, $"{ErrorMessages.InvalidCardRead} : VeriFoneXPI {command} response code {code}");
                case CxxCodes.ServerRequest:
                    CheckAdditionalErrorInformation(response);
                    throw new PinPadException(PinPadErrorCode.Error, $"{ErrorMessages.ChipReadError} : VeriFoneXPI {command} response code {code}");
                default:
                    // Unknown codes are reported as a generic error that includes the code.
                    throw new PinPadException(PinPadErrorCode.Error, $"{ErrorMessages.TransactionCancelled} : VeriFoneXPI {command} response code {code}");
            }
        }

        /// <summary>
        /// Get additional error information from a response
        /// </summary>
        /// <remarks>
        /// This information can be seen when the upper card is removed during a contact emv transaction
        /// The card may be placed on the lower card reader to finish the transaction
        /// </remarks>
        /// <param name="response">Cxx Response</param>
        /// <returns></returns>
        private byte[] GetAdditionalErrorInformation(byte[] response)
        {
            // The length comes from bytes 5 and 6, and a length of 10 copies bytes 7 through 16.
            // Being unsigned, it can only fail the check by being zero. A response shorter than 7
            // plus the length makes Array.Copy throw ArgumentException.
            var length = response.ToUInt16(LengthHighByteIndex, true);
            if (length <= 0)
            {
                return new byte[0];
            }

            var additionalErrorInformation = new byte[length];
            Array.Copy(response, CommandLength + CodeLength + LengthCount, additionalErrorInformation, 0, additionalErrorInformation.Length);
            return additionalErrorInformation;
        }

        /// <summary>
        /// Get the a field from additional error information
        /// additional error information fields are seperated by fs (0x1C)
        /// </summary>
        /// <param name="additionalErrorInformation">Additional error information</param>
        /// <param name="field">Field to retrieve</param>
        /// <returns></returns>
        private byte[] GetAdditionalErrorInformationField(byte[] additionalErrorInformation, int field)
        {
            // Walks the bytes counting FS separators: each FS before the wanted field moves start
            // past it, and the FS that closes the wanted field stops the loop. A last field with
            // no trailing FS runs to the end of the data. With the bytes "6B", FS, "AB", FS, "T",
            // field 1 gives "AB" and field 2 gives "T". Field 3 gives an empty array because only
            // two separators exist.
            int start = 0;
            int end = 0;
            int fsCount = 0;
            for (end = 0; end < additionalErrorInformation.Length; end++)
            {
                if (additionalErrorInformation[end] == 0x1C)
                {
                    if (fsCount == field)
                    {
                        break;
                    }

                    fsCount += 1;
                    start = end + 1;
                }
            }

            // Field 0 never takes this branch, so data with no FS at all is returned whole as
            // field 0.
            if (fsCount != field)
            {
                return new byte[0];
            }

            // end minus start is the field length, without the closing FS.
            var fieldString = new byte[end - start];
            Array.Copy(additionalErrorInformation, start, fieldString, 0, fieldString.Length);
            return fieldString;
        }

        /// <summary>
        /// Get additional error information error
        /// </summary>
        /// <param name="additionalErrorInformation">Additional Error Information</param>
        /// <returns></returns>
        private string GetAdditionalErrorInformationError(byte[] additionalErrorInformation)
        {
            // Field 0 holds the error number as text, which is parsed as hex later.
            var errorBytes = GetAdditionalErrorInformationField(additionalErrorInformation, 0);
            var error = errorBytes.ToAsciiString();
            return error;
        }

        /// <summary>
        /// Get cxx response additional error information selected AID
        /// </summary>
        /// <param name="additionalErrorInformation">Additional Error Information</param>
        /// <returns></returns>
        private string GetCxxResponseAdditionalErrorInformationSelectedAid(byte[] additionalErrorInformation)
        {
            var selectedAidBytes = GetAdditionalErrorInformationField(additionalErrorInformation, 1);
            var selectedAid = selectedAidBytes.ToAsciiString();
            return selectedAid;
        }

        private void ParseAdditionalErrorInformationTags(byte[] tagsBytes, StringBuilder errorTags)
        {
            // A TLV parse failure is swallowed, so malformed tag bytes do not stop the error
            // report; the tag text may then be partial or empty.
            try
            {
                var tags = TlvUtility.ParseTlvData(tagsBytes);
                foreach (var tag in tags)
                {
                    // Required and optional tags share one builder, and a separator goes only
                    // between entries, so the result is one comma-separated list.
                    if (errorTags.Length != 0)
                    {
                        errorTags.Append(", ");
                    }
                    // Each tag is written as its number in hex with at least two digits, an equals
                    // sign, and its value bytes in hex.
                    errorTags.AppendFormat("{0:X2}={1}", (uint)tag.Key, tag.Value.ToHexString());
                }
            }
            catch
            {
                // do nothing
            }
        }

        /// <summary>
        /// Get additional error information tags
        /// </summary>
        /// <param name="additionalErrorInformation">Additional Error Information</param>
        /// <returns></returns>
        private string GetAdditionalErrorInformationTags(byte[] additionalErrorInformation)
        {
            var errorTags = new StringBuilder();

            // missing required tags
            var requiredTagsBytes = GetAdditionalErrorInformationField(additionalErrorInformation, 2);
            ParseAdditionalErrorInformationTags(requiredTagsBytes, errorTags);

            // missing optional tags
            var optionalTagsBytes = GetAdditionalErrorInformationField(additionalErrorInformation, 3);
            // Optional tags are appended after the required ones in the same list.
            ParseAdditionalErrorInformationTags(optionalTagsBytes, errorTags);

            return errorTags.ToString();
        }

        /// <summary>
        /// Check additional error information error and throw appropriate exceptions
        /// </summary>
        /// <param name="responseCommand"></param>
        /// <param name="responseCode"></param>
        /// <param name="error"></param>
        /// <param name="selectedAid"></param>
        /// <param name="errorTags"></param>
        private void CheckAdditionalErrorInformationError(string responseCommand, string responseCode, string error, string selectedAid, string errorTags)
        {
            // The error field is parsed as hex digits with no prefix, so "006B" gives 0x006B and a
            // chip error. An empty or non-hex field becomes 0, which falls to the generic error.
            if (!ushort.TryParse(error, NumberStyles.AllowHexSpecifier, null, out var responseAdditionalErrorInformationError))
            {
                responseAdditionalErrorInformationError = 0;
            }

            // Every branch throws, so this method never returns normally and its caller's own
            // throw is skipped.
            switch (responseAdditionalErrorInformationError)
            {
                case 0x006B: // APP_DATA_NOT_FOUND
                case 0x006C: // APP_NOT_SUPPORTED
                case 0x006D: // INTERFACE_DEVICE_NOT_FOUND
                case 0x0070: // NO_EMV_APP_FOUND
                case 0x007D: // INVALID_TAG
                case 0x0091: // AUTH_ERROR
                case 0x009C: // CVM_ON_APDU_RESPONSE_FAILURE
                case 0x009D: // REMOVE_CARD_ON_APDU_RESPONSE
                case 0x009E: // INVALID_PIN_ADDITIONAL_DATA
                case 0x00E7: // OTA_SECONDARY_ECHO_TIMEOUT
                case 0x00F4: // FILE_IMAGE_STS_ACTIVATE
                case 0x6800: // NO_APP_FOUND
                case 0x910E:
                case 0x9999:
                case 0xFFE3:
                    // Each message carries the command, the code, the error as four hex digits,
                    // the selected AID and the tag list.
                    throw new PinPadException(PinPadErrorCode.ChipError, $"{ErrorMessages.CardRemoved} : VeriFoneXPI {responseCommand} response is use chip error, response code {responseCode}, EMV error 0x{responseAdditionalErrorInformationError:X4}, selected AID {selectedAid}, {errorTags}");
                case 0x0068: // CARD_BLOCKED
                    throw new PinPadException(PinPadErrorCode.CardBlocked, $"VeriFoneXPI {responseCommand} response is card blocked, response code {responseCode}, EMV error 0x{responseAdditionalErrorInformationError:X4}, selected AID {selectedAid}, {errorTags}");
                case 0x0069: // APP_BLOCKED
                case 0x6283:
                    throw new PinPadException(PinPadErrorCode.ApplicationBlocked, $"VeriFoneXPI {responseCommand} response is application blocked, response code {responseCode}, EMV error 0x{responseAdditionalErrorInformationError:X4}, selected AID {selectedAid}, {errorTags}");
                case 0x0095: // FALLBACK_NOT_ALLOWED
                case 0x6985:
                    throw new PinPadException(PinPadErrorCode.UseMagneticStripe, $"VeriFoneXPI {responseCommand} response is use magnetic stripe, response code {responseCode}, EMV error 0x{responseAdditionalErrorInformationError:X4}, selected AID {selectedAid}, {errorTags}");
                default:
                    throw new PinPadException(PinPadErrorCode.Error, $"{ErrorMessages.InvalidCardRead} : VeriFoneXPI {responseCommand} response is error, response code {responseCode}, EMV error 0x{responseAdditionalErrorInformationError:X4}, selected AID {selectedAid}, {errorTags}");
            }
        }

        /// <summary>
        /// Check additional error information and throw appropriate errors
        /// </summary>
        /// <remarks>
        /// Card removed scenario; if the upper card is removed during a contact emv transaction
        /// A card removed error will be returned in the additional error information
        /// </remarks>
        /// <param name="response">cxx response</param>
        /// <returns></returns>
        private void CheckAdditionalErrorInformation(byte[] response)
        {
            var command = response.ToAsciiString(0, CommandLength);
            var code = response.ToAsciiString(CommandLength, CodeLength);

            var additionalErrorInformation = GetAdditionalErrorInformation(response);
            // With no additional data nothing is thrown here, and the caller throws its own
            // code-based exception.
            if (additionalErrorInformation.Length == 0)
            {
                return;
            }

            var error = GetAdditionalErrorInformationError(additionalErrorInformation);
            var selectedAid = GetAdditionalErrorInformationSelectedAid(additionalErrorInformation);
            // All three fields are read before the decision, so every exception message can
            // include them.
            var errorTags = GetAdditionalErrorInformationTags(additionalErrorInformation);

            CheckAdditionalErrorInformationError(command, code, error, selectedAid, errorTags);
        }

        /// <summary>
        /// Get additional error information selected AID
        /// </summary>
        /// <param name="additionalErrorInformation">Additional error information</param>
        /// <returns></returns>
        private string GetAdditionalErrorInformationSelectedAid(byte[] additionalErrorInformation)
        {
            // Field 1 is decoded as ASCII, and it is empty when the data has fewer than two
            // fields.
            var selectedAidBytes = GetAdditionalErrorInformationField(additionalErrorInformation, 1);
            var selectedAid = selectedAidBytes.ToAsciiString();
            return selectedAid;
        }
    }
}
