using AutoMapper;
using AutoMapper.Configuration;
using TriPos.Hosts.Common;
using TriPos.Hosts.Express;
using TriPos.Shared.Common;
using TriPos.Shared.Mapper;
using TriPos.Shared.Models;
using TriPos.Shared.Requests;

namespace TriPos.Hosts.Maps
{
    /// <summary>
    /// Registers the request-to-HostData maps the host transaction processors use: members copy by
    /// matching name, the application and credential sections come from the request through their
    /// own maps, and each request type sends its own transaction type. Payment account and token
    /// requests are credit card requests and carry the account or token they name.
    /// </summary>
    public class HostDataMap : MapConfigurationBase
    {
        public HostDataMap(IConfiguration configuration)
            : base(configuration)
        {
        }

        public override void RegisterDestinationMaps()
        {
            // Request types without their own section maps (return, transaction query) use these.
            Mapper.CreateMap<RequestBaseDto, ApplicationSection>();
            Mapper.CreateMap<RequestBaseDto, CredentialsSection>();

            Map<HostStatusRequestDto>(TransactionType.HealthCheck);
            Map<VoidRequestDto>(TransactionType.Void);
            Map<ReversalRequestDto>(TransactionType.Reversal)
                .ForMember(dest => dest.TotalAmount, opt => opt.MapFrom(src => src.TransactionAmount));
            Map<ReturnRequestDto>(TransactionType.Refund)
                .ForMember(dest => dest.TotalAmount, opt => opt.MapFrom(src => src.TransactionAmount));
            Map<CardForceOfflineRequestDto>(TransactionType.ForcePost);
            Map<IncrementalAuthorizationRequestDto>(TransactionType.IncrementalAuthorization, PaymentType.Credit)
                .ForMember(dest => dest.TotalAmount, opt => opt.MapFrom(src => src.TransactionAmount));
            Map<TransactionUpdateRequestDto>(TransactionType.TransactionUpdate);
            Map<TransactionQueryRequestDto>(TransactionType.TransactionQuery);
            Map<BinQueryRequestDto>(TransactionType.BinQuery, PaymentType.Credit);

            Map<PaymentAccountSaleRequestDto>(TransactionType.Sale, PaymentType.Credit)
                .ForMember(dest => dest.PaymentAccount, opt => opt.MapFrom(src => src));
            Map<PaymentAccountRefundRequestDto>(TransactionType.Refund, PaymentType.Credit)
                .ForMember(dest => dest.PaymentAccount, opt => opt.MapFrom(src => src));
            Map<PaymentAccountAuthorizationRequestDto>(TransactionType.Authorization, PaymentType.Credit)
                .ForMember(dest => dest.PaymentAccount, opt => opt.MapFrom(src => src));
            Map<DeletePaymentAccountRequestDto>(TransactionType.DeleteToken, PaymentType.Credit)
                .ForMember(dest => dest.PaymentAccount, opt => opt.MapFrom(src => src));
            Map<UpdatePaymentAccountNoCardDataRequestDto>(TransactionType.UpdateToken, PaymentType.Credit)
                .ForMember(dest => dest.PaymentAccount, opt => opt.MapFrom(src => src));

            Map<CreateTokenWithTransIdRequestDto>(TransactionType.TokenCreateWithTransId, PaymentType.Credit)
                .ForMember(dest => dest.Token, opt => opt.MapFrom(src => src));
            Map<CreateTokenRequestDto>(TransactionType.TokenCreate, PaymentType.Credit)
                .ForMember(dest => dest.Token, opt => opt.MapFrom(src => src));
            Map<TokenSaleRequestDto>(TransactionType.Sale, PaymentType.Credit)
                .ForMember(dest => dest.Token, opt => opt.MapFrom(src => src));
            Map<TokenAuthorizationRequestDto>(TransactionType.Authorization, PaymentType.Credit)
                .ForMember(dest => dest.Token, opt => opt.MapFrom(src => src));
            Map<TokenRefundRequestDto>(TransactionType.Refund, PaymentType.Credit)
                .ForMember(dest => dest.Token, opt => opt.MapFrom(src => src));

            // Card data read for a token or BIN query request, and the request configuration of
            // payment account and token requests, are added onto the mapped host data.
            Mapper.CreateMap<CardData, HostData>()
                .ForMember(dest => dest.CardData, opt => opt.MapFrom(src => src))
                .ForAllOtherMembers(opt => opt.Ignore());
            Mapper.CreateMap<RequestConfigurationDto, HostData>()
                .ForMember(dest => dest.DuplicateCheckDisable, opt => opt.MapFrom(src => src.CheckForDuplicateTransactions == false))
                .ForAllMembers(opt => opt.Condition((src, dest, srcMember) => srcMember != null));
        }

        /// <summary>
        /// A request's payment type, where it has one, is copied by name; otherwise the given one
        /// is set.
        /// </summary>
        private IMappingExpression<TRequest, HostData> Map<TRequest>(TransactionType transactionType, PaymentType? paymentType = null)
            where TRequest : RequestBaseDto
        {
            var map = Mapper.CreateMap<TRequest, HostData>()
                .ForMember(dest => dest.Application, opt => opt.MapFrom(src => src))
                .ForMember(dest => dest.Credentials, opt => opt.MapFrom(src => src))
                .ForMember(dest => dest.TransactionType, opt => opt.MapFrom(src => transactionType));

            if (paymentType.HasValue)
            {
                map.ForMember(dest => dest.PaymentType, opt => opt.MapFrom(src => paymentType.Value));
            }

            return map;
        }
    }
}
