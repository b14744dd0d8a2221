/*
 * Holds mutable static inputs with built-in defaults, shared by the whole process, for the null
 * pin pad and development runs. Any code can change them, and ResetValues puts every one back.
 */
using TriPos.PinPads.BeginningEvents;
using TriPos.Shared.Logging;
using TriPos.Shared.Models;

namespace TriPos.Shared.Common
{
	public static class NullConfig
	{
		#region Inputs
		public static bool WantCashback = true;
		public static PaymentType PaymentType = PaymentType.Credit;
		//Used only to configure the behavior of NullPinPad.
		public static NullPinPadCardInputType PinPadCardInputType = NullPinPadCardInputType.Swiped;
		//Used to support development.
		public static string PostalCode = "85226";
		public static string SecurityCode = "123";
		public static SecurityCodeNotPresentReason NotPresentReason = SecurityCodeNotPresentReason.Provided;
		public static decimal CashbackAmount = 10M;
		public static decimal TipAmount = 5M;

		public static string Track2 = "4003000123456781=15125025432198712345";
		#endregion

		/// <summary>
		/// Repeats each field initializer by hand. A field added or changed above must be mirrored
		/// here, or a reset will leave it as it was.
		/// </summary>
		public static void ResetValues()
		{
			Log.Trace("Resetting NullConfig values");
			WantCashback = true;
			PaymentType = PaymentType.Credit;
			PinPadCardInputType = NullPinPadCardInputType.Swiped;
			PostalCode = "85226";
			SecurityCode = "123";
			NotPresentReason = SecurityCodeNotPresentReason.Provided;
			CashbackAmount = 10M;
			TipAmount = 5M;
			Track2 = "4003000123456781=15125025432198712345";
		}

	}
}
