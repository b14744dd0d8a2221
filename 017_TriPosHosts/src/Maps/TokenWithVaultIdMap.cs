/*
 * Registers maps from five token-related request DTOs onto TokenWithVaultId. Each relies on
 * AutoMapper's default matching of same-named members with no custom member rules, so a property
 * named differently on either side is not copied.
 */
using AutoMapper;
using AutoMapper.Configuration;
using TriPos.Hosts.Express;
using TriPos.Shared.Mapper;
using TriPos.Shared.Models;

namespace TriPos.Hosts.Maps
{
    public class TokenWithVaultIdMap : MapConfigurationBase
    {
        public TokenWithVaultIdMap(IConfiguration configuration)
            : base(configuration)
        {
        }

        public override void RegisterDestinationMaps()
        {
            Mapper.CreateMap<CreateTokenWithTransIdRequestDto, TokenWithVaultId>();
            Mapper.CreateMap<CreateTokenRequestDto, TokenWithVaultId>();
            Mapper.CreateMap<TokenSaleRequestDto, TokenWithVaultId>();
            Mapper.CreateMap<TokenAuthorizationRequestDto, TokenWithVaultId>();
            Mapper.CreateMap<TokenRefundRequestDto, TokenWithVaultId>();
        }
    }
}
