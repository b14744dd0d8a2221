/*
 * Runs the customer-facing part of a Canadian debit sale read from the magnetic stripe, built on
 * MsrTransactionFlow. Both interaction entry points apply the same gate and then the same two
 * steps: an optional cashback confirmation, then PIN capture. The PIN result is written onto the
 * shared transaction data that the base flow carries.
 */
using System.Threading.Tasks;
using TriPos.Hosts.Interfaces;
using TriPos.Pipeline.Common;
using TriPos.Pipeline.Pipelines.Dto;
using TriPos.Pipeline.Processes.Transactions.CustomFlows;
using TriPos.PinPads.Exceptions;
using TriPos.Shared.Common;
using TriPos.Shared.Logging;
using TriPos.Shared.Models;
using TriPos.Shared.Resources;

namespace TriPos.Pipeline.Processes.Transactions.Canada.CustomFlows
{
    internal class CadDebitFlow : MsrTransactionFlow
    {
        /// <summary>
        /// Alias over the base class's TransactionData, so every read and write here lands on the
        /// same object the rest of the flow uses.
        /// </summary>
        private ITransactionFlowDto _transactionData => TransactionData;

        public CadDebitFlow(ILaneContext laneContext, IHost host, ITransactionFlowDto transactionData, CardData cardData)
            : base(laneContext, host, transactionData, cardData)
        {
            Log.Debug("Initializing the host hostTransactionRequest for CAD Debit", transactionData);
        }

        public override async Task UserInteractAsync()
        {
            Log.Debug("Initiating user interaction for CAD Debit", _transactionData);
            // Prompt for pinpad, do cashback, ask for pin

            if (_transactionData.EntryMode == TransactionDataEntryModeDto.ContactIcc || CardData == null || !CardData.HasNonEmvTrack2Data())
            {
                // Debit is refused when the card was read by chip contact, when no card data
                // exists, or when it lacks non-EMV track 2 data, and the flow stops with
                // FlowVectorError before any prompt.
                throw new PinPadException(TransactionFlowStatus.FlowVectorError, ErrorMessages.DebitNotAllowed);
            }

            await ConfirmCashbackAmountAsync();
            _transactionData.CardPinData = await GetDebitPinAsync();
        }

        /// <summary>
        /// Same gate and steps as UserInteractAsync; the only difference is ConfigureAwait(false),
        /// so continuations need not resume on the caller's context.
        /// </summary>
        public override async Task StandardUserInteractAsync()
        {
            Log.Debug("Initiating Standard user interaction for CAD Debit", _transactionData);
            if (_transactionData.EntryMode == TransactionDataEntryModeDto.ContactIcc || CardData == null || !CardData.HasNonEmvTrack2Data())
            {
                throw new PinPadException(TransactionFlowStatus.FlowVectorError, ErrorMessages.DebitNotAllowed);
            }

            await ConfirmCashbackAmountAsync().ConfigureAwait(false);
            _transactionData.CardPinData = await GetDebitPinAsync().ConfigureAwait(false);
        }

        private async Task ConfirmCashbackAmountAsync()
        {
            // A card not being run as debit returns early and leaves CashbackAmount as it was,
            // unlike the branch below, which zeroes it.
            if (!_transactionData.IsTransactionDebit)
            {
                Log.Debug("Only debit cards being run as debit transactions can do cashback.", _transactionData);
                return;
            }

            if (!_transactionData.IsCashbackAllowed || _transactionData.TransactionType == TransactionType.PreAuth)
            {
                // Cashback disabled in configuration, or a PreAuth, forces the amount to 0 so no
                // earlier value is kept.
                _transactionData.CashbackAmount = 0;
                Log.Debug("Configuration does not support cashback.", _transactionData);
                return;
            }

            Log.Debug("Getting cashback amount.", _transactionData);
            await CheckCashback(_transactionData, true);
        }
    }
}
