/*
 * Decides whether a credit surcharge on a sale stays on the transaction, and confirms it with the
 * customer on the pin pad when it does. The surcharge is zeroed for anything other than a positive
 * surcharge on a SalesCredit payment, and for cards that are not treated as eligible credit cards.
 * Eligibility comes from the card's BIN flags when a BIN entry exists, and otherwise from a BIN
 * query to the host. BindTransactionandCardData must run before the eligibility check, because the
 * check and the query read the fields it fills. A refused confirmation throws a cancellation
 * PinPadException.
 */
using System.Threading.Tasks;
using TriPos.Hosts.Interfaces;
using TriPos.PinPads.Exceptions;
using TriPos.PinPads.Resources;
using TriPos.Shared.Common;
using TriPos.Shared.Extensions;
using TriPos.Shared.Logging;
using TriPos.Shared.Models;
using TriPos.Shared.Resources;
using TriPos.Pipeline.Common;
using TriPos.Pipeline.Pipelines.Dto;
using TriPos.Pipeline.Processes.Transactions;
using TriPos.Pipeline.Processes.Transactions.BinLookup;

namespace TriPos.Pipeline.Pipelines.Operations
{
    /// <summary>
    /// Process ConfimCreditSurchargeAmount operation.
    /// </summary>
    public class ConfirmCreditSurchargeAmountOperation : ConfirmAmountOperation<IConfirmCreditSurchargeAmountDto>
    {
        /// <summary>
        /// Message for a refused surcharge, used both in the debug log and in the cancellation
        /// exception.
        /// </summary>
        private const string CreditSurchargeNotConfirmed = "The credit surcharge was not confirmed.";
        private const string TransactionIsBeingCancelled = "Transaction is being cancelled. ";

        /// <summary>
        /// Host obtained once at construction and used only for the BIN query.
        /// </summary>
        private readonly IHost _host;
        /// <summary>
        /// These three fields are filled per call by BindTransactionandCardData and read by
        /// IsCreditSurchargeCapable and the BIN query. IsCreditSurchargeCapable requires the credit
        /// flag and rejects a card that carries any of the listed debit, prepaid, commercial, gift,
        /// fleet or similar flags.
        /// </summary>
        private ITransactionData _transactionData;
        private CardData _cardData;
        private TestModeDto _testMode;

        /// <summary>
        /// Checks if the card is credit surcharge allowed.
        /// </summary>

        private bool IsCreditSurchargeCapable =>
            _transactionData.BinFlags.HasFlag(BinFlag.CreditCard)
            && !_transactionData.BinFlags.HasFlag(BinFlag.CheckCard)
            && !_transactionData.BinFlags.HasFlag(BinFlag.CommercialCard)
            && !_transactionData.BinFlags.HasFlag(BinFlag.DebitCard)
            && !_transactionData.BinFlags.HasFlag(BinFlag.Ebt)
            && !_transactionData.BinFlags.HasFlag(BinFlag.FleetCard)
            && !_transactionData.BinFlags.HasFlag(BinFlag.GiftCard)
            && !_transactionData.BinFlags.HasFlag(BinFlag.HsaFsaAccount)
            && !_transactionData.BinFlags.HasFlag(BinFlag.InternationalBin)
            && !_transactionData.BinFlags.HasFlag(BinFlag.PinlessBillPay)
            && !_transactionData.BinFlags.HasFlag(BinFlag.PrepaidCard)
            && !_transactionData.BinFlags.HasFlag(BinFlag.WicBin);
        /// <summary>
        /// Initializes a new instance of the <see cref="ConfirmCreditSurchargeAmountOperation"/> class.
        /// </summary>
        /// <param name="hostFactory">Host Factory.</param>
        public ConfirmCreditSurchargeAmountOperation(IHostFactory hostFactory)
        {
            // The host is requested with a null argument.
            _host = hostFactory.GetHost(null);
        }

       
        /// <summary>
        /// Process operations confirming the credit surcharge.
        /// </summary>
        /// <param name="data">Confirm Credit Surcharge object.</param>
        /// <returns>Task.</returns>
        public override Task ExecuteAsync(IConfirmCreditSurchargeAmountDto data)
        {
            Log.Debug(LogMessages.ConfirmAmounts, data);
            return ConfirmCreditSurchargeAmountAsync(data);
        }

