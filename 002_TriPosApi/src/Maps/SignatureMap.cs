/*
 * Builds the Signature model from three sources: raw SignatureData, a SignatureDto and a
 * SignatureResponseDto. The SignatureData and response maps route Data to SignatureData and turn
 * Format into its string form. SignatureDto maps purely by name.
 */
using AutoMapper.Configuration;
using TriPos.Api.ServiceModels;
using TriPos.Pipeline.Settings.Models;
using TriPos.Shared.Common;
using TriPos.Shared.Mapper;
using TriPos.Shared.Models;

namespace TriPos.Api.Maps
{
    public class SignatureMap : MapConfigurationBase
    {
        public SignatureMap(IConfiguration configuration) : base(configuration)
        {
            
        }

        public override void RegisterDestinationMaps()
        {
            this.CreateMap<SignatureData, Signature>()
                .ForMember(dest => dest.SignatureFormat, opt =>
                {
                    // Format is held as text on Signature, so it is converted with ToString
                    // instead of being copied directly.
                    opt.MapFrom(src => src.Format.ToString());
                })
                .ForMember(dest => dest.SignatureData, opt =>
                {
                    opt.MapFrom(src => src.Data);
                })
                .ForAllOtherMembers(opt => opt.UseDestinationValue());

            // No renames are needed for this source, so members match by name alone.
            this.CreateMap<SignatureDto, Signature>()
                .ForAllOtherMembers(opt => opt.UseDestinationValue());

            this.CreateMap<SignatureResponseDto, Signature>()
               .ForMember(dest => dest.SignatureData, opt =>
               {
                   opt.MapFrom(src => src.Data);
               })
               .ForMember(dest => dest.SignatureFormat, opt =>
               {
                   opt.MapFrom(src => src.Format.ToString());
               })
               .ForMember(dest => dest.SignatureStatusCode, opt =>
               {
                   // The response DTO names its status Status, so it is routed explicitly to
                   // SignatureStatusCode.
                   opt.MapFrom(src => src.Status);
               })
               .ForAllOtherMembers(opt => opt.UseDestinationValue());
        }
    }
}
