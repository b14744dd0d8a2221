/*
 * Maps a processed card transaction into the public card response that the API serializes.
 * BaseCardResponse extends BaseResponse: its UpdateResult override first runs the base mapping of
 * approval, status and processor fields, then copies card, currency, debit, balance, EBT,
 * signature and terminal data. Values that arrive as the shared layer's enums are converted into
 * the API's own enums by name. BinAttributes holds named true/false card flags, read and written
 * as strings through Set and Get. The data contract and description attributes set the JSON names
 * and the text shown in the API help.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using ServiceStack;
using ServiceStack.DataAnnotations;
using ServiceStack.Web;
using TriPos.Api.Common;
using TriPos.SelfHostService.swagger;
using TriPos.Shared.Common;
using TriPos.Shared.Configuration;
using TriPos.Shared.Extensions;
using TriPos.Shared.Models;

namespace TriPos.Api.ServiceModels
{
    [DataContract(Name = "baseCardResponse")]
    public class BaseCardResponse : BaseResponse
    {
        /// <summary>
        /// Starts as an empty dictionary so Set and Get work before any mapping. UpdateResult
        /// replaces it with the transaction's own BinAttributes.
        /// </summary>
        [DataMember(Name = "binAttributes")]
        [Description("Available binAttributes of card. <a href='../help/kb/cardBinAttributes.html'>more&raquo;</a>")]
        public Dictionary<string, bool> BinAttributes { get; set; } = new Dictionary<string, bool>();

        /// <summary>
        /// The base constructor runs first and sets Type to "baseResponse". The assignment below
        /// then overwrites it, so the serialized Type names this class.
        /// </summary>
        public BaseCardResponse(IRequest request) : base(request)
        {
            Type = "baseCardResponse";
        }

        [DataMember(Name = "accountNumber")]
        [Description("The card account number.")]
        [Parameters(Max = "19")]
        public string AccountNumber { get; set; }

        [DataMember(Name = "binValue")]
        [Description("The BIN entry that matched the account number.")]
        [Parameters(Max = "6")]
        public string BinValue { get; set; }

        [DataMember(Name = "cardHolderName")]
        [Description("The cardholder name.")]
        [Parameters(Max = "80")]
        public string CardHolderName { get; set; }

        [DataMember(Name = "cardLogo")]
        [Description("The card logo. Possible values are: Visa, Mastercard, Discover, Amex, Diners Club, JCB, Carte Blanche, Other.")]
        [Parameters(Max = "20")]

        public string CardLogo { get; set; }

        [DataMember(Name = "currencyCode")]
        [Description("The currency code used in the transaction.")]
        [ApiAllowableValues(nameof(CurrencyCode), typeof(CurrencyCode))]
        [Parameters(Max = "4")]
        public CurrencyCode CurrencyCode { get; set; }

        [DataMember(Name = "countryCode")]
        [Description("The country code used in the transaction.")]
        [ApiAllowableValues(nameof(CountryCode), typeof(CountryCode))]
        [Parameters(Max = "3")]
        public CountryCode? CountryCode { get; set; }

        [DataMember(Name = "language")]
        [Description("The language used in the transaction.")]
        [ApiAllowableValues(nameof(Language), typeof(LanguageCode))]
        [Parameters(Max = "2")]
        public LanguageCode? Language { get; set; }

        [DataMember(Name = "accountType")]
        [Description("The account type selected and used in the transaction.")]
        [ApiAllowableValues("AccountType", typeof(DebitAccountType))]
        [Parameters(Max = "2")]
        public DebitAccountType? DebitAccountType { get; set; }

        /// <summary>
        ///     This property returns information as to how the card was entered to the system.
        /// </summary>
        [DataMember(Name = "entryMode")]
        [Description("Description of how card was entered.")]
        [ApiAllowableValues(nameof(EntryMode), typeof(TransactionDataEntryMode))]
        [Parameters(Max = "32")]
        public virtual string EntryMode { get; set; }

        [DataMember(Name = "expirationYear")]
        [Description("The card's expiration year")]
        [Parameters(Max = "2")]
        public string ExpirationYear { get; set; }

        [DataMember(Name = "expirationMonth")]
        [Description("The card's expiration month")]
        [Parameters(Max = "2")]
        public string ExpirationMonth { get; set; }

        [DataMember(Name = "networkLabel")]
        [Description("Label that shows the network where the transaction was routed for authorization")]
        [Parameters(Max = "30")]
        public string NetworkLabel { get; set; }

        [DataMember(Name = "paymentType")]
        [Description("Description of payment type utilized.")]
        [ApiAllowableValues(nameof(PaymentType), typeof(PaymentType))]
        [Parameters(Max = "16")]
        public PaymentType PaymentType { get; set; }

        [DataMember(Name = "pinVerified")]
        [Description("True if the PIN was verified, false if not verified or undetermined.")]
        [Parameters(Max = "5")]
        public bool PinVerified { get; set; }

        [DataMember(Name = "signature")]
        [Description("The signature data.")]
        [Parameters(Max = "")]
        public Signature Signature { get; set; }

        [DataMember(Name = "terminalId")]
        [Description("The ID of the terminal used during the transaction")]
        [Parameters(Max = "40")]
        public string TerminalId { get; set; }

        [DataMember(Name = "totalAmount")]
        [Description("The total amount of the transaction.")]
        [Parameters(Max = "12")]
        public decimal TotalAmount { get; set; }

        [DataMember(Name = "ebtType")]
        [Description("The type of the EBT card")]
        [Parameters(Max = "16")]
        public EbtTypeSelection? EBTType { get; set; }

        [DataMember(Name = "balanceAmount")]
        [Description("The balance of the gift card.")]
        [Parameters(Max = "13")]
        public decimal? BalanceAmount { get; set; }

        [DataMember(Name = "balanceCurrencyCode")]
        [Description("The balance currency code.")]
        [Parameters(Max = "4")]
        public CurrencyCode? BalanceCurrencyCode { get; set; }

        /// <summary>
        /// With EmitDefaultValue false, Guid.Empty is left out of data contract output, so the
        /// field only appears once a real ID has been assigned.
        /// </summary>
        [DataMember(Name = "preReadId", EmitDefaultValue = false)]
        [Description("Unique ID. If checkForPreReadId field is true, then this ID will be required for the Quick Chip portion of the transaction to be successful.")]
        public Guid PreReadId { get; set; }

        [DataMember(Name = "foreignCurrencyCode")]
        [Description("Currency code of the foreign currency.")]
        [Parameters(Max = "3")]
        public string ForeignCurrencyCode { get; set; }

        [DataMember(Name = "foreignTransactionAmount")]
        [Description("Transaction amount shown in the foreign currency.")]
        [Parameters(Max = "8")]
        public string ForeignTransactionAmount { get; set; }

        [DataMember(Name = "conversionRate")]
        [Description("Conversion rate for the ForeignCurrencyCode.")]
        [Parameters(Max = "12")]
        public string ConversionRate { get; set; }

        /// <summary>
        /// The fleet members below all use EmitDefaultValue false. A null string, or false for
        /// IsFleetOdometerPrint, is omitted from data contract output rather than written out.
        /// </summary>
        [DataMember(Name = "odometer", EmitDefaultValue = false)]
        [Description("Fleet Odometer Input On The Device")]
        public string Odometer { get; set; }

        [DataMember(Name = "fleetUserID", EmitDefaultValue = false)]
        [Description("Fleet UserID Input On The Device")]
        public string FleetUserID { get; set; }

        [DataMember(Name = "fleetJobNumber", EmitDefaultValue = false)]
        [Description("Fleet Job Number Input On The Device")]
        public string FleetJobNumber { get; set; }

        [DataMember(Name = "purchaseDeviceSequenceNumber", EmitDefaultValue = false)]
        [Description("Fleet Purchase Device Sequence Number from the card")]
        public string PurchaseDeviceSequenceNumber { get; set; }

        [DataMember(Name = "vehicleID", EmitDefaultValue = false)]
        [Description("Fleet Vehicle ID Input On The Device")]
        public string VehicleID { get; set; }

        [DataMember(Name = "driverID", EmitDefaultValue = false)]
        [Description("Fleet DriverID Input On The Device")]
        public string DriverID { get; set; }

        [DataMember(Name = "isFleetOdometerPrint", EmitDefaultValue = false)]
        [Description("is Fleet Odometer value Print On the Receipt or not")]
        public bool IsFleetOdometerPrint { get; set; }

        /// <summary>
        /// Adds the key or overwrites its existing value. Convert.ToBoolean(string) accepts "true"
        /// or "false" in any letter case and turns null into false. Any other text throws
        /// FormatException, and the dictionary is left unchanged.
        /// </summary>
        public void Set(string key, string value)
        {
            if (BinAttributes.ContainsKey(key))
            {
                BinAttributes[key] = Convert.ToBoolean(value);
            }
            else
            {
                BinAttributes.Add(key, Convert.ToBoolean(value));
            }
        }

        /// <summary>
        /// Returns "True" or "False", the format of bool.ToString, for a known key. For a key that
        /// is absent it returns null, which lets callers tell a missing flag from a false one.
        /// </summary>
        public string Get(string key)
        {
            string replyResult = null;
            if (BinAttributes.ContainsKey(key))
            {
                replyResult = BinAttributes[key].ToString();
            }

            return replyResult;
        }

        /// <summary>
        /// Calls the base first, which throws ArgumentNullException when either argument is null.
        /// Enum conversions go through the value's name with ignoreCase true. A name that the API
        /// enum does not define makes Enum.Parse throw ArgumentException, and mapping stops partway
        /// through.
        /// </summary>
        public override void UpdateResult(TransactionProcessResponse transactionResponse, IHostConfig hostConfig)
        {
            base.UpdateResult(transactionResponse, hostConfig);
            BinAttributes = transactionResponse.BinAttributes;
            AccountNumber = transactionResponse.AccountNumber;
            ExpirationMonth = transactionResponse.ExpirationMonth;
            ExpirationYear = transactionResponse.ExpirationYear;
            BinValue = transactionResponse.BinValue;
            CardHolderName = transactionResponse.CardHolderName;
            CardLogo = transactionResponse.CardLogo;
            CurrencyCode = (CurrencyCode)Enum.Parse(typeof(CurrencyCode), transactionResponse.CurrencyCode.ToString(), true);
            CountryCode = (CountryCode)Enum.Parse(typeof(CountryCode), transactionResponse.CountryCode.ToString(), true);
            Language = (LanguageCode)Enum.Parse(typeof(LanguageCode), transactionResponse.Language.ToString(), true);

            // Foreign currency fields are filled only when all of these hold. DCCRequested must
            // parse as an integer equal to DCCRequestStatus.OptIn, and the currency code, amount
            // and rate must all be non-empty. Otherwise the three fields keep their current
            // values, which are null on a new response. A DCCRequested value that is not numeric
            // makes Convert.ToInt32 throw FormatException.
            if (!string.IsNullOrEmpty(transactionResponse.DCCRequested) && Convert.ToInt32(transactionResponse.DCCRequested) == (int)DCCRequestStatus.OptIn &&
                !string.IsNullOrEmpty(transactionResponse.ForeignCurrencyCode) &&
                !string.IsNullOrEmpty(transactionResponse.ForeignTransactionAmount) &&
                !string.IsNullOrEmpty(transactionResponse.ConversionRate))
            {
                // The incoming code is numeric text. It is cast to CurrencyCodeDto, and that
                // member's name is stored. If the number is not a defined member, ToString returns
                // the digits themselves, so for example "7" would stay "7".
                ForeignCurrencyCode = ((CurrencyCodeDto)Convert.ToInt32(transactionResponse.ForeignCurrencyCode)).ToString();  
                ForeignTransactionAmount = transactionResponse.ForeignTransactionAmount;
                ConversionRate = transactionResponse.ConversionRate;
            }

            DebitAccountType = transactionResponse.DebitAccountType;
            // None is turned into null so that the response carries no account type instead of a
            // literal None.
            if (transactionResponse.DebitAccountType == TriPos.Shared.Common.DebitAccountType.None)
            {
                DebitAccountType = null;
            }

            TotalAmount = transactionResponse.TotalAmount;
            PaymentType = (PaymentType)Enum.Parse(typeof(PaymentType), transactionResponse.PaymentType.ToString(), true);
            // The enum's name is stored as a string, which matches the TransactionDataEntryMode
            // values the help attribute lists for EntryMode.
            EntryMode = transactionResponse.EntryMode.ToString();
            PinVerified = transactionResponse.PinVerified;
            NetworkLabel = transactionResponse.NetworkLabel;
            Odometer = transactionResponse.Odometer;
            PurchaseDeviceSequenceNumber = transactionResponse.PurchaseDeviceSequenceNumber;
            VehicleID = transactionResponse.VehicleId;

            // BalanceAmount and BalanceCurrencyCode are only assigned when the source has a value.
            // Otherwise they keep their current value, which is null on a fresh instance.
            if (transactionResponse.BalanceAmount.HasValue)
            {
                BalanceAmount = transactionResponse.BalanceAmount;
            }

            if (transactionResponse.BalanceCurrencyCode != null)
            {
                BalanceCurrencyCode = (CurrencyCode)Enum.Parse(typeof(CurrencyCode), transactionResponse.BalanceCurrencyCode.ToString(), true);
            }

            if (transactionResponse.EBTType.HasValue)
            {
                EBTType = (EbtTypeSelection)Enum.Parse(typeof(EbtTypeSelection), Convert.ToString(transactionResponse.EBTType), true);
            }

            // A new Signature is built on every call, so nothing from an earlier mapping carries
            // over. Format and data are both null when the transaction has no signature data.
            // Otherwise the format enum's name and the raw data are copied.
            Signature = new Signature
            {
                SignatureStatusCode = transactionResponse.SignatureStatusCodeDto.ParseToEnum<SignatureStatusCode>()
            };

            if (transactionResponse.SignatureData == null)
            {
                Signature.SignatureFormat = null;
                Signature.SignatureData = null;
            }
            else
            {
                Signature.SignatureFormat = transactionResponse.SignatureData.Format.ToString();
                Signature.SignatureData = transactionResponse.SignatureData.Data;
            }

            // MerchantId repeats the base assignment, and TerminalId is taken from the same host
            // configuration.
            if (hostConfig != null)
            {
                MerchantId = hostConfig.AcceptorId;
                TerminalId = hostConfig.TerminalId;
            }
        }
    }
}
