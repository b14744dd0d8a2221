/*
 * Requests a card token for a vault, with manual-entry, CSC and optional card-read retry settings.
 */
namespace TriPos.Shared.Models
{
	public class CreateTokenRequestDto : RequestBaseDto
	{
		public string VaultId { get; set; }
		public string TokenId { get; set; }
		public int TokenProvider { get; set; }
		public bool InvokeManualEntry { get; set; }
		public string IsCscSupported { get; set; }
        public int? CardReadRetries { get; set; }
	}
}
