/*
 * Fills a Processor model from either a ProcessorDto or a full TransactionProcessResponse. Both
 * maps target the same destination type with no explicit member rules, and every member is set to
 * UseDestinationValue.
 */
using AutoMapper.Configuration;
using TriPos.Api.ServiceModels;
using TriPos.Shared.Mapper;
using TriPos.Shared.Models;

namespace TriPos.Api.Maps
{
    public class ProcessorMap : MapConfigurationBase
    {
        public ProcessorMap(IConfiguration configuration) : base(configuration)
        {
            
        }

        public override void RegisterDestinationMaps()
        {
            this.CreateMap<ProcessorDto, Processor>()
                .ForAllOtherMembers(opt => opt.UseDestinationValue());

            this.CreateMap<TransactionProcessResponse, Processor>()
                .ForAllOtherMembers(opt => opt.UseDestinationValue());
        }
    }
}
