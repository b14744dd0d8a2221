using AutoMapper;
namespace TriPos.Shared.Mapper
{
    /// <summary>
    /// AutoMapper.MapperConfiguration-Base so we dont get annoyed
    /// when deriving. It already Ioc's for us.
    /// </summary>
    public abstract class MapConfigurationBase : Profile
    {
        /// <summary>
        /// The configuration
        /// </summary>
        protected readonly IConfiguration configuration;

        /// <summary>
        /// Register any and all Destination Maps.
        /// </summary>
        public abstract void RegisterDestinationMaps();

        /// <summary>
        /// Initializes a new instance of the <see cref="MapConfigurationBase" /> class.
        /// </summary>
        /// <param name="configuration">The configuration.</param>
        protected MapConfigurationBase(IConfiguration configuration)
        {
            // The configuration is stored before the base Configure calls RegisterDestinationMaps,
            // so overrides can use it there.
            this.configuration = configuration;
        }

        /// <summary>
        /// Configures this instance.
        /// </summary>
        protected override void Configure()
        {
            // AutoMapper calls Configure when the profile is added, so derived classes register
            // their maps in RegisterDestinationMaps, not in their constructors.
            RegisterDestinationMaps();
        }
    }
}
