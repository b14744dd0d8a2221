/*
 * Pin pad failure exception that turns a PinPadErrorCode into a TransactionFlowStatus and a
 * readable message, then hands both to TransactionFlowException. Each public error-code
 * constructor goes through the static ResolveErrorCode, and the status/text pair it returns feeds
 * the private constructor. The constructor that takes a status skips the mapping and uses its
 * message as given. An unmapped code makes ResolveErrorCode throw while the constructor arguments
 * are being built, so the caller gets ArgumentOutOfRangeException instead of a PinPadException.
 */
using System;
using System.Runtime.Serialization;
using TriPos.Shared.Exceptions;
using TriPos.Shared.Extensions;
using TriPos.Shared.Common;
using System.Text;
using System.Collections.Generic;

namespace TriPos.PinPads.Exceptions
{
    [Serializable]
    public class PinPadException : TransactionFlowException
    {
        public PinPadException(TransactionFlowStatus status, string message) : base(message, status) { }

        public PinPadException(PinPadErrorCode errorCode)
            : this(errorCode, string.Empty)
        { }

        /// <summary>
        /// The message is only the canned text for the code, because the caller text is empty.
        /// </summary>
        public PinPadException(PinPadErrorCode errorCode, Exception innerException)
            : this(ResolveErrorCode(errorCode, string.Empty), innerException)
        { }

        /// <summary>
        /// There is no inner exception here, and the code-only constructor also ends up here with
        /// an empty message.
        /// </summary>
        public PinPadException(PinPadErrorCode errorCode, string message)
            : this(ResolveErrorCode(errorCode, message), null)
        { }

        private PinPadException(KeyValuePair<TransactionFlowStatus, string> valuePair, Exception innerException)
            : base(valuePair.Value, valuePair.Key, innerException)
        { }

        /// <summary>
        /// Starts from the caller's text, which the shared EnsureEndsWith helpers make end with a
        /// period and then pad, and appends one canned line for the code. Example: Timeout with
        /// "Read failed" gives PinPadTimeout and the text "Read failed.", the padding, then "PIN
        /// pad timeout" with a trailing newline.
        /// </summary>
        private static KeyValuePair<TransactionFlowStatus, string> ResolveErrorCode(PinPadErrorCode errorCode, string message)
        {
            TransactionFlowStatus status;
            
            // Null or whitespace-only text adds nothing, so the canned line stands alone.
            var sb = new StringBuilder(message.IsNullorWhitespace() ? "" : message.EnsureEndsWith('.').EnsureEndsWith( 2, ' ' ));
            switch (errorCode)
            {
                case PinPadErrorCode.Timeout:
                    status = TransactionFlowStatus.PinPadTimeout;
                    sb.AppendLine ( "PIN pad timeout" );
                    break;
                case PinPadErrorCode.Cancelled:
                    status = TransactionFlowStatus.CancelledByCardholder;
                    sb.AppendLine ( "Cancelled by cardholder" );
                    break;
                // Maps to the same status as Cancelled, so only the message tells the two apart.
                case PinPadErrorCode.PinRequiredAndCancelled:
                    status = TransactionFlowStatus.CancelledByCardholder;
                    sb.AppendLine ( "Missing PIN" );
                    break;
                case PinPadErrorCode.ChipError:
                    status = TransactionFlowStatus.ChipError;
                    sb.AppendLine( "Chip error" );
                    break;
                case PinPadErrorCode.Error:
                    status = TransactionFlowStatus.PinPadError;
                    sb.AppendLine( "PIN pad error" );
                    break;
                case PinPadErrorCode.FailedVerification:
                    status = TransactionFlowStatus.Failed;
                    sb.AppendLine( "Failed Verification" );
                    break;
                case PinPadErrorCode.Callback:
                    status = TransactionFlowStatus.Failed;
                    sb.AppendLine( "Callback" );
                    break;
                case PinPadErrorCode.Success:
                    status = TransactionFlowStatus.Failed;
                    sb.AppendLine( "Success" );
                    break;
                // A keyed-debit-only card reports the generic PinPadError status, as a missing
                // P2PE key does, and only its text tells them apart.
                case PinPadErrorCode.KeyedDebitCard:
                    status = TransactionFlowStatus.PinPadError;
                    sb.AppendLine ( "Keyed debit only card" );
                    break;
                case PinPadErrorCode.ChipReaderError:
                    status = TransactionFlowStatus.ChipReaderError;
                    sb.AppendLine ( "Chip reader error" );
                    break;
                case PinPadErrorCode.UseChipReader:
                    status = TransactionFlowStatus.ContactChipAgain;
                    sb.AppendLine ( "Use chip reader" );
                    break;
                case PinPadErrorCode.UseMagneticStripe:
                    status = TransactionFlowStatus.CardSwipeAgain;
                    sb.AppendLine ( "Use magnetic stripe" );
                    break;
                case PinPadErrorCode.CardRemoved:
                    status = TransactionFlowStatus.CardRemoved;
                    sb.AppendLine ( "Card removed" );
                    break;
                case PinPadErrorCode.CardBlocked:
                    status = TransactionFlowStatus.CardBlocked;
                    sb.AppendLine ( "Card blocked" );
                    break;
                case PinPadErrorCode.CardNotSupported:
                    status = TransactionFlowStatus.CardNotSupported;
                    sb.AppendLine ( "Card not supported" );
                    break;
                case PinPadErrorCode.BadCard:
                    status = TransactionFlowStatus.BadCard;
                    sb.AppendLine ( "Bad card" );
                    break;
                case PinPadErrorCode.CandidateListEmpty:
                    status = TransactionFlowStatus.CandidateListEmpty;
                    sb.AppendLine ( "Candidate list empty" );
                    break;
                case PinPadErrorCode.IssuerAuthenticationFailed:
                    status = TransactionFlowStatus.IssuerAuthenticationFailed;
                    sb.AppendLine ( "Issuer authentication failed" );
                    break;
                case PinPadErrorCode.CardDataEncryptionNotEnabled:
                    status = TransactionFlowStatus.CardDataEncryptionNotEnabled;
                    sb.AppendLine ( "Card data encryption is not enabled" );
                    break;
                case PinPadErrorCode.ApplicationBlocked:
                    status = TransactionFlowStatus.ApplicationBlocked;
                    sb.AppendLine ( "Application blocked" );
                    break;
                case PinPadErrorCode.MissingP2peKey:
                    status = TransactionFlowStatus.PinPadError;
                    sb.AppendLine ( "Missing P2PE Key" );
                    break;
                case PinPadErrorCode.ModelAndDriverMismatch:
                    // No canned text is appended, so the message is only the caller's text, which
                    // may be empty.
                    status = TransactionFlowStatus.ModelAndDriverMismatch;
                    break;
                case PinPadErrorCode.ProgrammaticallyCancelled:
                    status = TransactionFlowStatus.ProgrammaticallyCancelled;
                    sb.AppendLine ( "Cancelled by cardholder" );
                    break;
                default:
                    // Throws instead of picking a status, so every PinPadErrorCode member needs a
                    // case here.
                    throw new ArgumentOutOfRangeException( nameof( errorCode ) );
            }

            // TrimStart strips only leading CR and LF characters, and those can come only from the
            // caller's text. The newline that AppendLine put at the end is kept.
            return new KeyValuePair<TransactionFlowStatus, string>(status, sb.ToString().TrimStart(Environment.NewLine.ToCharArray()));
        }

        /// <summary>
        /// Protected, so only derived types can create an instance without a status. The second
        /// constructor rebuilds an instance from serialized data.
        /// </summary>
        protected PinPadException() { }
        protected PinPadException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
