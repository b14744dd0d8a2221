/*
 * Configuration block for a return request whose only own setting is the signature prompt option;
 * mapping into the pipeline transaction data is the base mapping followed by the shared mapper
 * applied to this object.
 */
using System.Runtime.Serialization;
using ServiceStack;
using ServiceStack.DataAnnotations;
using TriPos.Pipeline.Processes.Transactions;
using TriPos.SelfHostService.swagger;
using TriPos.Shared.Mapper;

namespace TriPos.Api.ServiceModels
{
    [DataContract(Name = "returnRequestConfiguration")]
    public class ReturnRequestConfiguration : RequestConfiguration
    {
        public override void MapToPipelineDataStructure(ITransactionData transactionData)
        {
            base.MapToPipelineDataStructure(transactionData);
            // Runs after the base mapping, so values it writes take precedence for fields that
            // both steps set.
            transactionData.PopulateUsing(this);
        }

        /// <summary>
        /// Initialized to None until the request supplies a value.
        /// </summary>
        [DataMember(Name = "promptForSignature")]
        [Description(
            "Specifies how the signature prompt should be handled for the request. " +
            "If a value is not provided, Always will be used. See <a href='../help/kb/signaturePrompt.html'>Signature Prompt</a>.")]
        [ApiAllowableValues("SignaturePromptOption", typeof(BasicSignaturePromptOption))]
        [Parameters(Max = "32", DefaultParam = "Always")]
        public BasicSignaturePromptOption PromptForSignature { get; set; } = BasicSignaturePromptOption.None;
    }
}
