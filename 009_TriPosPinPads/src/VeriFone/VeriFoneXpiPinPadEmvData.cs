/*
 * Drives the EMV stages of a VeriFone XPI pin pad transaction. It reads the response codes of the
 * C-prefixed device commands, works out the point-of-service entry mode, and turns a parsed tag
 * collection into chip, contactless or swiped card data, passing each to
 * GetEncryptedCardDataAsync. It also records contact and contactless kernel versions on the
 * instance. ContinueEmvTransactionAsync (C32) and FinalizeTransactionAsync (C34) each build a
 * packet in the same way: ASCII command, a two-byte length placeholder, the TLV payload, then the
 * length written back. Each validates the reply in the same order: null, minimum length, prefix,
 * response code, big-endian payload length, and finally TLV parsing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using TriPos.PinPads.BeginningEvents;
using TriPos.PinPads.Exceptions;
using TriPos.Shared.Common;
using TriPos.Shared.Extensions;
using TriPos.Shared.Logging;
using TriPos.Shared.Resources;
using TriPos.Shared.Utilities;
using static TriPos.Shared.Extensions.Extensions;

namespace TriPos.PinPads.VeriFone
{
    /// <summary>
    /// The VeriFone XPI PinPad Device
    /// </summary>
    public partial class VeriFoneXpiPinPad
    {
        /// <summary>
        /// Checks the Encrypt response code throwing PinPad Exceptions on deemed failures
        /// </summary>
        /// <param name="cxxResponse"></param>
        /// <param name="allowCardSwiped"></param>
        /// <param name="allowCardSwipedDuringFallback"></param>
        /// <returns></returns>
        private string CheckCxxResponseCode(byte[] cxxResponse, bool allowCardSwiped = false, bool allowCardSwipedDuringFallback = false)
        {
            // The reply starts with a three-character ASCII command id followed by a two-character
            // ASCII response code, so the caller must supply at least five bytes; both callers in
            // this class check that before calling.
            var command = cxxResponse.ToAsciiString(0, 3);
            var responseCode = cxxResponse.ToAsciiString(3, 2);

            // Only "00" always falls through to the return. "21" and "26" fall through only when
            // their flag is set, and every other code throws, including unknown codes, which reach
            // the default branch.
            switch (responseCode)
            {
                case "00":
                    Log.Debug($"VeriFoneXPI {command} response is success", RequestGuid);
                    break;
                // Z62Timeout and S13Choice1 are string constants compared against the
                // two-character code like the literal cases; a match raises the exception shown.
                case Z62Timeout:
                    throw new PinPadException(PinPadErrorCode.Timeout, ErrorMessages.TransactionTimeout + $" : VeriFoneXPI {command}");
                case "08":
                    throw new PinPadException(PinPadErrorCode.Cancelled, ErrorMessages.PinBypassNotAllowed + $" : VeriFoneXPI {command}");
                case S13Choice1:
                    throw new PinPadException(PinPadErrorCode.ChipReaderError, $"VeriFoneXPI {command} response is chip reader error");
                case "20":
                    throw new PinPadException(PinPadErrorCode.UseChipReader, $"VeriFoneXPI {command} response is use chip reader");
                case "21":
                    // "21" is accepted only when the caller passes allowCardSwiped; otherwise it
                    // becomes a UseMagneticStripe error. With the default arguments, as used by
                    // the C32 and C34 paths here, it always throws.
                    if (allowCardSwiped)
                    {
                        Log.Debug($"VeriFoneXPI {command} response is card was swiped", RequestGuid);
                        break;
                    }

                    throw new PinPadException(PinPadErrorCode.UseMagneticStripe, ErrorMessages.CardRemoved + $" : VeriFoneXPI {command} response is use magnetic stripe");
                case "23":
                    throw new PinPadException(PinPadErrorCode.CardRemoved, ErrorMessages.CardRemoved + $" : VeriFoneXPI {command}");
                case "24":
                    // The additional error information check runs before the CardBlocked exception
                    // is built, so any exception raised inside that helper propagates instead of
                    // this one.
                    CheckCxxResponseAdditionalErrorInformation(cxxResponse);

                    throw new PinPadException(PinPadErrorCode.CardBlocked, $"VeriFoneXPI {command} response is card blocked");
                case "25":
                    throw new PinPadException(PinPadErrorCode.CardNotSupported, $"VeriFoneXPI {command} response is card not supported");
                case "26":
                    // "26" mirrors "21" but is controlled by allowCardSwipedDuringFallback;
                    // without it the code is reported as BadCard.
                    if (allowCardSwipedDuringFallback)
                    {
                        Log.Debug($"VeriFoneXPI {command} response is card was swiped during fallback", RequestGuid);
                        break;
                    }

                    throw new PinPadException(PinPadErrorCode.BadCard, $"VeriFoneXPI {command} response is bad card");
                case "42":
                    throw new PinPadException(PinPadErrorCode.CandidateListEmpty, $"VeriFoneXPI {command} response is candidate list empty");
                case "91":
                    throw new PinPadException(PinPadErrorCode.IssuerAuthenticationFailed, $"VeriFoneXPI {command} response is issuer authentication failed");
                case "22":
                    // As with "24", the additional information check runs first, so its own
                    // exception, if any, wins over the ChipError raised here.
                    CheckCxxResponseAdditionalErrorInformation(cxxResponse);
                    throw new PinPadException(PinPadErrorCode.ChipError, ErrorMessages.InvalidCardRead + $" : VeriFoneXPI {command} response code {responseCode}");
                case "99":
                    CheckCxxResponseAdditionalErrorInformation(cxxResponse);
                    throw new PinPadException(PinPadErrorCode.Error, ErrorMessages.ChipReadError + $" : VeriFoneXPI {command}" + "response code " + responseCode);
                case "01":
                    throw new PinPadException(PinPadErrorCode.BadCard, ErrorMessages.InvalidCardRead + $" : VeriFoneXPI {command}" + " response code " + responseCode);
                case "31":
                    throw new PinPadException(PinPadErrorCode.BadCard, ErrorMessages.IncompleteContactlessRead + $" : VeriFoneXPI {command}" + " response code " + responseCode);
                default:
                    throw new PinPadException(PinPadErrorCode.Error, ErrorMessages.TransactionCancelled + $" : VeriFoneXPI {command}" + " response code " + responseCode);
            }

            // The two-character code is returned so a caller can tell plain success "00" from an
            // accepted "21" or "26". GetIccCardPointOfServiceEntryModeFromCardAsync takes such a
            // code and treats "21" specially.
            return responseCode;
        }

        /// <summary>
        ///  Get the EntryModePosition For ICCCards
        /// </summary>
        /// <param name="responseCode">C30 response</param>
        /// <param name="tags">Tag Collection</param>
        /// <returns></returns>
        private async Task GetIccCardPointOfServiceEntryModeFromCardAsync(string responseCode, TlvCollection tags)
        {
            // For "21" the entry mode is set locally to the single byte 0x02 without querying the
            // device. Any other code triggers a GetRequiredEmvTags request for the tag.
            if (responseCode == "21")
            {
                byte[] s = new byte[] { 0x02 };
                tags.Add(EmvTag.PointOfServiceEntryMode, s);
            }
            else
            {
                var entrymodeTags = await GetRequiredEmvTags(new[] { EmvTag.PointOfServiceEntryMode }).ConfigureAwait(false);
                // If the device reply lacks the entry mode tag, the method fails here rather than
                // leave the caller's collection without it.
                if (!entrymodeTags.ContainsKey(EmvTag.PointOfServiceEntryMode))
                {
                    throw new PinPadException(PinPadErrorCode.Error, $"VerifoneXPI C30 response missing point of service entry mode");
                }

                tags.Add(EmvTag.PointOfServiceEntryMode, entrymodeTags[EmvTag.PointOfServiceEntryMode]);
            }
        }

        /// <summary>
        /// Get POS Entry Mode
        /// </summary>
        /// <param name="tags"></param>
        /// <returns></returns>
        private PointOfServiceEntryMode GetIccCardPointOfServiceEntryModeFromTags(TlvCollection tags)
        {
            // The tag's first byte holds two BCD digits, high nibble then low nibble. For example
            // 0x05 gives 0*10+5 = 5, and 0x91 gives 9*10+1 = 91; any bytes after the first are
            // ignored.
            int digit1 = (tags[EmvTag.PointOfServiceEntryMode][0] >> 4) & 0x0f;
            int digit2 = tags[EmvTag.PointOfServiceEntryMode][0] & 0x0f;

            int entryMode = digit1 * 10;
            entryMode += digit2;

            // A C# enum cast does not validate, so a value with no matching
            // PointOfServiceEntryMode member still comes back as that number.
            return (PointOfServiceEntryMode)entryMode;
        }

        /// <summary>
        /// Set Icc Card Kernal Versions to the Emv tags
        /// </summary>
        /// <param name="tags"></param>
        internal void SetIccCardKernelVersions(TlvCollection tags)
        {
            // With null tags, or no VerifoneCEVMKernel value, EmvKernelVersion keeps its previous
            // value.
            var kernelVersions = tags?.GetValues(EmvTag.VerifoneCEVMKernel);

            if (kernelVersions != null && kernelVersions.Count > 0)
            {
                var emvKernelVersion = kernelVersions[0].ToAsciiString();
                // Expects exactly one '=' separating a name from a dotted version. For example
                // "X=1.2.3" yields "123". No '=' or more than one '=' yields an empty string.
                var emvKernelVersionSplit = emvKernelVersion.Split('=');
                this.EmvKernelVersion = emvKernelVersionSplit.Length == 2 ? emvKernelVersionSplit[1].Replace(".", string.Empty) : string.Empty;
            }
        }

        /// <summary>
        /// Get the Card Data for dip card data
        /// </summary>
        /// <param name="tags">Tag collection named properly spelled instead of Verifone lowercase misspelled</param>
        /// <returns></returns>
        private async Task<CardData> GetIccCardChipCardDataAsync(TlvCollection tags)
        {
            var cardData = new ContactIccCardData();

            // CardData entries are removed from the caller's collection before it is attached, so
            // they are not carried in the chip card data tags.
            tags.Remove(EmvTag.CardData);
            cardData.Tags = tags;

            // In the contact path the kernel version is recorded before encryption. The
            // contactless path records it afterwards, so there it is updated only if
            // GetEncryptedCardDataAsync completes without throwing.
            SetIccCardKernelVersions(tags);

            return await GetEncryptedCardDataAsync(cardData).ConfigureAwait(false);
        }

        /// <summary>
        /// Get the Card Data for contactless icc card data
        /// </summary>
        /// <param name="tags">Tag collection named properly spelled instead of Verifone lowercase misspelled</param>
        /// <returns></returns>
        private async Task<CardData> GetContactlessIccCardChipCardDataAsync(TlvCollection tags)
        {
            var cardData = new ContactlessIccCardData();

            tags.Remove(EmvTag.CardData);
            cardData.Tags = tags;

            var returnVal = await GetEncryptedCardDataAsync(cardData).ConfigureAwait(false);
            // Runs after encryption, so an exception from GetEncryptedCardDataAsync leaves the
            // contactless kernel properties unchanged.
            SetContactlessKernelVersions(tags);
            return returnVal;
        }

        /// <summary>
        /// Set Contactless EMV tags to the Emv tags
        /// </summary>
        /// <param name="tags">Contactless Tags with Emv Tag Values</param>
        internal void SetContactlessKernelVersions(TlvCollection tags)
        {
            // Null tags or a missing value leave all seven contactless kernel properties
            // untouched.
            var kernelVersions = tags?.GetValues(EmvTag.VerifoneCEVMKernel);

            if (kernelVersions != null && kernelVersions.Count > 0)
            {
                var emvKernelVersion = kernelVersions[0].ToAsciiString();
                if (!string.IsNullOrEmpty(emvKernelVersion))
                {
                    // Splitting with a limit of two cuts only at the first ':', so any later
                    // colons stay inside the comma-separated part that follows.
                    var emvKernelVersionSplit = emvKernelVersion.Split(new[] { ':' }, 2);
                    if (emvKernelVersionSplit.Length > 1)
                    {
                        var kernelVersionsList = emvKernelVersionSplit[1].Split(',').ToList();
                        // At least two comma-separated entries are required. A single entry leaves
                        // every property unchanged, while two or more overwrite all seven.
                        if (kernelVersionsList != null && kernelVersionsList.Count > 1)
                        {
                            // Each brand is located by substring match on its marker; the first
                            // entry that contains the marker is used.
                            var VISA = FindEmvType(kernelVersionsList, "CLVI");
                            var MASTERCARD = FindEmvType(kernelVersionsList, "CLMC");
                            var AMEX = FindEmvType(kernelVersionsList, "CLAMEX");
                            var JCB = FindEmvType(kernelVersionsList, "CLJCB");
                            var INTERAC = FindEmvType(kernelVersionsList, "CLINTAC");
                            var DISCOVER = FindEmvType(kernelVersionsList, "CLDISC");
                            var UPI = FindEmvType(kernelVersionsList, "CLUPI");

                            // A brand whose marker is absent gets an empty string, so values from
                            // an earlier call are cleared rather than kept.
                            this.ContactlessEmvKernelVersionVisa = FindKernelVersion(VISA);
                            this.ContactlessEmvKernelVersionMastercard = FindKernelVersion(MASTERCARD);
                            this.ContactlessEmvKernelVersionAmex = FindKernelVersion(AMEX);
                            this.ContactlessEmvKernelVersionJCB = FindKernelVersion(JCB);
                            this.ContactlessEmvKernelVersionInterac = FindKernelVersion(INTERAC);
                            this.ContactlessEmvKernelVersionDiscover = FindKernelVersion(DISCOVER);
                            this.ContactlessEmvKernelVersionUnionPay = FindKernelVersion(UPI);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Internal helper method Find EMV Type
        /// </summary>
        /// <param name="kernelVersionsList"></param>
        /// <param name="EmvType"></param>
        /// <returns></returns>
        private string[] FindEmvType(List<string> kernelVersionsList, string EmvType)
        {
            // Returns null when no entry contains the marker. Otherwise the entry is trimmed and
            // split on single spaces, so " CLVI 12345678ab" becomes ["CLVI", "12345678ab"]. Two
            // spaces in a row produce an empty second element.
            string result = kernelVersionsList.FirstOrDefault(s => s.Contains(EmvType));
            return result?.Trim().Split(' ');
        }

        /// <summary>
        /// Internal helper method Find Kernel Version
        /// </summary>
        /// <param name="kernelVersion"></param>
        /// <returns></returns>
        private string FindKernelVersion(string[] kernelVersion)
        {
            // A null array (brand absent) or an entry with no second token yields an empty
            // version.
            if (kernelVersion == null || kernelVersion.Length < 2)
            {
                return string.Empty;
            }

            // A second token shorter than eight characters, including the empty token from doubled
            // spaces, also yields an empty version.
            if (kernelVersion[1].Length < 8)
            {
                return string.Empty;
            }

            // Keeps only the first eight characters; for example "12345678ab" gives "12345678".
            return kernelVersion[1].Substring(0, 8);
        }

        /// <summary>
        /// Get the Card data for Magnetic Stripe
        /// </summary>
        /// <param name="tags">Tag collection named properly spelled instead of Verifone lowercase misspelled</param>
        /// <returns></returns>
        private async Task<CardData> GetIccCardMagneticStripeDataAsync(TlvCollection tags)
        {
            SwipedCardData cardData = new SwipedCardData();
            // The first CardData value is taken as track 2 and the optional second as track 1; any
            // further values are ignored.
            var trackData = tags.GetValues(EmvTag.CardData);
            if (trackData.Count < 1)
            {
                // The error text formats the first entry mode byte as two hex digits, so the
                // PointOfServiceEntryMode tag must be present for this message to be built.
                throw new PinPadException(PinPadErrorCode.Error, "VerifoneXPI C30 no track data returned for point of service entry mode " +
                                                                 $"m={tags[EmvTag.PointOfServiceEntryMode][0]:X2}");
            }

            cardData.Track2 = trackData[0].ToAsciiString();
            if (trackData.Count > 1)
            {
                cardData.Track1 = trackData[1].ToAsciiString();
            }

            return await GetEncryptedCardDataAsync(cardData).ConfigureAwait(false);
        }

        /// <summary>
        /// Get the Card data for Contact less Magnetic Stripe
        /// </summary>
        /// <param name="tags">Tag collection named properly spelled instead of Verifone lowercase misspelled</param>
        /// <returns></returns>
        private async Task<CardData> GetIccCardContactlessMagneticStripeDataAsync(TlvCollection tags)
        {
            ContactlessMagneticStripeCardData cardData = new ContactlessMagneticStripeCardData();
            // Same track layout as the swiped path; only the card data type handed to encryption
            // differs.
            var trackData = tags.GetValues(EmvTag.CardData);
            if (trackData.Count < 1)
            {
                throw new PinPadException(PinPadErrorCode.Error, "VerifoneXPI C30 no track data returned for point of service entry mode " +
                                                                 $"m={tags[EmvTag.PointOfServiceEntryMode][0]:X2}");
            }

            cardData.Track2 = trackData[0].ToAsciiString();
            if (trackData.Count > 1)
            {
                cardData.Track1 = trackData[1].ToAsciiString();
            }

            return await GetEncryptedCardDataAsync(cardData).ConfigureAwait(false);
        }

        /// <summary>
        /// Continue the Emv transaction with a beginning event
        /// </summary>
        /// <param name="continueEmvTransactionBeginningEventArgs"></param>
        /// <param name="getSignatureEntryBeginningEventArgs">Beginning event args</param>
        /// <returns></returns>
        public override async Task<ContinueEmvTransactionData> ContinueEmvTransactionAsync(ContinueEmvTransactionBeginningEventArgs continueEmvTransactionBeginningEventArgs, GetSignatureEntryBeginningEventArgs getSignatureEntryBeginningEventArgs)
        {
            var returnValue = new ContinueEmvTransactionData();

            // A null argument is treated as Continue. Any other Action skips the device exchange
            // entirely and returns an empty ContinueEmvTransactionData.
            continueEmvTransactionBeginningEventArgs = continueEmvTransactionBeginningEventArgs ?? new ContinueEmvTransactionBeginningEventArgs(BeginningEventAction.Continue);
            if (continueEmvTransactionBeginningEventArgs.Action == BeginningEventAction.Continue)
            {
                // The cashback transaction type is set on the device before C32 is sent, so it
                // applies to this exchange.
                if (continueEmvTransactionBeginningEventArgs.OtherAmount > 0.0m)
                {
                    // set the transaction type to cashback when the amount has been set for OtherAmount.
                    await SetTag9CToCashback().ConfigureAwait(false);
                }

                byte[] packet;
                using (var reqStream = new MemoryStream())
                {
                    var cmdBytes = System.Text.Encoding.ASCII.GetBytes(C32Command);
                    await reqStream.WriteAsync(cmdBytes, 0, cmdBytes.Length).ConfigureAwait(false);
                    // Skipping two bytes reserves the length field. MemoryStream zero-fills the
                    // gap on the next write, and the real length is written into it after the
                    // payload is complete.
                    reqStream.Position += 2; // length

                    // payload
                    // transaction amount
                    cmdBytes = TlvUtility.GetTlvBytes(EmvTag.ReservedVerifone, Convert.ToInt32(continueEmvTransactionBeginningEventArgs.TotalAmount * 100).GetBytes(true));
                    // Amounts are sent in cents: 12.34 becomes 1234. Convert.ToInt32 rounds a
                    // fractional cent to the nearest even value and throws OverflowException for
                    // values beyond the int range.
                    await reqStream.WriteAsync(cmdBytes, 0, cmdBytes.Length).ConfigureAwait(false);

                    // other amount
                    cmdBytes = TlvUtility.GetTlvBytes(EmvTag.ReservedVerifone, Convert.ToInt32(continueEmvTransactionBeginningEventArgs.OtherAmount * 100).GetBytes(true));
                    await reqStream.WriteAsync(cmdBytes, 0, cmdBytes.Length).ConfigureAwait(false);

                    //  unpredictable number = 0
                    cmdBytes = TlvUtility.GetTlvBytes(EmvTag.ReservedVerifone, (byte)0);
                    // This field and the next are single zero bytes, matching the inline notes
                    // above them.
                    await reqStream.WriteAsync(cmdBytes, 0, cmdBytes.Length).ConfigureAwait(false);

                    //  unpredictable number type = 0
                    cmdBytes = TlvUtility.GetTlvBytes(EmvTag.ReservedVerifone, (byte)0);
                    await reqStream.WriteAsync(cmdBytes, 0, cmdBytes.Length).ConfigureAwait(false);

                    // The flag byte is 2 for a refund whatever ForceOnline says, 1 for a
                    // non-refund with ForceOnline, and 0 otherwise.
                    byte transactionType = 0;
                    if (continueEmvTransactionBeginningEventArgs.TransactionType == Shared.Common.TransactionType.Refund)
                    {
                        // Send type 2 (refund) through without any changes
                        transactionType = (byte)2;
                    }
                    else if (continueEmvTransactionBeginningEventArgs.ForceOnline)
                    {
                        transactionType = 1;
                    }

                    //  force online flag
                    cmdBytes = TlvUtility.GetTlvBytes(EmvTag.ReservedVerifone, transactionType);
                    await reqStream.WriteAsync(cmdBytes, 0, cmdBytes.Length).ConfigureAwait(false);

                    // requested tags
                    if (continueEmvTransactionBeginningEventArgs.RequestedTags != null)
                    {
                        // Only the tag identifiers are concatenated, with no values, and the whole
                        // list is wrapped in one TLV. When RequestedTags is null the TLV is
                        // omitted; an empty list still sends it with an empty value.
                        using (var requestedTagsStream = new MemoryStream())
                        {
                            foreach (var tag in continueEmvTransactionBeginningEventArgs.RequestedTags)
                            {
                                var tagBytes = TlvUtility.GetTlvTagBytes(tag);
                                await requestedTagsStream.WriteAsync(tagBytes, 0, tagBytes.Length).ConfigureAwait(false);
                            }

                            cmdBytes = TlvUtility.GetTlvBytes(EmvTag.MessageAuthenticationCode, requestedTagsStream.ToArray());
                            await reqStream.WriteAsync(cmdBytes, 0, cmdBytes.Length).ConfigureAwait(false);
                        }
                    }

                    // Length counts everything after the command text and the two length bytes.
                    // For example, a three-character command with the stream at 40 gives 40 - (3 +
                    // 2) = 35.
                    var payloadPos = (ushort)(reqStream.Position - (C32Command.Length + 2));     // measure pos including reserved filler

                    cmdBytes = payloadPos.GetBytes(true);
                    // Rewinds to the placeholder so the length overwrites it. ToArray returns the
                    // full buffer whatever the current position.
                    reqStream.Position = C32Command.Length;
                    await reqStream.WriteAsync(cmdBytes, 0, cmdBytes.Length).ConfigureAwait(false);

                    packet = reqStream.ToArray();
                }
                // The user-input timeout is used here, unlike the non-user timeout used for C34.
                var response = await WriteReadPacketAsync(packet, triPOSUserInputTimeout).ConfigureAwait(false);
                if (response == null)
                {
                    throw new PinPadException(PinPadErrorCode.Error, $"VerifoneXPI C32 response is null");
                }
                else if (response.Length < 5)
                {
                    throw new PinPadException(PinPadErrorCode.Error, $"VerifoneXPI C32 response len={response.Length}");
                }

                var cmd = response.ToAsciiString();
                // The reply must start with C33Response, not the command that was sent.
                if (!cmd.StartsWith(C33Response))
                {
                    throw new PinPadException(PinPadErrorCode.Error, ErrorMessages.InvalidPindPadResponse + $" : VerifoneXPI C32 response type={cmd.Substring(0, C33Response.Length)}");
                }

                // Called with default flags, so only "00" gets past this point; the returned code
                // is not needed.
                CheckCxxResponseCode(response);

                if (response.Length < 7)
                {
                    throw new PinPadException(PinPadErrorCode.Error, $"VerifoneXPI C32 response missing length len={response.Length}");
                }

                // The payload length is a big-endian 16-bit value in bytes 5 and 6; for example
                // 0x01 0x2C gives 300. It cannot be negative, so the check only rejects zero.
                var payloadLength = (response[5] << 8) + response[6];
                if (payloadLength <= 0)
                {
                    throw new PinPadException(PinPadErrorCode.Error, $"VerifoneXPI C32 response invalid payload length len={payloadLength}");
                }

                // Reads the last payload byte: the prefix, two code bytes, two length bytes, then
                // payloadLength - 1. With a three-byte prefix and a payload of 300, that is offset
                // 3 + 4 + 299 = 306.
                var pinBypass = response.ToAsciiString(C33Response.Length + 2 + 2 + payloadLength - 1, 1);
                // A "3" in that byte is rejected only when an other amount was requested; without
                // one it is ignored.
                if (continueEmvTransactionBeginningEventArgs.OtherAmount > 0.0m && pinBypass == "3")
                {
                    throw new PinPadException(PinPadErrorCode.PinRequiredAndCancelled, ErrorMessages.PinBypassNotAllowed + $" : VerifoneXPI C33");
                }

                // Parsing starts after the command-length prefix plus four bytes for the response
                // code and the length field.
                var tags = TlvUtility.ParseTlvData(response, C32Command.Length + 2 + 2, payloadLength);

                // PIN data comes from the outer tags, while the Workspace value holds a nested TLV
                // block that becomes the returned Tags.
                this.GetPinDataFromResponse(tags, returnValue);
                if (tags.ContainsKey(EmvTag.Workspace))
                {
                    var cevmResponseData = tags[EmvTag.Workspace];
                    returnValue.Tags = TlvUtility.ParseTlvData(cevmResponseData, 0, cevmResponseData.Length);
                    // Reached only when the other amount is zero, so the value is always
                    // "000000000000" converted from hex. If Workspace is absent, returnValue.Tags
                    // is never set.
                    if (continueEmvTransactionBeginningEventArgs.OtherAmount == 0.0m)
                    {
                        var requestedAmountBytes = string.Format("{0:D12}", Convert.ToInt32(continueEmvTransactionBeginningEventArgs.OtherAmount * 100)).HexToByteArray();
                        returnValue.Tags[EmvTag.AmountOtherBinary] = requestedAmountBytes;
                    }
                }
            }

            return returnValue;
        }

        /// <summary>
        /// Gets the Pin Data from trip tags
        /// </summary>
        /// <param name="tags"></param>
        /// <param name="returnValue"></param>
        internal void GetPinDataFromResponse(TlvCollection tags, ContinueEmvTransactionData returnValue)
        {
            // Does nothing when the tag is absent or its ASCII text is empty, leaving PinData
            // unset.
            if (tags.ContainsKey(EmvTag.PinBlk) && tags[EmvTag.PinBlk].ToAsciiString().Length > 0)
            {
                var pinStr = tags[EmvTag.PinBlk].ToAsciiString();
                // The PIN text is split at separator value 28 into its two parts.
                var tagSplit = pinStr.Split((byte)28, StringSplitOptions.None);
                // Without a separator a fixed layout is assumed: the first 20 characters, then the
                // rest. A 36-character string gives parts of 20 and 16, and fewer than 20
                // characters is an error.
                if (tagSplit.Length < 2)
                {
                    if (pinStr.Length < 20)
                    {
                        throw new PinPadException(PinPadErrorCode.Error, $"VerifoneXPI C32 response invalid PIN data len={pinStr.Length}");
                    }

                    tagSplit = new string[2];
                    tagSplit[0] = pinStr.Substring(0, 20);
                    tagSplit[1] = pinStr.Substring(20);
                }

                // The second part is passed first to PinData and the first part second. When the
                // separator splits the text into more than two parts, the extra parts are ignored.
                returnValue.PinData = new PinData(tagSplit[1], tagSplit[0]);
            }
        }

        /// <summary>
        /// Finalize the Transaction
        /// </summary>
        /// <param name="finalizeTransactionEventArgs">Beginning event args</param>
        /// <param name="getSignatureEntryBeginningEventArgs">Beginning event args</param>
        /// <returns></returns>
        public override async Task<FinalizedTransactionData> FinalizeTransactionAsync(FinalizeTransactionBeginningEventArgs finalizeTransactionEventArgs, GetSignatureEntryBeginningEventArgs getSignatureEntryBeginningEventArgs)
        {
            // Null arguments become a default Continue instance, so the property reads below never
            // see null.
            finalizeTransactionEventArgs = finalizeTransactionEventArgs ?? new FinalizeTransactionBeginningEventArgs(BeginningEventAction.Continue);
            // The status is "required but not supported" only when a signature is requested and
            // the pad cannot capture one; every other case reports SignaturePresent.
            var returnValue = new FinalizedTransactionData()
            {
                SignatureStatusCodeDto = finalizeTransactionEventArgs.GetSignature && !this.CanDoSignatureEntry ? SignatureStatusCodeDto.SignatureRequiredNotSupportedByPinPad : SignatureStatusCodeDto.SignaturePresent
            };

            // Only contact chip transactions send C34. Other entry methods show a final message
            // when the transaction is online, and return just the signature status when it is
            // offline.
            if (finalizeTransactionEventArgs.CardDataEntryMethod == CardDataEntryMethods.ContactIcc)
            {
                if (finalizeTransactionEventArgs.ResponseTags != null)
                {
                    // Both script tags are taken out of ResponseTags and written to file instead
                    // of being sent in the C34 tag block. The file write happens even when a tag
                    // has no values.
                    foreach (var tag in new[] { EmvTag.ResponseTagsData, EmvTag.IssuerScriptResults })
                    {
                        var issuerScripts = new List<byte[]>();
                        foreach (var s in finalizeTransactionEventArgs.ResponseTags.GetValues(tag))
                        {
                            issuerScripts.Add(s);
                        }

                        finalizeTransactionEventArgs.ResponseTags.Remove(tag);
                        await WriteScriptsToFileAsync(tag, issuerScripts).ConfigureAwait(false);
                    }
                }

                byte[] packet;
                using (var reqStream = new MemoryStream())
                {
                    var cmdBytes = System.Text.Encoding.ASCII.GetBytes(C34Command);
                    await reqStream.WriteAsync(cmdBytes, 0, cmdBytes.Length).ConfigureAwait(false);
                    reqStream.Position += 2; // length

                    // payload
                    // host definition status
                    if (finalizeTransactionEventArgs.ProcessedOnline)
                    {
                        // Host status byte: online approved 0, online declined 1. The offline
                        // branch uses approved 3 and declined 2.
                        cmdBytes = TlvUtility.GetTlvBytes(EmvTag.ReservedVerifone, (byte)(finalizeTransactionEventArgs.Approved ? 0 : 1));
                    }
                    else
                    {
                        cmdBytes = TlvUtility.GetTlvBytes(EmvTag.ReservedVerifone, (byte)(finalizeTransactionEventArgs.Approved ? 3 : 2));
                    }

                    await reqStream.WriteAsync(cmdBytes, 0, cmdBytes.Length).ConfigureAwait(false);

                    // Transaction was offline or online
                    if (finalizeTransactionEventArgs.IsOfflineTransaction)
                    {
                        // A separate flag marks the transaction as offline (0) or not (1),
                        // independent of the ProcessedOnline choice above.
                        cmdBytes = TlvUtility.GetTlvBytes(EmvTag.ReservedVerifone, (byte)0);
                    }
                    else
                    {
                        cmdBytes = TlvUtility.GetTlvBytes(EmvTag.ReservedVerifone, (byte)1);
                    }

                    await reqStream.WriteAsync(cmdBytes, 0, cmdBytes.Length).ConfigureAwait(false);

                    // The remaining response tags are re-encoded with their values. The wrapping
                    // TLV is always sent, empty when ResponseTags is null.
                    using (var responseTagsStream = new MemoryStream())
                    {
                        if (finalizeTransactionEventArgs.ResponseTags != null)
                        {
                            foreach (var tag in finalizeTransactionEventArgs.ResponseTags)
                            {
                                var tagBytes = TlvUtility.GetTlvBytes(tag.Key, tag.Value);
                                await responseTagsStream.WriteAsync(tagBytes, 0, tagBytes.Length);
                            }
                        }

                        cmdBytes = TlvUtility.GetTlvBytes(EmvTag.MessageAuthenticationCode, responseTagsStream.ToArray());
                        await reqStream.WriteAsync(cmdBytes, 0, cmdBytes.Length).ConfigureAwait(false);
                    }

                    // Same length patch as in C32: the payload size excludes the command text and
                    // the two length bytes.
                    var payloadPos = (ushort)(reqStream.Position - (C34Command.Length + 2));     // measure pos including reserved filler

                    cmdBytes = payloadPos.GetBytes(true);
                    reqStream.Position = C34Command.Length;
                    await reqStream.WriteAsync(cmdBytes, 0, cmdBytes.Length).ConfigureAwait(false);

                    packet = reqStream.ToArray();
                }

                var response = await WriteReadPacketAsync(packet, NonUserInputTimeout).ConfigureAwait(false);
                if (response == null)
                {
                    throw new PinPadException(PinPadErrorCode.Error, $"VerifoneXPI C34 response is null");
                }
                else if (response.Length < 5)
                {
                    throw new PinPadException(PinPadErrorCode.Error, $"VerifoneXPI C34 response len={response.Length}");
                }

                var cmd = response.ToAsciiString();
                // Unlike C32, the reply is expected to start with the same command text that was
                // sent.
                if (!cmd.StartsWith(C34Command))
                {
                    throw new PinPadException(PinPadErrorCode.Error, ErrorMessages.InvalidPindPadResponse + $" : VerifoneXPI C34 response type={cmd.Substring(0, C34Command.Length)}");
                }

                CheckCxxResponseCode(response);

                if (response.Length < 7)
                {
                    throw new PinPadException(PinPadErrorCode.Error, $"VerifoneXPI C34 response missing length len={response.Length}");
                }

                // Same big-endian length read as in C32, so only zero fails the check.
                var payloadLength = (response[5] << 8) + response[6];
                if (payloadLength <= 0)
                {
                    throw new PinPadException(PinPadErrorCode.Error, $"VerifoneXPI C34 response invalid payload length len={payloadLength}");
                }

                var tags = TlvUtility.ParseTlvData(response, C34Command.Length + 2 + 2, payloadLength);

                // Script results are rebuilt only when the device did not return
                // IssuerAuthenticationData itself.
                if (!tags.ContainsKey(EmvTag.IssuerAuthenticationData))
                {
                    var scriptResults = tags.GetValues(EmvTag.CardData);
                    if (scriptResults.Count > 0)
                    {
                        // The first byte of the first CardData value is a count, and the following
                        // values are the results. For example [0x02], A, B gives a count of 2,
                        // which matches 3 - 1, so A and B are concatenated.
                        var scriptResultsCount = scriptResults[0][0];
                        Log.Debug($"VerifoneXPI C34 response reports {scriptResultsCount} script results, actual count is {scriptResults.Count - 1}", RequestGuid);

                        // A count that disagrees with the number of values received fails the
                        // whole finalize rather than sending a partial result.
                        if (scriptResultsCount != (scriptResults.Count - 1))
                        {
                            throw new PinPadException(PinPadErrorCode.Error, $"VerifoneXPI C34 response reports {scriptResultsCount} script results, actual count is {scriptResults.Count - 1}");
                        }

                        if (scriptResultsCount > 0)
                        {
                            using (var reqStream = new MemoryStream())
                            {
                                for (var i = 1; i <= scriptResultsCount; i++)
                                {
                                    await reqStream.WriteAsync(scriptResults[i], 0, scriptResults[i].Length).ConfigureAwait(false);
                                }

                                tags.Add(EmvTag.IssuerAuthenticationData, reqStream.ToArray());
                            }
                        }
                        else
                        {
                            Log.Debug("VerifoneXPI C34 response reports empty issuer script results", RequestGuid);
                        }
                    }
                }
                // CardData is always stripped before the tags are returned, whether or not script
                // results were rebuilt.
                tags.Remove(EmvTag.CardData);
                returnValue.Tags = tags;

                // The contact path always waits a fixed two seconds before returning.
                await Task.Delay(2000).ConfigureAwait(false);
            }
            else if (!finalizeTransactionEventArgs.IsOfflineTransaction)
            {
                // Non-contact online transactions only display the final message; returnValue.Tags
                // stays unset.
                await DisplayFinalMessage(finalizeTransactionEventArgs).ConfigureAwait(false);
            }

            return returnValue;
        }
    }
}
