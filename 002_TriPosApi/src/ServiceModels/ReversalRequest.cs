using System;
using System.Net;
using System.Runtime.Serialization;
using ServiceStack;
using ServiceStack.DataAnnotations;
using TriPos.Api.Common;
using TriPos.Pipeline.Processes.Transactions;
using TriPos.SelfHostService.swagger;
using TriPos.Shared.Common;
using TriPos.Shared.Exceptions;
using TriPos.Shared.Extensions;
using TriPos.Shared.Requests;

namespace TriPos.Api.ServiceModels
{
    /// <summary>
    /// The transaction ID and payment type come from the route path; the amounts and other fields
    /// come from the body.
    /// </summary>
    [DataContract(Name="reversalRequest")]
    [TriPosRoute("/v1/reversal/{transactionId}/{paymentType}", "POST", "reversal", Summary = "Creates a new full reversal based on given transaction ID, payment type, and the passed in amounts", ExpressMethods = "CreditCardReversal, DebitCardReversal, GiftCardReversal")]
    [ApiResponse(HttpStatusCode.Unauthorized, "Returned if the AcceptorId, AccountId, AccountToken and TerminalId (config file only) are not provided in the HTTP request header or in the config file.")]
    public class ReversalRequest : LaneRequest, IReturn<ReversalResponse>
    {
        public ReversalRequest()
        {
            // Created up front so callers can read Configuration without a null check when the
            // body omits it.
            Configuration = new TransactionIdRequestConfiguration(); 
        }

        [DataMember(Name = "configuration", IsRequired = false)]
        [Description("Any value included in this section will override the corresponding value set in the triPOS.config")]
        public TransactionIdRequestConfiguration Configuration { get; set; }

        /// <summary>
        ///     This is an optional amount.
        /// </summary>
        [DataMember(Name = "convenienceFeeAmount")]
        [Description("The convenience fee amount.")]
        [Parameters(Max = "10", DefaultParam = "0.00")]
        public decimal ConvenienceFeeAmount { get; set; }

        /// <summary>
        ///     This is the original card payment type. Possible values in this request are: Credit, Debit, Gift and EBT.
        /// </summary>
        [DataMember(Name = "paymentType", IsRequired = true)]
        [ApiMember(Name = "paymentType", ParameterType = "path", IsRequired = true, DataType = "string", Description = "The original payment type.")]
        [ApiAllowableValues("paymentType", new[] { "credit", "debit", "gift" })]
        [Parameters(Max = "16", DefaultParam = "0.00")]
        public PaymentType PaymentType { get; set; }

        /// <summary>
        ///     This amount is for the total amount to be reversed.
        /// </summary>
        [DataMember(Name = "transactionAmount", IsRequired = true)]
        [Description("The original transaction amount. ")]
        [Parameters(Max= "10", DefaultParam = "0.00")]
        public decimal TransactionAmount { get; set; }

        /// <summary>
        /// This field informs whether the credentials are being stored for single transaction purpose or MIT purposes.
        /// </summary>
        [DataMember(Name = "recurringPaymentType", IsRequired = false)]
        [Description("Intent of why the credentials are being stored.")]
        [ApiAllowableValues("RecurringPaymentType", typeof(RecurringPaymentType))]
        [Parameters(Max = "32")]
        public RecurringPaymentType? RecurringPaymentType { get; set; }

        /// <summary>
        /// This field helps us to specify whether the mit (recurring) transaction is an initial transaction or a subsequent transaction
        /// </summary>
        [DataMember(Name = "submissionType", IsRequired = false)]
        [Description("Initial vs Subsequent Transaction.")]
        [ApiAllowableValues("SubmissionType", typeof(SubmissionType))]
        [Parameters(Max = "32")]
        public SubmissionType? SubmissionType { get; set; }

        /// <summary>
        /// This field is used for MIT transactions to store the NetworkTrnasactionID
        /// </summary>
        [Description("The card brand specific transaction ID that should be stored by the integrator.")]
        [DataMember(Name = "networkTransactionID", IsRequired = false)]
        [Parameters(Max = "40")]
        public string NetworkTransactionID { get; set; }

        /// <summary>
        ///     This parameter is used to specify the transaction identifier of the transaction that the integrator would like to
        ///     reverse.
        /// </summary>
        [Description("The ID of a previous transaction.")]
        [DataMember(Name = "transactionId", IsRequired = true)]
        [ApiMember(Name = "transactionId", ParameterType = "path", IsRequired = true, DataType = "string", Description = "The ID of a previous transaction.")]
        [Parameters(Max = "19")]
        public string TransactionId { get; set; }

