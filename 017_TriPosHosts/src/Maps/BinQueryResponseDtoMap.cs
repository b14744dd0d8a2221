/*
 * Builds a BinQueryResponseDto from two sources. The host's completion event supplies the
 * processor details and the transaction time, and the original request supplies the merchant id.
 * EnhancedBin data is copied across by matching property names.
 */
using AutoMapper;
using AutoMapper.Configuration;

using TriPos.Hosts.Common;
using TriPos.Shared.Common;
using TriPos.Shared.Mapper;
using TriPos.Shared.Models;

using Mapper = AutoMapper.Mapper;
using Extensions = TriPos.Shared.Extensions.Extensions;
using TriPos.Hosts.Events;
using TriPos.Hosts.Express;

namespace TriPos.Hosts.Maps
{
    public class BinQueryResponseDtoMap : MapConfigurationBase
    {
        public BinQueryResponseDtoMap(IConfiguration configuration) : base(configuration)
        {
        }

        public override void RegisterDestinationMaps()
        {
            // The whole event object feeds Processor, and the time becomes a round-trip "O"
            // string. Any member whose source value is null is skipped, keeping what the
            // destination already held.
            Mapper.CreateMap<HostCompletedEventArgs, BinQueryResponseDto>()
                .ForMember(dest => dest.Processor, opt => opt.MapFrom(src => src))
                .ForMember(dest => dest.TransactionDateTime, opt => opt.MapFrom(src => src.HostTransactionDateTime.ToString("O")))
                .ForAllMembers(opt => opt.Condition((src, dest, srcMember) => srcMember != null));

            // AcceptorId is copied into MerchantId because the names differ.
            Mapper.CreateMap<BinQueryRequestDto, BinQueryResponseDto>()
                .ForMember(dest => dest.MerchantId, opt => opt.MapFrom(src => src.AcceptorId));

            Mapper.CreateMap<EnhancedBin, BinQueryResponseDto>();
        }
    }
}
