/*
 * Maps NonFinancialCard onto NonFinancialCardDto by matching member names only.
 * NonFinancialCardMap registers the opposite direction, and every member here is set to
 * UseDestinationValue.
 */
using AutoMapper.Configuration;
using TriPos.Api.ServiceModels;
using TriPos.Shared.Mapper;
using TriPos.Shared.Models;

namespace TriPos.Api.Maps
{
    public class NonFinancialCardDtoMap : MapConfigurationBase
    {
        public NonFinancialCardDtoMap(IConfiguration configuration) : base(configuration)
        {
            
        }

        public override void RegisterDestinationMaps()
        {
            this.CreateMap<NonFinancialCard, NonFinancialCardDto>()
            .ForAllOtherMembers(opt => opt.UseDestinationValue());
        }
    }
}
