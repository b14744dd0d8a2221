/*
 * Converts an IncrementalAuthorizationResponseDto into the API's IncrementalAuthorizationResponse,
 * running opposite to the request map. No member gets its own rule, and all members use
 * UseDestinationValue.
 */
using AutoMapper.Configuration;
using TriPos.Api.ServiceModels;
using TriPos.Pipeline.Settings.Models;
using TriPos.Shared.Mapper;
using TriPos.Shared.Models;

namespace TriPos.Api.Maps
{
    public class IncrementalAuthorizationResponseMap : MapConfigurationBase
    {
        public IncrementalAuthorizationResponseMap(IConfiguration configuration) : base(configuration)
        {
            
        }

        public override void RegisterDestinationMaps()
        {
            this.CreateMap<IncrementalAuthorizationResponseDto, IncrementalAuthorizationResponse>()
                .ForAllOtherMembers(opt => opt.UseDestinationValue());

        }
    }
}
