/*
 * Registers three maps for transaction configuration: the setting to its update response, and the
 * store and forward config DTOs to their transaction configuration types. Only the forward map
 * makes its other members reuse destination values.
 */
using AutoMapper;
using AutoMapper.Configuration;
using TriPos.Api.ServiceModels;
using TriPos.Pipeline.Settings.Models;
using TriPos.Shared.Common;
using TriPos.Shared.Mapper;

namespace TriPos.Api.Maps
{
    public class UpdateTransactionConfigurationResponseMap : MapConfigurationBase
    {
        public UpdateTransactionConfigurationResponseMap(IConfiguration configuration) : base(configuration)
        {
        }

        public override void RegisterDestinationMaps()
        {
            // This map has no options, so AutoMapper fills members by matching names.
            CreateMap<TransactionSetting, UpdateTransactionConfigurationResponse>();

            // StoreMode and UnprocessedTotalAmountLimit are named explicitly even though the names
            // match; any other member is left to name-based mapping.
            CreateMap<StoreConfigDto, TransactionStoreConfiguration>()
                .ForMember(dest => dest.StoreMode, opt => opt.MapFrom(src => src.StoreMode))
                .ForMember(dest => dest.UnprocessedTotalAmountLimit, opt => opt.MapFrom(src => src.UnprocessedTotalAmountLimit))
                ;

            // ForwardMode is mapped explicitly, and every other member keeps its existing
            // destination value.
            CreateMap<ForwardConfigDto, TransactionForwardConfiguration>()
                .ForMember(dest => dest.ForwardMode, opt => opt.MapFrom(src => src.ForwardMode))
                .ForAllOtherMembers(opt => opt.UseDestinationValue())
                ;
        }
    }
}
