/*
 * Reply to a void request. It adds the card logo, terminal ID and host account number to the
 * members inherited from BaseResponse.
 */
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;
using ServiceStack.DataAnnotations;
using ServiceStack.Web;
using TriPos.SelfHostService.swagger;

namespace TriPos.Api.ServiceModels
{
    [DataContract(Name = "voidResponse")]
    public class VoidResponse : BaseResponse
    {
        public VoidResponse(IRequest webRequest) : base(webRequest)
        {
            // The type name written here matches the DataContract name, so the serialized reply
            // identifies itself as a void response.
            this.Type = "voidResponse";
        }

        /// <summary>
        /// Free text from the transaction, not an enum, so values outside the listed logos are
        /// carried through unchanged.
        /// </summary>
        [DataMember(Name = "cardLogo")]
        [Description("The card logo. Possible values are: Visa, Mastercard, Discover, Amex, Diners Club, JCB, Carte Blanche, Other")]
        [Parameters(Max = "20", DefaultParam = "")]
        public string CardLogo { get; set; }

        [DataMember(Name = "terminalId")]
        [Description("The ID of the terminal used during the transaction")]
        [Parameters(Max = "40", DefaultParam = "")]
        public string TerminalId { get; set; }

        [DataMember(Name = "accountNumber")]
        [Description("The Account Number returned by the host")]
        [Parameters(Max = "19", DefaultParam = "")]
        public string AccountNumber { get; set; }
    }
}