        /// <summary>
        ///     This is an optional parameter.
        /// </summary>
        [Description("The type of reversal.")]
        [ApiMember(Name = "type", ParameterType = "query", IsRequired = false, DataType = "string", Description = "The type of reversal.")]
        [DataMember(Name = "type")]
        [Parameters(Max = "16")]
        public string ReversalType { get; set; }

        /// <summary>
        ///     This parameter is only used during EBT returns and it is used to distinguish between EBT Food and EBT Cash.
        /// </summary>
        /// This is an optional parameter.
        [Description("EBT card type of the original transaction. This is required when payment type is EBT.")]
        [DataMember(Name = "ebtType", IsRequired = false)]
        [ApiAllowableValues("ebtType", typeof(EbtTypeSelection))]
        [Parameters(Max = "16")]
        public EbtTypeSelection? EbtType { get; set; }

        /// <summary>
        ///     This is an optional parameter. Information necessary to process a StoreCard transaction.
        /// </summary>
        [DataMember(Name = "storeCard", IsRequired = false)]
        [Description("Information necessary to process a StoreCard transaction.")]
        public StoreCard StoreCard { get; set; }

        /// <summary>
        ///     This is an optional parameter. If Token is needed, the field must be filled with proper Token string.
        /// </summary>
        [Description("To retrieve Token in the transaction.")]
        [DataMember(Name = "getToken", IsRequired = false)]
        [Parameters(Max = "20")]
        public string GetTokenType {get; set;}

        /// <summary>
        /// This field is for Valutec gift/loyalty card type. The value 0 is for gift and 1 for loyalty
        /// </summary>
        [Description("This field is for Valutec gift/loyalty card type. The value 0 is for gift and 1 for loyalty")]
        [ApiAllowableValues("GiftProgramType", new[] { "0", "1" })]
        [DataMember(Name = "giftProgramType", IsRequired = false)]
        [Parameters(Max = "1", DefaultParam = "0")]
        public GiftProgramTypes GiftProgramType { get; set; }

        /// <summary>
        /// This field is for Valutec gift/loyalty card program. <br>
        /// '01' = Original Gift Card Program <br>
        /// '02' = Promotional Gift Card Program <br>
        /// '03' = Original Combo Card Program <br>
        /// '04' = Auto Rewards LPR Card Program <br>
        /// '05' = Original Loyalty Card Program
        /// </summary>
        [Description("This field is for Valutec gift/loyalty card program. <br>'01' = Original Gift Card Program <br>'02' = Promotional Gift Card Program <br>'03' = Original Combo Card Program <br>'04' = Auto Rewards LPR Card Program <br>'05' = Original Loyalty Card Program")]
        [ApiAllowableValues("GiftCardProgram", new[] { "01", "02", "03", "04", "05" })]
        [DataMember(Name = "giftCardProgram", IsRequired = false)]
        [Parameters(Max = "2")]
        public string GiftCardProgram { get; set; }
    }

    /// <summary>
    /// Request-level settings that take precedence over the lane's configured values.
    /// </summary>
    [DataContract(Name="configuration")]
    public class TransactionIdRequestConfiguration : IRequestConfiguration
    {
        [DataMember(Name = "marketCode")]
        [Description("The market code of the transaction. ")]
        [ApiAllowableValues("MarketCode", typeof(MarketCode))]
        [Parameters(Max = "32", DefaultParam = "Retail")]
        public MarketCode MarketCode { get; set; }

        /// <summary>
        /// A non-default market code in the request wins; only the Default value falls back to the
        /// lane setting.
        /// </summary>
        public virtual void OverwriteRequestConfigWithLaneConfigIfNull(Pipeline.Common.LaneConfiguration laneConfig)
        {
            if (MarketCode != MarketCode.Default)
            {
                return;
            }

            // After the fallback, a Default value still means neither the request nor the lane
            // gave a market code, so the request is rejected.
            MarketCode = laneConfig.Transaction.MarketCode.ParseToEnum<MarketCode>();
            if (MarketCode == MarketCode.Default)
            {
                throw new ArgumentException("Market code must be a non default value", nameof(MarketCode));
            }
        }

        /// <summary>
        /// Converts by enum name, so MarketCode and MarketCodeDto must share member names.
        /// </summary>
        public virtual void MapToPipelineDataStructure(ITransactionData transactionData)
        {
            transactionData.MarketCode = MarketCode.ParseToEnum<MarketCodeDto>();
        }
    }
}
