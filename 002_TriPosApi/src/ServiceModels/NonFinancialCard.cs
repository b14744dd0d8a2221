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
    /// Raw track data from a non-financial card such as a loyalty or gift card. Any track can be
    /// null when the card did not provide it. CardEntryMode here is typed as
    /// TransactionDataEntryModeDto, whereas NonFinancialCardResponse uses TransactionDataEntryMode,
    /// so converting one to the other requires an explicit mapping.
    /// </summary>
    [DataContract(Name = "nonFinancialCard")]
    public class NonFinancialCard
    {
        /// <summary>
        /// Track 1 of the non-financial (e.g. loyalty, gift) card.
        /// </summary>
        [DataMember(Name = "track1")]
        [Description("Track 1 of the non-financial card")]
        [Parameters(Max = "79")]
        public string Track1 { get; set; }

        /// <summary>
        /// Track 2 of the non-financial (e.g. loyalty, gift) card.
        /// </summary>
        [DataMember(Name = "track2")]
        [Description("Track 2 of the non-financial card")]
        [Parameters(Max = "40")]
        public string Track2 { get; set; }

        /// <summary>
        /// Track 3 of the non-financial (e.g. loyalty, gift) card.
        /// </summary>
        [DataMember(Name = "track3")]
        [Description("Track 3 of the non-financial card")]
        [Parameters(Max = "128")]
        public string Track3 { get; set; }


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
        public TransactionDataEntryModeDto? CardEntryMode { get; set; }
    }
}
