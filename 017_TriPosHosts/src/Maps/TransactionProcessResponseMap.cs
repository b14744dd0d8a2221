/*
 * Registers two AutoMapper maps that build a TransactionProcessResponse through the
 * MapConfigurationBase hook, one from HostData and one from HostCompletedEventArgs. In both maps
 * any null source member is skipped, so values already on the destination survive.
 */
using AutoMapper;
using AutoMapper.Configuration;
using TriPos.Hosts.Common;
using TriPos.Hosts.Events;
using TriPos.Shared.Common;
using TriPos.Shared.Mapper;
using TriPos.Shared.Models;

namespace TriPos.Hosts.Maps
{
    public class TransactionProcessResponseMap : MapConfigurationBase
    {
        public TransactionProcessResponseMap(IConfiguration configuration)
            : base(configuration)
        {
        }

        public override void RegisterDestinationMaps()
        {
            // SignatureStatusCodeDto is always set to not-required-by-threshold, whatever the
            // source holds. The second AfterMap reads dest.Processor, so the destination must
            // already carry a non-null Processor when this map runs.
            Mapper.CreateMap<HostData, TransactionProcessResponse>()
                .ForMember(dest => dest.AccountNumber, opt => opt.MapFrom(src => src.AccountNumber))
                .ForMember(dest => dest.SignatureStatusCodeDto, opt => opt.MapFrom(src => SignatureStatusCodeDto.SignatureNotRequiredByThresholdAmount))
                .AfterMap((src, dest) => dest.TotalAmount = src.TotalAmount)
                .AfterMap((src, dest) => dest.ApprovedAmount = GetApprovedAmount(dest.Processor.ProcessorRequestWasApproved, src.TotalAmount))
                .ForAllMembers(opt => opt.Condition((src, dest, srcMember) => srcMember != null));

            // The AfterMaps run in order: IsApproved is copied from the processor flag first, and
            // StatusCode is then derived from it. The "O" format gives a round-trip ISO 8601
            // timestamp.
            Mapper.CreateMap<HostCompletedEventArgs, TransactionProcessResponse>()
                .ForMember(dest => dest.Processor, HostCompletedEventArgs.MapToProcessorResponse)
                .ForMember(dest => dest.TransactionDateTime, opt => opt.MapFrom(src => src.HostTransactionDateTime.ToString("O")))
                .ForMember(dest => dest.ProcessorResponseCode, opt => opt.MapFrom(src => src.HostResponseCode))
                .AfterMap((src, dest) => dest.IsApproved = dest.Processor.ProcessorRequestWasApproved)
                .AfterMap((src, dest) => dest.StatusCode = dest.IsApproved ? TransactionFlowStatus.Completed : TransactionFlowStatus.Error)
                .ForAllMembers(opt => opt.Condition((src, dest, srcMember) => srcMember != null));
        }

        /// <summary>
        /// For example, an approved 25.00 gives 25.00, and a declined 25.00 gives 0.00.
        /// </summary>
        static decimal GetApprovedAmount(bool isApproved, decimal amount)
        {
            return isApproved ? amount : 0.00m;
        }
    }
}
