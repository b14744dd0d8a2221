using System.Runtime.Serialization;
using TriPos.Api.Common;
using TriPos.SelfHostService.swagger;
using ServiceStack;
using ServiceStack.DataAnnotations;
using TriPos.Shared.Common;
using TriPos.Shared.Requests;
using TriPos.Shared.Configuration;
using ServiceStack.Web;
using TriPos.Shared.Models;

namespace TriPos.Api.ServiceModels
{
    /// <summary>
    /// Card data returned for a swiped, tapped, inserted or keyed financial card. The Max values on
    /// the properties are the documented field lengths: up to 19 for the account number, 6 for the
    /// BIN, and 2 each for the expiration year and month, which are held as strings. CardEntryMode
    /// is nullable, so a null value means no entry mode was recorded.
    /// </summary>
    [DataContract(Name = "financialCard")]
    public class FinancialCard
    {
        /// <summary>
        /// The account number of the card that was swiped.
        /// </summary>
        [DataMember(Name = "accountNumber")]
        [Description("The card account number.")]
        [Parameters(Max = "19")]
        public string AccountNumber { get; set; }

        /// <summary>
        /// The BIN value that matched the account number
        /// </summary>
        [DataMember(Name = "binValue")]
        [Description("The BIN entry that matched the account number.")]
        [Parameters(Max = "6")]
        public string BinValue { get; set; }

        /// <summary>
        /// The card's expiration year
        /// </summary>
        [DataMember(Name = "expirationYear")]
        [Description("The card's expiration year")]
        [Parameters(Max = "2")]
        public string ExpirationYear { get; set; }

        /// <summary>
        /// The card's expiration month
        /// </summary>
        [DataMember(Name = "expirationMonth")]
        [Description("The card's expiration month")]
        [Parameters(Max = "2")]
        public string ExpirationMonth { get; set; }

        /// <summary>
        /// The brand of the card
        /// </summary>
        [DataMember(Name = "cardLogo")]
        [Description("Brand of the card. Possible values include: Visa, Mastercard, Discover")]
        [Parameters(Max = "20")]
        public string CardLogo { get; set; }

        /// <summary>
        /// The name of the cardholder as printed on the front of the card
        /// </summary>
        [DataMember(Name = "cardholderName")]
        [Description("The name of the cardholder as printed on the front of the card")]
        [Parameters(Max = "80")]
        public string CardholderName { get; set; }

        /// <summary>
        /// The encrypted card data
        /// </summary>
        [DataMember(Name = "encryptedCardData")]
        [Description("The encrypted card data")]
        [Parameters]
        public EncryptedCardData EncryptedCardData { get; set; }

        /// <summary>
        /// Card entry mode
        /// ManualEntry = Manually entered, 
        /// TapEntry = Tap entry, 
        /// SecureTransmissionEntry = Secure transmission entry, 
        /// ContactEntry = Entry via card insertion, 
        /// SwipeEntry = Entry via card swipe
        /// </summary>
        [DataMember(Name = "cardEntryMode")]
        [Description("Card entry mode")]
        [Parameters(Max = "32")]
        public TransactionDataEntryMode? CardEntryMode { get; set; }
    }
}
