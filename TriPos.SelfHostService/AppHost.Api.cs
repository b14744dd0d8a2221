using Funq;
using TriPos.Api.Common;
using TriPos.Api.Services;
using TriPos.Api.Validators;

namespace TriPos.SelfHostService
{
    /// <summary>
    /// Classes of TriPos.Api the services take (validators, settings managers and config builders are found in Configure).
    /// </summary>
    public partial class AppHost
    {
        partial void ConfigureApi(Container container)
        {
            container.RegisterAutoWiredAs<ValidationProvider, IValidationProvider>();
            container.RegisterAutoWiredAs<StoreForwardServiceHandler, IStoreForwardServiceHandler>();
            container.RegisterAutoWiredAs<MapToProcessDataStructures, IMapToProcessDataStructures>();
            container.RegisterAutoWiredAs<MapToRequestDto, IMapToRequestDto>();
        }
    }
}
