/*
 * Configures AutoMapper maps that build a ReturnResponseDto from the host completion event args
 * and from the original return request. Member maps run first; then the AfterMap steps use the
 * IsApproved value they set. Every member not listed keeps its destination value, so both maps can
 * be applied to one response object without the second clearing what the first filled.
 */
using AutoMapper.Configuration;
using TriPos.Hosts.Common;
using TriPos.Hosts.Events;
using TriPos.Shared.Common;
using TriPos.Shared.Mapper;
using TriPos.Shared.Models;

namespace TriPos.Hosts.Maps
{
    public class ReturnResponseDtoMap : MapConfigurationBase
    {
        public ReturnResponseDtoMap(IConfiguration configuration) : base(configuration)
        {
        }

        public override void RegisterDestinationMaps()
        {
            CreateMap<HostCompletedEventArgs, ReturnResponseDto>()
                .ForMember(dest => dest.Processor, HostCompletedEventArgs.MapToProcessorResponse)
                .ForMember(dest => dest.TransactionDateTime, opt => opt.MapFrom(src => src.HostTransactionDateTime.ToString("O")))
                .ForMember(dest => dest.IsApproved, opt => opt.MapFrom(src => src.TriPosHostResponseCode == TriPosHostResponseCode.Approved))
                .ForMember(dest => dest.AccountNumber, opt => opt.MapFrom(src => FormatAccountNumber(src.HostCardNumberMasked)))
                .AfterMap((src, dest) => dest.TotalAmount = dest.IsApproved ? src.HostApprovedAmount : 0.00m)
                .AfterMap((src, dest) => dest.StatusCode = dest.IsApproved ? TransactionFlowStatus.Approved : TransactionFlowStatus.Declined)
                .ForAllOtherMembers(opt => opt.UseDestinationValue());

            CreateMap<ReturnRequestDto, ReturnResponseDto>()
                .ForMember(dest => dest.MerchantId, opt => opt.MapFrom(src => src.AcceptorId))
                .ForAllOtherMembers(opt => opt.UseDestinationValue());
        }

        /// <summary>
        /// Null, empty or whitespace input gives an empty string. Otherwise each lowercase x
        /// becomes an asterisk and hyphens are removed, so "xxxx-1234" turns into "****1234";
        /// uppercase X is left as it is.
        /// </summary>
        private static string FormatAccountNumber(string accountNumber)
        {
            if(!string.IsNullOrWhiteSpace(accountNumber))
            {
                return accountNumber.Replace('x', '*').Replace("-", string.Empty);
            }

            return string.Empty;
        }
    }
}
