/*
 * Obtains a PIN from the customer during quick chip processing and settles on debit for cashback.
 * When quick chip is off, nothing happens. A PIN is requested when cashback requires one, or when
 * a debit or refund was entered by chip. After a PIN step, a cashback request on a card that is
 * not a refund can switch the payment to SalesDebit. GetPinAsync records whatever PIN it obtains
 * and marks the signature status as present.
 */
using System.Linq;
using System.Threading.Tasks;
using TriPos.PinPads.BeginningEvents;
using TriPos.PinPads.Resources;
using TriPos.Pipeline.Common;
using TriPos.Pipeline.Pipelines.Dto;
using TriPos.Shared.Common;
using TriPos.Shared.Extensions;
using TriPos.Shared.Models;
using TriPos.Shared.Utilities;

namespace TriPos.Pipeline.Pipelines.Operations
{
    /// <summary>
    /// Process standard get Pin operation.
    /// </summary>
    public class StandardPinOperation : Operation<IStandardPinDto>
    {
        /// <summary>
        /// List of transaction data entry modes that will be validated for a pin.
        /// </summary>
        private static readonly TransactionDataEntryModeDto[] TransactionEntryModeThatRequirePin = { TransactionDataEntryModeDto.ContactIcc, TransactionDataEntryModeDto.ContactlessIcc };

        /// <summary>
        /// Process operation asynchronously.
        /// </summary>
        /// <param name="data">Standard pin data transfer object.</param>
        /// <returns>Task.</returns>
        public override async Task ExecuteAsync(IStandardPinDto data)
        {
            // In the cloud, the quick chip flag comes from the store configuration. Otherwise it
            // comes from the lane's application configuration.
            var isQuickChipEnabled = EnvironmentUtility.IsCloud() ? System.Convert.ToBoolean(data.CustomFlow.LaneContext.StoreConfiguration.QuickChipEnabled) : data.Lane.Config.Application.QuickChip;

            if (!isQuickChipEnabled)
            {
                return;
            }

            // Either condition leads to the PIN step. For example, a chip-read refund or debit
            // always qualifies, and so does a sale with cashback when the CVM check demands a PIN.
            if (CheckIfCashBackRequiresPinAsync(data) ||
                ((data.PaymentType == PaymentType.SalesDebit || data.PaymentType == PaymentType.Refund)
                && TransactionEntryModeThatRequirePin.Contains(data.EntryMode)))
            {
                // An existing PIN is reused, so the customer is not prompted twice.
                if (data.CardPinData == null)
                {
                    await GetPinAsync(data).ConfigureAwait(false);
                }

                if (data is ICashbackCapableDto dataAsCashback)
                {
                    if (dataAsCashback.RequestedCashbackAmount > 0 || dataAsCashback.CashbackAmount > 0)
                    {
                        // The conditional operator binds looser than the && operators. When the
                        // lane's quick chip data reports QuickChip, only its IsCardDebitCapable
                        // decides. Otherwise the DTO's debit capability, AllowDebit and the lane's
                        // cashback permission must all hold.
                        if (data.PaymentType != PaymentType.Refund
                            && (data.Lane.QuickChipData.QuickChip ? data.Lane.QuickChipData.IsCardDebitCapable : data.IsCardDebitCapable
                            && data.AllowDebit
                            && data.Lane.Config.Transaction.IsCashbackAllowed))
                        {
                            data.PaymentType = PaymentType.SalesDebit;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Get Pin Entry.
        /// </summary>
        /// <param name="data">Standard Pin data transfer object.</param>
        /// <returns>Card Pin Data object.</returns>
        internal async Task<PinData> GetPinAsync(IStandardPinDto data)
        {
            PinData cardPinData = null;

            // A blank account number is first filled by parsing the card data, so the PIN prompt
            // can carry it.
            if (string.IsNullOrWhiteSpace(data.AccountNumber))
            {
                new ProcessCardDataOperation().ParseCardData(data as IProcessCardDataDto);
            }

            // Quick credit never prompts for a PIN, and neither does a disconnected or
            // non-interactive pin pad. In those cases null is stored.
            if (data.TransactionType != TransactionType.QuickCredit)
            {
                if (data.CustomFlow.LaneContext.PinPad.IsConnected && data.Lane.Config.PinPad.IsInteractiveMode)
                {
                    var localizedPossPromptMessages = new PinPadPromptMessagesLocalized(data.CustomFlow.LaneContext.PinPad.CultureInfo);

                    var eventArgs = new GetPinEntryBeginningEventArgs(BeginningEventAction.Execute)
                    {
                        Prompt = localizedPossPromptMessages.EnterPin,
                        AccountNumber = data.AccountNumber
                    };

                    cardPinData = await data.CustomFlow.LaneContext.PinPad.GetPinEntryAsync(eventArgs);
                }
            }

            data.CardPinData = cardPinData;
            // The signature status is set to present even when no PIN was collected.
            data.SignatureStatusCodeDto = SignatureStatusCodeDto.SignaturePresent;

            return cardPinData;
        }

        internal bool CheckIfCashBackRequiresPinAsync(IStandardPinDto data)
        {
            // Without cashback, no PIN is required by this check.
            if (data.CashbackAmount > 0)
            {
                // Tags stay null for entry modes that are neither contact nor contactless chip.
                TlvCollection tags = null;
                if (data.CardData.EntryMode == TransactionDataEntryModeDto.ContactIcc)
                {
                    tags = (data.CardData as ContactIccCardData).Tags;
                }
                else if (data.CardData.EntryMode == TransactionDataEntryModeDto.ContactlessIcc)
                {
                    tags = (data.CardData as ContactlessIccCardData).Tags;
                }

                var cvmPerformed = EmvUtility.GetCvmPerformed(tags, out _);

                // Evaluates as offline PIN, or online PIN together with existing PIN data. Either
                // case means no further PIN is needed. For example, cashback with a signature CVM
                // returns true.
                return !(cvmPerformed == CvmPerformed.OfflinePin
                    || cvmPerformed == CvmPerformed.OnlinePin && data.CardPinData != null);
            }

            return false;
        }
    }
}
