/*
 * Reply model with no logic. DataMember sets each property's camelCase key, and Description and
 * the swagger Parameters attribute carry metadata, with a Max on each string field.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using ServiceStack.DataAnnotations;
using TriPos.SelfHostService.swagger;

namespace TriPos.Api.ServiceModels
{
    /// <summary>
    /// The EMV fields of a transaction reply that a receipt shows.
    /// </summary>
    [DataContract(Name = "emv")]
    public class Emv
    {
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

        /// <summary>
        /// Held as a string with Max 4, so no numeric conversion happens on it here.
        /// </summary>
        [DataMember(Name = "applicationTransactionCounter")]
        [Description("The application transaction counter.")]
        [Parameters(Max = "4")]
        public string ApplicationTransactionCounter { get; set; }

        [DataMember(Name = "cryptogram")]
        [Description("The application cryptogram.")]
        [Parameters(Max = "32")]
        public string Cryptogram { get; set; }

        [DataMember(Name = "issuerCodeTableIndex")]
        [Description("The issuer code table index.")]
        [Parameters(Max = "2")]
        public string IssuerCodeTableIndex { get; set; }

        /// <summary>
        /// The only value type here. It has no Max and is false unless set, so an unset flag and a
        /// reply where PIN entry was not bypassed serialize the same.
        /// </summary>
        [DataMember(Name = "pinBypassed")]
        [Description("Indicates whether PIN entry was bypassed.")]
        [Parameters]
        public bool PinBypassed { get; set; }

        /// <summary>
        /// Null unless a list is assigned, so a reply built without tags carries null rather than
        /// an empty list.
        /// </summary>
        [DataMember(Name = "tags")]
        [Description("The EMV tags printed on the receipt.")]
        [Parameters]
        public List<Tag> Tags { get; set; }
    }
}
