/*
 * Answers the discovery GET endpoints by mapping each request type to the response object that
 * describes it. Each Get overload builds its response from Request, the service's current HTTP
 * request, rather than from the lowercase request DTO. The simpler responses need nothing more.
 * Selection, status and card discovery also receive the master configuration, and all of these
 * except status also get the lane context provider and the DTO itself. The constructor throws on a
 * null configuration or provider, so every handler can pass them on unchecked, and the class keeps
 * no per-call state.
 */
using TriPos.Api.Common;
using TriPos.Api.ServiceModels;
using TriPos.Pipeline;
using TriPos.Pipeline.Common;
using TriPos.Shared.Configuration;
using TriPos.Shared.Extensions;

namespace TriPos.Api.Services
{
    [HeaderValidation]
    public class DiscoveryService : TriPosService
    {
        /// <summary>
        /// The lane context provider
        /// </summary>
        private readonly ILaneContextProvider laneContextProvider;

        /// <summary>
        /// The master configuration
        /// </summary>
        private readonly MasterConfig masterConfig;

        /// <summary>
        /// Initializes a new instance of the <see cref="DiscoveryService"/> class.
        /// </summary>
        /// <param name="masterConfig">The master configuration.</param>
        /// <param name="laneContextProvider">The lane context provider.</param>
        public DiscoveryService(MasterConfig masterConfig, ILaneContextProvider laneContextProvider)
        {
            // Both dependencies are checked before either is stored, so a failed check leaves no
            // half-built service.
            masterConfig.ThrowIfArgIsNull(nameof(masterConfig));
            laneContextProvider.ThrowIfArgIsNull(nameof(laneContextProvider));

            this.laneContextProvider = laneContextProvider;
            this.masterConfig = masterConfig;
        }

        public object Get(ApiVersionsRequest request)
        {
            return new ApiVersionsResponse(Request);
        }

        public object Get(GetServicesRequest request)
        {
            return new GetServicesResponse(Request);
        }

        public object Get(ForceRequest request)
        {
            return new ForceResponse(Request);
        }

        public object Get(GiftRequest request)
        {
            return new GiftResponse(Request);
        }

        public object Get(SelectionDiscoveryRequest request)
        {
            return new SelectionDiscoveryResponse(masterConfig, Request, laneContextProvider, request);
        }

        public object Get(StatusRequest request)
        {
            return new StatusResponse(masterConfig, Request);
        }

        /// <summary>
        /// Gets the specified request.
        /// To be deprecated.  Kept for backwards compatibility
        /// </summary>
        /// <param name="request">The request.</param>
        /// <returns></returns>
        public object Get(CardDiscoveryRequest request)
        {
            // Sits alongside the separate financial and non-financial card endpoints below, which
            // take the same four arguments.
            return new CardResponse(masterConfig, Request, laneContextProvider, request);
        }

        public object Get(NonFinancialCardDiscoveryRequest request)
        {
            return new NonFinancialCardResponse(masterConfig, Request, laneContextProvider, request);
        }

        public object Get(FinancialCardDiscoveryRequest request)
        {
            return new FinancialCardResponse(masterConfig, Request, laneContextProvider, request);
        }
    }
}
