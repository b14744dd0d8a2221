/*
 * Registers two AutoMapper maps that fill a token sale response: one from the host's completion
 * event and one from the sale request. The event map copies the host's approved amount and masked
 * card number and derives IsApproved from the host response code. Its after-map steps then set
 * StatusCode and TotalAmount from that flag. The request map supplies MerchantId from AcceptorId
 * and SubTotalAmount from TransactionAmount.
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
    /// AutoMapper maps for Token Sale
    /// </summary>
    public class TokenSaleResponseDtoMap : MapConfigurationBase
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public TokenSaleResponseDtoMap(IConfiguration configuration) : base(configuration)
        {
        }

        public override void RegisterDestinationMaps()
        {
            // The two after-map steps only read IsApproved and the source, so their order relative
            // to each other does not matter, but both must run after member mapping. With a code
            // other than Approved or PartialApproval and a host approved amount of 30.00,
            // ApprovedAmount stays 30.00 while TotalAmount becomes 0.00 and StatusCode becomes
            // Error.
            Mapper.CreateMap<HostCompletedEventArgs, TokenSaleResponseDto>()
                .ForMember(dest => dest.Processor, opt => opt.Ignore())
                .ForMember(dest => dest.TransactionDateTime, opt => opt.MapFrom(src => src.HostTransactionDateTime.ToString("O")))
                .ForMember(dest => dest.IsApproved, opt => opt.MapFrom(src => GetTransactionResponseCode(src.TriPosHostResponseCode)))
                .ForMember(dest => dest.ApprovedAmount, opt => opt.MapFrom(src => src.HostApprovedAmount))
                .ForMember(dest => dest.AccountNumber, opt => opt.MapFrom(src => src.HostCardNumberMasked))
                .AfterMap((src, dest) => dest.StatusCode = dest.IsApproved ? TransactionFlowStatus.Completed : TransactionFlowStatus.Error)
                .AfterMap((src, dest) => dest.TotalAmount = GetApprovedAmount(dest.IsApproved, src.HostApprovedAmount))
                .ForAllMembers(opt => opt.Condition((src, dest, srcMember) => srcMember != null));

            Mapper.CreateMap<TokenSaleRequestDto, TokenSaleResponseDto>()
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
