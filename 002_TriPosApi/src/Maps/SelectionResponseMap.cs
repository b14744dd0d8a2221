/*
 * AutoMapper profile mapping SelectionResponseDto onto the SelectionResponse service model.
 */
using AutoMapper.Configuration;
using TriPos.Api.ServiceModels;
using TriPos.Shared.Mapper;
using TriPos.Shared.Models;
namespace TriPos.Api.Maps
{
    public class SelectionResponseMap : MapConfigurationBase
    {
        public SelectionResponseMap(IConfiguration configuration)
            : base(configuration)
        {
        }

        public override void RegisterDestinationMaps()
        {
            // No member is configured explicitly, so UseDestinationValue applies to every
            // destination member.
            CreateMap<SelectionResponseDto, SelectionResponse>()
                .ForAllOtherMembers(opt => opt.UseDestinationValue());
        }
    }
}
