/*
 * Models the body posted to /v1/receipt for printing a receipt on a PIN pad, and the reply that
 * reports the outcome. ReceiptRequest takes the fields as they arrive on the wire, and ToDto
 * converts them into a ReceiptRequestDto for further processing. During that conversion the
 * currency string becomes an enum value, with Usd as the fallback, the nullable entry mode is cast
 * across enums, and the EMV block and its tag list are copied through two private helpers.
 * ReceiptResponse carries the lane ID and the print result back to the caller.
 */
using TriPos.Shared.Mapper;
using TriPos.Shared.Models;
using TriPos.Shared.Requests;
using ServiceStack;
using ServiceStack.DataAnnotations;
using FistriPosShared = TriPos.Shared.Common;
using SharedModels = TriPos.Shared.Models;
using System.Collections.Generic;
using System.Runtime.Serialization;
using TriPos.Api.Common;
using swagger = TriPos.SelfHostService.swagger;
using System;
using HostsShared = TriPos.Shared.Configuration;
using TriPos.Shared.Configuration;
using TriPos.Shared.Common;
using TriPos.Shared.Extensions;


namespace TriPos.Api.ServiceModels
{
    /// <summary>
    /// API Service to print a receipt on a PIN pad using the posted data
    /// </summary>
    [DataContract(Name = "receiptRequest")]
    [TriPosRoute("/v1/receipt", "POST", "receipt",
        Notes = "This endpoint supports printing functionality. See <a href='../help/kb/Receipt.html'> Receipt documentation</a> for more information.",
        Summary = "Prints a receipt on a PIN pad using the posted data.")]
    public class ReceiptRequest : ApiRequest, IReturn<ReceiptResponse>, ILaneLockingRequest
    {
        /// <summary>
        /// Non-nullable int, so a body without laneId leaves it at 0.
        /// </summary>
        [DataMember(Name = "laneId", IsRequired = true)]
        [Description("The lane ID.")]
        [swagger.Parameters(Max = "", DefaultParam = "")]
        public int LaneId { get; set; }


        /// <summary>
        /// Kept as text, and the same value is copied to the DTO.
        /// </summary>
        [DataMember(Name = "accountNumber", IsRequired = true)]
        [Description("The card account number used in the transaction.")]
        [swagger.Parameters(Max = "19", DefaultParam = "0")]
        public string AccountNumber { get; set; }


        [DataMember(Name = "approvalNumber")]
        [Description("Approval number of the transaction.")]
        [swagger.Parameters(Max = "30", DefaultParam = "")]
        public string ApprovalNumber { get; set; }


        [DataMember(Name = "cardLogo", IsRequired = true)]
        [Description("The card logo of the card used in the transaction.")]
        [swagger.Parameters(Max = "20", DefaultParam = "")]       
        public string CardLogo { get; set; }


        [DataMember(Name = "cashbackAmount")]
        [Description("Cashback amount the customer received.")]
        [swagger.Parameters(Max = "10", DefaultParam = "0.00")]
        public decimal? CashbackAmount { get; set; }


        /// <summary>
        /// Non-nullable enum, so an absent copyType leaves the enum's zero value rather than null.
        /// </summary>
        [DataMember(Name = "copyType")]
        [Description("Indicates whether the receipt is a Merchant Copy or a Customer Copy.")]
        [swagger.Parameters(Max = "32", DefaultParam = "")]
        public FistriPosShared.ReceiptCopyType CopyType { get; set; }


        /// <summary>
        /// Held as free text here; ToDto is where it is checked against the CurrencyCode enum
        /// names.
        /// </summary>
        [DataMember(Name = "currencyCode")]
        [Description("The currency code used in the transaction.")]
        [ApiAllowableValues(nameof(CurrencyCode), typeof(CurrencyCode))]
        [swagger.Parameters(Max = "4", DefaultParam = "Usd")]
        public string CurrencyCode { get; set; }



        [DataMember(Name = "customTemplate", IsRequired = false)]
        [Description("A custom template that should be used instead of the default.")]
        [swagger.Parameters(Max = "4096", DefaultParam = "")]
        public string CustomTemplate { get; set; }


        /// <summary>
        /// May be null; ToDto then sets the DTO's Emv to null instead of building an empty object.
        /// </summary>
        [DataMember(Name = "emv")]
        [Description("The EMV information of the EMV card used in the transaction.")]
        public ReceiptEmvDto Emv { get; set; }


