/*
 * Base for parsed pin pad replies: subclasses supply ParseResponse and Successful and record
 * failures in ErrorMessage, which by default is all HasError looks at.
 */
using System;
using TriPos.PinPads.Transport;
using TriPos.Shared.Resources;

namespace TriPos.PinPads.Common
{
    public abstract class ResponseBase : IResponse
    {
        /// <summary>
        /// The field separator (ASCII FS) between the fields of a reply.
        /// </summary>
        protected const char DelimKey = PinPadTransport.FsChar;

        public string ErrorMessage { get; set; }

        public abstract bool Successful { get; }

        public abstract bool ParseResponse(byte[] response);

        public virtual bool HasError => !string.IsNullOrEmpty(ErrorMessage);

        /// <summary>
        /// Checks in order that the reply is not null, is at least as long as the command, has a
        /// first FS field that starts with the command, and has at least minFieldCount fields. The
        /// first failure stores its message in ErrorMessage and returns false. For example,
        /// "XCLS&lt;FS&gt;1" with command "XCLS" and minFieldCount 2 passes, but fails with
        /// minFieldCount 3. A passing call leaves ErrorMessage unchanged.
        /// </summary>
        protected bool ValidateCommandTypeAndLength(string responseString, string command, int minFieldCount)
        {
            if (responseString == null)
            {
                ErrorMessage = $"VerifoneFA {command} response string is null.";
                return false;
            }

            if (responseString.Length < command.Length)
            {
                ErrorMessage = $"{ErrorMessages.InvalidPindPadResponse} : VerifoneFA {command} response len={responseString.Length}";
                return false;
            }

            var responseParts = responseString.Split(DelimKey);
            if (!responseParts[0].StartsWith(command))
            {
                ErrorMessage = $"{ErrorMessages.InvalidPindPadResponse} : VerifoneFAXPI {command} invalid response type: {responseParts[0]}";
                return false;
            }

            if (responseParts.Length < minFieldCount)
            {
                ErrorMessage = $"VerifoneFAXPI {command} response field limit not met: {responseParts.Length}";
                return false;
            }

            return true;
        }
    }
}
