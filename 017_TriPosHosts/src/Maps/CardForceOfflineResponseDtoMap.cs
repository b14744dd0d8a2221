/*
 * Fills a CardForceOfflineResponseDto from the host's completion event and from the original
 * request. The event map takes approval from the processor data and zeroes the reported amounts
 * when the host did not approve.
 */
using AutoMapper;
using AutoMapper.Configuration;

using TriPos.Hosts.Common;
using TriPos.Hosts.Events;
using TriPos.Shared.Common;
using TriPos.Shared.Mapper;
using TriPos.Shared.Models;

using Mapper = AutoMapper.Mapper;
using Extensions = TriPos.Shared.Extensions.Extensions;

namespace TriPos.Hosts.Maps
{
    public class CardForceOfflineResponseDtoMap : MapConfigurationBase
    {
        public CardForceOfflineResponseDtoMap(IConfiguration configuration) : base(configuration)
        {
        }

        public override void RegisterDestinationMaps()
        {
            // AfterMap steps run after member mapping and in the order given. IsApproved is
            // therefore set from Processor before the two amount steps read it, and Processor must
            // already be filled or the first step throws. EncounteredHostFailure is set to false
            // by this map.
            Mapper.CreateMap<HostCompletedEventArgs, CardForceOfflineResponseDto>()
                .ForMember(dest => dest.Processor, opt => opt.MapFrom(src => src))
                .ForMember(dest => dest.TransactionDateTime, opt => opt.MapFrom(src => src.HostTransactionDateTime.ToString("O")))
                .ForMember(dest => dest.EncounteredHostFailure, opt => opt.MapFrom(src => false))
                .AfterMap((src, dest) => dest.IsApproved = dest.Processor.ProcessorRequestWasApproved)
                .AfterMap((src, dest) => dest.TotalAmount = GetApprovedAmount(dest.IsApproved, src.HostApprovedAmount))
                .AfterMap((src, dest) => dest.TransactionAmount = GetApprovedAmount(dest.IsApproved, src.HostApprovedAmount))
                .ForAllMembers(opt => opt.Condition((src, dest, srcMember) => srcMember != null));

            Mapper.CreateMap<CardForceOfflineRequestDto, CardForceOfflineResponseDto>();
        }

        /// <summary>
        /// Example: if approved with a HostApprovedAmount of 25.00, the result is 25.00. If
        /// declined, the result is 0.00 whatever the host reported.
        /// </summary>
        private static decimal GetApprovedAmount(bool isApproved, decimal amount)
        {
            return isApproved == false ? 0.00M : amount;
        }
    }
}
