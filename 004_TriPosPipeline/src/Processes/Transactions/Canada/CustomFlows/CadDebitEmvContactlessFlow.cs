/*
 * Adjusts the contactless EMV flow for Canadian debit. After host processing it reports an offline
 * approval without any further card work. Before host processing it may relabel a non-Interac
 * debit as credit when no usable PIN went with the transaction.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using TriPos.Hosts.Interfaces;
using TriPos.Pipeline.Common;
using TriPos.Pipeline.Pipelines.Dto;
using TriPos.Pipeline.Processes.Transactions.CustomFlows;
using TriPos.Shared.Common;
using TriPos.Shared.Exceptions;
using TriPos.Shared.Logging;
using TriPos.Shared.Messaging;
using TriPos.Shared.Utilities;

namespace TriPos.Pipeline.Processes.Transactions.Canada.CustomFlows
{
    internal class CadDebitEmvContactlessFlow : EmvContactlessTransactionFlow
    {
        public CadDebitEmvContactlessFlow(
            ILaneContext laneContext,
            IHost host,
            IEmvTransactionFlowDto transactionData,
            CardData cardData,
            IChannelMessagePublisher messagePublisher = null)
            : base(laneContext, host, transactionData, cardData, messagePublisher)
        {
            Log.Debug("Initializing the flow for CAD Debit Contactless EMV", transactionData);
        }

        /// <summary>
        /// Returns ApprovedOffline at once, without reading the card or looking at hostResponse.
        /// </summary>
        public override Task<OfflineProcessingResult> PostHostProcessingPreReadAsync(IHostResponse hostResponse)
        {
            return Task.FromResult(OfflineProcessingResult.ApprovedOffline);
        }

        /// <summary>
        /// Interac AIDs and non-debit payments leave PaymentType unchanged. CardData must be
        /// EncryptedContactlessIccCardData, or the cast throws InvalidCastException.
        /// </summary>
        public override void PreHostProcessingCheckIfDebitShouldBeConvertedToCredit(CvmPerformed cvmPerformed)
        {
            // For AIDs starting with any of these prefixes, debit becomes credit even when a PIN
            // CVM was performed.
            string[] debitAidsThatCantTakePins = { "A0000000043060" };
            var contactLessCardData = (EncryptedContactlessIccCardData)CardData;

            // Don't do this check if the AID belongs to an Interac debit card.
            if (EmvUtility.IsInteracAid(contactLessCardData.ApplicationIdentifier))
            {
                return;
            }

            if (TransactionData.PaymentType == PaymentType.Debit)
            {
                // Any one condition converts the payment: no PIN CVM bit set (for example,
                // signature only), an offline PIN CVM with no CardPinData captured, or an AID
                // starting with a listed prefix.
                if ((cvmPerformed & (CvmPerformed.OnlinePin | CvmPerformed.OfflinePin)) == 0 ||
                    ((cvmPerformed & CvmPerformed.OfflinePin) != 0 && TransactionData.CardPinData == null) ||
                    debitAidsThatCantTakePins.Any(contactLessCardData.ApplicationIdentifier.StartsWith))
                {
                    Log.Info("Debit was either identified or selected as the payment type, but is being changed to credit because no PIN was entered.", TransactionData);
                    Log.Certification("Debit was either identified or selected as the payment type, but is being changed to credit because no PIN was entered.");
                    TransactionData.PaymentType = PaymentType.Credit;
                }
            }
        }
    }
}
