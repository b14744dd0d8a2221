/*
 * Describes the optional configuration block of a refund request: card-entry switches, a user
 * input timeout, a provisional amount, card read retries and a signature prompt option. The two
 * boolean-like switches are stored as strings, and a setter only accepts text that parses as a
 * boolean. MapToPipelineDataStructure hands the whole object to the shared mapper after the base
 * class has mapped its own fields.
 */
using System;
using System.Runtime.Serialization;
using ServiceStack;
using ServiceStack.DataAnnotations;
using TriPos.Pipeline.Processes.Transactions;
using TriPos.SelfHostService.swagger;
using TriPos.Shared.Mapper;

namespace TriPos.Api.ServiceModels
{
    [DataContract(Name = "refundRequestConfiguration")]
    public class RefundRequestConfiguration : RequestConfiguration
    {
        /// <summary>
        /// Backing fields stay null until a setter receives text that parses as a boolean, and they
        /// keep that text exactly as sent rather than a normalized form.
        /// </summary>
        private string isManualEntryAllowed;
        private string isGiftSupported;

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
                // Boolean.TryParse accepts True or False in any letter case with surrounding
                // whitespace, so "TRUE" is stored as-is, while "yes", an empty string or null is
                // dropped and the earlier value stays.
                if (Boolean.TryParse(value, out boolean))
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
                // Same filter as IsManualEntryAllowed: input that does not parse leaves the
                // current value unchanged.
                if (Boolean.TryParse(value, out boolean))
                {
                    isGiftSupported = value;
                }
            }
        }

        /// <summary>
        /// Kept as free text; unlike the two switches above, nothing here checks that it is
        /// numeric.
        /// </summary>
        [DataMember(Name = "userInputTimeout", IsRequired = false)]
        [Description("Specifies the user input timeout.")]
        [Parameters(Max = "10", DefaultParam = "60000")]
        public string UserInputTimeout { get; set; }

        public override void MapToPipelineDataStructure(ITransactionData transactionData)
        {
            // The base mapping runs first, so any field that both steps set ends with the value
            // written by PopulateUsing.
            base.MapToPipelineDataStructure(transactionData);
            transactionData.PopulateUsing(this);
        }

        [DataMember(Name = "provisionalAmount", IsRequired = false)]
        [Description("Override provisional amount used for QC transactions, which is $1.00 by default")]
        [Parameters(Max = "10", DefaultParam = "1")]
        public string ProvisionalAmount { get; set; }

        /// <summary>
        /// Nullable, so an omitted value stays null rather than reading as zero retries.
        /// </summary>
        [DataMember(Name = "cardReadRetries")]
        [Description("Number of retries in case of bad card read. The\u00A0default\u00A0value\u00A0is\u00A01.")]
        [ApiAllowableValues("cardReadRetries", typeof(int))]
        [Parameters(Max = "10", DefaultParam = "1")]
        public int? CardReadRetries { get; set; }

        /// <summary>
        /// Initialized to None until the request supplies a value.
        /// </summary>
        [DataMember(Name = "promptForSignature")]
        [Description(
            "Specifies how the signature prompt should be handled for the request. " +
            "If a value is not provided, Always will be used.  See <a href='../help/kb/signaturePrompt.html'>Signature Prompt</a>.")]
        [ApiAllowableValues("SignaturePromptOption", typeof(BasicSignaturePromptOption))]
        [Parameters(Max = "32", DefaultParam = "Always")]
        public BasicSignaturePromptOption PromptForSignature { get; set; } = BasicSignaturePromptOption.None;
    }
}
