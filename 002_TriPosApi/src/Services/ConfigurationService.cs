using TriPos.Api.Common;
using TriPos.Api.ServiceModels;
using TriPos.Pipeline.Common;
using TriPos.Shared.Configuration;
using TriPos.Shared.Extensions;

namespace TriPos.Api.Services
{
    /// <summary>
    /// Processes requests related to configuration queries
    /// </summary>
    [HeaderValidation]
    public class ConfigurationService : TriPosCloudService
    {
        private readonly ILaneContextProvider laneContextProvider;
        private readonly MasterConfig masterConfig;

        /// <summary>
        /// Constructor for the ConfigurationService
        /// </summary>
        public ConfigurationService(MasterConfig masterConfig, ILaneContextProvider laneContextProvider)
        {
            masterConfig.ThrowIfArgIsNull(nameof(masterConfig));
            laneContextProvider.ThrowIfArgIsNull(nameof(laneContextProvider));

            this.laneContextProvider = laneContextProvider;
            this.masterConfig = masterConfig;
        }

        /// <summary>
        /// Gets the configuration response.
        /// </summary>
        /// <param name="request">The get configuration request.</param>
        public object Get(ConfigurationRequest request)
        {
            // The stored config and lane context provider are not used to build this response;
            // only the incoming request is passed.
            return new ConfigurationResponse(Request);
        }
    }
}