        /// <summary>
        /// Decides the surcharge in three ways: prompt directly when the BIN flags qualify, ask the
        /// host when the flags are missing or show the card can do credit, and otherwise zero the
        /// surcharge.
        /// </summary>
        internal async Task ConfirmCreditSurchargeAmountAsync(IConfirmCreditSurchargeAmountDto data)
        {
            // When the pin pad cannot do confirmations, the method returns and leaves the
            // surcharge amount as it is.
            if (!PinPadCanDoConfirmations(data))
            {
                return;
            }
            // A zero or negative surcharge is normalised to 0, and so is a surcharge on any
            // payment type other than SalesCredit. For example, 2.50 on a debit sale becomes 0.
            if (data.CreditSurchargeAmount <= 0 || (data.PaymentType != PaymentType.SalesCredit))
            {
                data.CreditSurchargeAmount = 0;
                return;
            }
            // Caches the transaction view, card data and test mode from the DTO, which is expected
            // to implement those interfaces as well.
            BindTransactionandCardData(data);

            if (data.Lane.Config.Application.EnhancedLaneStatus)
            {
                data.Lane.LaneStatus = LaneStatus.PromptingToConfirmCreditSurchargeAmount;
            }

            // When a BIN entry exists and its flags qualify, no host query is made. The prompt is
            // shown only if the pin pad or transaction configuration turns on the confirmation
            // screen. Otherwise the surcharge stays applied without a prompt.
            if (_transactionData.HasBinEntry && IsCreditSurchargeCapable)
            {
                if (data.Lane.Config.PinPad.IsConfirmCreditSurchargeScreenDisplayed || data.Lane.Config.Transaction.IsConfirmCreditSurchargeScreenDisplayed)
                {
                    await ConfirmAmountOnPinPadAsync(data).ConfigureAwait(false);
                }
            }
            else if (!_transactionData.HasBinEntry || _transactionData.IsCardCreditCapable)
            {
                // Each credential comes from the transaction's own credentials, falling back to
                // the lane's host configuration when that value is null.
                var queryRequest = new BinQueryRequestDto
                {
                    RequestId = data.RequestId,
                    AcceptorId = _transactionData.Credentials.AcceptorId ?? data.Lane.Config.Host.AcceptorId,
                    AccountId = _transactionData.Credentials.AccountId ?? data.Lane.Config.Host.AccountId,
                    AccountToken = _transactionData.Credentials.AccountToken ?? data.Lane.Config.Host.AccountToken,
                    ApplicationId = _transactionData.ApplicationSection.ApplicationId,
                    ApplicationName = _transactionData.ApplicationSection.ApplicationName,
                    ApplicationVersion = _transactionData.ApplicationSection.ApplicationVersion,
                    AuthorizationSignature = string.Empty,
                    LaneId = data.Lane.Config.LaneId,
                    ReturnLogs = true,
                    TerminalId = _transactionData.Credentials.TerminalId ?? data.Lane.Config.Host.TerminalId,
                    TestMode = _testMode
                };
                
                var queryResponse = await _host.ProcessBinQueryAsync(queryRequest, _cardData).ConfigureAwait(false);

                // This branch is reached with a BIN entry only when IsCreditSurchargeCapable is
                // false, so in that case the surcharge is always zeroed. Only a card with no BIN
                // entry can keep its surcharge based on the host's Credit answer.
                if ((queryResponse != null) && queryResponse.Credit && (!_transactionData.HasBinEntry || IsCreditSurchargeCapable))
                {
                    if (data.Lane.Config.PinPad.IsConfirmCreditSurchargeScreenDisplayed || data.Lane.Config.Transaction.IsConfirmCreditSurchargeScreenDisplayed)
                    {
                        await ConfirmAmountOnPinPadAsync(data).ConfigureAwait(false);
                    }
                }
                else
                {
                    // The surcharge is zeroed on a null response, on a non-credit card, or on a
                    // card with a BIN entry that does not qualify.
                    data.CreditSurchargeAmount = 0;
                }
            }
            else
            {
                // Reached when the card has a BIN entry, does not qualify, and is not credit
                // capable.
                data.CreditSurchargeAmount = 0;
            }
        }

        internal void BindTransactionandCardData(IConfirmCreditSurchargeAmountDto data)
        {
            _transactionData = data as ITransactionData;
            Log.Debug($"Reading the IConfirmCreditSurchargeAmountDto and converting to ITransactionData : {_transactionData}");
            _cardData = (data as IObtainCardDataDto).CardData;
            Log.Debug($"Reading the IConfirmCreditSurchargeAmountDto and converting to IObtainCardDataDto : {_cardData}");
            _testMode = (data as IHostDataDto).CurrentEnvironment;
            Log.Debug($"Reading the IConfirmCreditSurchargeAmountDto and converting to IHostDataDto: {_testMode}");
        }

        /// <summary>
        /// Shows the localized surcharge prompt with the amount. Acceptance only logs and keeps the
        /// amount. Refusal throws, which ends this operation with a Cancelled error.
        /// </summary>
        private async Task ConfirmAmountOnPinPadAsync(IConfirmCreditSurchargeAmountDto data)
        {
            Log.Debug($"There is a credit surcharge : {data.CreditSurchargeAmount}", data);
            var localizedPossPromptMessages = new PinPadPromptMessagesLocalized(data.Lane.PinPad.CultureInfo);
            var amountConfirmPrompt = localizedPossPromptMessages.ConfirmCreditSurchargeAmount;
            if (await PinPadHelper.ConfirmAmountOnPinPadAsync(data.CreditSurchargeAmount, amountConfirmPrompt, data.Lane).ConfigureAwait(false))
            {
                Log.Debug("Adding credit surcharge amount to the running total.", data);
            }
            else
            {
                Log.Debug($"{TransactionIsBeingCancelled}{CreditSurchargeNotConfirmed}", data);
                throw new PinPadException(PinPadErrorCode.Cancelled, CreditSurchargeNotConfirmed);
            }
        }
    }
}
