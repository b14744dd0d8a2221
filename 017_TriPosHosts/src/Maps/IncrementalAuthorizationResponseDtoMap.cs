/*
 * Builds an IncrementalAuthorizationResponseDto from the request and from the completed host
 * event. The request map copies AcceptorId to MerchantId and TransactionAmount to TotalAmount, and
 * leaves TransactionId alone. The completed-event map sets approval, the timestamp and a
 * reformatted masked card number. It then derives StatusCode and clears TotalAmount on decline. It
 * reads TotalAmount from the destination, not the event, so the amount kept is whatever the
 * destination already holds.
 */
namespace TriPos.Hosts.Maps
{
    using System;
    using AutoMapper;
    using AutoMapper.Configuration;
    using TriPos.Hosts.Common;
    using TriPos.Hosts.Events;
    using TriPos.Shared.Common;
    using TriPos.Shared.Mapper;
    using TriPos.Shared.Models;

    /// <summary>
    /// Defines the <see cref="IncrementalAuthorizationResponseDtoMap" />.
    /// </summary>
    public class IncrementalAuthorizationResponseDtoMap : MapConfigurationBase
    {
        /// <summary>
        /// Initialize a new instance of the <see cref="IncrementalAuthorizationResponseDtoMap"/> class.
        /// </summary>
        /// <param name="configuration">Instance of <see cref="IConfiguration"/>.</param>
        public IncrementalAuthorizationResponseDtoMap(IConfiguration configuration)
            : base(configuration)
        {
        }

        /// <inheritdoc/>
        public override void RegisterDestinationMaps()
        {
            // Both AfterMap steps run after member mapping and read dest.IsApproved. For example,
            // a destination holding TotalAmount 25.00 with a declined response ends with
            // StatusCode TransactionAborted and TotalAmount 0.00.
            Mapper.CreateMap<HostCompletedEventArgs, IncrementalAuthorizationResponseDto>()
                .ForMember(dest => dest.Processor, HostCompletedEventArgs.MapToProcessorResponse)
                .ForMember(dest => dest.TransactionDateTime, opt => opt.MapFrom(src => src.HostTransactionDateTime.ToString("O")))
                .ForMember(dest => dest.IsApproved, opt => opt.MapFrom(src => src.TriPosHostResponseCode == TriPosHostResponseCode.Approved))
                .ForMember(dest => dest.AccountNumber, opt => opt.MapFrom(src => FormatAccountNumber(src.HostCardNumberMasked)))
                .AfterMap((src, dest) => dest.StatusCode = dest.IsApproved ? TransactionFlowStatus.TransactionCompleted : TransactionFlowStatus.TransactionAborted)
                .AfterMap((src, dest) => dest.TotalAmount = GetApprovedAmount(dest.IsApproved, dest.TotalAmount))
                .ForAllMembers(opt => opt.Condition((src, dest, srcMember) => srcMember != null));

            // Ignoring TransactionId keeps this map from writing that member, whether or not the
            // request has a matching property.
            Mapper.CreateMap<IncrementalAuthorizationRequestDto, IncrementalAuthorizationResponseDto>()
                .ForMember(dest => dest.MerchantId, opt => opt.MapFrom(src => src.AcceptorId))
                .ForMember(dest => dest.TotalAmount, opt => opt.MapFrom(src => src.TransactionAmount))
                .ForMember(dest => dest.TransactionId, opt => opt.Ignore());
        }

        /// <summary>
        /// Only lowercase 'x' becomes '*' and every dash is removed, so "xxxx-xxxx-1234" becomes
        /// "********1234". Null, empty or whitespace input yields an empty string.
        /// </summary>
        private static string FormatAccountNumber(string accountNumber)
        {
            if (!string.IsNullOrWhiteSpace(accountNumber))
            {
                return accountNumber.Replace('x', '*').Replace("-", string.Empty);
            }

            return string.Empty;
        }

        /// <summary>
        /// A declined result always gives 0.00; an approved one passes the amount through
        /// unchanged.
        /// </summary>
        private static decimal GetApprovedAmount(bool isApproved, decimal amount)
        {
            if (!isApproved)
            {
                return 0.00M;
            }

            return amount;
        }
    }
}
