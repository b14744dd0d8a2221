/*
 * Builds the reply to a sale by extending the authorization response with cashback, gift and
 * PINless-conversion fields. UpdateResult first runs the inherited mapping, then copies the sale
 * values and may set a QuickChip message from the status code. GetApiLinks derives follow-up links
 * from approval, transaction ID, payment type and status. A forward link carrying the current
 * request's ID is added whenever the status is ApprovedByMerchant, independent of approval.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using ServiceStack;
using ServiceStack.DataAnnotations;
using ServiceStack.Web;
using TriPos.Api.Extensions;
using TriPos.Shared.Logging;
using TriPos.Shared.Web;
using TriPos.SelfHostService.swagger;

namespace TriPos.Api.ServiceModels
{
    /// <summary>
    /// The response from an attempt to process a sale
    /// </summary>
    [DataContract (Name = "saleResponse")]
    public class SaleResponse : AuthorizationResponse
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="Api.ServiceModels.SaleResponse"/> class.
        /// </summary>
        /// <param name="webRequest">Web request.</param>
        public SaleResponse(IRequest webRequest)
            : base(webRequest)
        {
            // Runs after the base constructors, so this value replaces any Type they set; it
            // matches the DataContract name above.
            Type = "saleResponse";
        }

        #endregion Constructors

        #region Public Properties

        /// <summary>
        /// Cashback amount
        /// </summary>
        [DataMember(Name = "cashbackAmount")]
        [Description("The cashback amount the cardholder wants.")]
        [TriPos.SelfHostService.swagger.Parameters(Max = "10", DefaultParam = "")]
        public decimal CashbackAmount { get; set; }

        /// <summary>
        /// Gets or sets the gift points balance.
        /// </summary>
        /// <value>The gift points balance.</value>
        [DataMember(Name = "giftPointsBalance")]
        [Description("This field provides gift points balance for Valutec gift/loyalty cards.")]
        [TriPos.SelfHostService.swagger.Parameters(Max = "9", DefaultParam = "")]
        public string GiftPointsBalance { get; set; }

        /// <summary>
        /// Gets or sets the gift reward level.
        /// </summary>
        /// <value>The gift reward level.</value>
        [DataMember(Name = "giftRewardLevel")]
        [Description("This field provides gift reward level for Valutec gift/loyalty cards.")]
        [TriPos.SelfHostService.swagger.Parameters(Max = "1", DefaultParam = "")]
        public string GiftRewardLevel { get; set; }

        /// <summary>
        /// The indicator of whether the Credit Card transaction converted to a PINLess Debit Card transaction
        /// </summary>
        [DataMember(Name = "pinlessPosConversionIndicator", IsRequired = false)]
        [Description("Indicates whether the Credit card Sale transaction converted to a PINless Debit Card transaction.")]
        [ApiAllowableValues("PinlessPosConversionIndicator", new[] { "Y = Converted to PINless Debit", "N = Not converted" })]
        [TriPos.SelfHostService.swagger.Parameters(Max = "1", DefaultParam = "")]
        public string PinlessPosConversionIndicator { get; set; }
        

        /// <summary>
        /// Runs the authorization mapping first, then copies the sale-specific values, two of them
        /// into inherited members. QuickChipMessage changes only for the two status codes handled
        /// below.
        /// </summary>
        public override void UpdateResult(Shared.Models.TransactionProcessResponse transactionResponse, Shared.Configuration.IHostConfig hostConfig)
        {
            base.UpdateResult(transactionResponse, hostConfig);

            CashbackAmount = transactionResponse.CashbackAmount;
            CreditSurchargeAmount = transactionResponse.CreditSurchargeAmount;
            // A null DTO maps to null. Otherwise a new NonFinancialCard holds the entry mode and
            // three track fields.
            NonFinancialCard = NonFinacialCardMapping(transactionResponse.NonFinancialCard);
            GiftPointsBalance = transactionResponse.GiftPointsBalance;
            GiftRewardLevel = transactionResponse.GiftRewardLevel;
            
            // StatusCode is cast to int and matched by number: 13 sets the cardholder-cancelled
            // message and 32 the waiting-for-final-amount message. Any other value returns and
            // leaves QuickChipMessage as it was.
            switch ((int)transactionResponse.StatusCode)
            {
                case 13:
                    QuickChipMessage = "Cancelled by Card Holder...";
                    break;
                case 32:
                    QuickChipMessage = "Card Data collected: Waiting for final Amount";
                    break;
                default:
                    return;
            }
        }

        #endregion Public Properties       
        #region Overridden Functions

        /// <summary>
        /// For an approved sale with a transaction ID, links are added in this order: Return for
        /// credit or gift, Reversal for any type except NotApplicable, and Void for credit. For
        /// example, an approved credit sale gets Return, Reversal and Void, and an approved gift
        /// sale gets Return and Reversal.
        /// </summary>
        protected override IEnumerable<ApiLink> GetApiLinks()
        {
            var links = new List<ApiLink>();

            if (IsApproved)
            {
                if (string.IsNullOrEmpty(TransactionId) == false)
                {
                    if (PaymentType == PaymentType.Credit || PaymentType == PaymentType.Gift)
                    {
                        links.Add(ApiLink.Create(ApiLink.Return.Link, TransactionId, PaymentType, WebRequest));
                    }

                    if (!(PaymentType == PaymentType.NotApplicable))
                    {
                        links.Add(ApiLink.Create(ApiLink.Reversal.Link, TransactionId, PaymentType, WebRequest));
                    }

                    if (PaymentType == PaymentType.Credit)
                    {
                        links.Add(ApiLink.Create(ApiLink.Void.Link, TransactionId, WebRequest));
                    }
                }
            }

            //If this StatusCode is ApprovedByMerchant then we have a ForwardLink available 
            if(StatusCode.ToString().Equals(TransactionFlowStatus.ApprovedByMerchant.ToString()))
            {
                // Reached when StatusCode's text equals the ApprovedByMerchant name, whether or
                // not the approval block above added anything.
                try
                {
                    string requestIdToForward = WebRequest.GetRequestId().ToString();
                    // Attaches action=forward and requestIdToForward set to the current request's
                    // ID as query parameters on the Sale link.
                    var queryParamBag = QueryParamBag.CreateAndAppend("action", "forward").Append("requestIdToForward", requestIdToForward);
                    links.Add(ApiLink.Create(ApiLink.Sale.Link, queryParamBag, WebRequest));
                }
                catch (System.NullReferenceException nullException)
                {
                    // When WebRequest or its request ID is null, the error is logged and the
                    // forward link is still added, with placeholder text in place of the ID.
                    Log.Error(string.Format("Unable to fully generate link for 'forward'. When trying to obtain requestId, the {0} was null.", nullException.Message));
                    //Default to invalid entry, just in case
                    var queryParamBag = QueryParamBag.CreateAndAppend("action", "forward").Append("requestIdToForward", "<data unavailable>");
                    links.Add(ApiLink.Create(ApiLink.Sale.Link, queryParamBag, WebRequest));
                }
            }

            // Returns an empty list, not null, when no condition above applies.
            return links;
        }
        /// <summary>
        /// Copies the DTO's entry mode and three track fields into the API model, returning null
        /// for a null DTO.
        /// </summary>
        private NonFinancialCard NonFinacialCardMapping(Shared.Models.NonFinancialCardDto nonFinancialCardDto)
        {
            if (nonFinancialCardDto != null)
            {
                return new NonFinancialCard
                {
                    CardEntryMode = nonFinancialCardDto.CardEntryMode,
                    Track1 = nonFinancialCardDto.Track1,
                    Track2 = nonFinancialCardDto.Track2,
                    Track3 = nonFinancialCardDto.Track3
                };
            }
            else
            { return null; }
        }
        #endregion
    }
}
