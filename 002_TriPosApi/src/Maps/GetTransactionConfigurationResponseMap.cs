using AutoMapper.Configuration;
using TriPos.Shared.Mapper;

namespace TriPos.Api.Maps
{
    using TriPos.Api.ServiceModels;
    using TriPos.Pipeline.Settings.Models;

    /// <summary>
    /// Maps DTO objects to API objects
    /// </summary>
    public class GetTransactionConfigurationResponseMap : MapConfigurationBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="GetTransactionConfigurationResponseMap" /> class.
        /// </summary>
        /// <param name="configuration">The mapper configuration.</param>
        public GetTransactionConfigurationResponseMap(IConfiguration configuration)
            : base(configuration)
        {
        }

        /// <summary>
        /// Registers the destination maps.
        /// </summary>
        public override void RegisterDestinationMaps()
        {
            // Store and Forward are rebuilt as new public objects that carry only the named
            // fields: StoreMode and UnprocessedTotalAmountLimit, and ForwardMode. Other settings
            // in those sections never reach the response. Both lambdas read src.Store and
            // src.Forward directly, so either one being null would fail the mapping.
            this.CreateMap<TransactionSetting, GetTransactionConfigurationResponse>()
                .ForMember(dest => dest.Store, opt => opt.MapFrom(src => new TransactionStoreConfiguration() { StoreMode = src.Store.StoreMode, UnprocessedTotalAmountLimit = src.Store.UnprocessedTotalAmountLimit }))
                .ForMember(dest => dest.Forward, opt => opt.MapFrom(src => new TransactionForwardConfiguration { ForwardMode = src.Forward.ForwardMode }))
                .ForAllOtherMembers(opt => opt.UseDestinationValue());
        }
    }
}
