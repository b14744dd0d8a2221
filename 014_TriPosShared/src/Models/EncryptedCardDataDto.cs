/*
 * Holds encrypted card input from keyed, track or EMV sources, along with related key serial
 * numbers, masks and PIN data.
 */
using AutoMapper;

namespace TriPos.Shared.Models
{
    public class EncryptedCardDataDto
    {
        public string Cvv { get; set; }

        /// <summary>
        /// Members tagged IgnoreMap are left out of AutoMapper mapping. The mapped set is the CVV,
        /// the encrypted EMV, keyed and track data with their formats, the key serial number and
        /// the PIN block.
        /// </summary>
        [IgnoreMap]
        public string CardDataKeySerialNumber { get; set; }

        [IgnoreMap]
        public string CardNumberMasked { get; set; }

        public string EncryptedEmvData { get; set; }
        public EncryptedEmvFormat? EncryptedEmvFormat { get; set; }
        public string EncryptedManualKeyedCardData { get; set; }
        public CardEncryptedFormat? EncryptedFormat { get; set; }
        public string EncryptedTrack1Data { get; set; }
        public string EncryptedTrack2Data { get; set; }
        public string KeySerialNumber { get; set; }

        [IgnoreMap]
        public string MagneprintData { get; set; }

        public string PinBlock { get; set; }

        [IgnoreMap]
        public string Track1Data { get; set; }

        [IgnoreMap]
        public string Track2Data { get; set; }

        [IgnoreMap]
        public string Track3Data { get; set; }
    }
}
