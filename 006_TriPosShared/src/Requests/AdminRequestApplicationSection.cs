namespace TriPos.Shared.Requests
{
	using System;

	using TriPos.Shared.Common;

	/// <summary>
	/// Application identity sent with admin requests; unlike ApplicationSection, it carries no
	/// triPOS product name or version.
	/// </summary>
	public class AdminRequestApplicationSection : TriPos.Shared.Common.CloneShallowBase<AdminRequestApplicationSection>
	{
		/// <summary>
		/// The uniqueId of the application.
		/// </summary>
		public string ApplicationId { get; set; }

		/// <summary>
		/// The name of the application.
		/// </summary>
		public string ApplicationName { get; set; }

		/// <summary>
		/// The version of the application.
		/// </summary>
		public string ApplicationVersion { get; set; }
	}
}
