/*
 * Maps a SelectionRequest onto PinPadSelectionRequestDto by member-name convention alone. Every
 * member uses UseDestinationValue, so the destination's existing values or instances are kept
 * rather than replaced.
 */
using AutoMapper.Configuration;
using TriPos.Api.ServiceModels;
using TriPos.Shared.Mapper;
using TriPos.Shared.Models;

namespace TriPos.Api.Maps
{
    public class PinPadSelectionRequestDtoMap : MapConfigurationBase
    {
        public PinPadSelectionRequestDtoMap(IConfiguration configuration) : base(configuration)
        {
        }

        public override void RegisterDestinationMaps()
        {
            this.CreateMap<SelectionRequest, PinPadSelectionRequestDto>()
                .ForAllOtherMembers(opt => opt.UseDestinationValue());
        }
    }
}
