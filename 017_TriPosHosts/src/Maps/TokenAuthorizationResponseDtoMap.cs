/*
 * Registers two AutoMapper maps that fill a token authorization response: one from the host's
 * completion event and one from the authorization request. The event map sets IsApproved from the
 * host response code during member mapping. The after-map steps then read that flag to set
 * TotalAmount and StatusCode, so they depend on member mapping having run first.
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
    /// AutoMapper maps for Token Authorization
    /// </summary>
    public class TokenAuthorizationResponseDtoMap : MapConfigurationBase
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public TokenAuthorizationResponseDtoMap(IConfiguration configuration) : base(configuration)
        {
        }

        public override void RegisterDestinationMaps()
        {
            // For example, PartialApproval with a host approved amount of 40.00 gives IsApproved
            // true, TotalAmount 40.00 and status Completed. Any other code gives 0.00 and Error,
            // while ApprovedAmount still copies the host figure unchanged. Null source members are
            // skipped.
            Mapper.CreateMap<HostCompletedEventArgs, TokenAuthorizationResponseDto>()
                .ForMember(dest => dest.Processor, opt => opt.Ignore())
                .ForMember(dest => dest.TransactionDateTime, opt => opt.MapFrom(src => src.HostTransactionDateTime.ToString("O")))
                .ForMember(dest => dest.IsApproved, opt => opt.MapFrom(src => GetTransactionResponseCode(src.TriPosHostResponseCode)))
                .AfterMap((src, dest) => dest.TotalAmount = GetApprovedAmount(dest.IsApproved, src.HostApprovedAmount))
                .AfterMap((src, dest) => dest.StatusCode = dest.IsApproved ? TransactionFlowStatus.Completed : TransactionFlowStatus.Error)
                .ForMember(dest => dest.ApprovedAmount, opt => opt.MapFrom(src => src.HostApprovedAmount))
                .ForMember(dest => dest.AccountNumber, opt => opt.MapFrom(src => src.HostCardNumberMasked))
                .ForAllMembers(opt => opt.Condition((src, dest, srcMember) => srcMember != null));

            // The request's TransactionAmount becomes SubTotalAmount and its AcceptorId becomes
            // MerchantId.
            Mapper.CreateMap<TokenAuthorizationRequestDto, TokenAuthorizationResponseDto>()
                .ForMember(dest => dest.MerchantId, opt => opt.MapFrom(src => src.AcceptorId))
                .ForMember(dest => dest.SubTotalAmount, opt => opt.MapFrom(src => src.TransactionAmount));
        }

        private static decimal GetApprovedAmount(bool isApproved, decimal amount)
        {
            return isApproved ? amount : 0.00m;
        }

        /// <summary>
        /// Partial approvals count as approved, as well as full ones.
        /// </summary>
        private static bool GetTransactionResponseCode(TriPosHostResponseCode responseCode)
        {
            return responseCode == TriPosHostResponseCode.Approved || responseCode == TriPosHostResponseCode.PartialApproval;
        }
    }
}
