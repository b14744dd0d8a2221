/*
 * Registers two AutoMapper maps that fill a token refund response: one from the host's completion
 * event and one from the refund request. The event map does not touch TotalAmount. That value
 * comes only from the request map, which copies the request's TotalAmount and turns AcceptorId
 * into MerchantId.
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
    /// AutoMapper maps for Token Refund
    /// </summary>
    public class TokenRefundResponseDtoMap : MapConfigurationBase
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public TokenRefundResponseDtoMap(IConfiguration configuration) : base(configuration)
        {
        }

        public override void RegisterDestinationMaps()
        {
            // IsApproved is set during member mapping, before the after-map step reads it.
            // Approved or PartialApproval gives StatusCode Completed, and any other code gives
            // Error. Null source members are skipped, and the timestamp uses the round-trip "O"
            // format.
            Mapper.CreateMap<HostCompletedEventArgs, TokenRefundResponseDto>()
                .ForMember(dest => dest.Processor, opt => opt.Ignore())
                .ForMember(dest => dest.TransactionDateTime, opt => opt.MapFrom(src => src.HostTransactionDateTime.ToString("O")))
                .ForMember(dest => dest.ApprovalNumber, opt => opt.MapFrom(src => src.ApprovalNumber))
                .ForMember(dest => dest.IsApproved, opt => opt.MapFrom(src => GetTransactionResponseCode(src.TriPosHostResponseCode)))
                .AfterMap((src, dest) => dest.StatusCode = dest.IsApproved ? TransactionFlowStatus.Completed : TransactionFlowStatus.Error)
                .ForAllMembers(opt => opt.Condition((src, dest, srcMember) => srcMember != null));

            Mapper.CreateMap<TokenRefundRequestDto, TokenRefundResponseDto>()
                .ForMember(dest => dest.MerchantId, opt => opt.MapFrom(src => src.AcceptorId))
                .ForMember(dest => dest.TotalAmount, opt => opt.MapFrom(src => src.TotalAmount));
        }

        /// <summary>
        /// Returns the amount when approved and 0.00m otherwise; for example, (false, 12.50m) gives
        /// 0.00m.
        /// </summary>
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
