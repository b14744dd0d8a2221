/*
 * Turns a NonFinancialCardDto into the NonFinancialCardResponse returned by the API, with no
 * explicit member rules. Each member is marked UseDestinationValue, so existing destination values
 * or instances are reused.
 */
using AutoMapper.Configuration;
using TriPos.Api.ServiceModels;
using TriPos.Pipeline.Settings.Models;
using TriPos.Shared.Mapper;
using TriPos.Shared.Models;

namespace TriPos.Api.Maps
{
    public class NonFinancialCardResponseMap : MapConfigurationBase
    {
        public NonFinancialCardResponseMap(IConfiguration configuration) : base(configuration)
        {
            
        }

        public override void RegisterDestinationMaps()
        {
            this.CreateMap<NonFinancialCardDto, NonFinancialCardResponse>()
                .ForAllOtherMembers(opt => opt.UseDestinationValue());
        }
    }
}
