/*
 * Request section choosing how stored transactions are forwarded; ForwardMode is nullable so an
 * omitted mode stays null instead of defaulting to the enum's first member.
 */
using System.Runtime.Serialization;
using ServiceStack;
using ServiceStack.DataAnnotations;
using TriPos.Shared.Common;
using TriPos.SelfHostService.swagger;

namespace TriPos.Api.ServiceModels
{
    [DataContract(Name = "transactionForwardConfiguration")]
    public class TransactionForwardConfiguration
    {
        [DataMember(Name = "forwardMode")]
        [Description("Allow triPOS to forward transactions automatically upon gaining connectivity, or merchant chooses to forward on per request basis.")]
        [ApiAllowableValues("ForwardMode", typeof(StoreForwardModeDto))]
        [Parameters(Max = "32")]
        public StoreForwardModeDto? ForwardMode { get; set; }
    }
}
