/*
 * Registers the single AutoMapper map from ContractSignatureRequest to
 * RequestContractSignatureDto.
 */
using AutoMapper;
using AutoMapper.Configuration;
using TriPos.Api.ServiceModels;
using TriPos.Shared.Mapper;
using TriPos.Shared.Models;

namespace TriPos.Api.Maps
{
    public class RequestContractSignatureDtoMap : MapConfigurationBase
    {
        public RequestContractSignatureDtoMap(IConfiguration configuration) : base(configuration) { }
    
        public override void RegisterDestinationMaps()
        {
            // No member has its own rule, so ForAllOtherMembers applies UseDestinationValue to
            // every destination member and reuses values already on the target.
            CreateMap<ContractSignatureRequest, RequestContractSignatureDto>()
                .ForAllOtherMembers(opt => opt.UseDestinationValue());
        }        
    }
}
