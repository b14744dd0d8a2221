/*
 * Runs the chip work before a transaction goes to the host: the card gets the amounts and the tags
 * it must return. Its first decision either stops the transaction with a locally built host
 * response or lets it go online. PreHostProcessingAsync and StandardPreHostProcessingAsync take
 * the same steps, and a null return means go on to the host. Both set the cvmPerformed field and
 * the signature status that the post-host phase reads. The card's tags must be merged before the
 * CVM and signature status are worked out from them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TriPos.Hosts;
using TriPos.Hosts.Interfaces;
using TriPos.Pipeline.Common;
using TriPos.Pipeline.Processes.Transactions.CustomFlows.EmvSpecificLogic;
using TriPos.PinPads.BeginningEvents;
using TriPos.PinPads.Resources;
using TriPos.Shared.Common;
using TriPos.Shared.Exceptions;
using TriPos.Shared.Logging;
using TriPos.Shared.Models;
using TriPos.Shared.Utilities;

namespace TriPos.Pipeline.Processes.Transactions.CustomFlows
{
    /// <summary>
    /// An EMV flow for any type of transaction
    /// </summary>
    internal abstract partial class EmvTransactionFlow
    {
        /// <inheritdoc />
        public override async Task<IHostResponse> PreHostProcessingAsync()
        {
            Log.Debug("Initiating user interaction for EMV");

            if (TransactionData == null)
            {
                throw new TransactionFlowException("EMV pre host processing, transaction data is null", TransactionFlowStatus.FailedDeviceToHostConnection);
            }

            // A disconnected pad fails with FailedDeviceConnection before any command is sent to
            // it.
            if (!LaneContext.PinPad.IsConnected)
            {
                throw new TransactionFlowException("EMV pre host processing, PIN pad is not connected", TransactionFlowStatus.FailedDeviceConnection);
            }

            // Types outside the pre-host set only read tags from the card and set the CVM and
            // signature status. Null is returned so the host request still goes out.
            if (!TransactionTypesThatRequirePreHostProcessing.Contains(TransactionData.TransactionType))
            {
                string msg = string.Format("Transaction type '{0}' does not require EMV pre host processing.", TransactionData.TransactionType);
                Log.Info(msg, TransactionData);
                Log.Certification(msg);
                
                if (TransactionData.TransactionType != TransactionType.AVSOnly) // only request required tags on pre auth, avs-only does not request any for certification.
                {
                    // The tags come from GetRequiredEmvTagsAsync with the host's list and are
                    // merged into the card data before the CVM is read below.
                    await GetRequiredEmvTagsAsync().ConfigureAwait(false);
                }

                IQuickChipData quickChipData = TransactionData.CustomFlow?.LaneContext.QuickChipData;
                // Stand-alone QuickChip is on only when QuickChip is enabled in config and the
                // card is not pre-read, not in QuickChip and not waiting for an amount. The
                // transaction type's name must also be a QuickChipTransactionType name, because
                // Enum.IsDefined with a string matches member names.
                LaneContext.PinPad.IsStandAloneQuickChip = quickChipData != null && quickChipData.IsQuickChipEnabledInConfig && !quickChipData.PreRead && !quickChipData.QuickChip && !quickChipData.WaitingForAmount
                    && Enum.IsDefined(typeof(QuickChipTransactionType), TransactionData.TransactionType.ToString());
                
                if (TransactionData.TransactionType == TransactionType.AVSOnly && LaneContext.PinPad.IsStandAloneQuickChip)
                {
                    // AVSOnly is not one of the device types restored after the host call. A
                    // stand-alone QuickChip AVSOnly transaction therefore restores the device
                    // here, with a false approval and the SAF entry mode.
                    await LaneContext.PinPad.RestoreAndClearStateEmvFlow(false, TransactionData.TransactionType, TransactionDataEntryModeDto.SAF);
                }

                // GetCvmPerformed throws when the card data is not contact ICC.
                // InitializeSignatureStatus reads the cvmPerformed value it stores, so the two
                // calls must stay in this order.
                cvmPerformed = GetCvmPerformed();
                InitializeSignatureStatus();
                return null;
            }

            // The tags asked of the card join the host's list, the flow's list and the
            // certification list, without duplicates.
            List<EmvTag> requestedTags = PreHostProcessingGetRequiredTags();
            
            // Refund is the only type sent with ForceOnline. For every other type, the continue
            // call itself acts on the card's offline decision.
            var continueEmvTransactionData = await PreHostProcessingContinueEmvTransactionAsync(TransactionTypesThatRequireForceOnlineProcessing.Contains(TransactionData.TransactionType), requestedTags.ToArray()).ConfigureAwait(false);

            // Adds the pad serial number to the card tags if the card supplied none. It throws
            // when the card data is not contact ICC.
            VerifyPinPadSerialNumber();

            // Intentionally not accessing LaneContext.PinPad below because the SmartHub does not create a PIN Pad
            TransactionData.CardPinData = continueEmvTransactionData.PinData;
            // PinBypassed can only set the flag to true. A card without the
            // TerminalVerificationResults tag leaves PinBypassed as it was.
            if (continueEmvTransactionData.Tags.ContainsKey(EmvTag.TerminalVerificationResults))
            {
                var terminalVerificationResults = continueEmvTransactionData.Tags[EmvTag.TerminalVerificationResults];
                if (PinBypassed(terminalVerificationResults))
                {
                    TransactionData.PinBypassed = true;
                }
            }

            // Online-processing types go to the host whatever the card decided.
            // PaymentAccountCreate and PaymentAccountUpdate are not in that set, so for them the
            // card's first decision can stop the transaction.
            if (TransactionTypesThatRequireOnlineProcessing.Contains(TransactionData.TransactionType))
            {
                string mess = string.Format("Transaction type '{0}' requires EMV online processing.", TransactionData.TransactionType);
                Log.Info(mess, TransactionData);
                Log.Certification(mess);
            }
            else
            {
                // A non-null response ends the flow before the host is called. The debit-to-credit
                // check below is skipped in that case.
                IHostResponse returnValue = await PreHostProcessingResultAsync().ConfigureAwait(false);

                if (returnValue != null)
                {
                    return returnValue;
                }
            }

            // Reached only when the transaction is going to the host. It can still switch the
            // payment type from debit to credit before the request is built.
            PreHostProcessingCheckIfDebitShouldBeConvertedToCredit(cvmPerformed);

            return null;
        }

        /// <summary>
        /// Called prior to hitting the host for an EMV transaction.
        /// </summary>
        /// <returns>
        /// The host response to stop EMV processing or null to continue EMV processing.
        /// </returns>
        public override async Task<IHostResponse> StandardPreHostProcessingAsync()
        {
            // Takes the same steps as PreHostProcessingAsync; only the debug text differs.
            Log.Debug("Initiating user interaction for USD EMV");

            if (TransactionData == null)
            {
                throw new TransactionFlowException("EMV pre host processing, transaction data is null", TransactionFlowStatus.FailedDeviceToHostConnection);
            }

            if (!LaneContext.PinPad.IsConnected)
            {
                throw new TransactionFlowException("EMV pre host processing, PIN pad is not connected", TransactionFlowStatus.FailedDeviceConnection);
            }

            if (!TransactionTypesThatRequirePreHostProcessing.Contains(TransactionData.TransactionType))
            {
                string msg = string.Format("Transaction type '{0}' does not require EMV pre host processing.", TransactionData.TransactionType);
                Log.Info(msg, TransactionData);
                Log.Certification(msg);

                if (TransactionData.TransactionType != TransactionType.AVSOnly) // only request required tags on pre auth, avs-only does not request any for certification.
                {
                    await GetRequiredEmvTagsAsync().ConfigureAwait(false);
                }

                IQuickChipData quickChipData = TransactionData.CustomFlow?.LaneContext.QuickChipData;
                LaneContext.PinPad.IsStandAloneQuickChip = quickChipData != null && quickChipData.IsQuickChipEnabledInConfig && !quickChipData.PreRead && !quickChipData.QuickChip && !quickChipData.WaitingForAmount
                    && Enum.IsDefined(typeof(QuickChipTransactionType), TransactionData.TransactionType.ToString());

                if (TransactionData.TransactionType == TransactionType.AVSOnly && LaneContext.PinPad.IsStandAloneQuickChip)
                {
                    await LaneContext.PinPad.RestoreAndClearStateEmvFlow(false, TransactionData.TransactionType, TransactionDataEntryModeDto.SAF);
                }

                cvmPerformed = GetCvmPerformed();
                InitializeSignatureStatus();
                return null;
            }

            // The tags requested and the force-online choice follow the same rules as in
            // PreHostProcessingAsync.
            List<EmvTag> requestedTags = PreHostProcessingGetRequiredTags();

            var continueEmvTransactionData = await PreHostProcessingContinueEmvTransactionAsync(TransactionTypesThatRequireForceOnlineProcessing.Contains(TransactionData.TransactionType), requestedTags.ToArray()).ConfigureAwait(false);

            VerifyPinPadSerialNumber();

            // Intentionally not accessing LaneContext.PinPad below because the SmartHub does not create a PIN Pad
            TransactionData.CardPinData = continueEmvTransactionData.PinData;
            if (continueEmvTransactionData.Tags.ContainsKey(EmvTag.TerminalVerificationResults))
            {
                var terminalVerificationResults = continueEmvTransactionData.Tags[EmvTag.TerminalVerificationResults];
                if (PinBypassed(terminalVerificationResults))
                {
                    TransactionData.PinBypassed = true;
                }
            }

            if (TransactionTypesThatRequireOnlineProcessing.Contains(TransactionData.TransactionType))
            {
                string mess = string.Format("Transaction type '{0}' requires EMV online processing.", TransactionData.TransactionType);
                Log.Info(mess, TransactionData);
                Log.Certification(mess);
            }
            else
            {
                // A returned response stops the transaction here, with the card already removed
                // and a force queued for an offline approval.
                IHostResponse returnValue = await PreHostProcessingResultAsync().ConfigureAwait(false);

                if (returnValue != null)
                {
                    return returnValue;
                }
            }

            PreHostProcessingCheckIfDebitShouldBeConvertedToCredit(cvmPerformed);

            return null;
        }

        /// <summary>
        /// Sends the amounts, requested tags and prompts to the pad and returns what the card sent
        /// back. When forceOnline is false, the card's offline result is also acted on here: the
        /// matching prompt is shown and, for an approval, the signature is copied.
        /// </summary>
        public async Task<ContinueEmvTransactionData> PreHostProcessingContinueEmvTransactionAsync(bool forceOnline, EmvTag[] requestedTags)
        {
            var prompts = new PinPadPromptMessagesLocalized(LaneContext.PinPad.CultureInfo);

            // The signature format falls back to TIFF when the transaction section of the config
            // is missing.
            var getSignatureEntryBeginningEventArgs = new GetSignatureEntryBeginningEventArgs(BeginningEventAction.DefaultEmvResponse)
            {
                Format = LaneContext.Config.Transaction?.SignatureFormat ?? SignatureFormat.TIFF,
                Prompt = prompts.Signature
            };

            var continueEmvTransactionBeginningEventArgs = new ContinueEmvTransactionBeginningEventArgs(BeginningEventAction.DefaultEmvResponse)
            {
                Prompt = prompts.Approved,
                DeclinePrompt = prompts.Declined,
                TotalAmount = TransactionData.TotalAmount,
                OtherAmount = TransactionData.CashbackAmount,
                ForceOnline = forceOnline,
                RequestedTags = requestedTags,
                PaymentType = TransactionData.PaymentType,
                TransactionType = TransactionData.TransactionType
            };

            // IsPreReadTransaction stays at its default when there is no QuickChip data.
            if (LaneContext !=null && LaneContext.QuickChipData !=null)
            {
                continueEmvTransactionBeginningEventArgs.IsPreReadTransaction = LaneContext.QuickChipData.PreRead;
            }

            // Uses the same rule as the pre-host paths. The pad's ContinueEmvTransactionAsync and
            // the later finalize then see the stand-alone state for this transaction.
            LaneContext.PinPad.IsStandAloneQuickChip = LaneContext != null && LaneContext.QuickChipData != null && LaneContext.QuickChipData.IsQuickChipEnabledInConfig && !LaneContext.QuickChipData.PreRead && !LaneContext.QuickChipData.QuickChip && !LaneContext.QuickChipData.WaitingForAmount
                && Enum.IsDefined(typeof(QuickChipTransactionType), TransactionData.TransactionType.ToString());

            var continueEmvTransactionData = await LaneContext.PinPad.ContinueEmvTransactionAsync(continueEmvTransactionBeginningEventArgs, getSignatureEntryBeginningEventArgs)
                .ConfigureAwait(false);

            // The enhanced lane status is set only after the pad call returns.
            if (TransactionData.Lane.Config.Application.EnhancedLaneStatus)
            {
                TransactionData.Lane.LaneStatus = LaneStatus.PromptingFinishPreProcessing;
            }

            // GetCvmPerformed reads the merged card tags and InitializeSignatureStatus reads the
            // cvmPerformed value that it sets. Both must therefore come after this merge.
            MergeEmvTags(continueEmvTransactionData.Tags);

            EmvCertificationTagsLogger.LogEmvTagsForCertification(CardData);

            cvmPerformed = GetCvmPerformed();

            InitializeSignatureStatus();

            // The account type is read from the tags the pad just returned, not from the merged
            // card data.
            InitializeAccountType(continueEmvTransactionData);

            // this can cause double prompt on declined, which is ok for this exception.
            if (!forceOnline)
            {
                // The card's result goes through RejectOfflineApprovalAsync before the switch. Any
                // result other than Approved or Declined, such as PerformingOnlineProcessing,
                // shows nothing and leaves the signature status alone.
                var offlineProcessingResult = EmvUtility.CheckOfflineResult(continueEmvTransactionData.Tags);
                switch (await RejectOfflineApprovalAsync(TransactionData, offlineProcessingResult))// Declining Tokenized Debit Transactions if there is a dress back from Host - Apply PIN
                {
                    case OfflineProcessingResult.Approved:
                        // When a signature is required, the card's signature and status are copied
                        // and the approved prompt is shown. Otherwise only the card's status is
                        // copied, and no prompt is shown.
                        if (TransactionData.SignatureStatusCodeDto.SignatureIsRequired())
                        {
                            TransactionData.SignatureData = continueEmvTransactionData.Signature;
                            TransactionData.SignatureStatusCodeDto = continueEmvTransactionData.SignatureStatusCodeDto;
                            await PinPadHelper.ShowPinPadMessageAsync(prompts.Approved, LaneContext).ConfigureAwait(false);
                        }
                        else
                        {
                            TransactionData.SignatureStatusCodeDto = continueEmvTransactionData.SignatureStatusCodeDto;
                        }

                        break;
                    case OfflineProcessingResult.Declined:
                        await PinPadHelper.ShowPinPadMessageAsync(prompts.Declined, LaneContext).ConfigureAwait(false);
                        break;
                }
            }

            return continueEmvTransactionData;
        }

        private void InitializeAccountType(ContinueEmvTransactionData continueEmvTransactionData)
        {
            // Reset first, so a card without the AccountTypeSelected tag, or with any other value,
            // reports NotSelected. BitConverter.ToString writes hex pairs joined by dashes, so the
            // single byte 0x30 becomes "30" and maps to Checking, and 0x31 maps to Savings.
            TransactionData.DebitAccountType = DebitAccountType.NotSelected;
            if (continueEmvTransactionData.Tags != null && continueEmvTransactionData.Tags.ContainsKey(EmvTag.AccountTypeSelected))
            {
                var accountTypeTag = BitConverter.ToString(continueEmvTransactionData.Tags[EmvTag.AccountTypeSelected]).Replace("-", "");
                if (accountTypeTag == "30")
                {
                    TransactionData.DebitAccountType = DebitAccountType.Checking;
                }
                else if (accountTypeTag == "31")
                {
                    TransactionData.DebitAccountType = DebitAccountType.Savings;
                }
            }
        }

        /// <summary>
        /// Gets the EMV tags required by the host, the EMV flow and the certification logging
        /// </summary>
        /// <returns>list</returns>
        private List<EmvTag> PreHostProcessingGetRequiredTags()
        {
            // Works on a copy, so adding entries leaves Host.RequiredEmvTags unchanged. Order is
            // kept and duplicates are skipped: host [A, B], flow [B, C] and certification [C, D]
            // give [A, B, C, D].
            var requestedTags = new List<EmvTag>(Host.RequiredEmvTags);

            foreach (EmvTag requiredEmvTag in EmvDto.RequiredEmvTags)
            {
                if (!requestedTags.Contains(requiredEmvTag))
                {
                    requestedTags.Add(requiredEmvTag);
                }
            }

            foreach (EmvTag tagToLog in EmvCertificationTagsLogger.TagsToLogForCertification)
            {
                if (!requestedTags.Contains(tagToLog))
                {
                    requestedTags.Add(tagToLog);
                }
            }

            return requestedTags;
        }

        private async Task<IHostResponse> PreHostProcessingResultAsync()
        {
            // The host is not required to have all EMV tags, but check the cvms so we know if we need to force the transaction to go online
            var offlineProcessingResult = CheckOfflineResult();

            // CheckOfflineResult reads the tags already merged into CardData during the continue
            // step.
            if (offlineProcessingResult == OfflineProcessingResult.Approved)
            {
                var message = string.Empty;
                // A Sale with RejectOfflineApproval set turns the card's offline approval into a
                // decline, and no force is queued. Any other approved type queues a force so the
                // approval is posted to the host later.
                if (TransactionData.TransactionType == TransactionType.Sale && TransactionData.RejectOfflineApproval) // Declining Tokenized Debit Transactions if there is a dress back from Host - Apply PIN
                {
                    offlineProcessingResult = OfflineProcessingResult.Declined;
                    message = "REJECTED_OFFLINE_APPROVAL: The transaction was declined offline";
                }
                else
                {
                    // The transaction was approved offline by the card prior going online,
                    // so put together a request here to be sent later to force the online transaction
                    QueueForce();
                    message = "The transaction was approved offline by the card prior to going online. A request to send a Force online has been queued.";
                }

                Log.Info(message, TransactionData);
                Log.Certification(message);
            }

            // Remove the card unless processing will be finished on the device
            if (offlineProcessingResult != OfflineProcessingResult.PerformingOnlineProcessing)
            {
                // Any result other than PerformingOnlineProcessing ends here, None included: the
                // card is removed with a reset, and a local host response stops the flow. A null
                // return sends the transaction to the host.
                await RemoveCardAsync(true).ConfigureAwait(false);
                return CreatePreHostProcessingOfflineHostResponse(offlineProcessingResult);
            }

            return null;
        }

        /// <summary>
        /// Checks to see if the ransaction was determined to be debit based on the AID or selected follwed by pin entry.
        /// If so then convert it to credit due to mastercard.
        /// </summary>
        /// <param name="cvmPerformed">cvmPerformed</param>
        public override void PreHostProcessingCheckIfDebitShouldBeConvertedToCredit(CvmPerformed cvmPerformed)
        {
            // The store configuration's QuickChipEnabled wins when it has a value; otherwise the
            // application config decides. QuickChip transactions always keep their payment type.
            var isQuickChip = LaneContext.StoreConfiguration.QuickChipEnabled.HasValue
                ? LaneContext.StoreConfiguration.QuickChipEnabled.GetValueOrDefault()
                : LaneContext.Config.Application.QuickChip;

            // Some mastercard maestros credit cards may have debit AIDs,
            // if the sale is for a credit card and the CVMs performed are only signature
            // then convert it to a credit card.
            if (isQuickChip)
            {
                return;
            }

            // A Mastercard debit whose CVM is exactly Signature becomes credit. It stays debit
            // only when ProcessMaestroDebitAidWithOffLinePinCvmAsDebit is "true" in any letter
            // case and the AID is a Maestro debit AID. Example: "TRUE" with a Maestro debit AID
            // stays debit, while "false" converts.
            if (CardLogo.Get(TransactionData.AccountNumber) == "Mastercard")
            {
                if (TransactionData.PaymentType == PaymentType.Debit && cvmPerformed == CvmPerformed.Signature)
                {
                    if (!((!string.IsNullOrEmpty(TransactionData.Lane.Config.Transaction.ProcessMaestroDebitAidWithOffLinePinCvmAsDebit)) &&
                          TransactionData.Lane.Config.Transaction.ProcessMaestroDebitAidWithOffLinePinCvmAsDebit.ToLowerInvariant().Equals("true")) ||
                        !EmvUtility.IsAidMasterCardMaestroDebitAid(CardData))
                    {
                        TransactionData.PaymentType = PaymentType.Credit;
                    }
                }
            }
            else if (TransactionData.PaymentType == PaymentType.Debit)
            {
                // cvmPerformed is tested as bit flags. A debit with neither the Signature bit nor
                // the OnlinePin bit becomes credit, and so does one with OnlinePin but no PIN
                // data. OnlinePin with PIN data, or Signature, stays debit.
                if ((cvmPerformed & (CvmPerformed.Signature | CvmPerformed.OnlinePin)) == 0 ||
                    ((cvmPerformed & CvmPerformed.OnlinePin) != 0 && TransactionData.CardPinData == null))
                {
                    // convert converting to credit if receive NO_CVM or if host asks for online PIN and none entered.
                    // this was rejected by host in soft launch- host will convert to credit in case these cvm still prevent us from sending it off to the host
                    var logMsg = "Debit was either identified or selected as the payment type, but is being changed to credit because no PIN was entered.";
                    Log.Info(logMsg, TransactionData);
                    Log.Certification(logMsg);
                    TransactionData.PaymentType = PaymentType.Credit;
                }
            }
        }

        /// <summary>
        /// Create an offline response to mimick a host reponse
        /// </summary>
        /// <param name="offlineProcessingResult">Result from the card</param>
        /// <returns>Host Response</returns>
        internal IHostResponse CreatePreHostProcessingOfflineHostResponse(OfflineProcessingResult offlineProcessingResult)
        {
            // Only an Approved result sets HostRequestWasApproved, IsApproved, Success and the
            // approved amount to TotalAmount. Every other result gives a Declined response with no
            // approved amount. The timestamp is in UTC.
            var response = new HostResponse
            {
                HostCardLogo = CardLogo.Get(TransactionData.AccountNumber),
                HostTransactionDateTime = DateTime.UtcNow,
                HostRequestWasApproved = offlineProcessingResult == OfflineProcessingResult.Approved
            };
            if (offlineProcessingResult == OfflineProcessingResult.Approved)
            {
                response.HostApprovedAmount = TransactionData.TotalAmount;
            }

            response.IsApproved = response.HostRequestWasApproved;
            response.StatusCode = response.IsApproved ? TransactionFlowStatus.Success : TransactionFlowStatus.Declined;
            // The one log message states approved or declined by card, so later steps can tell
            // this response did not come from the host.
            response.LogMessages = new List<string> { $"EMV transaction {(response.IsApproved ? "approved" : "declined")} by card" };

            return response;
        }
    }
}
