/*
 * Holds the optional configuration a sale request may carry and turns it into pipeline transaction
 * data in two phases. First, OverwriteRequestConfigWithLaneConfigIfNull fills gaps from the lane
 * configuration: cashback options are built from the lane only when the request sent none and the
 * lane allows cashback, and AllowDebit is taken from the lane only when the request left it null.
 * Later, MapToPipelineDataStructure copies the settings through the shared mapper and then copies
 * the cashback options by hand, adding an other choice to the selection list when manual cashback
 * entry is configured. Boolean-like switches are strings that only accept text parsing as a
 * boolean.
 */
using System.Runtime.Serialization;
using ServiceStack;
using ServiceStack.DataAnnotations;
using TriPos.Pipeline.Common;
using TriPos.Pipeline.Processes.Transactions;
using TriPos.SelfHostService.swagger;
using TriPos.Shared.Mapper;
using TriPos.Shared.Models;

namespace TriPos.Api.ServiceModels
{
    [DataContract(Name = "saleRequestConfiguration")]
    public class SaleRequestConfiguration : RequestConfiguration, IHasTipOptions, IHasCashbackOptions
    {
        /// <summary>
        /// Backing fields stay null until their setter receives text that parses as a boolean; the
        /// text is stored as sent.
        /// </summary>
        private string isManualEntryAllowed;
        private string isGiftSupported;

        /// <summary>
        /// Nullable, so DetermineDebitSupport can tell an omitted value, which the lane setting
        /// replaces, from an explicit false, which is kept.
        /// </summary>
        [DataMember(Name = "allowDebit")]
        [Description("Use this parameter to allow debit <a href='../help/kb/allowDebit.html'>more&raquo;</a>.")]
        [Parameters(Max = "5", DefaultParam = "false")]
        public bool? AllowDebit { get; set; }

        [DataMember(Name = "confirmOriginalAmount")]
        [Description("Use this parameter to confirm the sale original amount <a href='../help/kb/confirmOriginalAmount.html'>more&raquo;</a>.")]
        [Parameters(Max = "5", DefaultParam = "false")]
        public string ConfirmOriginalAmount { get; set; }

        [DataMember(Name = "cashbackOptions")]
        [Description("Use this section to specify cashback options for each request <a href='../help/kb/cashbackOptions.html'>more&raquo;</a>.")]
        public CashbackOptions CashbackOptions { get; set; }

        [DataMember(Name = "tipOptions")]
        [Description(
            "If these tip options are sent in, they will override the tip options that are currently set in the triPOS.config. " +
            "To disable tip, send this section up with empty values. " +
            "To use the values from the triPOS.config, do not include this section in your request " +
            "<a href='../help/kb/tipOptions.html'>more&raquo;</a>.")]
        public TipOptions TipOptions { get; set; }

        [DataMember(Name = "thresholdAmount")]
        [Description(
            "Specifies the threshold value to use. If included, will override the value in the triPOS.config when promptForSignature is UseThreshold. " +
            "See <a href='../help/kb/signaturePrompt.html'>Signature Prompt</a>.")]
        [Parameters(Max = "12", DefaultParam = "0.00")]
        public decimal? ThresholdAmount { get; set; }

        [DataMember(Name = "isManualEntryAllowed", IsRequired = false)]
        [Description("Use this parameter to allow manual entry of card account numbers on the PIN pad.")]
        [Parameters(Max = "5", DefaultParam = "true")]
        public string IsManualEntryAllowed
        {
            get
            {
                return isManualEntryAllowed;
            }
            set
            {
                bool boolean;
                // bool.TryParse accepts True or False in any letter case with surrounding
                // whitespace; anything else, including null, leaves the previous value in place.
                if (bool.TryParse(value, out boolean))
                {
                    isManualEntryAllowed = value;
                }
            }
        }

