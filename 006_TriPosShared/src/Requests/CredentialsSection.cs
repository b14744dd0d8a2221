/*
 * Holds the four host credential strings a request carries, and rejects the set when any required
 * one is missing.
 */
namespace TriPos.Shared.Requests
{
	using System.Security.Authentication;

	using TriPos.Shared.Common;
	using TriPos.Shared.Configuration;
	using TriPos.Shared.Resources;

	public class CredentialsSection : CloneShallowBase<CredentialsSection>, IHostConfig
	{
		public string AcceptorId { get; set; }

		public string AccountId { get; set; }

		public string AccountToken { get; set; }

		public string TerminalId { get; set; }

		public void Validate(bool ignoreTerminalId = false)
		{
			// Null, empty and whitespace-only values all count as missing; ignoreTerminalId set to
			// true lets a blank TerminalId pass while the other three stay required.
			if (string.IsNullOrWhiteSpace(this.AcceptorId) || string.IsNullOrWhiteSpace(this.AccountId) || string.IsNullOrWhiteSpace(this.AccountToken) || (string.IsNullOrWhiteSpace(this.TerminalId) && !ignoreTerminalId))
			{
				throw new InvalidCredentialException(ExceptionMessages.InvalidCredentialsException);
			}
		}
	}
}
