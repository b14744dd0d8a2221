namespace TriPos.Api.ServiceModels
{
    using System.Net;
    using System.Runtime.Serialization;
    using ServiceStack;
    using ServiceStack.DataAnnotations;
    using TriPos.Api.Common;
    using TriPos.Shared.Common;
    using TriPos.Shared.Requests;
    using TriPos.SelfHostService.swagger;

    /// <summary>
    /// Represents the electronic benefit transfer voucher request object
    /// </summary>
    [DataContract(Name = "voucherEbtRequest")]
    [TriPosRoute("/v1/ebtVoucher", "POST", "ebtVoucher", Summary = "Creates a new EBT voucher sale based on the passed in amount", ExpressMethods = "EbtVoucher")]
    [ApiResponse(HttpStatusCode.NotFound, "Returned if the laneId is not valid.")]
    [ApiResponse(HttpStatusCode.BadRequest, "Returned if the transaction amount is less than 0 on a valid request.")]
    [ApiResponse(HttpStatusCode.InternalServerError, "Returned if the PIN pad is disconnected or lane is already in use.")]
    [ApiResponse(HttpStatusCode.Unauthorized, "Returned if the AcceptorId, AccountId, AccountToken and TerminalId (config file only) are not provided in the HTTP request header or in the config file.")]
    public class EbtVoucherRequest : LaneRequest, IReturn<EbtVoucherResponse>, ILaneLockingRequest
    {
        /// <summary>
        /// Gets or sets the Voucher number
        /// </summary>
        [DataMember(Name = "voucherNumber", IsRequired = true)]
        [Description("The voucher number to complete a foodstamp purchase.")]
        [Parameters(DefaultParam = "", Max = "40")]
        public string VoucherNumber { get; set; }

        /// <summary>
        /// Gets or sets the approval number.
        /// </summary>
        [DataMember(Name = "approvalNumber", IsRequired = true)]
        [Description("The approval number of a voice authorization")]
        [Parameters(DefaultParam = "", Max = "30")]
        public string ApprovalNumber { get; set; }
       
        /// <summary>
        /// Gets or sets the transaction amount.
        /// </summary>
        [DataMember(Name = "transactionAmount", IsRequired = true)]
        [Description("The total transaction amount. This is the amount of funds to move on the card.")]
        [Parameters(DefaultParam = "0.00", Max = "10")]
        public decimal TransactionAmount { get; set; }

        ///<summary>
        /// Gets or sets the optional configuration parameter set.
        /// Any value included in this section will override the corresponding value set in the triPOS.config
        ///</summary>
        [DataMember(Name = "configuration", IsRequired = false)]
        [Description("Any value included in this section will override the corresponding value set in the triPOS.config")]
        [Parameters(DefaultParam = "", Max = "")]
        public EbtVoucherRequestConfiguration Configuration { get; set; }

        ///<summary>
        /// Gets or sets the optional shiftid id.
        ///</summary>
        [DataMember(Name = "shiftId", IsRequired = false)]
        [Description("An optional shift id for reference.")]
        [Parameters(DefaultParam = "0", Max = "10")]
        private string ShiftId { get; set; }


        /// <summary>
        /// Necessary to prevent null reference exceptions when the optional Configuration section is null
        /// </summary>
        public void SetConfigurationIfNull()
        {
            // The configuration section is optional in the request body, so it deserializes as
            // null when omitted; code that reads its settings should call this first.
            if (this.Configuration == null)
            {
                // A default configuration leaves every override unset, so values from the config
                // file apply.
                this.Configuration = new EbtVoucherRequestConfiguration();
            }
        }

        /// <summary>
        /// Gets or sets whether the cardholder is prompted for the card security code on manual keyed entry.
        /// </summary>
        [DataMember(Name = "isCscSupported", IsRequired = false)]
        [Description("Invokes prompt for cardholder to enter card security code for manual keyed card entry.")]
        [ApiAllowableValues(nameof(IsCscSupported), typeof(bool))]
        [Parameters(DefaultParam = "false", Max = "5")]
        public string IsCscSupported { get; set; }
    }
}
