/*
 * Handles a card-read request from PIN pad read to response. The card data is classified only by
 * whether it is encrypted. Encrypted data is treated as financial: BIN attributes are computed
 * through a TransactionData instance and a FinancialCardDto is built. Host-transformed encrypted
 * data is attached when the request asks for it. Clear data is non-financial and goes to the
 * non-financial factory, which may return null. The host resolved at construction and the lazily
 * created TransactionData live on the instance and are reused by later requests.
 */
namespace TriPos.Pipeline.Processes.CardRead
{
    using System;
    using System.Threading.Tasks;
    using TriPos.Hosts.Interfaces;
    using TriPos.Pipeline.Processes.Transactions;
    using TriPos.Pipeline.Processes.Transactions.Processes;
    using TriPos.Shared.Common;
    using TriPos.Shared.Exceptions;
    using TriPos.Shared.Extensions;
    using TriPos.Shared.Models;

    public class CardReadProcess : IProcessRequest<CardRequestDto, CardResponseDto>
    {
        private const string FeatureNotSupportedForCardEntryMode = "This feature is not supported on insert or manual entry.";
        private readonly ICardDataProvider _cardDataProvider;
        private readonly IFinancialCardFactory _financialCardFactory;
        private readonly INonFinancialCardFactory _nonFinancialCardFactory;
        private readonly IHost host;
        private readonly TriPos.Pipeline.Common.ILaneContextProvider _laneContextProvider;

        /// <summary>
        /// Gets or sets the transaction data object created after the process of card data is complete.
        /// </summary>
        public TransactionData TransactionData { get; set; }

        public CardReadProcess(
            ICardDataProvider cardDataProvider,
            IFinancialCardFactory financialCardFactory,
            INonFinancialCardFactory nonFinancialCardFactory,
            IHostFactory hostFactory,
            TriPos.Pipeline.Common.ILaneContextProvider laneContextProvider)
        {
            cardDataProvider.ThrowIfArgIsNull(nameof(cardDataProvider));
            financialCardFactory.ThrowIfArgIsNull(nameof(financialCardFactory));
            nonFinancialCardFactory.ThrowIfArgIsNull(nameof(nonFinancialCardFactory));
            hostFactory.ThrowIfArgIsNull(nameof(hostFactory));

            _cardDataProvider = cardDataProvider;
            _financialCardFactory = financialCardFactory;
            _nonFinancialCardFactory = nonFinancialCardFactory;
            // The host is resolved once here and used for every request this instance handles.
            host = hostFactory.GetHost();
            _laneContextProvider = laneContextProvider;
        }

        public async Task<CardResponseDto> ProcessRequestAsync(CardRequestDto requestDto)
        {
            FinancialCardDto financialCard = null;
            NonFinancialCardDto nonFinancialCard = null;

            requestDto.ThrowIfArgIsNull(nameof(requestDto));
            // Entry is Swiped by default; InokeManualEntry switches it to Keyed alone rather than
            // adding Keyed.
            CardDataEntryMethods cardDataEntryMethods = CardDataEntryMethods.Swiped;
            if (requestDto.InokeManualEntry)
            {
                cardDataEntryMethods = CardDataEntryMethods.Keyed;
            }

            // The request itself serves as the lane identifier; the read is always a Sale with
            // credit-only off, and the CSC string is forwarded, where an empty value keeps the
            // lane's setting.
            CardData cardData = await _cardDataProvider.GetCardDataFromPinPadAsync(requestDto, cardDataEntryMethods, TransactionType.Sale, false, requestDto.IsCscSupported);

            if (cardData == null)
            {
                throw new FeatureNotSupportedForCardEntryModeException(FeatureNotSupportedForCardEntryMode);
            }

            string binAttributes = string.Empty;

            // Classification rests solely on IsEncrypted; encrypted data is not checked against
            // the BIN table for a non-financial flag.
            CardTypeDto cardType = cardData.IsEncrypted ? CardTypeDto.Financial : CardTypeDto.NonFinancial;
            if (cardType == CardTypeDto.NonFinancial)
            {
                // Returns null for data that is not a swipe or whose BIN entry marks it financial;
                // the response then carries no card at all.
                nonFinancialCard = _nonFinancialCardFactory.CreateIfCardDataIsNotInBinOrIsNonFinancial(cardData, requestDto.RequestId);
            }
            else
            {
                binAttributes = await this.GetBinAttributes(requestDto, cardData);
                financialCard = _financialCardFactory.Create(cardData, requestDto.RequestId);

                // The factory returns null for card types it does not build, and then no encrypted
                // data is requested from the host.
                if (requestDto.IsEncryptedDataNeeded && financialCard != null)
                {
                    this.GetEncryptedData(financialCard, cardData);
                }
            }

            // At most one of the two card objects is set; the other stays null.
            return new CardResponseDto(cardType, nonFinancialCard, financialCard, binAttributes);
        }

        private void GetEncryptedData(FinancialCardDto financialCard, CardData cardData)
        {
            financialCard.EncryptedCardData = host.TransformCardData(cardData);
        }

        private async Task<string> GetBinAttributes(CardRequestDto requestDto, CardData cardData)
        {
            var laneContext = await _laneContextProvider.GetLane(requestDto);
            // TransactionData is created only on the first financial read. Later reads reuse it,
            // so its BIN file name and RequestId remain those of the first request.
            if (this.TransactionData == null)
            {
                this.TransactionData = new TransactionData(laneContext.Config.Application.BinFileName, laneContext.RequestId);
                this.TransactionData.RequestId = laneContext.RequestId;
            }

            TransactionData.ProcessCardData(cardData);
            // The BIN flags are returned as their ToString text.
            return TransactionData.BinFlags.ToString();
        }
    }
}
