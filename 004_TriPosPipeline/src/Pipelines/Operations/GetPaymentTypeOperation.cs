/*
 * Picks the payment type for a card transaction. Cards whose only type is blocked by entry mode,
 * PIN pad capability or lane configuration are rejected first. An ordered list of offerable types
 * is then built from card capability and config, and narrowed by the caller's allowed set when one
 * is given. The result is taken without prompting when one option remains, a chip or fallback
 * entry already set a type, or the device cannot prompt; otherwise the PIN pad asks. Failures
 * throw PinPadException with a status, sometimes after a 2-second pad message.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Threading.Tasks;
using TriPos.Pipeline.Common;
using TriPos.Pipeline.Pipelines.Dto;
using TriPos.PinPads.BeginningEvents;
using TriPos.PinPads.Exceptions;
using TriPos.PinPads.Resources;
using TriPos.PinPads.Test;
using TriPos.Shared.Common;
using TriPos.Shared.Models;
using TriPos.Shared.Resources;
using TriPos.Shared.Messaging;

namespace TriPos.Pipeline.Pipelines.Operations {
    public class GetPaymentTypeOperation : Operation<IGetPaymentTypeDto> {
        private readonly HostConnectionStatus _hostConnectionStatus;

        private const string PinPadDoesNotSupportPinEntry = "Card is debit only card that requires a PIN, but the PIN pad does not support PIN entry.";
        private const string ConfigurationDoesNotAllowForDebit = "Card is debit only card but the configuration does not allow for debit transactions.";
        private const string ConfigurationDoesNotAllowForEbt = "Card is Ebt only card but the configuration does not allow for Ebt transactions.";
        private const string CardHasNoAllowedPaymentTypes = "Card has no payment types allowed.";
        private const string CardHasMultiplePaymentTypesButDeviceDoesntSupport = "Device does not support payment type selection and card has multiple payment types.";

        public GetPaymentTypeOperation(HostConnectionStatus hostConnectionStatus) {
            _hostConnectionStatus = hostConnectionStatus;
        }

        public override async Task ExecuteAsync(IGetPaymentTypeDto data) {
            // Only the card sale DTO carries AllowedPaymentTypes; for any other DTO the cast
            // yields null and no caller restriction applies.
            var cardSaleTransactionPipelineDto = data as CardSaleTransactionPipelineDto;
            bool allowedPaymentsExist = false;
            if (cardSaleTransactionPipelineDto != null &&
                cardSaleTransactionPipelineDto.AllowedPaymentTypes != null) {
                // A present list counts even when empty; in that case every offerable type is
                // later removed and the empty-list error path is taken.
                allowedPaymentsExist = true;
                if (cardSaleTransactionPipelineDto.AllowedPaymentTypes.Contains(PaymentType.Debit)) {
                    // AllowDebit is only raised here, never cleared, so a list without Debit
                    // leaves whatever the DTO already held.
                    data.AllowDebit = true;
                }
            }

            if (data.EntryMode == TransactionDataEntryModeDto.Keyed && data.IsCardDebitOnly) {
                throw new PinPadException(TransactionFlowStatus.TransactionCancelled, ErrorMessages.DebitNotAllowed);
            }

            // Chip entry is exempt from the PIN pad check, but keyed debit-only cards never reach
            // it because they were cancelled just above.
            if (data.EntryMode != TransactionDataEntryModeDto.ContactIcc && data.IsCardDebitOnly) {
                if (!data.Lane.PinPad.CanDoPinEntry) {
                    throw new PinPadException(TransactionFlowStatus.TransactionCancelled, PinPadDoesNotSupportPinEntry);
                }
            }

            // Check for debit only card.
            if (data.IsCardDebitOnly && !data.AllowDebit && !allowedPaymentsExist) {
                // This cancel is skipped whenever the caller supplied an allowed list. In that
                // case a debit-only card whose list lacks Debit instead ends with an empty option
                // list and UnsupportedPaymentType.
                await PinPadHelper.DisplayTimedMessageAsync(new PinPadPromptMessagesLocalized(data.Lane.PinPad.CultureInfo).DebitNotSupported, false, data.Lane, 2000);
                throw new PinPadException(TransactionFlowStatus.TransactionCancelled, ConfigurationDoesNotAllowForDebit);
            }

            if (data.IsCardGiftOnly && !data.Lane.Config.Transaction.IsGiftSupported) {
                throw new PinPadException(TransactionFlowStatus.TransactionCancelled, ErrorMessages.GiftCardNotAllowed);
            }

            if (data.IsCardEbtOnly) {
                // An EBT-only card needs food stamp or cash benefit enabled or an EbtType already
                // set; only when none holds does it cancel.
                if (!data.Lane.Config.Transaction.IsEbtFoodStampSupported &&
                    !data.Lane.Config.Transaction.IsEbtCashBenefitSupported &&
                    data.EbtType == null) {
                    throw new PinPadException(TransactionFlowStatus.TransactionCancelled, ConfigurationDoesNotAllowForEbt);
                }
            }

            if (data is ICashbackCapableDto cashbackCapableDto) {
                // All four conditions must hold. For example, a 20.00 cashback on a debit-capable
                // card with debit and cashback allowed returns Debit at once, before the option
                // list or caller filter is built.
                if (cashbackCapableDto.RequestedCashbackAmount > 0 &&
                    data.IsCardDebitCapable &&
                    data.AllowDebit &&
                    data.Lane.Config.Transaction.IsCashbackAllowed) {
                    data.PaymentType = PaymentType.Debit;
                    return;
                }
            }

            // OrderedDictionary keeps insertion order (Credit, Debit, Gift, Ebt). That order is
            // what the prompt shows, what the single-option case reads and what the null pad index
            // is counted against.
            var paymentTypes = new OrderedDictionary();
            var cultureMessages = new PinPadPromptMessagesLocalized(data.Lane.PinPad.CultureInfo);
            // We will only allow certain payment type options based on the config setting, card capability, and transaction type.
            if (data.IsCardCreditCapable) {
                paymentTypes.Add(PaymentType.Credit, cultureMessages.Credit);
            }

            // Keyed entry normally excludes debit, but an EBT-capable keyed card can still be
            // offered debit if the other debit conditions hold.
            if (data.EntryMode != TransactionDataEntryModeDto.Keyed || data.IsCardEbtCapable) {
                if (data.IsCardDebitCapable && data.AllowDebit && !ExcludeDebitFromPaymentTypePromptForDebitRefundNotSupported(data) && data.Lane.PinPad.CanDoPinEntry) {
                    paymentTypes.Add(PaymentType.Debit, cultureMessages.Debit);
                }
            }

            if (data.IsCardGiftCapable && data.Lane.Config.Transaction.IsGiftSupported) {
                paymentTypes.Add(PaymentType.Gift, cultureMessages.Gift);
            }

            // As in the EBT-only check above, any one EBT setting or a preset EbtType is enough
            // to offer EBT here.
            if (data.IsCardEbtCapable &&
                (data.Lane.Config.Transaction.IsEbtFoodStampSupported || data.Lane.Config.Transaction.IsEbtCashBenefitSupported || data.EbtType != null) &&
                !ExcludeEbtFromPaymentTypePromptForEbtRefundNotSupported(data)) {
                paymentTypes.Add(PaymentType.Ebt, cultureMessages.Ebt);
            }

            if (cardSaleTransactionPipelineDto != null && cardSaleTransactionPipelineDto.AllowedPaymentTypes != null) {
                allowedPaymentsExist = true;
                if (paymentTypes.Count > 0) {
                    // Keys are copied into a list first, because removing entries while
                    // enumerating the dictionary's own key collection would throw.
                    foreach (var paymentType in paymentTypes.Keys.OfType<PaymentType>().ToList()) {
                        if (!cardSaleTransactionPipelineDto.AllowedPaymentTypes.Contains(paymentType)) {
                            paymentTypes.Remove(paymentType);
                        }
                    }
                }
            }
            // The two empty cases differ. With a caller list, the customer sees a 2-second
            // unsupported message and the exception carries the configuration text; without one,
            // no pad message is shown.
            if (paymentTypes.Count == 0 && allowedPaymentsExist) {
                await PinPadHelper.DisplayTimedMessageAsync(cultureMessages.UnSupportedPaymentType, false, data.Lane, 2000);
                throw new PinPadException(TransactionFlowStatus.UnsupportedPaymentType, ExceptionMessages.ConfigurationNotAllowsPaymentTypes);
            } else if (paymentTypes.Count == 0) {
                throw new PinPadException(TransactionFlowStatus.UnsupportedPaymentType, CardHasNoAllowedPaymentTypes);
            }

            // If the entry mode was quick chip or fallback and a payment type is already set, keep it without prompting.
            if (data.EntryMode == TransactionDataEntryModeDto.ContactIcc || data.EntryMode == TransactionDataEntryModeDto.MagStripeFallback) {
                // A preset type is returned without being checked against the options just built.
                if (data.PaymentType != PaymentType.None) {
                    return;
                }
            }

            PaymentType paymentTypeResult;
            // If only one payment type is available, set the flag without prompting.
            if (paymentTypes.Count == 1) {
                paymentTypeResult = paymentTypes.Keys.Cast<PaymentType>().ElementAt(0);
            } else if (!data.Lane.PinPad.CanDoPaymentTypeSelection) {
                // If the reader does not support selection, then we need to do some checks to see if we can default to one option.
                if (!data.IsCardCreditCapable) {
                    // A device that cannot prompt can only default to Credit, so a card that is
                    // not credit capable cannot continue.
                    throw new PinPadException(PinPadErrorCode.Error, CardHasMultiplePaymentTypesButDeviceDoesntSupport);
                }

                paymentTypeResult = PaymentType.Credit;
            } else {
                var paymentTypeSelectionBeginningEventArgs = new GetPaymentTypeSelectionBeginningEventArgs(BeginningEventAction.Add) {
                    PaymentTypes = paymentTypes,
                    Prompt = cultureMessages.SelectCardType
                };

                // A null pad is given the position of its preset PaymentType in prompt order. For
                // example, with options Credit, Debit, Ebt and a preset of Debit, the loop breaks
                // with index 1.
                if (data.Lane.PinPad is BaseNullPinPad baseNullPinPad) {
                    var nullPinPadGetPaymentTypeSelectionBeginningEventArgs = new NullPinPadGetPaymentTypeSelectionBeginningEventArgs();
                    int index = 0;
                    foreach (var paymentType in paymentTypeSelectionBeginningEventArgs.PaymentTypes.Keys.OfType<PaymentType>()) {
                        if (paymentType == baseNullPinPad.PaymentType) {
                            break;
                        }

                        ++index;
                    }

                    nullPinPadGetPaymentTypeSelectionBeginningEventArgs.SelectedPaymentTypeIndex = index;
                    paymentTypeSelectionBeginningEventArgs.NullPinPadGetPaymentTypeSelectionBeginningEventArgs =
                        nullPinPadGetPaymentTypeSelectionBeginningEventArgs;
                }

                paymentTypeResult = await data.Lane.PinPad.GetPaymentTypeSelectionAsync(paymentTypeSelectionBeginningEventArgs).ConfigureAwait(false);
            }

            data.PaymentType = paymentTypeResult;
        }

        internal bool ExcludeDebitFromPaymentTypePromptForDebitRefundNotSupported(IGetPaymentTypeDto data) {
            // Debit refunds need IsDebitRefundSupported; sales are never excluded here.
            return data.TransactionType == TransactionType.Refund &&
                   !data.Lane.Config.Transaction.IsDebitRefundSupported;
        }

        internal bool ExcludeEbtFromPaymentTypePromptForEbtRefundNotSupported(IGetPaymentTypeDto data) {
            if (data.TransactionType == TransactionType.Refund) {
                if (data.Lane.Config.Transaction.IsEbtRefundSupported) {
                    // On a refund with EBT refunds enabled, EBT is excluded only when food stamp
                    // is unsupported and no EbtType is set. For example, food stamp off and
                    // EbtType null gives true, so EBT is dropped.
                    return !data.Lane.Config.Transaction.IsEbtFoodStampSupported && data.EbtType == null;
                }

                // A refund with EBT refunds disabled always excludes EBT.
                return true;
            }

            return false;
        }
    }
}