        /// <summary>
        /// Nullable even though marked required; ToDto passes a null through unchanged.
        /// </summary>
        [DataMember(Name = "entryMode", IsRequired = true)]
        [Description("Entry method used to enter card information, swipe, chip, etc.")]
        [swagger.Parameters(Max = "32", DefaultParam = "Unknown")]
        public TransactionDataEntryMode? EntryMode { get; set; }


        [DataMember(Name = "footer")]
        [Description("The list of individual lines of text to be displayed at the bottom of the receipt.")]
        [swagger.Parameters(Max = "", DefaultParam = "")]
        public List<string> Footer { get; set; }


        [DataMember(Name = "header")]
        [Description("The list of individual lines of text to be displayed at the top of the receipt.")]
        [swagger.Parameters(Max = "", DefaultParam = "")]
        public List<string> Header { get; set; }


        [DataMember(Name = "hostResponseCode", IsRequired = false)]
        [Description("The code returned by the transaction's processing host.")]
        [swagger.Parameters(Max = "3", DefaultParam = "")]
        public string HostResponseCode { get; set; }


        /// <summary>
        /// Nullable despite IsRequired, so a missing value reaches the DTO as null rather than
        /// false.
        /// </summary>
        [DataMember(Name = "isApproved", IsRequired = true)]
        [Description("Indicates whether the transaction was approved.")]
        [swagger.Parameters(Max = "5", DefaultParam = "false")]
        public bool? IsApproved { get; set; }


        [DataMember(Name = "pinVerified")]
        [Description("Indicates whether the entered PIN was verified.")]
        [swagger.Parameters(Max = "5", DefaultParam = "false")]
        public bool? PinVerified { get; set; }


        /// <summary>
        /// Non-nullable enum copied as-is by ToDto, so an omitted value arrives at its zero member.
        /// </summary>
        [DataMember(Name = "receiptType")]
        [Description("The type of receipt.")]
        [swagger.Parameters(Max = "32", DefaultParam = "")]
        public FistriPosShared.ReceiptType ReceiptType { get; set; }


        [DataMember(Name = "referenceNumber", IsRequired = true)]
        [Description("The transaction's reference number.")]
        [swagger.Parameters(Max = "50", DefaultParam = "")]
        public string ReferenceNumber { get; set; }


        [DataMember(Name = "subTotalAmount", IsRequired = true)]
        [Description("The subtotal amount of the transaction.")]
        [swagger.Parameters(Max = "10", DefaultParam = "0.00")]
        public decimal? SubTotalAmount { get; set; }


        [DataMember(Name = "terminalId", IsRequired = true)]
        [Description("The ID of the terminal used in the transaction.")]
        [swagger.Parameters(Max = "40", DefaultParam = "")]
        public string TerminalId { get; set; }


        [DataMember(Name = "tipAmount")]
        [Description("The tip amount.")]
        [swagger.Parameters(Max = "12", DefaultParam = "0.00")]
        public decimal? TipAmount { get; set; }


        [DataMember(Name = "totalAmount")]
        [Description("The total amount of the transaction.")]
        [swagger.Parameters(Max = "12", DefaultParam = "0.00")]
        public decimal? TotalAmount { get; set; }


        [DataMember(Name = "transactionDateTime", IsRequired = true)]
        [Description("Date and time of the transaction.")]
        [swagger.Parameters(Max = "35", DefaultParam = "")]
        public string TransactionDateTime { get; set; }


        [DataMember(Name = "transactionId")]
        [Description("The ID of the transaction.")]
        [swagger.Parameters(Max = "19", DefaultParam = "")]
        public string TransactionId { get; set; }


        [DataMember(Name = "surchargeAmount")]
        [Description("The surcharge amount.")]
        [swagger.Parameters(Max = "12", DefaultParam = "0.00")]
        public decimal? SurchargeAmount { get; set; }


