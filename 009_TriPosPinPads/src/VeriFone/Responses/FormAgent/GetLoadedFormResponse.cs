/*
 * Reads the name of the currently loaded form from an XGLF reply. The reply must hold exactly the
 * command and one non-empty name field; otherwise ErrorMessage is set and FormName is left
 * unchanged. Successful just checks that FormName holds text.
 */
using System;
using TriPos.PinPads.Common;
using TriPos.Shared;
using TriPos.Shared.Extensions;

namespace TriPos.PinPads.VeriFone.Responses.FormAgent
{
    /// <summary>
    /// This class handles an Get Loaded Form response.
    /// </summary>
    public class GetLoadedFormResponse : ResponseBase
    {
        /// <summary>
        /// The expected response count
        /// </summary>
        private const int ExpectedResponseCount = 2;

        private const string SuccessValue = "1";

        /// <summary>
        /// The command
        /// </summary>
        private const string Command = "XGLF";

        /// <summary>
        /// Retrieves the forms name.
        /// </summary>
        /// <value>The forms name.</value>
        public string FormName { get; set; }

        public override bool Successful
        {
            get
            {
                return !string.IsNullOrEmpty(this.FormName);
            }
        }

        public override bool ParseResponse(byte[] response)
        {
            string responseString = response.ToAsciiString();

            if (!ValidateCommandTypeAndLength(responseString, Command, ExpectedResponseCount))
            {
                return false;
            }

            string[] xpiFields = responseString.Split(PinPadConstants.SeparatorField);
            // This is stricter than the minimum check, because a reply with extra fields is
            // rejected too. Example: XGLF, separator, MAIN passes and sets FormName to MAIN, while
            // XGLF followed by an empty field fails the next check.
            if (xpiFields.Length != ExpectedResponseCount)
            {
                this.ErrorMessage = "VerifoneFA XGLF returned the wrong number of items";
                return false;
            }
            else if (string.IsNullOrEmpty(xpiFields[1]))
            {
                this.ErrorMessage = "VerifoneFA XGLF returned empty FormName";
                return false;
            }

            this.FormName = xpiFields[1];

            return true;
        }
    }
}