        [DataMember(Name = "isGiftSupported", IsRequired = false)]
        [Description("Use this parameter to allow Gallaria & Valutec gift cards to be used.")]
        [Parameters(Max = "5", DefaultParam = "false")]
        public string IsGiftSupported
        {
            get
            {
                return isGiftSupported;
            }
            set
            {
                bool boolean;
                if (bool.TryParse(value, out boolean))
                {
                    isGiftSupported = value;
                }
            }
        }

        [DataMember(Name = "userInputTimeout", IsRequired = false)]
        [Description("Specifies the user input timeout.")]
        [Parameters(Max = "10", DefaultParam = "60000")]
        public string UserInputTimeout { get; set; }

        /// <summary>
        /// Order matters: the base fills its own fields first, then cashback and debit defaults are
        /// derived from the same lane configuration.
        /// </summary>
        public override void OverwriteRequestConfigWithLaneConfigIfNull(LaneConfiguration laneConfig)
        {
            base.OverwriteRequestConfigWithLaneConfigIfNull(laneConfig);
            DetermineCashbackSupport(laneConfig);
            DetermineDebitSupport(laneConfig);
        }

        /// <summary>
        /// Builds cashback options from the lane only when the request sent none and the lane
        /// allows cashback; otherwise CashbackOptions stays as it was, possibly null.
        /// </summary>
        private void DetermineCashbackSupport(LaneConfiguration laneConfig)
        {
            if (CashbackOptions != null) return;
            if (!laneConfig.Transaction.IsCashbackAllowed) return;

            CashbackOptions = new CashbackOptions
            {
                SelectionAmounts = laneConfig.Transaction.CashbackSelections
            };

            // Manual entry limits come from the lane; MaximumCashbackAmount is cast to int, so any
            // fractional part is dropped, e.g. 40.75 becomes 40.
            if (ManualCashbackEntryIsAllowed())
            {
                CashbackOptions.ManualEntry = new CashbackManualEntry
                {
                    AmountIncrement = laneConfig.Transaction.CashbackAmountIncrement,
                    MaximumAmount = (int)laneConfig.Transaction.MaximumCashbackAmount
                };
            }
        }

        /// <summary>
        /// Manual entry is allowed when the lane gave no selections at all, or when the selection
        /// text contains other in any case: "10,20,Other" is lowered to "10,20,other" and returns
        /// true, while "10,20" returns false. It reads CashbackOptions without a null check, so it
        /// must run after that property has been assigned.
        /// </summary>
        private bool ManualCashbackEntryIsAllowed()
        {
            if (string.IsNullOrWhiteSpace(CashbackOptions.SelectionAmounts)) return true;
            var selections = CashbackOptions.SelectionAmounts.ToLower();

            return selections.Contains("other");
        }

        private void DetermineDebitSupport(LaneConfiguration laneConfig)
        {
            if (!AllowDebit.HasValue)
                AllowDebit = laneConfig.Transaction.IsDebitSupported;
        }

        /// <summary>
        /// The base mapping and the shared mapper run before the cashback copy, so the hand-built
        /// cashback values are the last ones written.
        /// </summary>
        public override void MapToPipelineDataStructure(ITransactionData transactionData)
        {
            base.MapToPipelineDataStructure(transactionData);
            transactionData.PopulateUsing(this);
            MapCashbackOptions(transactionData);
        }

        /// <summary>
        /// Expects transactionData.CashbackOptions to already exist, since it is written to here
        /// without being created.
        /// </summary>
        private void MapCashbackOptions(ITransactionData transactionData)
        {
            if (CashbackOptionsAreEmpty()) return;
            transactionData.CashbackOptions.SelectionAmounts = CashbackOptions.SelectionAmounts;

            if (CashbackOptions.ManualEntry != null)
            {
                // The other choice is appended only to a non-blank list: "5,10" with manual entry
                // becomes "5,10,other", while a blank list stays blank and only the manual entry
                // limits are sent.
                if (!string.IsNullOrWhiteSpace(transactionData.CashbackOptions.SelectionAmounts))
                {
                    transactionData.CashbackOptions.SelectionAmounts += ",other";
                }

                transactionData.CashbackOptions.ManualEntry = new CashbackManualEntryDto
                {
                    AmountIncrement = CashbackOptions.ManualEntry.AmountIncrement,
                    MaximumAmount = CashbackOptions.ManualEntry.MaximumAmount
                };
            }
        }

