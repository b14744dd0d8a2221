/*
 * Registers two ways to fill a ProcessorDto. A completed host event supplies the raw response and
 * reference number. A host error event marks the request as failed and not approved, with a NULL
 * response code.
 */
using AutoMapper;
using AutoMapper.Configuration;
using TriPos.Hosts.Common;
using TriPos.Hosts.Events;
using TriPos.Shared.Mapper;
using TriPos.Shared.Models;

namespace TriPos.Hosts.Maps
{
    public class ProcessorDtoMap : MapConfigurationBase
    {
        public ProcessorDtoMap(IConfiguration configuration)
            : base(configuration)
        {
        }

        public override void RegisterDestinationMaps()
        {
            Mapper.CreateMap<HostCompletedEventArgs, ProcessorDto>()
                .ForMember(dest => dest.RawResponse, opt => opt.MapFrom(src => src.HostRawResponse))
                .ForMember(dest => dest.ProcessorReferenceNumber, opt => opt.MapFrom(src => src.ReferenceNumber))
                .ForMember(dest => dest.ProcessorRequestWasApproved, opt => opt.MapFrom(src => src.TriPosHostResponseCode == TriPosHostResponseCode.Approved))
                .ForMember(dest => dest.ProcessorRequestFailed, opt => opt.MapFrom(src => false))
                .ForAllMembers(opt => opt.Condition((src, dest, srcMember) => srcMember != null));

            Mapper.CreateMap<HostErrorEventArgs, ProcessorDto>()
                .ForMember(dest => dest.ProcessorRequestFailed, opt => opt.MapFrom(src => true))
                .ForMember(dest => dest.ProcessorRequestWasApproved, opt => opt.MapFrom(src => false))
                .ForMember(dest => dest.ProcessorResponseCode, opt => opt.MapFrom(src => ProcessorResponseCodeDto.NULL));
        }
    }
}
