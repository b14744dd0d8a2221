/*
 * Registers the classes behind the request checks and hooks them into the request pipeline. In
 * cloud mode the cloud header validator, lane locker and request-id source are used; otherwise the
 * distributed ones are used. The lane-locking filter runs before and after each request, and the
 * request-id filter runs only on requests that implement IRequestId.
 */
using Funq;
using TriPos.Api.Common;
using TriPos.Shared.Common;
using TriPos.Shared.Requests;
using TriPos.Shared.Utilities;

namespace TriPos.SelfHostService
{
    /// <summary>
    /// The request checks every service runs besides its filter attributes: the tp-authorization header validator the
    /// HeaderValidation attribute is given, lane locking around each request, and the tp-request-id of IRequestId requests.
    /// </summary>
    public partial class AppHost
    {
        partial void ConfigureFilters(Container container)
        {
            if (EnvironmentUtility.IsCloud())
            {
                container.RegisterAutoWiredAs<CloudValidator, IHeaderValidator>();
                container.RegisterAutoWiredAs<CloudLaneLocker, ILaneLocker>();
                container.RegisterAutoWiredAs<CloudHeaderRequestId, IHeaderRequestId>();
            }
            else
            {
                container.RegisterAutoWiredAs<HeaderValidator, IHeaderValidator>();
                container.RegisterAutoWired<LaneLocker>();
                // Both lock interfaces resolve through the one LaneLocker registration, so they
                // get the same instance.
                container.Register<ILaneLocker>(c => c.Resolve<LaneLocker>());
                container.Register<ILaneLockNotifier>(c => c.Resolve<LaneLocker>());
                container.RegisterAutoWiredAs<DistHeaderRequestId, IHeaderRequestId>();
            }

            container.RegisterAutoWired<LaneLockingFilter>();
            container.RegisterAutoWired<RequestIdFilter>();

            // The filters are resolved from the container on each request rather than once here.
            GlobalRequestFilters.Add((req, res, dto) => container.Resolve<LaneLockingFilter>().FilterRequest(req, res, dto));
            GlobalResponseFilters.Add((req, res, dto) => container.Resolve<LaneLockingFilter>().FilterResponse(req, res, dto));
            RegisterTypedRequestFilter<IRequestId>((req, res, dto) => container.Resolve<RequestIdFilter>().PopulateRequestId(req, res, dto));
        }
    }
}
