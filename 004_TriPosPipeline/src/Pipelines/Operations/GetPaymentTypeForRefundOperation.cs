/*
 * Sets the payment type for a refund. The store-and-forward service decides first; when it returns
 * false, the card's single supported type decides. Credit-only cards become Credit without any
 * configuration check. Gift-only, debit-only and EBT-only cards each need their refund enabled in
 * the lane configuration. Cards that fit none of these cases go to the injected general payment
 * type operation, which works on the same data object.
 */
using System.Threading.Tasks;
using TriPos.Pipeline.Common;
using TriPos.Pipeline.Pipelines.Dto;
using TriPos.Pipeline.Services;
using TriPos.PinPads.Exceptions;
using TriPos.PinPads.Resources;
using TriPos.Shared.Common;
using TriPos.Shared.Exceptions;
using TriPos.Shared.Logging;
using TriPos.Shared.Resources;

namespace TriPos.Pipeline.Pipelines.Operations
{
    public class GetPaymentTypeForRefundOperation : Operation<IGetPaymentTypeForRefundDto>
    {
        private readonly IStoreAndForwardService _storeAndForwardService;
        private readonly IOperation<IGetPaymentTypeDto> _paymentTypeOperation;
        private const string ConfigurationSpecifiesThatDebitRefundIsSupported = "Refund cannot be used with debit only cards unless the configuration specifies that debit refund is supported.";
        private const string ConfigurationSpecifiesThatEbtRefundIsSupported = "Refund cannot be used with EBT only cards unless the configuration specifies that EBT refund is supported.";

        public GetPaymentTypeForRefundOperation(IStoreAndForwardService storeAndForwardService, IOperation<IGetPaymentTypeDto> paymentTypeOperation)
        {
            _storeAndForwardService = storeAndForwardService;
            _paymentTypeOperation = paymentTypeOperation;
        }

        public override async Task ExecuteAsync(IGetPaymentTypeForRefundDto data)
        {
            var paymentType = _storeAndForwardService.GetStorePaymentType(data);
            if (!paymentType)
            {
                // The order matters: a card is tested as credit-only, then gift-only, then
                // debit-only, then EBT-only, and the first match wins.
                if (data.IsCardCreditOnly)
                {
                    data.PaymentType = PaymentType.Credit;
                }
                else if (data.IsCardGiftOnly)
                {
                    if (data.IsCardGiftOnly && !data.Lane.Config.Transaction.IsGiftSupported)
                    {
                        Log.Error("Refund cannot be used with gift only cards unless the configuration specifies that gift refund is supported.", data);
                        throw new PinPadException(TransactionFlowStatus.InvalidCard, ErrorMessages.GiftCardNotAllowed);
                    }

                    data.PaymentType = PaymentType.Gift;
                }
                else if (data.IsCardDebitOnly)
                {
                    // This first check catches lanes that support debit but not debit refund. It
                    // throws without showing anything on the PIN pad.
                    if (data.Lane.Config.Transaction.IsDebitSupported && !data.Lane.Config.Transaction.IsDebitRefundSupported)
                    {
                        Log.Error(ConfigurationSpecifiesThatDebitRefundIsSupported, data);
                        throw new PinPadException(TransactionFlowStatus.InvalidCard, ConfigurationSpecifiesThatDebitRefundIsSupported);
                    }

                    // After the previous check, this condition can only be true when debit itself
                    // is not supported. Only that case shows the localized debit-not-supported
                    // message on the PIN pad, as a timed message, before throwing.
                    if (!data.Lane.Config.Transaction.IsDebitSupported || !data.Lane.Config.Transaction.IsDebitRefundSupported)
                    {
                        await PinPadHelper.DisplayTimedMessageAsync(new PinPadPromptMessagesLocalized(data.Lane.PinPad.CultureInfo).DebitNotSupported, false, data.Lane, 2000);
                        Log.Error("Card is debit only card but the configuration does not allow for debit transactions.", data);
                        throw new PinPadException(TransactionFlowStatus.InvalidCard, "Card is debit only card but the configuration does not allow for debit transactions.");
                    }

                    data.PaymentType = PaymentType.Debit;
                }
                else if (data.IsCardEbtOnly)
                {
                    // EBT refunds depend only on the refund flag. No general EBT support flag is
                    // checked here.
                    if (!data.Lane.Config.Transaction.IsEbtRefundSupported)
                    {
                        Log.Error(ConfigurationSpecifiesThatEbtRefundIsSupported, data);
                        throw new PinPadException(PinPadErrorCode.Error, ConfigurationSpecifiesThatEbtRefundIsSupported);
                    }

                    data.PaymentType = PaymentType.Ebt;
                }
                else
                {
                    // Cards that fit no single type, for example a card that can do both credit
                    // and debit, get their payment type from the general operation. That may
                    // include a prompt or other rules.
                    await _paymentTypeOperation.ExecuteAsync(data).ConfigureAwait(false);
                }
            }
        }
    }
}
