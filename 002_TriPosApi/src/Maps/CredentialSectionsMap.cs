using AutoMapper.Configuration;
using TriPos.Shared.Mapper;
using TriPos.Shared.Models;
using TriPos.Shared.Requests;

namespace TriPos.Api.Maps
{
    /// <summary>
    /// The Credential Sections mapper The class is used for Automapping seperate Credentials sections coming from server request to proper Dtos.
    /// </summary>
    public class CredentialSectionsMap : MapConfigurationBase
    {

        /// <summary>
        /// Initializes automapper configuration.
        /// </summary>
        /// <param name="configuration">
        /// The configuration.
        /// </param>
        public CredentialSectionsMap(IConfiguration configuration) : base(configuration)
        {
        }

        /// <summary>
        /// Registers all api objects maps to DTO objects.
        /// </summary>
        public override void RegisterDestinationMaps()
        {
            // Only the credential members whose names match RequestBaseDto are copied onto it. All
            // other members of the request base are left as they are, so the credentials section
            // can be applied on top of an already built request.
            this.CreateMap<CredentialsSection, RequestBaseDto>().ForAllOtherMembers(opt => opt.UseDestinationValue());
        }
    }
}
