/*
 * Runs the Canadian contact EMV flow, changing two steps of the base EmvTransactionFlow. Before
 * the host call it may relabel a non-Interac debit as credit when no usable PIN was taken. After
 * the host responds it restores the PIN pad. Sale and Authorization then finish on the card, merge
 * the returned EMV tags, and combine the card's decision with the host's into an
 * OfflineProcessingResult, while other types just show a result and collect a signature. It ends
 * by asking for card removal unless an unattended lane processed offline.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TriPos.Hosts.Interfaces;
using TriPos.PinPads.Resources;
using TriPos.Pipeline.Common;
using TriPos.Pipeline.Pipelines.Dto;
using TriPos.Pipeline.Processes.Transactions.CustomFlows;
using TriPos.Pipeline.Processes.Transactions.CustomFlows.EmvSpecificLogic;
using TriPos.PinPads.Exceptions;
using TriPos.Shared.Common;
using TriPos.Shared.Exceptions;
using TriPos.Shared.Logging;
using TriPos.Shared.Messaging;
using TriPos.Shared.Utilities;

namespace TriPos.Pipeline.Processes.Transactions.Canada.CustomFlows
{
    internal class CadEmvFlow : EmvTransactionFlow
    {
        public CadEmvFlow(ILaneContext laneContext, IHost host, IEmvTransactionFlowDto transactionData, CardData cardData, IChannelMessagePublisher messagePublisher = null)
            : base(laneContext, host, transactionData, cardData, messagePublisher)
        {
            Log.Debug("Initializing the host hostTransactionRequest for CAD EMV", transactionData);
        }

        /// <summary>
        /// Only these types go through card finalization and the offline result check; all other
        /// types take the display-and-signature path.
        /// </summary>
        private static readonly TransactionType[] TransactionTypesThatRequirePostHostProcessing = { TransactionType.Sale, TransactionType.Authorization };

        /// <summary>
        /// Same rule as the contactless debit flow but without its AID prefix list. Interac AIDs
        /// and non-debit payments are left alone; otherwise debit becomes credit when no PIN CVM
        /// was performed or an offline PIN CVM has no CardPinData. CardData must be
        /// EncryptedContactIccCardData, or the cast throws.
        /// </summary>
        public override void PreHostProcessingCheckIfDebitShouldBeConvertedToCredit(CvmPerformed cvmPerformed)
        {
            // Don't do this check if the AID belongs to an Interac debit card.
            if (EmvUtility.IsInteracAid(((EncryptedContactIccCardData)CardData).ApplicationIdentifier))
            {
                return;
            }

            if (TransactionData.PaymentType == PaymentType.Debit)
            {
                if ((cvmPerformed & (CvmPerformed.OnlinePin | CvmPerformed.OfflinePin)) == 0 ||
                    ((cvmPerformed & CvmPerformed.OfflinePin) != 0 && TransactionData.CardPinData == null))
                {
                    Log.Info("Debit was either identified or selected as the payment type, but is being changed to credit because no PIN was entered.", TransactionData);
                    Log.Certification("Debit was either identified or selected as the payment type, but is being changed to credit because no PIN was entered.");
                    TransactionData.PaymentType = PaymentType.Credit;
                }
            }
        }

        public override async Task<OfflineProcessingResult> PostHostProcessingAsync(IHostResponse hostResponse)
        {
            Log.Debug("EMV post host processing", TransactionData);

            if (TransactionData == null)
            {
                throw new TransactionFlowException("EMV post host processing, transaction data is null", TransactionFlowStatus.FlowError);
            }

            if (hostResponse == null)
            {
                throw new TransactionFlowException("EMV post host processing, host response is null", TransactionFlowStatus.FlowError);
            }

            // Starts as Successful; later steps overwrite it with the card's offline result or
            // TechnicalFault.
            var returnValue = OfflineProcessingResult.Successful;

            // Makes sure LogMessages exists before a message is added on the non-finalizing path.
            if (hostResponse.LogMessages == null)
            {
                hostResponse.LogMessages = new List<string>();
            }

            if (TransactionTypesThatRequireProcessingThroughDevice.Contains(TransactionData.TransactionType))
            {
                // Restores and clears the PIN pad EMV state for types in
                // TransactionTypesThatRequireProcessingThroughDevice, using the host approval,
                // transaction type and entry mode.
                await LaneContext.PinPad.RestoreAndClearStateEmvFlow(hostResponse.IsApproved, TransactionData.TransactionType, TransactionData.EntryMode);
            }

            if (!TransactionTypesThatRequirePostHostProcessing.Contains(TransactionData.TransactionType))
            {
                var logMessage = $"Transaction type '{TransactionData.TransactionType}' does not require EMV post host processing.";
                Log.Info(logMessage, TransactionData);
                Log.Certification(logMessage);

                // Shows a prompt chosen from type and approval, then collects signature data;
                // returnValue stays Successful on this path.
                await PinPadHelper.DisplayTimedMessageAsync(GetPinPadPromptMessage(TransactionData.TransactionType, hostResponse.IsApproved), false, LaneContext, 1000).ConfigureAwait(false);

                hostResponse.LogMessages.Add(logMessage);

                await GetSignatureData(hostResponse).ConfigureAwait(false);
            }
            else
            {
                // Because returnValue is still Successful here, this reduces to a non-null
                // CustomFlow with a host decline. If the host status is also Success, the card is
                // not finalized, no signature is taken, and the method returns Successful without
                // reaching the token check or card removal.
                if (TransactionData.CustomFlow != null && (returnValue == OfflineProcessingResult.DeclinedOffline || !hostResponse.IsApproved) && returnValue != OfflineProcessingResult.ApprovedOffline)
                {
                    if (hostResponse.StatusCode == TransactionFlowStatus.Success)
                    {
                        TransactionData.SignatureData = null;
                        TransactionData.SignatureStatusCodeDto = SignatureStatusCodeDto.SignatureNotRequiredByTransactionType;

                        var messages = new PinPadPromptMessagesLocalized(LaneContext.PinPad.CultureInfo);
                        await PinPadHelper.DisplayTimedMessageAsync(hostResponse.IsApproved ? messages.Approved : messages.Declined, false, LaneContext, 1000).ConfigureAwait(false);

                        return returnValue;
                    }
                }

                FinalizedTransactionData finalizedData;
                try
                {
                    finalizedData = await FinishTransactionAsync(hostResponse).ConfigureAwait(false);
                    Log.Info($"TransactionUpdateRequired: {hostResponse.TransactionUpdateRequired}", TransactionData);
                }
                catch (Exception e)
                {
                    // Only PIN pad driver and PIN pad errors turn into TechnicalFault, after the
                    // finalize-exception handler runs; any other exception propagates.
                    if (e is PinPadDriverException || e is PinPadException)
                    {
                        await PostHostProcessingFinalizeExceptionAsync(hostResponse, e).ConfigureAwait(false);
                        return OfflineProcessingResult.TechnicalFault;
                    }

                    throw;
                }

                if (!IsOfflineTransaction)
                {
                    MergeEmvTags(finalizedData.Tags);
                }

                // The card's signature results replace the current ones only while a signature is
                // still required.
                if (TransactionData.SignatureStatusCodeDto.SignatureIsRequired())
                {
                    TransactionData.SignatureData = finalizedData.Signature;
                    TransactionData.SignatureStatusCodeDto = finalizedData.SignatureStatusCodeDto;
                }

                EmvCertificationTagsLogger.LogEmvTagsForCertification(CardData);

                if (finalizedData.Tags != null && finalizedData.Tags.Count > 0)
                {
                    // The card's decision is read from the returned tags. When the host declined,
                    // RejectOfflineApprovalAsync may override a card approval.
                    returnValue = EmvUtility.CheckOfflineResult(finalizedData.Tags);

                    if (!hostResponse.IsApproved)
                    {
                        returnValue = await RejectOfflineApprovalAsync(TransactionData, returnValue);
                    }

                    // Online transactions apply a card approval or decline to hostResponse, and
                    // any other result leaves it unchanged. Offline transactions always report
                    // Successful here.
                    if (!IsOfflineTransaction)
                    {
                        switch (returnValue)
                        {
                            case OfflineProcessingResult.ApprovedOffline:
                                PostHostProcessingCardApprove(hostResponse, finalizedData.Tags);
                                break;
                            case OfflineProcessingResult.DeclinedOffline:
                                PostHostProcessingCardDecline(hostResponse);
                                break;
                        }
                    }
                    else
                    {
                        returnValue = OfflineProcessingResult.Successful;
                    }
                }
                else
                {
                    // A card that returns no tags is treated as a technical fault.
                    PostHostProcessingMissingTags(hostResponse);
                    returnValue = OfflineProcessingResult.TechnicalFault;
                }

                // Any decline, by the card or the host, clears the signature requirement unless
                // the card approved offline; for example, a host decline with Successful or
                // DeclinedOffline sets SignatureNotRequiredByTransactionType.
                if ((returnValue == OfflineProcessingResult.DeclinedOffline || !hostResponse.IsApproved) && returnValue != OfflineProcessingResult.ApprovedOffline)
                {
                    TransactionData.SignatureStatusCodeDto = SignatureStatusCodeDto.SignatureNotRequiredByTransactionType;
                }
            }

            // A token provider with no token id is only logged; the result is unchanged.
            if (hostResponse.TokenProvider != null && hostResponse.TokenId == null)
            {
                Log.Error("Token could not be created.", TransactionData);
            }

            if (IsOfflineTransaction && LaneContext.Config.PinPad.IsUnattended)
            {
                return returnValue;
            }

            // Card removal receives true for online transactions and false for offline ones.
            await RemoveCardAsync(!IsOfflineTransaction).ConfigureAwait(false);

            return returnValue;
        }
    }
}
