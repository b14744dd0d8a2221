using AutoMapper.Configuration;
using TriPos.Shared.Mapper;

namespace TriPos.Api.Maps
{
    using TriPos.Api.ServiceModels;
    using TriPos.Pipeline.Settings.Models;

    /// <summary>
    /// The get server configuration response map for Automapper.
    /// </summary>
    internal class GetServerConfigurationResponseMap : MapConfigurationBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="GetServerConfigurationResponseMap" /> class.
        /// </summary>
        /// <param name="configuration">The mapper configuration.</param>
        public GetServerConfigurationResponseMap(IConfiguration configuration)
            : base(configuration)
        {
        }

        /// <summary>
        /// Registers the destination maps.
        /// </summary>
        public override void RegisterDestinationMaps()
        {
            // Server settings are exposed through the response only where member names match. Any
            // response member with no same-named setting keeps its own value, so a renamed setting
            // silently stops appearing.
            this.CreateMap<ServerSetting, GetServerConfigurationResponse>().ForAllOtherMembers(opt => opt.UseDestinationValue());
        }
    }
}
