/*
 * Registers the AutoMapper map from FinancialCardDto to FinancialCard; the alias selects the
 * TriPos.Api.ServiceModels type.
 */
using AutoMapper.Configuration;
using TriPos.Shared.Mapper;
using TriPos.Shared.Models;
using FinancialCard = TriPos.Api.ServiceModels.FinancialCard;

namespace TriPos.Api.Maps
{
    public class FinancialCardMap : MapConfigurationBase
    {
        public FinancialCardMap(IConfiguration configuration) : base(configuration)
        {
        }

        public override void RegisterDestinationMaps()
        {
            // No member is configured explicitly, so all members use the destination value.
            CreateMap<FinancialCardDto, FinancialCard>()
                .ForAllOtherMembers(opt => opt.UseDestinationValue());
        }
    }
}
