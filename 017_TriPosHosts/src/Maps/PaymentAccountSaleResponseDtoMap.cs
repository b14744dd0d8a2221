/*
 * Builds a sale response from two sources. The sale request supplies the merchant ID and subtotal.
 * The completed host event supplies processor details, timestamp, approval and approved amount.
 * The host map then derives StatusCode and TotalAmount in after-map steps that read the already
 * mapped IsApproved, so those steps depend on member mapping running first.
 */
using AutoMapper;
using AutoMapper.Configuration;
using TriPos.Hosts.Common;
using TriPos.Hosts.Events;
using TriPos.Shared.Common;
using TriPos.Shared.Mapper;
using TriPos.Shared.Models;

namespace TriPos.Hosts.Maps
{
    public class PaymentAccountSaleResponseDtoMap : MapConfigurationBase
    {
        public PaymentAccountSaleResponseDtoMap(IConfiguration configuration)
            : base(configuration)
        {
        }

        public override void RegisterDestinationMaps()
        {
            Mapper.CreateMap<HostCompletedEventArgs, PaymentAccountSaleResponseDto>()
              .ForMember(dest => dest.Processor, HostCompletedEventArgs.MapToProcessorResponse)
              .ForMember(dest => dest.TransactionDateTime, opt => opt.MapFrom(src => src.HostTransactionDateTime.ToString("O")))
              .ForMember(dest => dest.IsApproved, opt => opt.MapFrom(src => GetTransactionResponseCode(src.TriPosHostResponseCode)))
              .ForMember(dest => dest.ApprovedAmount, opt => opt.MapFrom(src => src.HostApprovedAmount))
              .AfterMap((src, dest) => dest.StatusCode = dest.IsApproved ? TransactionFlowStatus.Completed : TransactionFlowStatus.CompletedWithError)
              .AfterMap((src, dest) => dest.TotalAmount = GetApprovedAmount(dest.IsApproved, dest.TotalAmount))
              .ForAllMembers(opt => opt.Condition((src, dest, srcMember) => srcMember != null));

            // TotalAmount is taken from the request; the host event map, applied to the same
            // destination after this one, zeroes it unless the response is approved.
            Mapper.CreateMap<PaymentAccountSaleRequestDto, PaymentAccountSaleResponseDto>()
                .ForMember(dest => dest.MerchantId, opt => opt.MapFrom(src => src.AcceptorId))
                .ForMember(dest => dest.SubTotalAmount, opt => opt.MapFrom(src => src.TransactionAmount));
        }

        private static decimal GetApprovedAmount(bool isApproved, decimal amount)
        {
            return isApproved ? amount : 0.00m;
        }

        private static bool GetTransactionResponseCode(TriPosHostResponseCode responseCode)
        {
            return responseCode == TriPosHostResponseCode.Approved || responseCode == TriPosHostResponseCode.PartialApproval;
        }
    }
}
