/*
 * Registers four maps feeding UpdatePaymentAccountNoCardDataResponseDto and ReversalResponseDto.
 * The request is copied into the response by matching names. A host-completed event sets approval
 * from the host response code. A host error always produces an unapproved, Failed response.
 * Separately, a reversal request's AcceptorId becomes the response MerchantId.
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
    public class UpdatePaymentAccountNoCardDataResponseDtoMap : MapConfigurationBase
    {
        public UpdatePaymentAccountNoCardDataResponseDtoMap(IConfiguration configuration)
            : base(configuration)
        {
        }

        public override void RegisterDestinationMaps()
        {
            Mapper.CreateMap<UpdatePaymentAccountNoCardDataRequestDto, UpdatePaymentAccountNoCardDataResponseDto>();

            // IsApproved is set during member mapping, so the AfterMap below sees it. It then sets
            // StatusCode to Completed when approved and Error otherwise.
            Mapper.CreateMap<HostCompletedEventArgs, UpdatePaymentAccountNoCardDataResponseDto>()
                .ForMember(dest => dest.Processor, HostCompletedEventArgs.MapToProcessorResponse)
                .ForMember(dest => dest.TransactionDateTime, opt => opt.MapFrom(src => src.HostTransactionDateTime.ToString("O")))
                .ForMember(dest => dest.IsApproved, opt => opt.MapFrom(src => GetTransactionResponseCode(src.TriPosHostResponseCode)))
                .AfterMap((src, dest) => dest.StatusCode = dest.IsApproved ? TransactionFlowStatus.Completed : TransactionFlowStatus.Error)
                .ForAllMembers(opt => opt.Condition((src, dest, srcMember) => srcMember != null));

            Mapper.CreateMap<ReversalRequestDto, ReversalResponseDto>()
                .ForMember(dest => dest.MerchantId, opt => opt.MapFrom(src => src.AcceptorId));

            // This map has no null-skipping condition, so every configured member is written. The
            // timestamp is the UTC time at mapping, not a host time.
            Mapper.CreateMap<HostErrorEventArgs, UpdatePaymentAccountNoCardDataResponseDto>()
                .ForMember(dest => dest.Processor, HostErrorEventArgs.MapToProcessorResponse)
                .ForMember(dest => dest.TransactionDateTime, opt => opt.MapFrom(src => DateTime.UtcNow.ToString("O")))
                .ForMember(dest => dest.IsApproved, opt => opt.MapFrom(src => false))
                .ForMember(dest => dest.StatusCode, opt => opt.MapFrom(src => TransactionFlowStatus.Failed));
        }

        /// <summary>
        /// Both Approved and PartialApproval give true; any other code gives false.
        /// </summary>
        static bool GetTransactionResponseCode(TriPosHostResponseCode responseCode)
        {
            return responseCode == TriPosHostResponseCode.Approved || responseCode == TriPosHostResponseCode.PartialApproval;
        }
    }
}
