/*
 * Registers two maps that both target AuthorizationCompletionResponse: one from the processed
 * transaction result, one from the lane configuration. Because unconfigured members reuse
 * destination values, a response instance can take fields from each source in turn.
 */
using AutoMapper;
using AutoMapper.Configuration;
using TriPos.Api.ServiceModels;
using TriPos.Pipeline.Common;
using TriPos.Shared.Common;
using TriPos.Shared.Mapper;
using TriPos.Shared.Models;

namespace TriPos.Api.Maps
{
    public class AuthorizationCompletionResponseMap : MapConfigurationBase
    {
        public AuthorizationCompletionResponseMap(IConfiguration configuration) : base(configuration)
        {
        }

        /// <summary>
        /// Signature comes from the differently named SignatureData, EntryMode is turned into its
        /// string form, and Logs is built by wrapping the processor's logs in a ServiceModels.Logs.
        /// </summary>
        public override void RegisterDestinationMaps()
        {
            // v7: this needs two different maps
            CreateMap<TransactionProcessResponse, AuthorizationCompletionResponse>()
                .ForMember(dest => dest.Signature, opt => opt.MapFrom(src => src.SignatureData))
                .ForMember(dest => dest.EntryMode, opt => opt.MapFrom(src => src.EntryMode.ToString()))
                .ForMember(dest => dest.Logs, opt => opt.MapFrom(src => new ServiceModels.Logs(src.Processor.Logs)))
                .ForAllOtherMembers(opt => opt.UseDestinationValue())
                ;

            // Terminal and merchant ids are read from the lane's Host, with MerchantId taken from
            // AcceptorId; every other member keeps its destination value.
            CreateMap<LaneConfiguration, AuthorizationCompletionResponse>()
                .ForMember(dest => dest.TerminalId, opt => opt.MapFrom(src => src.Host.TerminalId))
                .ForMember(dest => dest.MerchantId, opt => opt.MapFrom(src => src.Host.AcceptorId))
                .ForAllOtherMembers(opt => opt.UseDestinationValue());
        }
    }
}
