/*
 * Holds the override settings for a force-credit request on top of those in RequestConfiguration:
 * a provisional amount, whether manual card entry is allowed, card-read retries and the signature
 * prompt. MapToPipelineDataStructure copies them into the pipeline's ITransactionData, and it runs
 * the base mapping first.
 */
using System;
using System.Runtime.Serialization;

using ServiceStack;
using ServiceStack.DataAnnotations;
using TriPos.Pipeline.Processes.Transactions;
using TriPos.Shared.Mapper;
using swagger = TriPos.SelfHostService.swagger;

namespace TriPos.Api.ServiceModels
{
    [DataContract(Name = "forceCreditRequestConfiguration")]
    public class ForceCreditRequestConfiguration : RequestConfiguration
    {
        public override void MapToPipelineDataStructure(ITransactionData transactionData)
        {
            base.MapToPipelineDataStructure(transactionData);
            // Called after the base mapping, so the values taken from this object are written
            // last.
            transactionData.PopulateUsing(this);
        }

        [DataMember(Name = "provisionalAmount", IsRequired = false)]
        [Description("Override provisional amount used for QC transactions, which is $1.00 by default")]
        [swagger.Parameters(Max = "10", DefaultParam = "1")]
        public string ProvisionalAmount { get; set; }

        /// <summary>
        /// Backing field for IsManualEntryAllowed. It only ever holds null or text that parsed as a
        /// bool.
        /// </summary>
        private string isManualEntryAllowed;
        [DataMember(Name = "isManualEntryAllowed", IsRequired = false)]
        [Description("Use this parameter to allow manual entry of card account numbers on the PIN pad.")]
        [swagger.Parameters(Max = "5", DefaultParam = "true")]
        public string IsManualEntryAllowed
        {
            get { return isManualEntryAllowed; }
            set
            {
                // Values that do not parse as a bool, null included, are ignored and the previous
                // value stays. Parsing ignores case, so "TRUE" is stored as "TRUE", while "yes"
                // leaves the field unchanged.
                if (bool.TryParse(value, out var isAllowed))
                {
                    isManualEntryAllowed = value;
                }
            }
        }

        [DataMember(Name = "cardReadRetries")]
        [Description("Number of retries in case of bad card read. The\u00A0default\u00A0value\u00A0is\u00A01.")]
        [ApiAllowableValues("cardReadRetries", typeof(Int32))]
        [swagger.Parameters(Max = "10", DefaultParam = "1")]
        public int? CardReadRetries { get; set; }

        [DataMember(Name = "promptForSignature")]
        [Description("Specifies how the signature prompt should be handled for the request. If a value is not provided, Never will be used. See <a href='../help/kb/signaturePrompt.html'>Signature Prompt</a>.")]
        [ApiAllowableValues("SignaturePromptOption", typeof(BasicSignaturePromptOption))]
        [swagger.Parameters(Max = "32", DefaultParam = "Never")]
        public BasicSignaturePromptOption PromptForSignature { get; set; } = BasicSignaturePromptOption.None;
    }
}
