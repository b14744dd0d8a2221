/*
 * Registers a map that copies a PinPadConfig onto an IPinPad. It skips the serial number, copies
 * the model only when one is given, maps the idle screen explicitly, and lets the remaining
 * members reuse their destination values.
 */
using AutoMapper;
using AutoMapper.Configuration;
using TriPos.PinPads.Common;
using TriPos.Shared.Configuration;
using TriPos.Shared.Mapper;

namespace TriPos.Api.Maps
{
    public class LaneConfigurationMap : MapConfigurationBase
    {
        public LaneConfigurationMap(IConfiguration configuration) : base(configuration)
        {
        }

        public override void RegisterDestinationMaps()
        {
            // SerialNumber is ignored, so mapping a config never touches the pin pad's serial
            // number.
            CreateMap<PinPadConfig, IPinPad>()
                .ForMember(dest => dest.SerialNumber, opt => opt.Ignore())
                .ForMember(dest => dest.Model, opt =>
                {
                    // For example, with Model "" the condition fails and the destination's Model
                    // keeps its current value.
                    opt.Condition(src => src.Model != string.Empty); // Blank string will throw an error in Enum
                })
                .ForMember(dest => dest.IdleScreen, opt =>
                {
                    opt.MapFrom(src => src.IdleScreen);
                })
                .ForAllOtherMembers(opt => opt.UseDestinationValue());
        }
    }
}
