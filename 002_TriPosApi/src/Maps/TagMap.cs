/*
 * Registers the AutoMapper map that turns an EmvTagKeyValue into a Tag, with every member reusing
 * the destination's existing value.
 */
using AutoMapper;
using AutoMapper.Configuration;
using TriPos.Api.ServiceModels;
using TriPos.Shared.Mapper;

namespace TriPos.Api.Maps
{
    public class TagMap : MapConfigurationBase
    {
        public TagMap(IConfiguration configuration) : base(configuration) { }

        public override void RegisterDestinationMaps()
        {
            CreateMap<EmvTagKeyValue, Tag>()
                .ForAllOtherMembers(opt => opt.UseDestinationValue());
        }
    }
}
