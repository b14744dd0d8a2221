/*
 * Runs a BIN query for the card in the pipeline data and records the outcome on that data. It
 * builds a request from the DTO's credentials, falling back field by field to the lane's host
 * config. It reads the card from the PIN pad only when the DTO carries no card data. It then sends
 * the request through the host fetched for the request ID and writes the success flag and prepaid
 * flag back onto the DTO.
 */
using System.Threading.Tasks;
using TriPos.Hosts.Interfaces;
using TriPos.Pipeline.Pipelines.Dto;
using TriPos.Pipeline.Processes.CardRead;
using TriPos.Shared.Common;
using TriPos.Shared.Logging;
using TriPos.Shared.Models;
using TriPos.Shared.Resources;

namespace TriPos.Pipeline.Pipelines.Operations
{
	public class BinQueryOperation : Operation<IBinQueryDto>
	{
		/// <summary>
		/// When the PIN pad has to be read for this query, only contactless chip and swiped entry
		/// are offered.
		/// </summary>
		private const CardDataEntryMethods AllowedEntryMethods = CardDataEntryMethods.ContactlessIcc | CardDataEntryMethods.Swiped;

		private readonly IHostFactory _hostFactory;
		private readonly ICardDataProvider _cardDataProvider;

		public BinQueryOperation(IHostFactory hostFactory, ICardDataProvider cardDataProvider)
		{
			_hostFactory = hostFactory;
			_cardDataProvider = cardDataProvider;
		}

		public override async Task ExecuteAsync(IBinQueryDto data)
		{
			Log.Trace(LogMessages.BinQuery, data);
			// Each credential uses the request's own value when it is non-null and otherwise the
			// lane host config's value. For example, a null Credentials.TerminalId takes
			// Lane.Config.Host.TerminalId.
			var requestDto = new BinQueryRequestDto
			{
				RequestId = data.RequestId,
				AcceptorId = data.Credentials.AcceptorId ?? data.Lane.Config.Host.AcceptorId,
				AccountId = data.Credentials.AccountId ?? data.Lane.Config.Host.AccountId,
				AccountToken = data.Credentials.AccountToken ?? data.Lane.Config.Host.AccountToken,
				ApplicationId = data.ApplicationSection.ApplicationId,
				ApplicationName = data.ApplicationSection.ApplicationName,
				ApplicationVersion = data.ApplicationSection.ApplicationVersion,
				AuthorizationSignature = data.AuthorizationSignature,
				LaneId = data.Lane.Config.LaneId,
				ReturnLogs = data.ReturnLogs,
				TerminalId = data.Credentials.TerminalId ?? data.Lane.Config.Host.TerminalId,
				TestMode = data.TestMode,
			};

			if (data.CardData is null)
			{
				// Card data supplied earlier is reused, so the PIN pad is only prompted when
				// nothing has been read yet.
				data.CardData = await _cardDataProvider.GetCardDataFromPinPadAsync(requestDto, AllowedEntryMethods, TransactionType.BinQuery, false).ConfigureAwait(false);
			}

			var response = await ProcessRequestAsync(requestDto, data.CardData).ConfigureAwait(false);
			// The success flag is set whenever the host call returns without throwing. A null
			// response leaves Prepaid false.
			data.BinQuerySuccessful = true;
			data.Prepaid = response?.Prepaid ?? false;
		}

		internal Task<BinQueryResponseDto> ProcessRequestAsync(BinQueryRequestDto request, CardData cardData)
		{
			// A host is fetched from the factory by request ID on every call.
			return _hostFactory.GetHost(request.RequestId).ProcessBinQueryAsync(request, cardData);
		}
	}
}
