/*
 * Builds the EMV tags sent back to the PIN pad after host processing. For an offline transaction,
 * the result holds only the authorization response code, set to the Z3 constant. Otherwise the
 * listed tags are copied from the host response's EMV tags. If no authorization response code came
 * back, one is made from the host response code when that code passes the ISO 8583 format test; if
 * it fails, the collection goes without that tag.
 */
using System.Text;
using TriPos.Hosts.Interfaces;
using TriPos.Pipeline.Pipelines.Dto;
using TriPos.Shared.Common;
using TriPos.Shared.Extensions;
using TriPos.Shared.Logging;

namespace TriPos.Pipeline.Processes.Transactions.CustomFlows.EmvSpecificLogic
{
    public class PostHostProcessingTagsCollector
    {
        private static readonly string AuthorisationResponseCodeUnableToGoOnlineOfflineDeclined = "Z3";
        /// <summary>
        /// Only these tags are copied from the host response; any other tag it returns is left out.
        /// </summary>
        private static readonly EmvTag[] TagsThatShouldBeSentToThePinPadForPostHostProcessing = new[]
        {
            EmvTag.AuthorisationCode,
            EmvTag.AuthorisationResponseCode,
            EmvTag.IssuerAuthenticationData,
            EmvTag.IssuerScriptTemplate1,
            EmvTag.IssuerScriptTemplate2
        };

        /// <summary>
        /// Used only as the context argument of log calls.
        /// </summary>
        private readonly ITransactionFlowDto transactionData;

        public PostHostProcessingTagsCollector(ITransactionFlowDto transactionData)
        {
            this.transactionData = transactionData;
        }

        public TlvCollection GetPostHostProcessingTagsForPinPad(bool isOfflineTransaction, IHostResponse hostResponse)
        {
            var postHostProcessingTagsForPinPad = new TlvCollection();

            // Returns before the host response is read at all, so its tags and code are ignored.
            if (isOfflineTransaction)
            {
                return AddTag8ADeclineForOfflineTransaction(postHostProcessingTagsForPinPad);
            }

            GetRequiredEmvTagsFromHostResponse(postHostProcessingTagsForPinPad, hostResponse);

            if (!Tag8AIsValidToSendToPinPad(postHostProcessingTagsForPinPad))
            {
                GenerateTag8A(hostResponse, postHostProcessingTagsForPinPad);
            }

            return postHostProcessingTagsForPinPad;
        }

        private TlvCollection AddTag8ADeclineForOfflineTransaction(TlvCollection postHostProcessingTagsForPinPad)
        {
            if (postHostProcessingTagsForPinPad == null)
            {
                postHostProcessingTagsForPinPad = new TlvCollection();
            }

            Log.Debug($"Adding PIN pad EMV tag {EmvTag.AuthorisationResponseCode}={AuthorisationResponseCodeUnableToGoOnlineOfflineDeclined}", transactionData);
            postHostProcessingTagsForPinPad.Add(EmvTag.AuthorisationResponseCode, Encoding.ASCII.GetBytes(AuthorisationResponseCodeUnableToGoOnlineOfflineDeclined));
            return postHostProcessingTagsForPinPad;
        }

        private void GetRequiredEmvTagsFromHostResponse(TlvCollection postHostProcessingTagsForPinPad, IHostResponse hostResponse)
        {
            // A missing response or missing tags only produce a warning; the collection stays
            // empty, and the response-code fallback in GetPostHostProcessingTagsForPinPad then
            // decides whether any tag is added.
            if (hostResponse?.EmvTags == null)
            {
                Log.Warn("Host response does not contain EMV tags", transactionData);
                return;
            }

            if (postHostProcessingTagsForPinPad == null)
            {
                postHostProcessingTagsForPinPad = new TlvCollection();
            }

            Log.Info("Starting to add tags from host response to PIN pad tags list");
            foreach (var tag in TagsThatShouldBeSentToThePinPadForPostHostProcessing)
            {
                if (!hostResponse.EmvTags.ContainsKey(tag))
                {
                    Log.Debug($"Tag {tag} not found in host response", transactionData);
                    continue;
                }

                // Every value GetValues returns for the tag is added, so a tag repeated in the
                // host response is repeated for the PIN pad.
                foreach (var value in hostResponse.EmvTags.GetValues(tag))
                {
                    Log.Debug($"Tag {tag} found in host response with value {value.ToHexString()}, adding to PIN pad tags list", transactionData);
                    postHostProcessingTagsForPinPad.Add(tag, value);
                }
            }

            Log.Info("Done adding tags from host response to PIN pad tags list");
        }

        private static bool Tag8AIsValidToSendToPinPad(TlvCollection postHostProcessingTagsForPinPad)
        {
            if (postHostProcessingTagsForPinPad == null)
            {
                postHostProcessingTagsForPinPad = new TlvCollection();
            }

            return postHostProcessingTagsForPinPad.ContainsKey(EmvTag.AuthorisationResponseCode);
        }

        private void GenerateTag8A(IHostResponse hostResponse, TlvCollection postHostProcessingTagsForPinPad)
        {
            if (HostResponseCodeIsValidForTag8A(hostResponse))
            {
                // The host code's characters are sent as ASCII bytes, the same encoding used for
                // the offline Z3 value.
                postHostProcessingTagsForPinPad.Add(EmvTag.AuthorisationResponseCode, Encoding.ASCII.GetBytes(hostResponse.HostResponseCode));
            }
        }

        private bool HostResponseCodeIsValidForTag8A(IHostResponse hostResponse)
        {
            // Unlike HostResponseCodeChecker, only null is screened before the format test; how
            // whitespace is handled rests on IsIso8583Format.
            return hostResponse?.HostResponseCode != null &&
                   hostResponse.HostResponseCode.IsIso8583Format();
        }
    }
}
