/*
 * Fills a DeletePaymentAccountResponseDto from the host's completion event and from the original
 * delete request. The event supplies the processor details and the transaction time, and the
 * request supplies the merchant id.
 */
using AutoMapper;
using AutoMapper.Configuration;

using TriPos.Hosts.Common;
using TriPos.Shared.Common;
using TriPos.Shared.Mapper;
using TriPos.Shared.Models;

using Mapper = AutoMapper.Mapper;
using TriPos.Hosts.Events;

namespace TriPos.Hosts.Maps
{
    public class DeletePaymentAccountResponseDtoMap : MapConfigurationBase
    {
        public DeletePaymentAccountResponseDtoMap(IConfiguration configuration) : base(configuration)
        {
        }

        public override void RegisterDestinationMaps()
        {
            // Null source members are skipped, so values already copied from the request are not
            // overwritten by nulls from the event.
            Mapper.CreateMap<HostCompletedEventArgs, DeletePaymentAccountResponseDto>()
                .ForMember(dest => dest.Processor, opt => opt.MapFrom(src => src))
                .ForMember(dest => dest.TransactionDateTime, opt => opt.MapFrom(src => src.HostTransactionDateTime.ToString("O")))
                .ForAllMembers(opt => opt.Condition((src, dest, srcMember) => srcMember != null));

            // AcceptorId goes into MerchantId because the two names differ.
            Mapper.CreateMap<DeletePaymentAccountRequestDto, DeletePaymentAccountResponseDto>()
                .ForMember(dest => dest.MerchantId, opt => opt.MapFrom(src => src.AcceptorId));
        }
    }
}
