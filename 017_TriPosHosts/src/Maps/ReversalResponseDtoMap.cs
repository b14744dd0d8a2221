/*
 * Builds a reversal response from two sources. The reversal request supplies the merchant ID. The
 * completed host event supplies processor details, timestamp, approval and a reformatted masked
 * card number. StatusCode is derived after mapping from IsApproved, which is true only for
 * Approved.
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
    public class ReversalResponseDtoMap : MapConfigurationBase
    {
        public ReversalResponseDtoMap(IConfiguration configuration)
            : base(configuration)
        {
        }

        public override void RegisterDestinationMaps()
        {
            Mapper.CreateMap<HostCompletedEventArgs, ReversalResponseDto>()
               .ForMember(dest => dest.Processor, HostCompletedEventArgs.MapToProcessorResponse)
               .ForMember(dest => dest.TransactionDateTime, opt => opt.MapFrom(src => src.HostTransactionDateTime.ToString("O")))
               .ForMember(dest => dest.IsApproved, opt => opt.MapFrom(src => src.TriPosHostResponseCode == TriPosHostResponseCode.Approved))
               .ForMember(dest => dest.AccountNumber, opt => opt.MapFrom(src => FormatAccountNumber(src.HostCardNumberMasked)))
               .AfterMap((src, dest) => dest.StatusCode = dest.IsApproved ? TransactionFlowStatus.Completed : TransactionFlowStatus.CompletedWithError)
               .ForAllMembers(opt => opt.Condition((src, dest, srcMember) => srcMember != null));

            Mapper.CreateMap<ReversalRequestDto, ReversalResponseDto>()
                .ForMember(dest => dest.MerchantId, opt => opt.MapFrom(src => src.AcceptorId));
        }

        /// <summary>
        /// Turns a masked card number into display form: lowercase x becomes * and dashes are
        /// dropped, so "xxxx-xxxx-1234" becomes "********1234". Null, empty or whitespace input
        /// yields an empty string.
        /// </summary>
        private static string FormatAccountNumber(string accountNumber)
        {
            if (string.IsNullOrWhiteSpace(accountNumber))
            {
                return string.Empty;
            }

            return accountNumber.Replace('x', '*').Replace("-", string.Empty);
        }
    }
}
