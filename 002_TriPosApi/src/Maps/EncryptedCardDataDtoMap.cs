using AutoMapper.Configuration;
using TriPos.Shared.Mapper;

namespace TriPos.Api.Maps
{
    using TriPos.Api.ServiceModels;
    using TriPos.Hosts.Express;
    using TriPos.Shared.Models;

    /// <summary>
    /// Maps <see cref="EncryptedCardDataDto"/> objects to API objects
    /// </summary>
    public class EncryptedCardDataDtoMap : MapConfigurationBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="EncryptedCardDataDtoMap"/> class.
        /// </summary>
        /// <param name="configuration">The mapper configuration.</param>
        public EncryptedCardDataDtoMap(IConfiguration configuration)
            : base(configuration)
        {
        }

        /// <summary>
        /// Registers the destination maps.
        /// </summary>
        public override void RegisterDestinationMaps()
        {
            // On Card the encrypted data is named EncryptedCardData, so it is mapped explicitly
            // into EncryptedManualKeyedCardData; name matching alone would leave that member
            // empty. The other members are copied by name, and unmatched ones keep their value.
            this.CreateMap<Card, EncryptedCardDataDto>().ForMember(
                dest => dest.EncryptedManualKeyedCardData,
                opt => opt.MapFrom(src => src.EncryptedCardData)).ForAllOtherMembers(opt => opt.UseDestinationValue());

            // This second step carries the same manual keyed data from the DTO into
            // EncryptedCardData. Together the two maps move card data from Card through the DTO to
            // EncryptedCardData.
            this.CreateMap<EncryptedCardDataDto, EncryptedCardData>().ForMember(
                dest => dest.EncryptedManualKeyedCardData,
                opt => opt.MapFrom(src => src.EncryptedManualKeyedCardData)).ForAllOtherMembers(opt => opt.UseDestinationValue());
        }
    }
}
