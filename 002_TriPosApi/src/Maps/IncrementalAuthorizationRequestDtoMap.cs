/*
 * Fills an IncrementalAuthorizationRequestDto from four sources: the incoming request, the lane
 * configuration, the application configuration and the host configuration. Each source is
 * registered as its own map onto the same destination type. Only the request map and the lane map
 * have explicit member rules; the others rely on matching names.
 */
using AutoMapper.Configuration;
using TriPos.Api.ServiceModels;
using TriPos.Pipeline.Common;
using TriPos.Shared.Configuration;
using TriPos.Shared.Mapper;
using TriPos.Shared.Models;

namespace TriPos.Api.Maps
{
    public class IncrementalAuthorizationRequestDtoMap : MapConfigurationBase
    {
        public IncrementalAuthorizationRequestDtoMap(IConfiguration configuration) : base(configuration)
        {
            
        }

        public override void RegisterDestinationMaps()
        {
            this.CreateMap<IncrementalAuthorizationRequest, IncrementalAuthorizationRequestDto>()
                .ForMember(dest => dest.MarketCode, opt =>
                {
                    // The market code lives in the request's nested Configuration, so it is read
                    // from there rather than from a top-level member.
                    opt.MapFrom(src => src.Configuration.MarketCode);
                })
                .ForMember(dest => dest.Lodging, opt =>
                {
                    // Lodging data comes from LodgingIncrementalAuthorizationResolver, which
                    // AutoMapper creates and calls for this member.
                    opt.MapFrom<LodgingIncrementalAuthorizationResolver>();
                })
                .ForMember(dest => dest.AutoRental, opt =>
                {
                    // AutoRental is never set by this map, so it keeps whatever the destination
                    // already holds.
                    opt.Ignore();
                })
                .ForAllOtherMembers(opt => opt.UseDestinationValue());

            this.CreateMap<LaneConfiguration, IncrementalAuthorizationRequestDto>()
                .ForMember(dest => dest.CurrencyCode, opt =>
                {
                    // The currency code comes from the lane's Transaction settings.
                    opt.MapFrom(src => src.Transaction.CurrencyCode);
                })
                .ForAllOtherMembers(opt => opt.UseDestinationValue());


            this.CreateMap<ApplicationConfig, IncrementalAuthorizationRequestDto>()
                .ForAllOtherMembers(opt => opt.UseDestinationValue());

            this.CreateMap<HostConfig, IncrementalAuthorizationRequestDto>()
                .ForAllOtherMembers(opt => opt.UseDestinationValue());
        }
    }
}
