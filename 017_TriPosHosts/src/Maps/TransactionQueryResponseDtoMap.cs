/*
 * Configures maps that fill a TransactionQueryResponseDto from two sources: the host completion
 * event args give the reporting data items, and the query request gives the request id. Every
 * other member keeps its destination value, so both maps can be layered onto one response.
 */
using AutoMapper.Configuration;
using TriPos.Hosts.Events;
using TriPos.Hosts.Express;
using TriPos.Shared.Mapper;
using TriPos.Shared.Models;

namespace TriPos.Hosts.Maps
{
    public class TransactionQueryResponseDtoMap : MapConfigurationBase
    {
        public TransactionQueryResponseDtoMap(IConfiguration configuration) : base(configuration)
        {
        }

        public override void RegisterDestinationMaps()
        {
            CreateMap<HostCompletedEventArgs, TransactionQueryResponseDto>()
                .ForMember(dest => dest.ReportingDataItems, opt => opt.MapFrom(src => src.ReportingDataItems))
                .ForAllOtherMembers(opt => opt.UseDestinationValue());
            // The ReportingDataItems collection map needs this element map to convert each item;
            // its members are matched by name using AutoMapper defaults.
            CreateMap<ReportingDataItem, ReportingDataItemDto>();

            CreateMap<TransactionQueryRequestDto, TransactionQueryResponseDto>()
                .ForMember(dest => dest.RequestId, opt => opt.MapFrom(src => src.RequestId))
                .ForAllOtherMembers(opt => opt.UseDestinationValue());
        }
    }
}
