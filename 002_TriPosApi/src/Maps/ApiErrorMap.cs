using AutoMapper.Configuration;
using TriPos.Shared.Mapper;

namespace TriPos.Api.Maps
{
    using TriPos.Api.ServiceModels;
    using TriPos.Shared.Models;

    /// <summary>
    /// The api error map used by Automapper.
    /// </summary>
    public class ApiErrorMap : MapConfigurationBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ApiErrorMap" /> class.
        /// </summary>
        /// <param name="configuration">The mapper configuration.</param>
        public ApiErrorMap(IConfiguration configuration)
            : base(configuration)
        {
        }

        /// <summary>
        /// Registers the destination maps.
        /// </summary>
        public override void RegisterDestinationMaps()
        {
            // assumes that the exception can be shown
            this.CreateMap<ProcessResponseError, ApiError>()
                .ForMember(dest => dest.UserMessage, opt => opt.MapFrom(src => src.ExceptionMessage))
                .ForMember(dest => dest.DeveloperMessage, opt => opt.MapFrom(src => src.ExceptionMessage))
                .ForMember(dest => dest.ErrorType, opt => opt.MapFrom(src => src.ErrorCode))
                .ForMember(dest => dest.ExceptionMessage, opt => opt.MapFrom(src => src.ExceptionMessage))
                .ForMember(dest => dest.ExceptionTypeFullName, opt => opt.MapFrom(src => src.ExceptionType.FullName))
                .ForMember(dest => dest.ExceptionTypeShortName, opt => opt.MapFrom(src => src.ExceptionType.Name))
                .ForAllOtherMembers(opt => opt.UseDestinationValue());
        }
    }
}
