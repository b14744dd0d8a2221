/*
 * Maps NonFinancialCardDto back into the NonFinancialCard model, the reverse of
 * NonFinancialCardDtoMap. It relies on member-name conventions, with every member set to reuse the
 * destination's existing value.
 */
using AutoMapper.Configuration;
using TriPos.Api.ServiceModels;
using TriPos.Pipeline.Settings.Models;
using TriPos.Shared.Mapper;
using TriPos.Shared.Models;

namespace TriPos.Api.Maps
{
    public class NonFinancialCardMap : MapConfigurationBase
    {
        public NonFinancialCardMap(IConfiguration configuration) : base(configuration)
        {
            
        }

        public override void RegisterDestinationMaps()
        {
            this.CreateMap<NonFinancialCardDto, NonFinancialCard>()
                .ForAllOtherMembers(opt => opt.UseDestinationValue());
        }
    }
}
