/*
 * Registers two AutoMapper maps that fill a payment-account refund response: one from the host's
 * completion event and one from the refund request. In the event map, member mapping runs first,
 * so IsApproved is already set when the after-map steps derive TotalAmount and StatusCode from it.
 * The two private helpers turn the host response code into that flag and set the amount to zero
 * for anything not approved.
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
    /// <summary>
    /// AutoMapper maps for Payment Account Refund
    /// </summary>
    public class PaymentAccountRefundResponseDtoMap : MapConfigurationBase
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public PaymentAccountRefundResponseDtoMap(IConfiguration configuration) : base(configuration)
        {
        }

        public override void RegisterDestinationMaps()
        {
            // Members whose source value is null are skipped, so those destination values stay as
            // they were. HostTransactionDateTime is written in the round-trip "O" format.
            Mapper.CreateMap<HostCompletedEventArgs, PaymentAccountRefundResponseDto>()
                .ForMember(dest => dest.Processor, opt => opt.Ignore())
                .ForMember(dest => dest.TransactionDateTime, opt => opt.MapFrom(src => src.HostTransactionDateTime.ToString("O")))
                .ForMember(dest => dest.ApprovalNumber, opt => opt.MapFrom(src => src.ApprovalNumber))
                .ForMember(dest => dest.IsApproved, opt => opt.MapFrom(src => GetTransactionResponseCode(src.TriPosHostResponseCode)))
                .AfterMap((src, dest) => dest.TotalAmount = GetApprovedAmount(dest.IsApproved, src.HostApprovedAmount))
                .AfterMap((src, dest) => dest.StatusCode = dest.IsApproved ? TransactionFlowStatus.Completed : TransactionFlowStatus.Error)
                .ForAllMembers(opt => opt.Condition((src, dest, srcMember) => srcMember != null));

            // The request's AcceptorId becomes MerchantId. Members with matching names follow
            // AutoMapper's naming convention.
            Mapper.CreateMap<PaymentAccountRefundRequestDto, PaymentAccountRefundResponseDto>()
                .ForMember(dest => dest.MerchantId, opt => opt.MapFrom(src => src.AcceptorId));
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
