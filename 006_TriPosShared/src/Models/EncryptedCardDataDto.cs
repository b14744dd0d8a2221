/*
 * Holds card data captured on a read in encrypted and plain forms. Encrypted track, EMV and keyed
 * data come with their format enums and key serial numbers. Raw tracks, a masked card number, CVV,
 * PIN block and magneprint data sit beside them.
 */
namespace TriPos.Shared.Models
{
	public class EncryptedCardDataDto
	{
		public string Cvv { get; set; }
		public string CardDataKeySerialNumber { get; set; }
		public string CardNumberMasked { get; set; }
		public string EncryptedEmvData { get; set; }
        public EncryptedEmvFormat? EncryptedEmvFormat { get; set; }
		public string EncryptedManualKeyedCardData { get; set; }
		public CardEncryptedFormat? EncryptedFormat { get; set; }
		public string EncryptedTrack1Data { get; set; }
		public string EncryptedTrack2Data { get; set; }
		public string KeySerialNumber { get; set; }
		public string MagneprintData { get; set; }
		public string PinBlock { get; set; }
		public string Track1Data { get; set; }
		public string Track2Data { get; set; }
		public string Track3Data { get; set; }
	}
}
