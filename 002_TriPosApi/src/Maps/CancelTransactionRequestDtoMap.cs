using AutoMapper.Configuration;
using TriPos.Shared.Mapper;

namespace TriPos.Api.Maps
{
    using TriPos.Api.ServiceModels;
    using TriPos.Shared.Common;
    using TriPos.Shared.Models;

    /// <summary>
    /// The cancel transaction request dto map for Automapper.
    /// </summary>
    internal class CancelTransactionRequestDtoMap : MapConfigurationBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CancelTransactionRequestDtoMap" /> class.
        /// </summary>
        /// <param name="configuration">The mapper configuration.</param>
        public CancelTransactionRequestDtoMap(IConfiguration configuration)
            : base(configuration)
        {
        }

        /// <summary>
        /// Registers the destination maps.
        /// </summary>
        public override void RegisterDestinationMaps()
        {
            // Only members whose names match between the request and the DTO are copied. Every
            // other DTO member keeps whatever value the DTO already holds, because
            // UseDestinationValue leaves unmatched destination members untouched instead of
            // resetting them.
            this.CreateMap<CancelTransactionRequest, CancelTransactionRequestDto>().ForAllOtherMembers(opt => opt.UseDestinationValue());
        }
    }
}
