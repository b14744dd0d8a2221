/*
 * Registers the AutoMapper maps that fill a BalanceResponse from a transaction process response
 * and from a lane configuration. They match the authorization response maps except that no
 * signature is mapped.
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
    public class BalanceResponseMap : MapConfigurationBase
    {
        public BalanceResponseMap(IConfiguration configuration) : base(configuration)
        {
        }

        public override void RegisterDestinationMaps()
        {
            // EntryMode is turned into text with ToString, and Logs is built from the processor's
            // logs. Other members use the destination value, so an instance the response already
            // holds is mapped into rather than replaced.
            CreateMap<TransactionProcessResponse, BalanceResponse>()
                .ForMember(dest => dest.EntryMode,
                    opt => opt.MapFrom(src => src.EntryMode.ToString()))
                .ForMember(dest => dest.Logs,
                    opt => opt.MapFrom(src => new ServiceModels.Logs(src.Processor.Logs)))
                .ForAllOtherMembers(opt => opt.UseDestinationValue());

            // MerchantId is taken from the host's AcceptorId, and TerminalId from its TerminalId.
            CreateMap<LaneConfiguration, BalanceResponse>()
                .ForMember(dest => dest.TerminalId,
                    opt => opt.MapFrom(src => src.Host.TerminalId))
                .ForMember(dest => dest.MerchantId,
                    opt => opt.MapFrom(src => src.Host.AcceptorId))
                .ForAllOtherMembers(opt => opt.UseDestinationValue());
        }
    }
}