        /// <summary>
        /// &amp;&amp; binds tighter than ||, so this is true when there are no options at all, or
        /// when the selection list is blank and no manual entry is set.
        /// </summary>
        private bool CashbackOptionsAreEmpty()
        {
            return  CashbackOptions == null ||
                    string.IsNullOrWhiteSpace(CashbackOptions.SelectionAmounts) && 
                    CashbackOptions.ManualEntry == null;
        }

        /// <summary>
        /// Private auto-property used as the storage behind the public string property below; it
        /// only ever receives text that parsed as a boolean.
        /// </summary>
        private string processUSMaestroDebitOffLinePinCvmAsDebit { get; set; }

        [DataMember(Name = "processUSMaestroDebitOffLinePinCvmAsDebit", IsRequired = false)]
        [Description("Use this parameter to allow Maestro Debit Aids to be processed as Debit if the CVM is Offline PIN")]
        [Parameters(Max = "5", DefaultParam = "false")]
        public string ProcessUSMaestroDebitOffLinePinCvmAsDebit
        {
            get
            {
                return processUSMaestroDebitOffLinePinCvmAsDebit;
            }
            set
            {
                bool boolean;
                if (bool.TryParse(value, out boolean))
                {
                    processUSMaestroDebitOffLinePinCvmAsDebit = value;
                }
            }
        }

        [DataMember(Name = "provisionalAmount", IsRequired = false)]
        [Description("Override provisional amount used for QC transactions, which is $1.00 by default")]
        [Parameters(Max = "10", DefaultParam = "1")]
        public string ProvisionalAmount { get; set; }

        /// <summary>
        /// Each entry is expected to be Credit or Debit per the allowable values, but nothing in
        /// this class checks them.
        /// </summary>
        [DataMember(Name = "allowedPaymentTypes", IsRequired = false)]
        [Description("Pass in either or both values. If a single value is passed then no AID option will be presented for cardholder to select and automatic AID selection will happen, assuming only one credit/debit AID is available on a card. In case, multiple credit AIDs or multiple debit AIDs are available on a card, then choice will be given to choose among the filtered list of credit/debit AIDs.<a href='../help/kb/allowPaymentTypes.html'>more&raquo;</a>")]
        [ApiAllowableValues("allowedPaymentTypes", "Credit", "Debit")]
        [Parameters(Max = "40", DefaultParam = "")]
        public string[] AllowedPaymentTypes { get; set; }

        [DataMember(Name = "cardReadRetries")]
        [Description("Number of retries in case of bad card read. The\u00A0default\u00A0value\u00A0is\u00A01.")]
        [ApiAllowableValues("cardReadRetries", typeof(int))]
        [Parameters(Max = "10", DefaultParam = "1")]
        public int? CardReadRetries { get; set; }

        /// <summary>
        /// Unlike the refund and return configurations, this one starts at UseThreshold, the option
        /// under which ThresholdAmount applies.
        /// </summary>
        [DataMember(Name = "promptForSignature")]
        [Description(
            "Specifies how the signature prompt should be handled for the request. " +
            "If a value is not provided, UseThreshold will be used. See <a href='../help/kb/signaturePrompt.html'>Signature Prompt</a>.")]
        [ApiAllowableValues("SignaturePromptOption", typeof(CreditSaleSignaturePromptOption))]
        [Parameters(Max = "32", DefaultParam = "UseThreshold")]
        public CreditSaleSignaturePromptOption PromptForSignature { get; set; } = CreditSaleSignaturePromptOption.UseThreshold;
    }
}
