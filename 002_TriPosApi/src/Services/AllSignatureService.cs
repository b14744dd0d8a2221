/*
 * Builds a list of signature-retrieval links, one per lane, for a GET request. Outside the cloud
 * environment it loads the lane contexts and keeps only lanes whose id also appears in the
 * configured lane list and that have a pin pad able to take signature entry. In the cloud it uses
 * the lane ids returned by the provider without any filtering. Each link is built from the same
 * link template, the lane id formatted with the invariant culture, and the current HTTP request.
 */
namespace TriPos.Api.Services
{
    using TriPos.Api.Common;
    using TriPos.Api.ServiceModels;
    using TriPos.Pipeline.Common;
    using TriPos.Shared.Configuration;
    using TriPos.Shared.Extensions;
    using TriPos.Shared.Mapper;
    using TriPos.Shared.Utilities;
    using System.Globalization;
    using System.Linq;

    [HeaderValidation]
    public class AllSignatureService : TriPosService
    {
        #region DI

        private readonly ILaneContextProvider laneContextProvider;
        private readonly MasterConfig masterConfig;
        private readonly ITriPOSMapper triPosMapper;

        public AllSignatureService(MasterConfig masterConfig, ILaneContextProvider laneContextProvider, ITriPOSMapper triPosMapper)
        {
            masterConfig.ThrowIfArgIsNull(nameof(masterConfig));
            laneContextProvider.ThrowIfArgIsNull(nameof(laneContextProvider));

            this.laneContextProvider = laneContextProvider;
            this.masterConfig = masterConfig;
            this.triPosMapper = triPosMapper;
        }

        #endregion

        public object Get(SignatureRequest request)
        {
            // The async provider calls are waited on synchronously because Get is synchronous;
            // with GetAwaiter().GetResult(), a provider exception surfaces unwrapped rather than
            // as an AggregateException.
            var hostedLinks = !EnvironmentUtility.IsCloud()
                ? laneContextProvider.GetLanes(request).GetAwaiter().GetResult()
                    .Where(initLane => masterConfig.Lanes.AllLanes.Exists(configLane => configLane.LaneId == initLane.Config.LaneId))
                    .Where(x => x.PinPad != null).Where(x => x.PinPad.CanDoSignatureEntry)
                    .Select(lane => ApiLink.Create(ApiLink.SignatureGet.Link, lane.Config.LaneId.ToString(CultureInfo.InvariantCulture), base.Request))
                    .ToList()
                : laneContextProvider.GetLaneIds(request).GetAwaiter().GetResult()
                    .Select(lane => ApiLink.Create(ApiLink.SignatureGet.Link, lane.ToString(CultureInfo.InvariantCulture), base.Request))
                    .ToList();

            return new SignatureResponse(base.Request, hostedLinks);
        }
    }
}
