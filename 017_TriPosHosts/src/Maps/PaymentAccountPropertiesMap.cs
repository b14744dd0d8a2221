namespace TriPos.Hosts.Maps
{
    using AutoMapper;
    using AutoMapper.Configuration;
    using TriPos.Shared.Mapper;
    using TriPos.Shared.Models;
    using TriPos.Shared.Requests;

    /// <summary>
    /// Defines the <see cref="PaymentAccountPropertiesMap" />.
    /// </summary>
    public class PaymentAccountPropertiesMap : MapConfigurationBase
    {
        /// <summary>
        /// Initialize a new instance of the <see cref="PaymentAccountPropertiesMap" /> class.
        /// </summary>
        /// <param name="configuration">Instance of <see cref="IConfiguration" />.</param>
        public PaymentAccountPropertiesMap(IConfiguration configuration)
            : base(configuration)
        {
        }

        /// <inheritdoc/>
        public override void RegisterDestinationMaps()
        {
            // Each request type maps to the same property object by matching member names, so
            // request properties must share names with PaymentAccountProperties to be copied.
            Mapper.CreateMap<DeletePaymentAccountRequestDto, PaymentAccountProperties>();
            Mapper.CreateMap<PaymentAccountRefundRequestDto, PaymentAccountProperties>();
            Mapper.CreateMap<PaymentAccountAuthorizationRequestDto, PaymentAccountProperties>();
            Mapper.CreateMap<PaymentAccountSaleRequestDto, PaymentAccountProperties>();
            Mapper.CreateMap<UpdatePaymentAccountNoCardDataRequestDto, PaymentAccountProperties>();
        }
    }
}
