using Newtonsoft.Json;

namespace TriPos.Shared.Common
{
	/// <summary>
	/// This class exposes data common to all financial track types.
	/// </summary>
	public abstract class FinancialTrackData : Track
	{
		/// <summary>
		/// Defines the maximum length of the account number.
		/// </summary>
		public const int MaximumAccountNumberLength = 19;

		/// <summary>
		/// Defines the maximum length of the expiration date.
		/// </summary>
		public const int MaximumExpirationDateLength = 4;

		/// <summary>
		/// Defines the maximum length of the cardholder name.
		/// </summary>
		public const int MaximumNameLength = 26;

		/// <summary>
		/// Defines the maximum length of the service code.
		/// </summary>
		public const int MaximumServiceCodeLength = 3;

		/// <summary>
		/// Defines the minimum length of the account number.
		/// </summary>
		public const int MinimumAccountNumberLength = 13;

		/// <summary>
		/// Initializes this instance.
		/// </summary>
		/// <param name="data">The un-parsed track data.</param>
		protected FinancialTrackData(string data) : base(data)
		{
		}

		/// <summary>
		/// Gets the account number.
		/// </summary>
		public string AccountNumber { get; protected set; }

		/// <summary>
		/// Gets arbitrary data encoded into the track.
		/// </summary>
		public string DiscretionaryData { get; protected set; }

		/// <summary>
		/// Gets the cardholder's expiration date.
		/// </summary>
		public string ExpirationDate { get; protected set; }

		/// <summary>
		/// Gets the service code.
		/// </summary>
		public string ServiceCode { get; protected set; }

		/// <summary>
		/// Parses track data into a track instance.
		/// </summary>
		/// <typeparam name="T">The type of instance to return.</typeparam>
		/// <param name="data">The un-parsed track data, with or without sentinels.</param>
		public static T Parse<T>(string data) where T : FinancialTrackData
		{
			// Relies on T declaring a public static method named Parse that takes a single string;
			// otherwise GetMethod returns null and the call throws. Exceptions thrown inside Parse
			// arrive wrapped in TargetInvocationException.
			return (T)typeof(T).GetMethod("Parse").Invoke(null, new object[] { data });
		}
	}
}
