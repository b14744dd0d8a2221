/*
 * Registers the single AutoMapper map from TransactionIdRequestConfiguration to
 * TransactionIdRequestConfigurationDto.
 */
using AutoMapper;
using AutoMapper.Configuration;
using TriPos.Api.ServiceModels;
using TriPos.Shared.Mapper;
using TriPos.Shared.Models;

namespace TriPos.Api.Maps
{
    public class TransactionIdRequestConfigurationDtoMap : MapConfigurationBase
    {
        public TransactionIdRequestConfigurationDtoMap(IConfiguration configuration) : base(configuration) { }
    
        public override void RegisterDestinationMaps()
        {
			// With no explicit member setup, every destination member falls under
			// UseDestinationValue and keeps its existing value rather than a newly created one.
			CreateMap<TransactionIdRequestConfiguration, TransactionIdRequestConfigurationDto>()
				.ForAllOtherMembers(opt => opt.UseDestinationValue());
        }
    }
}
