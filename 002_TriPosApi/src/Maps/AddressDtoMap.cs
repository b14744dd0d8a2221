/*
 * Registers a single AutoMapper map from Address to AddressDto; the constructor only hands the
 * configuration to the base class.
 */
using AutoMapper;
using AutoMapper.Configuration;
using TriPos.Api.ServiceModels;
using TriPos.Shared.Mapper;
using TriPos.Shared.Requests;

namespace TriPos.Api.Maps
{
    public class AddressDtoMap: MapConfigurationBase
    {
        public AddressDtoMap(IConfiguration configuration) : base(configuration)
        {
        }

        public override void RegisterDestinationMaps()
        {
            // No member is set by hand, so every destination member reuses its existing
            // destination value instead of a newly created one.
            CreateMap<Address, AddressDto>()
                .ForAllOtherMembers(opt => opt.UseDestinationValue());

        }
    }
}
