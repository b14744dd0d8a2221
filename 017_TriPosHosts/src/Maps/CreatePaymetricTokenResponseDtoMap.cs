/*
 * Builds a CreateTokenResponseDto from the host's completion event and from either of two
 * token-creation requests. The event map decides approval from the host response code and derives
 * the status code from that decision. It also turns the numeric token provider into its enum name
 * and masks the truncated card number before it reaches the response.
 */
using AutoMapper;
using AutoMapper.Configuration;

using TriPos.Hosts.Common;
using TriPos.Hosts.Events;
using TriPos.Shared.Common;
using TriPos.Shared.Mapper;
using TriPos.Shared.Models;

using Mapper = AutoMapper.Mapper;
using Extensions = TriPos.Shared.Extensions.Extensions;
using TokenProvider = TriPos.Hosts.Express.TokenProvider;

namespace TriPos.Hosts.Maps
{
    public class CreatePaymetricTokenResponseDtoMap : MapConfigurationBase
    {
        public CreatePaymetricTokenResponseDtoMap(IConfiguration configuration) : base(configuration)
        {
        }

        public override void RegisterDestinationMaps()
        {
            // Null source values are skipped for every member, so a member left null by the event
            // keeps its current destination value.
            Mapper.CreateMap<HostCompletedEventArgs, CreateTokenResponseDto>()
                .ForMember(dest => dest.Processor, opt => opt.MapFrom(src => src))
                .ForMember(dest => dest.IsApproved, opt => opt.MapFrom(src => src.TriPosHostResponseCode == TriPosHostResponseCode.Approved))
                .ForMember(dest => dest.TransactionDateTime, opt => opt.MapFrom(src => src.HostTransactionDateTime.ToString("O")))
                .ForMember(dest => dest.TokenProvider, opt => opt.MapFrom(src => ((TokenProvider)src.Token.TokenProvider).ToString()))
                .ForMember(dest => dest.TokenId, opt => opt.MapFrom(src => src.Token.TokenID))
                .ForMember(dest => dest.AccountNumber, opt => opt.MapFrom(src => FormatAccountNumber(src.TruncatedCardNumber)))
                .AfterMap((src, dest) => dest.StatusCode = dest.IsApproved ? TransactionFlowStatus.TransactionCompleted : TransactionFlowStatus.TransactionFailed)
                .ForAllMembers(opt => opt.Condition((src, dest, srcMember) => srcMember != null));

            // Both request types copy AcceptorId into MerchantId because the names differ.
            Mapper.CreateMap<CreateTokenWithTransIdRequestDto, CreateTokenResponseDto>()
                .ForMember(dest => dest.MerchantId, opt => opt.MapFrom(src => src.AcceptorId));

            Mapper.CreateMap<CreateTokenRequestDto, CreateTokenResponseDto>()
                .ForMember(dest => dest.MerchantId, opt => opt.MapFrom(src => src.AcceptorId));
        }

        /// <summary>
        /// Null or blank input gives an empty string. Otherwise dashes are removed first, so
        /// "12-34" reaches Extensions.Mask as "1234", with 0, 4 and '*' as arguments.
        /// </summary>
        private string FormatAccountNumber(string accountNumber)
        {
            return string.IsNullOrWhiteSpace(accountNumber)
                       ? string.Empty
                       : Extensions.Mask(accountNumber.Replace("-", string.Empty), 0, 4, '*');
        }
    }
}
