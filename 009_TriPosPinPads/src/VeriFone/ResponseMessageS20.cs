using log4net;
using System;
using System.Linq;
using TriPos.PinPads.Exceptions;
using TriPos.Shared.Exceptions;
using TriPos.Shared.Extensions;
using TriPos.Shared.Logging;
using TriPos.Shared.Resources;

namespace TriPos.PinPads.VeriFone
{
    /// <summary>
    /// Parses an S20 card-read reply. The constructor takes the response type, code, fields and
    /// action taken from the raw bytes in that order; the parameterless constructor leaves all of
    /// them unset.
    /// </summary>
    internal class ResponseMessageS20
    {
        private const int S20MinimumResponseLength = 2;
        private const int S20MinimumResponseFieldCount = 3;
        private const string S20CancelKey = "03";
        private const string S20Timeout = "02";
        private const string S20Success = "00";
        private const string S20Command = "S20";

        private readonly S20ResponseType responseMessageType;

        public byte[] RawResponse { get; private set; }
        public string AsciiResponse { get; private set; }

        public ResponseMessageS20(byte[] rawResponse)
        {
            RawResponse = rawResponse;
            AsciiResponse = rawResponse.ToAsciiString();
            // Must run before the field split, because ActionTaken reads Fields.
            responseMessageType = DetermineResponseType();
            ResponseCode = GetResponseCode(AsciiResponse);
            Fields = SplitIntoFields();
            ActionTaken = DetermineActionTaken();
        }

        public ResponseMessageS20()
        {
        }

        /// <summary>
        /// Only a four-field reply is examined; any other field count, or an unknown value in field
        /// 3, gives Swiped.
        /// </summary>
        private ActionTaken DetermineActionTaken()
        {
            ActionTaken actionTaken = ActionTaken.Swiped;
            if (Fields.Length != 4)
            {
                //Swiped by default or if for some reason we don't have the real value
                return actionTaken;
            }

            //Action taken is always field 3 for S20 responses

            //0 means user swiped, 1 means user tapped, 2 means user timed out with no action taken,
            //3 means user canceled with no action taken
            if (Fields[3] == "0")
            {
                actionTaken = ActionTaken.Swiped;
            }
            else if (Fields[3] == "1") //Not sure if this is still used.  Was in use for Vx690
            {
                actionTaken = ActionTaken.Tapped;
            }
            else if (Fields[3].StartsWith("1")) //Use this for Vx810 because it can return '1' and other information
            {
                actionTaken = ActionTaken.Tapped;
            }

            return actionTaken;
        }

        private string[] SplitIntoFields()
        {
            //Response should be split by a field separator
            return AsciiResponse.Split((byte)0x1c, StringSplitOptions.None);
        }
        public string[] Fields { get; private set; }

        public string ResponseCode { get; private set; }

        public ActionTaken ActionTaken { get; private set; }

        private string GetResponseCode(string asciiResponse)
        {
            return asciiResponse.SafeSubstring(0, 2);
        }

        /// <summary>
        /// The order of checks matters: a too-short reply is classed before any status prefix is
        /// tested, and any unrecognised status counts as Failed.
        /// </summary>
        private S20ResponseType DetermineResponseType()
        {
            if (RawResponse.Length < S20MinimumResponseLength)
            {
                return S20ResponseType.InvalidLength;
            }
            if (AsciiResponse.StartsWith(S20Timeout))
            {
                return S20ResponseType.TimedOut;
            }
            if (AsciiResponse.StartsWith(S20CancelKey))
            {
                return S20ResponseType.UserCanceled;
            }
            if (AsciiResponse.StartsWith(S20Success))
            {
                return S20ResponseType.Success;
            }
            return S20ResponseType.Failed;
        }

        public void ThrowIfInvalidResponseLength(Guid requestGuid)
        {
            if (responseMessageType == S20ResponseType.InvalidLength)
            {
                throw new PinPadException(PinPadErrorCode.Error, $"VerifoneXPI S20 length is invalid length={RawResponse.Length}");
            }
        }

        /// <summary>
        /// A Failed status is still accepted when track data appears usable, so only a failure
        /// without track data throws the supplied exception.
        /// </summary>
        public void ThrowIfFailed(PinPadException ex, Guid requestGuid)
        {
            //The reader was not able to read data from the card, i.e., chip could not be read or swiped, tapped, or inserted
            if (responseMessageType == S20ResponseType.Failed
                && !Track1or2ExistsAndSeemsValid())
            {
                throw ex;
            }
        }

        public void ThrowIfTimout(Guid requestGuid)
        {
            if (responseMessageType == S20ResponseType.TimedOut )
            {
                throw new PinPadException(PinPadErrorCode.Timeout, $"{ErrorMessages.TransactionTimeout} :  VerifoneXPI {S20Command}");
            }
        }

        public bool UserCancelled(Guid requestGuid)
        {
            return responseMessageType == S20ResponseType.UserCanceled;
        }

        public void ThrowIfInvalidFieldLength(PinPadException ex, Guid requestGuid)
        {
            if (Fields.Length < S20MinimumResponseFieldCount)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Track 1 comes from field 0 after its two-character status, and track 2 from field 1.
        /// Either one counts as present when it has more than two non-blank characters.
        /// </summary>
        private bool Track1or2ExistsAndSeemsValid()
        {
            //If we have track 1 OR track 2, consider data to be valid
            string track1Data = Fields[0].Substring(2);
            if (!String.IsNullOrWhiteSpace(track1Data) && track1Data.Length > 2)
            {
                return true;
            }
            // A reply with no FS separator has only field 0, so track 2 is not checked.
            if (Fields.Length < 2)
            {
                return false;
            }
            string track2Data = Fields[1];
            if (!String.IsNullOrWhiteSpace(track2Data) && track2Data.Length > 2)
            {
                return true;
            }
            return false;
        }

        private enum S20ResponseType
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
