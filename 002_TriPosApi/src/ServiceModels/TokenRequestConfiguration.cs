/*
 * Optional settings for a token request, holding only the card-read retry count. It is nullable
 * and not marked required, so clients may omit it; the attributes document 1 as the default.
 */
using ServiceStack;
using ServiceStack.DataAnnotations;
using System.Runtime.Serialization;
using TriPos.SelfHostService.swagger;

namespace TriPos.Api.ServiceModels
{
    [DataContract(Name = "tokenRequestConfiguration")]
    public class TokenRequestConfiguration
    {
        [DataMember(Name = "cardReadRetries")]
        [Description("Number of retries in case of bad card read. The\u00A0default\u00A0value\u00A0is\u00A01.")]
        [ApiAllowableValues("cardReadRetries", typeof(int))]
        [Parameters(Max = "10", DefaultParam = "1")]
        public int? CardReadRetries { get; set; }
    }
}
