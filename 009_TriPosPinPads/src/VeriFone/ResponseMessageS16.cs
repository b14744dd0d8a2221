/*
 * Interprets an S16 response from the pin pad. The constructor converts the raw bytes to ASCII and
 * classifies the response by its leading characters: "00" is success, "02" a timeout, "03" a
 * cancel, any other text a failure, and fewer than two bytes an invalid length. It then keeps the
 * first two characters as ResponseCode, splits the whole text into fields on the field separator,
 * and sets ActionTaken. Callers then use the ThrowIf methods and UserCancelled to act on that
 * classification. A failed response is still let through when the first or second field appears to
 * hold track data.
 */
using System;

namespace TriPos.PinPads.VeriFone
{
    using TriPos.PinPads.Exceptions;
    using TriPos.Shared.Extensions;
    using TriPos.Shared.Logging;
    using TriPos.Shared.Resources;

    internal class ResponseMessageS16
    {
        /// <summary>
        /// Two bytes is both the shortest valid response and the width of the leading response
        /// code.
        /// </summary>
        private const int S16MinimumResponseLength = 2;
        private const int S16MinimumResponseFieldCount = 3;
        private const string S16CancelKey = "03";
        private const string S16Timeout = "02";
        private const string S16Success = "00";
        private const string S16Command = "S16";
        /// <summary>
        /// Set once in the constructor and read by every check method.
        /// </summary>
        private readonly ResponseMessageS16.S16ResponseType responseMessageType;

        
        public byte[] RawResponse { get; private set; }
        public string AsciiResponse { get; private set; }


        /// <summary>
        /// AsciiResponse must be assigned first, because DetermineResponseType, GetResponseCode and
        /// SplitIntoFields all read it.
        /// </summary>
        public ResponseMessageS16(byte[] rawResponse)
        {
            RawResponse = rawResponse;
            AsciiResponse = rawResponse.ToAsciiString();
            this.responseMessageType = DetermineResponseType();
            this.ResponseCode = GetResponseCode(AsciiResponse);
            this.Fields = this.SplitIntoFields();
            ActionTaken = DetermineActionTaken();
        }

        /// <summary>
        /// Leaves RawResponse, AsciiResponse, Fields and ResponseCode null and the type at its
        /// default value, Unkown, so none of the type-based checks fire.
        /// </summary>
        public ResponseMessageS16()
        {

        }

        private ActionTaken DetermineActionTaken()
        {
            // Always reports Swiped, whatever the response contains.
            var actionTaken = ActionTaken.Swiped;
           
            return actionTaken;
        }

        private string[] SplitIntoFields()
        {
            // The first field still begins with the two-character response code, which is why the
            // track check skips two characters.
            return AsciiResponse.Split(Shared.PinPadConstants.SeparatorField);
        }
        public string[] Fields { get; private set; }
        public string ResponseCode { get; private set; }
        public ActionTaken ActionTaken { get; private set; }

        string GetResponseCode(string asciiResponse)
        {
            return asciiResponse.SafeSubstring(0, S16MinimumResponseLength);
        }
        private S16ResponseType DetermineResponseType()
        {
            // Length is measured on the raw bytes and checked before any prefix, so a one-byte
            // response is InvalidLength even if it starts with "0".
            if (RawResponse.Length < S16MinimumResponseLength)
            {
                return S16ResponseType.InvalidLength;
            }
            else if (AsciiResponse.StartsWith(S16Timeout))
            {
                return S16ResponseType.TimedOut;
            }
            else if (AsciiResponse.StartsWith(S16CancelKey))
            {
                return S16ResponseType.UserCanceled;
            }
            else if (AsciiResponse.StartsWith(S16Success))
            {
                return S16ResponseType.Success;
            }
            else
            {
                return S16ResponseType.Failed;
            }
        }
        public void ThrowIfInvalidResponseLength(Guid requestGuid)
        {
            if (this.responseMessageType == S16ResponseType.InvalidLength)            
                throw new PinPadException(PinPadErrorCode.Error, "VerifoneXPI S16 length is invalid length=" + RawResponse.Length);
            
        }
        /// <summary>
        /// The caller supplies the exception to throw. For example, a response starting "05" whose
        /// first field is "05ABC" is not thrown, because "ABC" counts as track data.
        /// </summary>
        public void ThrowIfFailed(PinPadException ex, Guid requestGuid)
        {
            if (this.responseMessageType == S16ResponseType.Failed && !Track1or2ExistsAndSeemsValid())
                throw ex;
        }
        public void ThrowIfTimout(Guid requestGuid)
        {
            if (this.responseMessageType == S16ResponseType.TimedOut)
                throw new PinPadException(PinPadErrorCode.Timeout, ErrorMessages.TransactionTimeout + " :  VerifoneXPI S16");
        }
        public bool UserCancelled(Guid requestGuid)
        {
            return this.responseMessageType == S16ResponseType.UserCanceled;

        }
        /// <summary>
        /// For example, a response with no separators has a single field and fails the three-field
        /// minimum.
        /// </summary>
        public void ThrowIfInvalidFieldLength(PinPadException ex, Guid requestGuid)
        {
            if (this.Fields.Length < S16MinimumResponseFieldCount)
                throw ex;
        }
        private bool Track1or2ExistsAndSeemsValid()
        {
            // Dropping the two-character code leaves the track text; field "05ABC" gives "ABC",
            // three characters, which is enough to count as present.
            var track1 = this.Fields[0].Substring(2); 
            if (!string.IsNullOrWhiteSpace(track1) && track1.Length > 2)
                return true;

            // With only one field there is no second track to check.
            if (this.Fields.Length < 2)
                return false;

            var track2 = this.Fields[1];
            if (!string.IsNullOrWhiteSpace(track2) && track2.Length > 2)
                return true;

            return false;
        }

        /// <summary>
        /// Unkown is the first member and so the default value; only an instance from the
        /// parameterless constructor holds it.
        /// </summary>
        private enum S16ResponseType
        {
            Unkown,
            InvalidLength,
            TimedOut,
            UserCanceled,
            Success,
            Failed
        }


    }
}
