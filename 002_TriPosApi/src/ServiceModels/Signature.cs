/*
 * Describes a captured signature as a data contract made of the raw bytes, the name of their
 * format, and a status code saying why a signature is or is not present.
 */
using System.Runtime.Serialization;
using ServiceStack;
using ServiceStack.DataAnnotations;
using TriPos.SelfHostService.swagger;
using TriPos.Shared.Common;

namespace TriPos.Api.ServiceModels
{
    [DataContract(Name = "signature")]
    public class Signature
    {
        public Signature()
        {
            // Defaults the format to an empty string and the status to Unknown, and SignatureData
            // stays null until bytes are assigned.
            SignatureFormat = string.Empty;
            SignatureStatusCode = SignatureStatusCode.Unknown;
        }

        [DataMember(Name = "data")]
        [Description("The byte array of the signature in the format specified by Format.")]
        public byte[] SignatureData { get; set; }
        
        /// <summary>
        /// Stored as a plain string, while the documented allowable values come from the
        /// SignatureFormat enum.
        /// </summary>
        [DataMember(Name = "format")]
        [Parameters(Max = "32")]
        [Description("The format of the signature.")]
        [ApiAllowableValues("SignatureFormat", typeof(SignatureFormat))]
        public string SignatureFormat { get; set; }

        [DataMember(Name = "statusCode")]
        [Parameters(Max = "50")]
        [Description("Indicates why a signature is or is not present.")]
        [ApiAllowableValues("SignatureStatusCode", typeof(SignatureStatusCode))]
        public SignatureStatusCode SignatureStatusCode { get; set; }
    }
}
