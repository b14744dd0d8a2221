/*
 * Describes a forced offline card transaction, which carries an approval number already obtained.
 * ToJson serializes it with ServiceStack.Text, and the Config attribute records serializer
 * settings such as ISO 8601 dates, PascalCase names and enums as names.
 */
using AutoMapper;

using ServiceStack.Text;

using TriPos.Shared.Common;
using TriPos.Shared.Requests;

namespace TriPos.Shared.Models
{
    [Config(AlwaysUseUtc = false,
        DateHandler = DateHandler.ISO8601,
        TextCase = TextCase.PascalCase,
        TimeSpanHandler = TimeSpanHandler.StandardFormat,
        TreatEnumAsInteger = false)]
    [PosApiMapped(Type = typeof(TriPosClientApiV4.CardForceOfflineRequest))]
    public class CardForceOfflineRequestDto : RequestBaseDto
    {
        /// <summary>
        /// The constructor leaves Configuration null, sets CardHolderPresentCode to Unknown and
        /// fixes PaymentType at Credit. Because of its private setter, PaymentType cannot be
        /// changed from outside the class.
        /// </summary>
        public CardForceOfflineRequestDto()
            : base()
        {
            Configuration = null;
            CardHolderPresentCode = CardHolderPresentCodeDto.Unknown;
            PaymentType = PaymentType.Credit;
        }

        public string ApprovalNumber { get; set; }
        public CardData CardData { get; set; }
        public CardHolderPresentCodeDto? CardHolderPresentCode { get; set; }
        public string ClerkNumber { get; set; }
        public TransactionIdRequestConfigurationDto Configuration { get; set; }
        public string ExpirationMonth { get; set; }
        public string ExpirationYear { get; set; }
        public PaymentType PaymentType { get; private set; }
        public string ReferenceNumber { get; set; }
        public string ShiftId { get; set; }
        public string TicketNumber { get; set; }
        public decimal TotalAmount { get; set; }
        public string TruncatedCardNumber { get; set; }

        /// <summary>
        /// Serializes the current property values on every call, so later changes show up in the
        /// next result.
        /// </summary>
        public string ToJson() => JsonSerializer.SerializeToString(this);
    }
}