        /// <summary>
        /// Maps to a populated, but optionally invalid object
        /// </summary>
        public ReceiptRequestDto ToDto()
        {
            // ToDto performs no validation, so required members that were never posted reach the
            // DTO as null or default. For currency, a null or blank string becomes Usd. Otherwise
            // the FirstCharToUpper form must be a member name of CurrencyCode, because
            // Enum.IsDefined with a string is case-sensitive; if it is not, the result is also
            // Usd. The same name is then parsed into CurrencyCodeDto, ignoring case, so the two
            // enums need matching member names. The EntryMode cast converts by numeric value.
            // RequestId, AcceptorId and AccountId come from the ApiRequest base.
            var ret = new ReceiptRequestDto()
            {
                AccountNumber = AccountNumber,
                ApprovalNumber = ApprovalNumber,
                CardLogo = CardLogo,
                CashbackAmount = CashbackAmount,
                CopyType = CopyType,
                CurrencyCode = !string.IsNullOrWhiteSpace(CurrencyCode) ?
                    (Enum.IsDefined(typeof(CurrencyCode), CurrencyCode.FirstCharToUpper()) ?
                    (CurrencyCodeDto)Enum.Parse(typeof(CurrencyCodeDto), CurrencyCode.FirstCharToUpper(),true)
                    : CurrencyCodeDto.Usd)
                        : CurrencyCodeDto.Usd,
                CustomTemplate = CustomTemplate,
                Emv = ReceiptEmvDtoInitialize(Emv),
                EntryMode = EntryMode != null ? (TransactionDataEntryModeDto?)EntryMode : null,
                Footer = Footer,
                Header = Header,
                HostResponseCode = HostResponseCode,
                IsApproved = IsApproved,
                LaneId = LaneId,
                PinVerified = PinVerified,
                ReceiptType = ReceiptType,
                ReferenceNumber = ReferenceNumber,
                SubTotalAmount = SubTotalAmount,
                TerminalId = TerminalId,
                TipAmount = TipAmount,
                TotalAmount = TotalAmount,
                TransactionDateTime = TransactionDateTime,
                TransactionId = TransactionId,
                RequestId = RequestId,
                AcceptorId = AcceptorId,
                AccountId=AccountId,
                SurchargeAmount=SurchargeAmount
            };
            return ret;

        }

        /// <summary>
        /// Converts the EMV block into the shared-model type one field at a time. The tag list is
        /// rebuilt by MapEmvTagDto rather than shared.
        /// </summary>
        private SharedModels.ReceiptEmvDto ReceiptEmvDtoInitialize(ReceiptEmvDto receiptEmvDto)
        {
            if (receiptEmvDto != null)
            {            
                return new SharedModels.ReceiptEmvDto()
                {
                    ApplicationIdentifier = receiptEmvDto.ApplicationIdentifier,
                    ApplicationLabel = receiptEmvDto.ApplicationLabel,
                    Cryptogram = receiptEmvDto.Cryptogram,
                    ApplicationPreferredName=receiptEmvDto.ApplicationPreferredName,
                    Tags = MapEmvTagDto(receiptEmvDto.Tags),
                    IssuerCodeTableIndex = receiptEmvDto.IssuerCodeTableIndex
                };               
            }
          // A missing EMV block maps to null, not to an empty object.
          return null;
        }

        /// <summary>
        /// Returns a new list in every case: an empty one for a null input, otherwise one TagDto
        /// per entry in the original order. Duplicate keys are kept. A null element inside the list
        /// would throw when Key is read.
        /// </summary>
        private List<SharedModels.TagDto> MapEmvTagDto(List<EmvTagKeyValue> tagsList)
        {
            List<SharedModels.TagDto> tagDtoList = new List<SharedModels.TagDto>();
            if (tagsList != null)
            {
                foreach(EmvTagKeyValue tag in tagsList)
                {
                   // Only Key and Value are copied into each tag.
                   var tagDto = new SharedModels.TagDto()
                    {
                        Key = tag.Key,
                        Value = tag.Value
                    };
                    tagDtoList.Add(tagDto);
                }
            }
            return tagDtoList;
        }


    }

    /// <summary>
    /// Response to a print request
    /// </summary>
    [DataContract(Name = "receiptResponse")]
    public class ReceiptResponse : ApiResponse
    {
        /// <summary>
        /// Non-nullable, so it reads 0 unless it is assigned.
        /// </summary>
        [DataMember(Name = "laneId")]
        [Description("The lane ID.")]
        [swagger.Parameters(Max = "", DefaultParam = "")]
        public int LaneId { get; set; }

        /// <summary>
        /// Enum member holding the print outcome; it is the only payload beyond the lane ID and the
        /// inherited members.
        /// </summary>
        [DataMember(Name = "printResult")]
        [Description("The result of the print operation is returned in the <code>printResult</code> field.")]
        [swagger.Parameters(Max = "32", DefaultParam = "")]
        public FistriPosShared.PrintResult PrintResult { get; set; }


        /// <summary>
        /// The base constructor receives the web request first, and Type is then set to the same
        /// name as the DataContract.
        /// </summary>
        public ReceiptResponse(ServiceStack.Web.IRequest webRequest) : base(webRequest)
        {
            this.Type = "receiptResponse";
        }

    }
}
