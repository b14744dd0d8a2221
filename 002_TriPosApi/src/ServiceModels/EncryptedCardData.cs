/*
 * Carries one payment card's input in its several captured forms: encrypted manual entry,
 * encrypted and clear swipe tracks, device magneprint output, and a PIN block with its key serial
 * number. The class is a data contract, so each property marked DataMember is serialized under its
 * given camel-case name, and the Parameters attributes give each field's maximum length. Two EMV
 * properties have no DataMember attribute and so stay outside that contract.
 */
using System.Runtime.Serialization;
using ServiceStack.DataAnnotations;
using TriPos.SelfHostService.swagger;

namespace TriPos.Api.ServiceModels
{
    [DataContract(Name = "encryptedCardData")]
    [Description(@"Contains encrypted card data and related information")]
    public class EncryptedCardData
	{
        [DataMember(Name = "cvv")]
        [Description(@"Card verification value found on the card.")]
        [Parameters(Max = "4", DefaultParam = "")]
        public string Cvv { get; set; }

        /// <summary>
        /// Serial number of the key that encrypted the card data, separate from the PIN key serial
        /// number further down.
        /// </summary>
        [DataMember(Name = "cardDataKeySerialNumber")]
        [Description(@"Encrypted card data key serial number.")]
        [Parameters(Max = "20", DefaultParam = "")]
        public string CardDataKeySerialNumber { get; set; }

        [DataMember(Name = "cardNumberMasked")]
        [Description(@"The masked card number.")]
        [Parameters(Max = "19", DefaultParam = "")]
        public string CardNumberMasked { get; set; }

        /// <summary>
        /// No DataMember attribute, so the data contract serializer leaves this property and the
        /// format below out of the contract.
        /// </summary>
        [Parameters(Max = "256", DefaultParam = "")]
        public string EncryptedEmvData { get; set; }

        public EncryptedEmvFormat? EncryptedEmvFormat { get; set; }

        [DataMember(Name = "encryptedManualKeyedCardData")]
        [Description(@"Encrypted manually keyed card data.")]
        [Parameters(Max = "200", DefaultParam = "")]
        public string EncryptedManualKeyedCardData { get; set; }

        /// <summary>
        /// Describes the encryption of EncryptedManualKeyedCardData only, not the encrypted track
        /// fields.
        /// </summary>
        [DataMember(Name = "encryptedFormat")]
        [Description(@"The format of the encrypted manual keyed card data.")]
        [Parameters(Max = "10", DefaultParam = "")]
        public CardEncryptedFormat? EncryptedFormat { get; set; }

        [DataMember(Name = "encryptedTrack1Data")]
        [Description(@"Encrypted swiped track 1 data.")]
        [Parameters(Max = "300", DefaultParam = "")]
        public string EncryptedTrack1Data { get; set; }

        [DataMember(Name = "encryptedTrack2Data")]
        [Description(@"Encrypted swiped track 2 data.")]
        [Parameters(Max = "200", DefaultParam = "")]
        public string EncryptedTrack2Data { get; set; }

        /// <summary>
        /// Pairs with PinBlock below; it identifies the PIN key, not the card data key.
        /// </summary>
        [DataMember(Name = "keySerialNumber")]
        [Description(@"PIN key serial number.")]
        [Parameters(Max = "20", DefaultParam = "")]
        public string KeySerialNumber { get; set; }

        /// <summary>
        /// The largest field here, allowing up to 1500 characters of raw device output.
        /// </summary>
        [DataMember(Name = "magneprintData")]
        [Description(@"Raw output of certain devices directly supported by Express.")]
        [Parameters(Max = "1500", DefaultParam = "")]
        public string MagneprintData { get; set; }

        [DataMember(Name = "pinBlock")]
        [Description(@"Encrypted PIN block information sent from the PIN encryption device.")]
        [Parameters(Max = "16", DefaultParam = "")]
        public string PinBlock { get; set; }

        /// <summary>
        /// Clear-text tracks sit beside the encrypted tracks above; the model itself does not make
        /// a caller choose between them.
        /// </summary>
        [DataMember(Name = "track1Data")]
        [Description(@"Clear text swiped track 1 data.")]
        [Parameters(Max = "79", DefaultParam = "")]
        public string Track1Data { get; set; }

        [DataMember(Name = "track2Data")]
        [Description(@"Clear text swiped track 2 data.")]
        [Parameters(Max = "40", DefaultParam = "")]
        public string Track2Data { get; set; }

        [DataMember(Name = "track3Data")]
        [Description(@"Clear text swiped track 3 data.")]
        [Parameters(Max = "128", DefaultParam = "")]
        public string Track3Data { get; set; }
    }
}
