/*
 * Registers the maps that build a VoidResponseDto, one from a host-completed event and one from
 * the original void request. The void request's AcceptorId becomes MerchantId, and other members
 * are matched by name.
 */
using System;
using AutoMapper;
using AutoMapper.Configuration;
using TriPos.Hosts.Common;
using TriPos.Hosts.Events;
using TriPos.Shared.Common;
using TriPos.Shared.Mapper;
using TriPos.Shared.Models;

namespace TriPos.Hosts.Maps
{
    public class VoidResponseDtoMap : MapConfigurationBase
    {
        public VoidResponseDtoMap(IConfiguration configuration)
            : base(configuration)
        {
        }

        public override void RegisterDestinationMaps()
        {
            Mapper.CreateMap<HostCompletedEventArgs, VoidResponseDto>()
                .ForMember(dest => dest.Processor, HostCompletedEventArgs.MapToProcessorResponse)
                .ForMember(dest => dest.IsApproved, opt => opt.MapFrom(src => src.TriPosHostResponseCode == TriPosHostResponseCode.Approved))
                .ForMember(dest => dest.TransactionDateTime, opt => opt.MapFrom(src => src.HostTransactionDateTime.ToString("O")))
                .ForMember(dest => dest.AccountNumber, opt => opt.MapFrom(src => FormatAccountNumber(src.HostCardNumberMasked)))
                .AfterMap((src, dest) => dest.StatusCode = dest.IsApproved ? TransactionFlowStatus.Completed : TransactionFlowStatus.Error)
                .ForAllMembers(opt => opt.Condition((src, dest, srcMember) => srcMember != null));

            Mapper.CreateMap<VoidRequestDto, VoidResponseDto>()
                .ForMember(dest => dest.MerchantId, opt => opt.MapFrom(src => src.AcceptorId));
        }

        private static string FormatAccountNumber(string accountNumber)
        {
            // Only a lowercase x is replaced: "xxxx-xxxx-1234" becomes "********1234", and null or
            // whitespace gives an empty string.
            return string.IsNullOrWhiteSpace(accountNumber) ? string.Empty : accountNumber.Replace('x', '*').Replace("-", string.Empty);
        }
    }
}
