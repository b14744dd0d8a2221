/*
 * Parses one reply that carries several sub-replies separated by the record separator U+001E,
 * handing each segment to the parser at the same position in Responses. The segment count must
 * equal the parser count, so the order given to the constructor fixes which parser reads which
 * segment. Sub-parser errors are joined into this ErrorMessage with newlines, and Successful asks
 * every sub-response.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TriPos.PinPads.Common;
using TriPos.Shared;
using TriPos.Shared.Extensions;
using TriPos.Shared.Resources;

namespace TriPos.PinPads.VeriFone.Responses.FormAgent
{
    /// <summary>
    /// Handles the batch response.
    /// </summary>
    public class BatchResponse : ResponseBase
    {
        /// <summary>
        /// The command
        /// </summary>
        private const string Command = "XBATCH";

        /// <summary>
        /// The minimum field count expected.
        /// </summary>
        private const int MinFieldCount = 2;

        /// <summary>
        /// Initializes a new instance of the <see cref="BatchResponse"/> class.
        /// </summary>
        public BatchResponse()
        {
            this.Responses = new List<IResponse>();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="BatchResponse"/> class.
        /// </summary>
        /// <param name="responseTypesExepected">The response types exepected.</param>
        public BatchResponse(IEnumerable<IResponse> responseTypesExepected)
        {
            this.Responses = new List<IResponse>(responseTypesExepected);
        }

        /// <summary>
        /// Gets the responses.
        /// </summary>
        public List<IResponse> Responses { get; private set; }

        public override bool Successful
        {
            get
            {
                // All over an empty list is true, so a batch built with the parameterless
                // constructor reports success.
                return this.Responses.All(response => response.Successful);
            }
        }

        public override bool ParseResponse(byte[] response)
        {
            string responseString = response.ToAsciiString();

            if (!ValidateCommandTypeAndLength(responseString, Command, MinFieldCount))
            {
                return false;
            }

            // Counts segments over the whole reply, command included; a mismatch with Responses
            // rejects the reply before any sub-parser runs.
            string[] batches = responseString.Split('\u001E'); 
            if (batches.Length != this.Responses.Count)
            {
                this.ErrorMessage = ErrorMessages.InvalidPindPadResponse + " : VerifoneFAXPI XBATCH invalid response count: " + batches.Length + " expected: " + this.Responses.Count;
                return false;
            }

            // String offsets are used as byte offsets below. Example with a one-character
            // separator: for XBATCH, separator, A, U+001E, B the index starts at 7 and the
            // segments are A and B.
            int responseIndex = responseString.IndexOf(PinPadConstants.SeparatorField) + 1;
            string splittedResponseString = responseString.Substring(responseIndex);
            List<string> splittedResponse = new List<string>(splittedResponseString.Split('\u001E'));

            for (int i = 0; i < splittedResponse.Count; i++)
            {
                string stringResponse = splittedResponse[i];
                int responseLength = stringResponse.Length;
                byte[] currentResponsebytes = new byte[responseLength];
                Array.Copy(response, responseIndex, currentResponsebytes, 0, responseLength);

                // The sub-parser's return value is ignored; only HasError decides whether its
                // message is collected, and the loop goes on to the next segment.
                this.Responses[i].ParseResponse(currentResponsebytes);
                if (this.Responses[i].HasError)
                {
                    if (string.IsNullOrEmpty(this.ErrorMessage))
                    {
                        this.ErrorMessage = this.Responses[i].ErrorMessage;
                    }
                    else
                    {
                        this.ErrorMessage = this.ErrorMessage + "\n" + this.Responses[i].ErrorMessage;
                    }
                }

                // Steps past the segment and the U+001E after it: in the example, from 7 with
                // length 1 to 9, where B starts.
                responseIndex = responseIndex + responseLength + 1;
            }

            return true;
        }
    }
}
