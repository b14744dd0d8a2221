/*
 * Registers maps into HostConfig from ten specific request DTO types through the static Mapper,
 * plus one from the base type RequestBaseDto through the injected configuration. Every map copies
 * only same-named properties.
 */
using AutoMapper;
using AutoMapper.Configuration;
using TriPos.Shared.Configuration;
using TriPos.Shared.Mapper;
using TriPos.Shared.Models;

using Mapper = AutoMapper.Mapper;

namespace TriPos.Hosts.Maps
{
    public class HostConfigMap : MapConfigurationBase
    {
        public HostConfigMap(IConfiguration configuration) : base(configuration)
        {
        }

        /// <summary>
        /// Only the ten types listed get direct maps on the static Mapper. Any other request
        /// reaches HostConfig only if the RequestBaseDto map below applies to it.
        /// </summary>
        public override void RegisterDestinationMaps()
        {
            Mapper.CreateMap<CreateTokenWithTransIdRequestDto, HostConfig>();
            Mapper.CreateMap<HostStatusRequestDto, HostConfig>();
            Mapper.CreateMap<VoidRequestDto, HostConfig>();
            Mapper.CreateMap<CardForceOfflineRequestDto, HostConfig>();
            Mapper.CreateMap<DeletePaymentAccountRequestDto, HostConfig>();
            Mapper.CreateMap<IncrementalAuthorizationRequestDto, HostConfig>();
            Mapper.CreateMap<PaymentAccountRefundRequestDto, HostConfig>();
            Mapper.CreateMap<PaymentAccountSaleRequestDto, HostConfig>();
            Mapper.CreateMap<ReversalRequestDto, HostConfig>();
            Mapper.CreateMap<UpdatePaymentAccountNoCardDataRequestDto, HostConfig>();

            // This map is registered through the injected configuration, not through this
            // profile's Mapper used by the lines above.
            ((IProfileExpression)configuration).CreateMap<RequestBaseDto, HostConfig>();
        }
    }
}
