/*
 * Builds a PaymentAccountAuthorizationResponseDto from the request and from the completed host
 * event. The request map fills MerchantId and SubTotalAmount. The completed-event map counts both
 * full and partial approval as approved. It takes TotalAmount from the host's approved amount,
 * zeroed on decline, and derives StatusCode from the same approval flag.
 */
namespace TriPos.Hosts.Maps
{
    using AutoMapper;
    using AutoMapper.Configuration;
    using TriPos.Hosts.Common;
    using TriPos.Hosts.Events;
    using TriPos.Shared.Common;
    using TriPos.Shared.Mapper;
    using TriPos.Shared.Models;

    /// <summary>
    /// Defines the <see cref="PaymentAccountAuthorizationResponseDtoMap" />.
    /// </summary>
    public class PaymentAccountAuthorizationResponseDtoMap : MapConfigurationBase
    {
        /// <summary>
        /// Initialize a new instance of the <see cref="PaymentAccountAuthorizationResponseDtoMap"/> class.
        /// </summary>
        /// <param name="configuration">Instance of <see cref="IConfiguration"/>.</param>
        public PaymentAccountAuthorizationResponseDtoMap(IConfiguration configuration)
            : base(configuration)
        {
        }

        /// <inheritdoc/>
        public override void RegisterDestinationMaps()
        {
            // AfterMap actions run after all member mappings, including the ApprovedAmount mapping
            // listed after them, so IsApproved is already set. PartialApproval with
            // HostApprovedAmount 40.00 gives IsApproved true, TotalAmount and ApprovedAmount
            // 40.00, and TransactionCompleted. A decline gives TotalAmount 0.00, but
            // ApprovedAmount still copies HostApprovedAmount.
            Mapper.CreateMap<HostCompletedEventArgs, PaymentAccountAuthorizationResponseDto>()
                .ForMember(dest => dest.Processor, HostCompletedEventArgs.MapToProcessorResponse)
                .ForMember(dest => dest.TransactionDateTime, opt => opt.MapFrom(src => src.HostTransactionDateTime.ToString("O")))
                .ForMember(dest => dest.IsApproved, opt => opt.MapFrom(src => GetTransactionResponseCode(src.TriPosHostResponseCode)))
                .AfterMap((src, dest) => dest.TotalAmount = GetApprovedAmount(dest.IsApproved, src.HostApprovedAmount))
                .AfterMap((src, dest) => dest.StatusCode = dest.IsApproved ? TransactionFlowStatus.TransactionCompleted : TransactionFlowStatus.TransactionAborted)
                .ForMember(dest => dest.ApprovedAmount, opt => opt.MapFrom(src => src.HostApprovedAmount))
                .ForAllMembers(opt => opt.Condition((src, dest, srcMember) => srcMember != null));

            // The request's TransactionAmount becomes SubTotalAmount; TotalAmount is set by the
            // completed-event map.
            Mapper.CreateMap<PaymentAccountAuthorizationRequestDto, PaymentAccountAuthorizationResponseDto>()
                .ForMember(dest => dest.MerchantId, opt => opt.MapFrom(src => src.AcceptorId))
                .ForMember(dest => dest.SubTotalAmount, opt => opt.MapFrom(src => src.TransactionAmount));
        }

        private static decimal GetApprovedAmount(bool isApproved, decimal amount)
        {
            if (!isApproved)
            {
                return 0.00M;
            }

            return amount;
        }

        /// <summary>
        /// Returns true only for Approved or PartialApproval, and false for every other response
        /// code.
        /// </summary>
        private static bool GetTransactionResponseCode(TriPosHostResponseCode responseCode)
        {
            return responseCode == TriPosHostResponseCode.Approved || responseCode == TriPosHostResponseCode.PartialApproval;
        }
    }
}
