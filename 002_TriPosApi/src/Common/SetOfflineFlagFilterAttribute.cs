/*
 * Response filter that sets IsOffline on responses implementing IHasOfflineResponse to the inverse
 * of the host connection status.
 */
using ServiceStack;
using ServiceStack.Web;
using TriPos.Api.ServiceModels;
using TriPos.Shared.Messaging;

namespace TriPos.Api.Common
{
    public class SetOfflineFlagFilterAttribute : ResponseFilterAttribute
    {
        public HostConnectionStatus HostConnectionStatus { get; set; }
        public SetOfflineFlagFilterAttribute() : base()
        {
            // Priority 1 sets where this filter runs among ServiceStack response filters.
            Priority = 1;
        }

        public override void Execute(IRequest req, IResponse res, object requestDto)
        {
            if (requestDto is IHasOfflineResponse hasOfflineResponse)
            {
                hasOfflineResponse.IsOffline = !HostConnectionStatus.IsOnline;
            }
        }
    }
}
