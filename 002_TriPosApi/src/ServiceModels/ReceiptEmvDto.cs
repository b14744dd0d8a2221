/*
 * Request-side counterpart of Emv. The shared fields use the same camelCase keys and Max values,
 * but there is no applicationTransactionCounter or pinBypassed, and tags are typed as
 * EmvTagKeyValue rather than Tag.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using ServiceStack.DataAnnotations;
using TriPos.SelfHostService.swagger;

namespace TriPos.Api.ServiceModels
{
    /// <summary>
    /// The EMV fields a receipt request posts; ReceiptRequest converts them to the shared
    /// ReceiptEmvDto.
    /// </summary>
    [DataContract(Name = "receiptEmv")]
    public class ReceiptEmvDto
    {
        /// <summary>
        /// The keys match Emv's exactly, so the same JSON names appear in the reply and in the
        /// receipt request.
        /// </summary>
        [DataMember(Name = "applicationIdentifier")]
        [Description("The application identifier (AID) of the card application used.")]
        [Parameters(Max = "32")]
        public string ApplicationIdentifier { get; set; }

        [DataMember(Name = "applicationLabel")]
        [Description("The application label of the card application used.")]
        [Parameters(Max = "16")]
        public string ApplicationLabel { get; set; }

        [DataMember(Name = "applicationPreferredName")]
        [Description("The application preferred name of the card application used.")]
        [Parameters(Max = "16")]
        public string ApplicationPreferredName { get; set; }

        [DataMember(Name = "cryptogram")]
        [Description("The application cryptogram.")]
        [Parameters(Max = "32")]
        public string Cryptogram { get; set; }

        [DataMember(Name = "issuerCodeTableIndex")]
        [Description("The issuer code table index.")]
        [Parameters(Max = "2")]
        public string IssuerCodeTableIndex { get; set; }

        /// <summary>
        /// Nothing in this class creates a list, so a request that omits the tags key leaves this
        /// null.
        /// </summary>
        [DataMember(Name = "tags")]
        [Description("The EMV tags to print on the receipt.")]
        [Parameters]
        public List<EmvTagKeyValue> Tags { get; set; }
    }
}
