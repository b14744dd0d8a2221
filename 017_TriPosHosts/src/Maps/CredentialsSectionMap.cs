/*
 * Registers AutoMapper maps into CredentialsSection from the same seventeen request DTO types that
 * feed ApplicationSection. Each of those requests can therefore supply both sections. Nothing is
 * customized, so only properties with identical names are copied.
 */
using AutoMapper;
using AutoMapper.Configuration;

using TriPos.Shared.Mapper;
using TriPos.Shared.Models;
using TriPos.Shared.Requests;

using Mapper = AutoMapper.Mapper;

namespace TriPos.Hosts.Maps
{
    public class CredentialsSectionMap : MapConfigurationBase
    {
        public CredentialsSectionMap(IConfiguration configuration)
            : base(configuration)
        {
        }

        /// <summary>
        /// Every registration here is convention-only. If a request names a credential property
        /// differently from CredentialsSection, that value is not carried over unless a ForMember
        /// is added.
        /// </summary>
        public override void RegisterDestinationMaps()
        {
            // Both token-creation request types are listed, CreateTokenWithTransIdRequestDto here
            // and CreateTokenRequestDto below, so either path can fill the credentials.
            Mapper.CreateMap<CreateTokenWithTransIdRequestDto, CredentialsSection>();
            Mapper.CreateMap<HostStatusRequestDto, CredentialsSection>();
            Mapper.CreateMap<VoidRequestDto, CredentialsSection>();
            Mapper.CreateMap<CardForceOfflineRequestDto, CredentialsSection>();
            Mapper.CreateMap<DeletePaymentAccountRequestDto, CredentialsSection>();
            Mapper.CreateMap<IncrementalAuthorizationRequestDto, CredentialsSection>();
            Mapper.CreateMap<PaymentAccountAuthorizationRequestDto, CredentialsSection>();
            Mapper.CreateMap<PaymentAccountRefundRequestDto, CredentialsSection>();
            Mapper.CreateMap<PaymentAccountSaleRequestDto, CredentialsSection>();
            Mapper.CreateMap<ReversalRequestDto, CredentialsSection>();
            Mapper.CreateMap<UpdatePaymentAccountNoCardDataRequestDto, CredentialsSection>();
            Mapper.CreateMap<BinQueryRequestDto, CredentialsSection>();
            Mapper.CreateMap<CreateTokenRequestDto, CredentialsSection>();
            // TransactionUpdateRequestDto and the three token requests that follow are included
            // too, which makes this list match the ApplicationSection list entry for entry.
            Mapper.CreateMap<TransactionUpdateRequestDto, CredentialsSection>();
            Mapper.CreateMap<TokenSaleRequestDto, CredentialsSection>();
            Mapper.CreateMap<TokenAuthorizationRequestDto, CredentialsSection>();
            Mapper.CreateMap<TokenRefundRequestDto, CredentialsSection>();
        }
    }
}
