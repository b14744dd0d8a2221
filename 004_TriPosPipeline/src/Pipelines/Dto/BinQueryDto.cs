/*
 * Carries one BIN query: request identity, application and credential sections, and terminal, lane
 * and test-mode context. It also holds fields for the result: a success flag, a prepaid flag and
 * the card data.
 */
using TriPos.Pipeline.Common;
using TriPos.Pipeline.Processes.Transactions.BinLookup;
using TriPos.Shared.Common;
using TriPos.Shared.Models;
using TriPos.Shared.Requests;

namespace TriPos.Pipeline.Pipelines.Dto
{
	public class BinQueryDto : IBinQueryDto
	{
		public string RequestId { get; set; }
		public ApplicationSection ApplicationSection { get; set; }
		public CredentialsSection Credentials { get; set; }
		public string AuthorizationSignature { get; set; }
		public bool ReturnLogs { get; set; }
		public string TerminalId { get; set; }
		public int LaneId { get; set; }
		public TestModeDto TestMode { get; set; }
		public ILaneContext Lane { get; set; }

		public bool BinQuerySuccessful { get; set; }
		public bool Prepaid { get; set; }
		public CardData CardData { get; set; }
	}
}
