/*
 * Extends the shared Lodging data for an authorization request with one optional field, the
 * prestigious property code, which is serialized as prestigiousPropertyCode.
 */
using System.Runtime.Serialization;
using ServiceStack;
using ServiceStack.DataAnnotations;
using ServiceStack.Model;
using ServiceStack.Web;
using TriPos.Api.Common;
using TriPos.Api.Exceptions;
using TriPos.SelfHostService.swagger;
using TriPos.Shared.Requests;

namespace TriPos.Api.ServiceModels
{
    [DataContract(Name = "lodgingAuthorization")]
    public class LodgingAuthorization : Lodging
    {
        /// <summary>
        /// The description says an empty or invalid value falls back to NonParticipant, so callers
        /// may omit this field.
        /// </summary>
        [DataMember(Name = "prestigiousPropertyCode", IsRequired = false)]
        [Description("The lodging prestigious property code. For an empty or invalid value, this parameter defaults to NonParticipant.")]
        [Parameters(DefaultParam = "NonParticipant", Max = "32")]
        [ApiAllowableValues(nameof(LodgingPrestigiousPropertyCode), typeof(LodgingPrestigiousPropertyCode))]
        public LodgingPrestigiousPropertyCode PrestigiousPropertyCode { get; set; }
    }
}
