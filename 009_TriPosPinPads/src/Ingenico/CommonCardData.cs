namespace TriPos.PinPads.Ingenico
{
	/// <summary>
	/// Common Card Data
	/// </summary>
	public class CommonCardData
	{
		#region Properties
		/// <summary>
		/// Account Number
		/// </summary>
		public string AccountNumber { get; set; }
		/// <summary>
		/// Track 1 Name
		/// </summary>
		public string TrackOneName { get; set; }
		/// <summary>
		/// Expiration Date (YYMM)
		/// </summary>
		public string ExpirationDate { get; set; }
		/// <summary>
		/// Service Code
		/// </summary>
		public string ServiceCode { get; set; }
		#endregion
	}
}
