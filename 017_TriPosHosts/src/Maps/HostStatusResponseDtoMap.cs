/*
 * Builds a HostStatusResponseDto through AutoMapper from three sources: a completed host event, a
 * status request, and a host error event. The completed-event map works out approval and the host
 * status, then derives StatusCode once member mapping is done. The request map only renames
 * AcceptorId to MerchantId. The error map always reports an aborted, offline host, whatever the
 * event holds.
 */
namespace TriPos.Hosts.Maps
{
    using AutoMapper;
    using AutoMapper.Configuration;
    using TriPos.Hosts.Common;
    using TriPos.Hosts.Events;
    using TriPos.Shared.Common;
    using TriPos.Shared.Mapper;
    using TriPos.Shared.Models;

    /// <summary>
    /// Defines the <see cref="HostStatusResponseDtoMap" />.
    /// </summary>
    public class HostStatusResponseDtoMap : MapConfigurationBase
    {
        /// <summary>
        /// Initialize a new instance of the <see cref="HostStatusResponseDtoMap" /> class.
        /// </summary>
        /// <param name="configuration">Instance of <see cref="IConfiguration" />.</param>
        public HostStatusResponseDtoMap(IConfiguration configuration)
            : base(configuration)
        {
        }

        /// <inheritdoc/>
        public override void RegisterDestinationMaps()
        {
            // The AfterMap runs after IsApproved has been assigned, so StatusCode follows it:
            // approved gives TransactionCompleted, any other code gives TransactionAborted. The
            // ForAllMembers condition skips members whose source value is null, which leaves the
            // destination's current value in place.
            Mapper.CreateMap<HostCompletedEventArgs, HostStatusResponseDto>()
                .ForMember(dest => dest.Processor, HostCompletedEventArgs.MapToProcessorResponse)
                .ForMember(dest => dest.IsApproved, opt => opt.MapFrom(src => src.TriPosHostResponseCode == TriPosHostResponseCode.Approved))
                .ForMember(dest => dest.TransactionDateTime, opt => opt.MapFrom(src => src.HostTransactionDateTime.ToString("O")))
                .ForMember(dest => dest.HostStatus, opt => opt.MapFrom(src => FormatResponseMessage(src.ExpressResponseMessage)))
                .AfterMap((src, dest) => dest.StatusCode = dest.IsApproved ? TransactionFlowStatus.TransactionCompleted : TransactionFlowStatus.TransactionAborted)
                .ForAllMembers(opt => opt.Condition((src, dest, srcMember) => srcMember != null));

            Mapper.CreateMap<HostStatusRequestDto, HostStatusResponseDto>()
                .ForMember(dest => dest.MerchantId, opt => opt.MapFrom(src => src.AcceptorId));

            // StatusCode and HostStatus are fixed constants here, so every host error produces
            // TransactionAborted and Offline.
            Mapper.CreateMap<HostErrorEventArgs, HostStatusResponseDto>()
                 .ForMember(dest => dest.Processor, HostErrorEventArgs.MapToProcessorResponse)
                 .ForMember(dest => dest.StatusCode, opt => opt.MapFrom(src => TransactionFlowStatus.TransactionAborted))
                 .ForMember(dest => dest.HostStatus, opt => opt.MapFrom(src => HostStatus.Offline));
        }

        /// <summary>
        /// Trim is called directly on the message, so the message must not be null.
        /// </summary>
        private static HostStatus FormatResponseMessage(string message)
        {
            // Surrounding whitespace and case are ignored, so " ONLINE " maps to Online.
            if (message.Trim().ToLowerInvariant() == "online")
            {
                return HostStatus.Online;
            }

            // Any other text, including an empty string, is reported as Unknown rather than
            // Offline.
            return HostStatus.Unknown;
        }
    }
}
