namespace TriPos.Pipeline.Processes.Transactions.Processes
{
    using System.Threading.Tasks;
    using TriPos.Hosts.Interfaces;
    using TriPos.Pipeline.Processes.CardRead;
    using TriPos.Shared.Common;
    using TriPos.Shared.Extensions;
    using TriPos.Shared.Models;

    /// <summary>
    /// Processing pipeline for BIN Query
    /// </summary>
    public class BinQueryPipeline : IProcessRequest<BinQueryRequestDto, BinQueryResponseDto>,
                                     IProcessCardDataSuppliedRequest<BinQueryRequestDto, BinQueryResponseDto>
    {
        /// <summary>
        /// A flags combination: card data may be swiped or keyed in, and no other entry method is
        /// offered.
        /// </summary>
        private const CardDataEntryMethods AllowedEntryMethods = CardDataEntryMethods.Swiped
                                                                  | CardDataEntryMethods.Keyed;

        private readonly IHost host;
        private readonly ICardDataProvider cardDataProvider;

        /// <summary>
        /// Initializes a new instance of the <see cref="BinQueryPipeline"/> class.
        /// </summary>
        /// <param name="host">Provides access to the host</param>
        /// <param name="cardDataProvider">Provides access to card acquisition services</param>
        public BinQueryPipeline(IHost host, ICardDataProvider cardDataProvider)
        {
            // Fails at construction, so a missing dependency never shows up midway through a card
            // read.
            host.ThrowIfArgIsNull(nameof(host));
            cardDataProvider.ThrowIfArgIsNull(nameof(cardDataProvider));
            this.host = host;
            this.cardDataProvider = cardDataProvider;
        }

        /// <summary>
        /// Processes the specified BIN Query request.
        /// </summary>
        /// <param name="request">
        /// The request to process.
        /// </param>
        /// <returns>
        /// A <see cref="BinQueryResponseDto"/> representing the results of BIN Query processing.
        /// </returns>
        public async Task<BinQueryResponseDto> ProcessRequestAsync(BinQueryRequestDto request)
        {
            var defaultAllowedEntryMethods = AllowedEntryMethods;
            // When manual entry is requested, swiping is not offered; the mask narrows to Manual
            // alone.
            if (request.InvokeManualEntry)
            {
                defaultAllowedEntryMethods = CardDataEntryMethods.Keyed;
            }

            // Reads card data at the PIN pad first, then reuses the card-data-supplied overload so
            // both entry points reach the host the same way.
            var cardData = await this.cardDataProvider.GetCardDataFromPinPadAsync(
                                                request,
                                                defaultAllowedEntryMethods,
                                                TransactionType.BinQuery,
                                                false,
                                                request.IsCscSupported)
                                      .ConfigureAwait(false);
            // ConfigureAwait(false) keeps the continuation off the caller's synchronization
            // context.
            return await this.ProcessRequestAsync(request, cardData)
                             .ConfigureAwait(false);
        }

        /// <summary>
        /// Processes the specified Bin Query request
        /// </summary>
        /// <param name="request">BinQueryRequestDto</param>
        /// <param name="cardData">cardData</param>
        /// <returns>BinQueryResponseDto</returns>
        public Task<BinQueryResponseDto> ProcessRequestAsync(
            BinQueryRequestDto request,
            CardData cardData)
        {
            // Callers that already have card data skip the PIN pad here; the host call is returned
            // without awaiting it.
            return this.host.ProcessBinQueryAsync(request, cardData);
        }
    }
}
