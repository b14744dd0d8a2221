using TriPos.Shared.Models;

namespace TriPos.Shared.Common
{
	/// <summary>
	/// Represents additional data to
	/// <see cref="IEmvDevice.ContinueCardTransaction(ContinueEmvTransactionData)">continue an EMV transaction</see>.
	/// </summary>
	public class ContinueEmvTransactionData : ISignatureResult
	{
		/// <summary>
		/// Gets or sets the PIN captured from cardholder.
		/// A collected PIN is required for the transaction to be authorized if the card has requested it.
		/// If the card did not request a PIN, this property will be <c>null</c> even if a PIN was requested by the caller.
		/// </summary>
		public PinData PinData { get; set; }

		/// <summary>
		/// Gets or sets the signature captured from cardholder.
		/// A collected signature is not required for the transaction to be authorized.
		/// </summary>
		public SignatureData Signature { get; set; }

		/// <summary>
		/// Gets or sets the signature status code captured from cardholder.
		/// </summary>
		/// <remarks>
		/// This is mandatory if <see cref="Signature"/> is set.
		/// If no signature has been collected, the code must indicate how signature collection was restrained or the reason no signature is present.
		/// It occurs when the transaction amount doesn't not require a signature or if a signature is not supported by the terminal.
		/// </remarks>
		public SignatureStatusCodeDto SignatureStatusCodeDto { get; set; }

		/// <summary>
		/// Gets or sets all of the TLV-encoded EMV data relevant for continuing the transaction.
		/// Any data returned in <see cref="CardData.Tags"/> is reflected in <see cref="Tags"/>.
		/// </summary>
		public TlvCollection Tags { get; set; }

		public string ApprovalMessage { get; set; }

		public decimal CashbackAmount { get; set; }

		public CvmPerformed CvmPerformed { get; set; }

		public bool IsCashbackRequested { get; set; }

		public decimal RequestedAmount { get; set; }

		public decimal UpdatedTotalAmount { get; set; }
	}
}
