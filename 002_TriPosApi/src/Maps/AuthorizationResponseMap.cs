/*
 * Builds the AutoMapper maps that fill an AuthorizationResponse from two sources: the transaction
 * process result and the lane configuration. Both maps target the same type, so one response can
 * be filled by mapping each source into it in turn.
 */
using AutoMapper;
using AutoMapper.Configuration;
using TriPos.Shared.Common;
using TriPos.Api.ServiceModels;
using TriPos.Shared.Mapper;
using TriPos.Shared.Models;
using LaneConfiguration = TriPos.Pipeline.Common.LaneConfiguration;

namespace TriPos.Api.Maps
{
    public class AuthorizationResponseMap : MapConfigurationBase
    {
        public AuthorizationResponseMap(IConfiguration configuration) : base(configuration)
        {
        }

        public override void RegisterDestinationMaps()
        {
            // Signature, EntryMode and Logs are mapped explicitly because their source names or
            // types differ. Signature comes from SignatureData, EntryMode becomes text through
            // ToString, and Logs wraps the processor's logs in a new ServiceModels.Logs.
            CreateMap<TransactionProcessResponse, AuthorizationResponse>()
                .ForMember(dest => dest.Signature,
                    opt => opt.MapFrom(src => src.SignatureData))
                .ForMember(dest => dest.EntryMode,
                    opt => opt.MapFrom(src => src.EntryMode.ToString()))
                .ForMember(dest => dest.Logs,
                    opt => opt.MapFrom(src => new ServiceModels.Logs(src.Processor.Logs)))
                .ForAllOtherMembers(opt => opt.UseDestinationValue());

            // TerminalId and MerchantId come from the lane's Host, and MerchantId is taken from
            // AcceptorId.
            CreateMap<LaneConfiguration, AuthorizationResponse>()
                .ForMember(dest => dest.TerminalId,
                    opt => opt.MapFrom(src => src.Host.TerminalId))
                .ForMember(dest => dest.MerchantId,
                    opt => opt.MapFrom(src => src.Host.AcceptorId))
                .ForAllOtherMembers(opt => opt.UseDestinationValue());
        }
    }
}
