/*
 * Request body for POST /v1/balance, which asks for the balance of a gift or loyalty card at a
 * lane. It inherits its lane fields from LaneRequest. IReturn<BalanceResponse> tells ServiceStack
 * which response type the route produces, and the class also carries the ILaneLockingRequest
 * marker. Each property is optional. Its DataMember name is the JSON key a client sends, and the
 * Parameters attribute records a documented maximum length and default, such as 5 and "false" for
 * the flag fields. The route's ExpressMethods value names the gift card balance inquiry operation
 * that this route is tied to. IsCscSupported and IsGiftSupported are declared as strings, but
 * their allowable values are documented from bool. GiftProgramType is an enum, documented with the
 * allowed values "0" and "1".
 */
using System.Net;
using System.Runtime.Serialization;
using ServiceStack;
using ServiceStack.DataAnnotations;
using ServiceStack.Web;
using TriPos.Api.Common;
using TriPos.Api.Utilities;
using TriPos.Shared.Common;
using TriPos.Shared.Extensions;
using TriPos.SelfHostService.swagger;

namespace TriPos.Api.ServiceModels
{
    /// <summary>
    /// Get a balance for a gift/loyalty card.
    /// </summary>
    [DataContract(Name = "balanceRequest"),
     TriPosRoute("/v1/balance", "POST",
    "balance", ExpressMethods = "GiftCardBalanceInquiry", Summary = "Requests a balance for a gift/loyalty card")]
    [ApiResponse(HttpStatusCode.Unauthorized, "Returned if the AcceptorId, AccountId, AccountToken " +
                                                "and TerminalId (config file only) are not provided " +
                                                "in the HTTP request header or in the config file.")]
    public class BalanceRequest : LaneRequest, IReturn<BalanceResponse>, ILaneLockingRequest
    {
        /// <summary>
        /// Transaction Configuration parameters.   Any value included in this section will
        /// override the corresponding value set in the triPOS.config
        /// </summary>
        [DataMember(Name = "configuration", IsRequired = false)]
        [Description("Any value included in this section will override the corresponding " +
                      "value set in the triPOS.config")]
        [Parameters(Max = "", DefaultParam = "")]
        public RequestConfiguration Configuration { get; set; }

        /// <summary>
        /// StoreCard input parameters.
        /// </summary>
        [DataMember(Name = "storeCard", IsRequired = false)]
        [Description("Information necessary to process a StoreCard transaction.")]
        [Parameters(Max = "", DefaultParam = "")]
        public StoreCard StoreCard { get; set; }

        /// <summary>
        /// Invokes manual card entry.
        /// </summary>
        [DataMember(Name = "invokeManualEntry", IsRequired = false)]
        [Description("Invokes manual card entry.")]
        [Parameters(Max = "5", DefaultParam = "false")]
        public bool InokeManualEntry { get; set; }

        /// <summary>
        /// EBT type value selection.
        /// </summary>
        [DataMember(Name = "ebtType", IsRequired = false)]
        [Description("EbtType may be FoodStamp or CashBenefit")]
        [ApiAllowableValues("EbtTypeSelection", typeof(EbtTypeSelection))]
        [Parameters(Max = "16", DefaultParam = "")]
        public EbtTypeSelection? EbtType { get; set; }

        /// <summary>
        /// Invokes prompt for cardholder to enter card security code for manual keyed card entry.
        /// </summary>
        [DataMember(Name = "isCscSupported", IsRequired = false)]
        [Description("Invokes prompt for cardholder to enter card security code for manual keyed card entry.")]
        [ApiAllowableValues("IsCscSupported", typeof(bool))]
        [Parameters(Max = "5", DefaultParam = "false")]
        public string IsCscSupported { get; set; }
        
        /// <summary>
        /// Allows gift card functionality.
        /// </summary>
        [DataMember(Name = "isGiftSupported",IsRequired = false)]
        [Description("Allows to use gift card functionality")]
        [ApiAllowableValues("IsGiftSupported", typeof(bool))]
        [Parameters(Max = "5", DefaultParam = "false")]
        public string IsGiftSupported { get; set; }

        /// <summary>
        /// For Valutec
        /// </summary>
        [DataMember(Name = "giftProgramType", IsRequired = false)]
        [Description("This field is for Valutec gift/loyalty card type. The value 0 is for gift and 1 for loyalty")]
        [ApiAllowableValues("GiftProgramType",  "0", "1" )]
        [Parameters(Max = "1", DefaultParam = "0")]
        public GiftProgramTypes GiftProgramType { get; set; }

        /// <summary>
        ///  For Valutec
        /// </summary>
        [DataMember(Name = "giftCardProgram", IsRequired = false)]
        [Description("This field is for Valutec gift/loyalty card program. <br>'01' = Original Gift Card Program <br>'02' = Promotional Gift Card Program <br>'03' = Original Combo Card Program <br>'04' = Auto Rewards LPR Card Program <br>'05' = Original Loyalty Card Program")]
        [ApiAllowableValues("GiftCardProgram", "01", "02", "03", "04", "05")]
        [Parameters(Max = "2", DefaultParam = "")]
        public string GiftCardProgram { get; set; }
        /// <summary>
        /// The constructor's only job is to make sure the request never starts with a missing
        /// configuration section.
        /// </summary>
        public BalanceRequest()
        {
            // When a serializer that runs this constructor finds no "configuration" key,
            // Configuration stays this empty object rather than null. Code that reads override
            // values can then dereference it without a null check.
            Configuration = new RequestConfiguration();
        }
    }
}
