/*
 * Registers the AutoMapper map from FinancialCardDto to FinancialCardResponse.
 */
using AutoMapper;
using AutoMapper.Configuration;
using TriPos.Shared.Common;
using TriPos.Api.ServiceModels;
using TriPos.Shared.Mapper;
using TriPos.Shared.Models;

namespace TriPos.Api.Maps
{
    public class FinancialCardResponseMap : MapConfigurationBase
    {
        public FinancialCardResponseMap(IConfiguration configuration) : base(configuration)
        {
        }
        
        public override void RegisterDestinationMaps()
        {
            // This map uses the same source as the FinancialCard map, but it ignores
            // BinAttributes, so the response never gets that member from the DTO. Other members
            // use the destination value.
            CreateMap<FinancialCardDto, FinancialCardResponse>()
                .ForMember(x => x.BinAttributes, opt => opt.Ignore())
                .ForAllOtherMembers(opt => opt.UseDestinationValue());
        }
    }
}
