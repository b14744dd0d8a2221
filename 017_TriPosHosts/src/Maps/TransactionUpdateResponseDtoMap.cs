/*
 * Builds a transaction update response from two sources. The update request supplies RequestId.
 * The completed host event supplies processor details, a round-trip formatted timestamp and
 * approval, and StatusCode is then set after mapping from IsApproved. A separate untyped map
 * copies a base Express Message into a TransactionUpdateMessage.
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
   public class TransactionUpdateResponseDtoMap : MapConfigurationBase
    {
        public TransactionUpdateResponseDtoMap(IConfiguration configuration)
            : base(configuration)
        {
        }

        public override void RegisterDestinationMaps()
        {
            Mapper.CreateMap<HostCompletedEventArgs, TransactionUpdateResponseDto>()
                .ForMember(dest => dest.Processor, HostCompletedEventArgs.MapToProcessorResponse)
                .ForMember(dest => dest.TransactionDateTime, opt => opt.MapFrom(src => src.HostTransactionDateTime.ToString("O")))
                .ForMember(dest => dest.IsApproved, opt => opt.MapFrom(src => src.TriPosHostResponseCode == TriPosHostResponseCode.Approved))
                .AfterMap((src, dest) => dest.StatusCode = dest.IsApproved ? TransactionFlowStatus.Completed : TransactionFlowStatus.CompletedWithError)
                .ForAllMembers(opt => opt.Condition((src, dest, srcMember) => srcMember != null));

            Mapper.CreateMap<TransactionUpdateRequestDto, TransactionUpdateResponseDto>()
                .ForMember(dest => dest.RequestId, opt => opt.MapFrom(src => src.RequestId));

            // Add mapping of Message type to populate non-XmlIgnored properties (TransactionUpdateMessage
            // is filled from the previous request message with it).
            Mapper.CreateMap(typeof(Express.Messages.Message), typeof(Express.Messages.TransactionUpdateMessage));
        }
    }
}
