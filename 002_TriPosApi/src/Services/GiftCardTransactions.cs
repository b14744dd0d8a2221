using System;
using System.Threading.Tasks;
using TriPos.Api.ServiceModels;
using TriPos.Api.Validators;
using TriPos.Shared.Exceptions;
using TriPos.Shared.Logging;
using TriPos.Shared.Messaging;
using TriPos.Shared.Models;
using TriPos.Api.Common;
using TriPos.Hosts.Interfaces;
using TriPos.Pipeline.Common;
using TriPos.Pipeline.Processes.Transactions.Processes;
using TriPos.Api.Exceptions;
using TriPos.Shared;

namespace TriPos.Api.Services
{
    /// <summary>
    /// The gift card unload service.
    /// </summary>
    [HeaderValidation]
    public class GiftCardUnloadService : GiftCardTransactionService
    {
        /// <summary>
        /// Each gift card service supplies only its process and response type; the shared flow
        /// lives in the base Post.
        /// </summary>
        public GiftCardUnloadService(IMapToProcessDataStructures mapToProcessDataStructures, ILaneContextProvider laneContextProvider, IHost host, HostConnectionStatus hostConnectionStatus, IValidationProvider validationProvider)
            : base(mapToProcessDataStructures, laneContextProvider, host, hostConnectionStatus, validationProvider)
        {
        }

        /// <summary>
        /// Creates the process.
        /// </summary>
        /// <param name="laneContext">The lane context.</param>
        /// <returns>The final process to run.</returns>
        public override GiftCardTransactionProcess CreateProcess(ILaneContext laneContext)
        {
            // A new process is created per call from the lane context, together with the shared
            // host and connection status.
            return new GiftCardUnloadProcess(laneContext, this.host, this.hostConnectionStatus);
        }

        /// <summary>
        /// Creates the response.
        /// </summary>
        public override GiftTransactionResponse CreateResponse()
        {
            // The response type chosen here decides which gift response shape the shared Post
            // returns.
            return new UnloadGiftResponse(this.Request);
        }

        /// <summary>
        /// send an unload gift card request.
        /// </summary>
        /// <param name="request">The request.</param>
        public async Task<object> Post(UnloadGiftRequest request)
        {
            // Each typed Post gives ServiceStack a concrete request type to route and then hands
            // off to the base implementation.
            return await base.Post(request);
        }
    }

    /// <summary>
    /// The gift card close service.
    /// </summary>
    [HeaderValidation]
    public class GiftCardCloseService : GiftCardTransactionService
    {
        public GiftCardCloseService(IMapToProcessDataStructures mapToProcessDataStructures, ILaneContextProvider laneContextProvider, IHost host, HostConnectionStatus hostConnectionStatus, IValidationProvider validationProvider)
            : base(mapToProcessDataStructures, laneContextProvider, host, hostConnectionStatus, validationProvider)
        {
        }

        /// <summary>
        /// Creates the process.
        /// </summary>
        /// <param name="laneContext">The lane context.</param>
        public override GiftCardTransactionProcess CreateProcess(ILaneContext laneContext)
        {
            // Close uses the same base flow as unload, differing only in process and response
            // type.
            return new GiftCardCloseProcess(laneContext, this.host, this.hostConnectionStatus);
        }
        /// <summary>
        /// Creates the response.
        /// </summary>
        public override GiftTransactionResponse CreateResponse()
        {
            return new CloseGiftResponse(this.Request);
        }

        /// <summary>
        /// Send an gift card close request.
        /// </summary>
        /// <param name="request">The request.</param>
        public async Task<object> Post(CloseGiftRequest request)
        {
            return await base.Post(request);
        }
    }

    /// <summary>
    /// The gift card Balance Transfer service
    /// </summary>
    [HeaderValidation]
    public class GiftCardBalanceTransferService : GiftCardTransactionService
    {
        public GiftCardBalanceTransferService(IMapToProcessDataStructures mapToProcessDataStructures, ILaneContextProvider laneContextProvider, IHost host, HostConnectionStatus hostConnectionStatus, IValidationProvider validationProvider)
            : base(mapToProcessDataStructures, laneContextProvider, host, hostConnectionStatus, validationProvider)
        {
        }

        /// <summary>
        /// Creates the process.
        /// </summary>
        /// <param name="laneContext">The lane context.</param>
        public override GiftCardTransactionProcess CreateProcess(ILaneContext laneContext)
        {
            // Balance transfer likewise only changes the process and response created.
            return new GiftCardBalanceTransferProcess(laneContext, this.host, this.hostConnectionStatus);
        }
        /// <summary>
        /// Creates the response.
        /// </summary>
        public override GiftTransactionResponse CreateResponse()
        {
            return new BalanceTransferGiftResponse(this.Request);
        }

        /// <summary>
        /// Send a BalanceTransfer gift card request.
        /// </summary>
        /// <param name="request">The request.</param>
        public async Task<object> Post(BalanceTransferGiftRequest request)
        {
            return await base.Post(request);
        }
    }    
}
