/*
 * Registers AutoMapper maps from seventeen request DTO types into ApplicationSection. Each of
 * those requests can then fill an ApplicationSection by copying the properties whose names match.
 * No member is configured, so every map relies only on AutoMapper's name-matching conventions.
 */
using AutoMapper;
using AutoMapper.Configuration;

using TriPos.Shared.Mapper;
using TriPos.Shared.Models;
using TriPos.Shared.Requests;

using Mapper = AutoMapper.Mapper;

namespace TriPos.Hosts.Maps
{
    public class ApplicationSectionMap : MapConfigurationBase
    {
        public ApplicationSectionMap(IConfiguration configuration)
            : base(configuration)
        {
        }

        /// <summary>
        /// Each line registers one source type and nothing more, so a request type left out of this
        /// list has no map into ApplicationSection.
        /// </summary>
        public override void RegisterDestinationMaps()
        {
            // Any ApplicationSection property with no same-named property on the request stays at
            // whatever value the destination already held.
            Mapper.CreateMap<CreateTokenWithTransIdRequestDto, ApplicationSection>();
            Mapper.CreateMap<HostStatusRequestDto, ApplicationSection>();
            Mapper.CreateMap<VoidRequestDto, ApplicationSection>();
            Mapper.CreateMap<CardForceOfflineRequestDto, ApplicationSection>();
            Mapper.CreateMap<DeletePaymentAccountRequestDto, ApplicationSection>();
            Mapper.CreateMap<IncrementalAuthorizationRequestDto, ApplicationSection>();
            Mapper.CreateMap<PaymentAccountAuthorizationRequestDto, ApplicationSection>();
            Mapper.CreateMap<PaymentAccountRefundRequestDto, ApplicationSection>();
            Mapper.CreateMap<PaymentAccountSaleRequestDto, ApplicationSection>();
            Mapper.CreateMap<ReversalRequestDto, ApplicationSection>();
            Mapper.CreateMap<UpdatePaymentAccountNoCardDataRequestDto, ApplicationSection>();
            // BinQueryRequestDto is also listed in the CredentialsSection map, so a BIN query can
            // fill both sections from the same request.
            Mapper.CreateMap<BinQueryRequestDto, ApplicationSection>();
            Mapper.CreateMap<CreateTokenRequestDto, ApplicationSection>();
            Mapper.CreateMap<TransactionUpdateRequestDto, ApplicationSection>();
            Mapper.CreateMap<TokenSaleRequestDto, ApplicationSection>();
            Mapper.CreateMap<TokenAuthorizationRequestDto, ApplicationSection>();
            Mapper.CreateMap<TokenRefundRequestDto, ApplicationSection>();
        }
    }
}
