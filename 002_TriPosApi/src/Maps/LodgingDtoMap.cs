/*
 * Maps three lodging models onto the single LodgingDto shape: transaction completion,
 * authorization and incremental authorization. Each map works by member-name convention, with
 * every member set to UseDestinationValue, so any of the three can fill a LodgingDto.
 */
using AutoMapper.Configuration;
using TriPos.Api.ServiceModels;
using TriPos.Shared.Mapper;
using TriPos.Shared.Models;

namespace TriPos.Api.Maps
{
    public class LodgingDtoMap : MapConfigurationBase
    {
        public LodgingDtoMap(IConfiguration configuration) : base(configuration)
        {
            
        }

        public override void RegisterDestinationMaps()
        {
            this.CreateMap<LodgingTransactionCompletion, LodgingDto>()
                .ForAllOtherMembers(opt => opt.UseDestinationValue());

            this.CreateMap<LodgingAuthorization, LodgingDto>()
                .ForAllOtherMembers(opt => opt.UseDestinationValue());

            this.CreateMap<LodgingIncrementalAuthorization, LodgingDto>()
                .ForAllOtherMembers(opt => opt.UseDestinationValue());
        }
    }
}
