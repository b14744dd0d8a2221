/*
 * Handles gift card activation requests through the shared gift card transaction flow. The two
 * overrides supply the activation process and the activation response type to that flow, and the
 * typed Post only routes ActivateGiftRequest to the base Post.
 */
using TriPos.Api.Common;
using TriPos.Api.ServiceModels;
using TriPos.Api.Validators;
using TriPos.Hosts.Interfaces;
using TriPos.Pipeline.Common;
using TriPos.Pipeline.Processes.Transactions.Processes;
using TriPos.Shared.Messaging;

namespace TriPos.Api.Services
{
    [HeaderValidation]
    public class GiftCardActivateService : GiftCardTransactionService
    {
        public GiftCardActivateService(IMapToProcessDataStructures mapToProcessDataStructures,
                                                        ILaneContextProvider laneContextProvider,
                                                        IHost host,
                                                        HostConnectionStatus hostConnectionStatus,
                                                        IValidationProvider validationProvider)
            : base(mapToProcessDataStructures, laneContextProvider, host, hostConnectionStatus, validationProvider)
        {
        }

        /// <summary>
        /// The base flow calls this override to build the activation process for the lane it
        /// resolved, passing along the host and the connection status it shares.
        /// </summary>
        public override GiftCardTransactionProcess CreateProcess(ILaneContext laneContext)
        {
            return new GiftCardActivateProcess(laneContext, host,  hostConnectionStatus);
        }

        public override GiftTransactionResponse CreateResponse()
        {
            return new ActivateGiftResponse(Request);
        }

        /// <summary>
        /// This typed overload lets the service receive ActivateGiftRequest, while all of the
        /// processing happens in the base Post.
        /// </summary>
        public async System.Threading.Tasks.Task<object> Post(ActivateGiftRequest request)
        {
            return await base.Post(request);
        }
    }
}
