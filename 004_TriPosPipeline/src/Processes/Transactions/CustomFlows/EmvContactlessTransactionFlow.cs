/*
 * Runs the card side of an EMV contactless transaction before and after the host call, working on
 * one shared IEmvTransactionFlowDto and its ContactlessIccCardData tags. Pre-host processing reads
 * the card's CVM result, may prompt for a PIN and sets the signature status. It then either
 * returns a response the card decided offline or returns null so the host is asked. Post-host
 * processing finalizes the card through the PIN pad, captures a signature when one is required,
 * and writes the outcome back onto the transaction data. The cvmPerformed and pinRequired fields
 * are set only by GetCvmPerformed and read by the PIN and signature steps, so that method has to
 * run first. Offline card approvals queue a Force message, and finalize failures after an online
 * approval queue a Reversal, both through the channel message publisher.
 */
namespace TriPos.Pipeline.Processes.Transactions.CustomFlows
{
	using System;
	using System.Collections.Generic;
	using System.Globalization;
	using System.Linq;
	using System.Text;
	using System.Threading.Tasks;
	using Hosts;
	using Hosts.Common;
	using Hosts.Interfaces;
	using PinPads;
	using PinPads.BeginningEvents;
	using PinPads.Ingenico.UPPDevice;
	using PinPads.Resources;
	using PinPads.VeriFone;
	using Shared.Common;
	using Shared.Exceptions;
	using Shared.Extensions;
	using Shared.Logging;
	using Shared.Messaging;
	using Shared.Models;
	using Shared.Requests;
	using Shared.Utilities;
	using Pipelines.Dto;
	using Pipelines.Signature;
	using Shared.Resources;
	using EmvSpecificLogic;
	using Common;
	using TriPos.PinPads.Exceptions;

	/// <summary>
	/// Instances keep per-transaction state in mutable fields (cvmPerformed, pinRequired) and on
	/// TransactionData, so one instance serves one transaction and its pre-host, interaction and
	/// post-host calls in turn.
	/// </summary>
	internal abstract class EmvContactlessTransactionFlow : CustomTransactionFlow
	{
		#region Duplicate Code

		/// <summary>
		/// Types that get full pre-host processing: tag collection, the PIN check, serial number
		/// tagging and an offline or online decision. Other types, such as Refund or QuickChip,
		/// take the short path that only refreshes tags and signature status. Force is listed here
		/// but not in the online list, so a Force is the type whose pre-host step asks the card for
		/// an offline result.
		/// </summary>
		private static readonly TransactionType[] TransactionTypesThatRequirePreHostProcessing = new[]
		{
			TransactionType.CreditSale,
			TransactionType.DebitSale,
			TransactionType.EbtSale,
			TransactionType.CreditReturn,
			TransactionType.DebitReturn,
			TransactionType.EbtReturn,
			TransactionType.PartialApproval,
			TransactionType.Force,
			TransactionType.GiftActivate,
			TransactionType.PreAuthorization,
			TransactionType.FullService,
			TransactionType.GiftBalanceQuery,
			TransactionType.UpdatePaymentAccount,
			TransactionType.CreatePaymentAccount,
			TransactionType.CreditAuthorization,
			TransactionType.BalanceInquiry,
		};

		/// <summary>
		/// Types in this list skip the card's offline result in pre-host processing and go straight
		/// to the host. Its membership matches the pre-host list except that Force is absent.
		/// </summary>
		private static readonly TransactionType[] TransactionTypesThatRequireOnlineProcessing = new[]
		{
			TransactionType.CreditSale,
			TransactionType.DebitSale,
			TransactionType.EbtSale,
			TransactionType.CreditReturn,
			TransactionType.DebitReturn,
			TransactionType.EbtReturn,
			TransactionType.PartialApproval,
			TransactionType.GiftActivate,
			TransactionType.PreAuthorization,
			TransactionType.FullService,
			TransactionType.GiftBalanceQuery,
			TransactionType.UpdatePaymentAccount,
			TransactionType.CreatePaymentAccount,
			TransactionType.CreditAuthorization,
			TransactionType.BalanceInquiry
		};

		/// <summary>
		/// Types in this list are finalized on the PIN pad in PostHostProcessingAsync and
		/// PostHostProcessingPreReadAsync. Types not listed get only a message, signature capture
		/// and a pad restore (Refund on one pad class is the exception).
		/// </summary>
		private static readonly TransactionType[] TransactionTypesThatRequirePostHostProcessing = new[]
		{
			TransactionType.CreditSale,
			TransactionType.DebitSale,
			TransactionType.EbtSale,
			TransactionType.CreditReturn,
			TransactionType.DebitReturn,
			TransactionType.EbtReturn,
			TransactionType.PartialApproval,
			TransactionType.GiftActivate,
			TransactionType.PreAuthorization,
			TransactionType.FullService,
			TransactionType.GiftBalanceQuery,
			TransactionType.UpdatePaymentAccount,
			TransactionType.CreatePaymentAccount,
			TransactionType.CreditAuthorization,
			TransactionType.BalanceInquiry
		};

		#endregion
		/// <summary>
		/// Used by QueueReversal, QueueForce and QueueTransactionUpdate to store messages, keyed by
		/// the request id, for later posting to the host.
		/// </summary>
		private readonly IChannelMessagePublisher _channelMessagePublisher;
		/// <summary>
		/// Last CVM result computed from the card tags. SignaturePromptFactory reads it in
		/// InitializeSignatureStatus and the debit-to-credit check reads it, so GetCvmPerformed
		/// must run before either.
		/// </summary>
		private CvmPerformed cvmPerformed;
		/// <summary>
		/// Filled as an out value by EmvUtility.GetCvmPerformed. It is false until GetCvmPerformed
		/// first runs, and it is only consulted for the pad class tested in CheckIfPinNeeded and
		/// UserInteractAsync.
		/// </summary>
		private bool pinRequired = false;

		/// <summary>
		/// Builds the response tag set sent back to the card at finalize, from the offline flag and
		/// the host response.
		/// </summary>
		private readonly PostHostProcessingTagsCollector postHostProcessingTagsCollector;

		/// <summary>
		/// The transaction data for the current transaction.
		/// </summary>
		protected readonly IEmvTransactionFlowDto TransactionData;

		protected EmvContactlessTransactionFlow(
			ILaneContext laneContext,
			IHost host,
			IEmvTransactionFlowDto transactionData,
			CardData cardData,
			IChannelMessagePublisher channelMessagePublisher = null)
			: base(laneContext, host, transactionData, cardData)
		{
			// Kept as the EMV-typed view of the same DTO handed to the base class.
			this.TransactionData = transactionData;
			// When no publisher is passed in, the one from HostContextResolver is used.
			this._channelMessagePublisher = channelMessagePublisher ?? HostContextResolver.GetMessagePublisher();
			// Created once here. It reads TransactionData later, at finalize time, so it sees the
			// values set during pre-host processing.
			this.postHostProcessingTagsCollector = new PostHostProcessingTagsCollector(this.TransactionData);
		}

		/// <summary>
		/// Finishes the contactless chip transaction.
		/// </summary>
		/// <param name="hostResponse">The host response.</param>
		/// <returns>
		/// The offline processing result.
		/// </returns>
		public override async Task<OfflineProcessingResult> PostHostProcessingAsync(IHostResponse hostResponse)
		{
			// Logged before the null check, so this line runs even when TransactionData is null.
			Log.Info("Begin EMV Contactless post host processing", this.TransactionData);
			if (this.TransactionData == null)
			{
				throw new TransactionFlowException("EMV Contactless pre host processing, transaction data is null", TransactionFlowStatus.InternalError);
			}

			if (hostResponse == null)
			{
				throw new TransactionFlowException("EMV Contactless pre host processing, host response is null", TransactionFlowStatus.InternalError);
			}

			// The variable is never reassigned, so the method returns either NotRequired or, on a
			// pad driver failure during finalize, Unsuccessful.
			var returnValue = OfflineProcessingResult.NotRequired;

			// Several branches below and PostHostProcessingFinalizeExceptionAsync append to
			// LogMessages, so it must not be null from here on.
			hostResponse.LogMessages = hostResponse.LogMessages ?? new List<string>();

			// Approved and Declined prompt texts in the PIN pad's culture.
			var prompts = new PinPadPromptMessagesLocalized(this.LaneContext.PinPad.CultureInfo);

			#region Phase 1: PostHostProcesssing based on Transaction Type - Applicable only for QC transactions

			// OLD signtare flow
			if (TransactionData.TransactionType == TransactionType.QuickChip
				 && TransactionData.CustomFlow != null
				 && TransactionData.CustomFlow.IsQuickChip)
			{
				// With returnValue still NotRequired, this reduces to: the host did not approve
				// and its StatusCode is Declined. In that case the pad is not finalized, any
				// signature is dropped and the status is set to a pad error.
				if ((returnValue == OfflineProcessingResult.Declined || !hostResponse.IsApproved)
					&& returnValue != OfflineProcessingResult.Approved && hostResponse.StatusCode == TransactionFlowStatus.Declined)
				{
					TransactionData.SignatureData = null;
					TransactionData.SignatureStatusCodeDto = SignatureStatusCodeDto.SignatureRequiredPinPadError;
					return returnValue;
				}

				FinalizedTransactionData finalizedData;
				try
				{
					// Only PinPadDriverException is caught here. A PinPadException is already
					// absorbed inside FinishTransactionAsync and comes back as a result with a
					// pad-error signature status.
					finalizedData = await this.FinishTransactionAsync(hostResponse);
					Log.Info($"TransactionUpdateRequired: {hostResponse.TransactionUpdateRequired}", TransactionData);
				}
				catch (PinPadDriverException exception)
				{
					// Queues a reversal if the host approved, rewrites the response to declined,
					// then removes the card and resets the pad.
					await this.PostHostProcessingFinalizeExceptionAsync(hostResponse, exception);
					return OfflineProcessingResult.Unsuccessful;
				}

				// The pad's signature and status replace the current ones only when a signature
				// was required going in. Otherwise the status set by InitializeSignatureStatus
				// stays.
				if (SignatureStatusCodeExtension.SignatureIsRequired(TransactionData.SignatureStatusCodeDto))
				{
					TransactionData.SignatureData = finalizedData.Signature;
					TransactionData.SignatureStatusCodeDto = finalizedData.SignatureStatusCodeDto;
				}

				// This holds whenever the host did not approve, and it overrides whatever
				// signature status the pad returned.
				if ((returnValue == OfflineProcessingResult.Declined || !hostResponse.IsApproved)
					&& returnValue != OfflineProcessingResult.Approved)
				{
					TransactionData.SignatureStatusCodeDto = SignatureStatusCodeDto.SignatureRequiredPinPadError;
				}
			}
			else if (IsOfflineTransaction && TransactionData.CustomFlow.IsQuickChip)
			{
				// Offline quick-chip transactions are not finalized on the pad. Only signature
				// capture can happen here.
				Log.Info("Transaction type offline QuickChip transactions does not require EMV post host processing.", this.TransactionData);
				Log.Certification("Transaction type offline QuickChip transactions does not require EMV post host processing.");

				// Prompts only when a signature is required and the host approved.
				await GetSignatureData(hostResponse);
			}
			else if (!TransactionTypesThatRequirePostHostProcessing.Contains(TransactionData.TransactionType))
			{
				// Refund on the pad class tested here is still finalized on the pad, with the same
				// tag and event builders that FinishTransactionAsync uses.
				if (this.LaneContext.PinPad is IngenicoUppPinPad && this.TransactionData.TransactionType == TransactionType.Refund)
				{
					var logMessage = string.Format("Transaction type '{0}' require EMV post host processing.", this.TransactionData.TransactionType);
					Log.Info(logMessage, this.TransactionData);
					Log.Certification(logMessage);
					// Unlike FinishTransactionAsync, this path does not replace the host response
					// code or apply the approved-except-cashback handling before the event is
					// built.
					var postHostProcessingTags = this.postHostProcessingTagsCollector.GetPostHostProcessingTagsForPinPad(this.IsOfflineTransaction, hostResponse);

					var signatureEntryBeginningEvent = this.GetSignatureEntryBeginningEvent(hostResponse);
					var finalizeTransactionBeginningEvent = this.GetFinalizeTransactionEvent(postHostProcessingTags, hostResponse);
					// Not wrapped in a try, so any pad exception from this call reaches the
					// caller.
					var contactlessIngenicoResponse = await this.LaneContext.PinPad.FinalizeTransactionAsync(finalizeTransactionBeginningEvent, signatureEntryBeginningEvent);

					if (SignatureStatusCodeExtension.SignatureIsRequired(TransactionData.SignatureStatusCodeDto))
					{
						TransactionData.SignatureData = contactlessIngenicoResponse.Signature;
						TransactionData.SignatureStatusCodeDto = contactlessIngenicoResponse.SignatureStatusCodeDto;
					}

					// Again this holds whenever the host did not approve, and it replaces the
					// status the pad returned.
					if ((returnValue == OfflineProcessingResult.Declined || !hostResponse.IsApproved)
						&& returnValue != OfflineProcessingResult.Approved)
					{
						TransactionData.SignatureStatusCodeDto = SignatureStatusCodeDto.SignatureRequiredPinPadError;
					}
				}
				else
				{
					// A host decline on QuickChip or Refund marks a pad-error signature status
					// only when a custom flow exists and is not quick chip. A null CustomFlow
					// skips this.
					if (TransactionData.TransactionType == TransactionType.QuickChip || TransactionData.TransactionType == TransactionType.Refund)
					{
						if (hostResponse.StatusCode == TransactionFlowStatus.Declined && TransactionData.CustomFlow != null && TransactionData.CustomFlow.IsQuickChip == false)
						{
							TransactionData.SignatureStatusCodeDto = SignatureStatusCodeDto.SignatureRequiredPinPadError;
						}
					}

					var logMessage = string.Format("Transaction type '{0}' does not require EMV post host processing.", this.TransactionData.TransactionType);
					Log.Info(logMessage, this.TransactionData);
					Log.Certification(logMessage);

					// Shows the host's verdict for the given time without waiting for a key. The
					// order after it is: log, signature, then pad restore.
					await PinPadHelper.DisplayTimedMessageAsync(hostResponse.IsApproved ? prompts.Approved : prompts.Declined, false, this.LaneContext, 1000);

					hostResponse.LogMessages.Add(logMessage);
					await this.GetSignatureData(hostResponse);
					// Restores and clears the pad's EMV state last, after any signature has been
					// captured.
					await this.LaneContext.PinPad.RestoreAndClearStateEmvFlow(hostResponse.IsApproved, TransactionData.TransactionType, TransactionData.EntryMode);
				}
			}
			else
			{
				// Main path for the post-host list. Quick-chip host declines return early, before
				// the pad is finalized.
				if (TransactionData.CustomFlow != null && TransactionData.CustomFlow.IsQuickChip)
				{
					if ((returnValue == OfflineProcessingResult.Declined || !hostResponse.IsApproved)
					 && returnValue != OfflineProcessingResult.Approved && hostResponse.StatusCode == TransactionFlowStatus.Declined)
					{
						TransactionData.SignatureData = null;
						TransactionData.SignatureStatusCodeDto = SignatureStatusCodeDto.SignatureRequiredPinPadError;

						// The enclosing test needs IsApproved to be false, so this always shows
						// the Declined prompt.
						await PinPadHelper.DisplayTimedMessageAsync(hostResponse.IsApproved ? prompts.Approved : prompts.Declined, false, this.LaneContext, 1000).ConfigureAwait(false);

						return returnValue;
					}
				}

				FinalizedTransactionData finalizedData;
				try
				{
					// Same finalize and failure handling as the QuickChip branch above.
					finalizedData = await this.FinishTransactionAsync(hostResponse);
					Log.Info($"TransactionUpdateRequired: {hostResponse.TransactionUpdateRequired}", TransactionData);
				}
				catch (PinPadDriverException exception)
				{
					await this.PostHostProcessingFinalizeExceptionAsync(hostResponse, exception);
					return OfflineProcessingResult.Unsuccessful;
				}

				if (SignatureStatusCodeExtension.SignatureIsRequired(TransactionData.SignatureStatusCodeDto))
				{
					TransactionData.SignatureData = finalizedData.Signature;
					TransactionData.SignatureStatusCodeDto = finalizedData.SignatureStatusCodeDto;
				}

				// On unattended pads, an approved transaction of a listed type ends as not
				// requiring a signature, even after the pad's result was applied.
				if (hostResponse.IsApproved && TransactionData.Lane.Config.PinPad.IsUnattended &&
					CustomTransactionFlow.TransactionTypeThatRequiredSignatureChangeForUnAttendedDevices.Contains(TransactionData.TransactionType))
				{
					TransactionData.SignatureStatusCodeDto = SignatureStatusCodeDto.SignatureNotRequiredByTransactionType;
				}
			}
			#endregion

			// A token provider with no token id returned is only logged and does not change the
			// result.
			if (hostResponse.TokenProvider != null && hostResponse.TokenId == null)
			{
				Log.Error("Token could not be created.", TransactionData);
			}

			return returnValue;
		}



		/// <summary>
		/// Performs pre host processing.
		/// </summary>
		/// <returns>
		/// A <see cref="Task{TResult}" /> where TResult is a <see cref="IHostResponse" /> indicating the host response.
		/// </returns>
		public override async Task<IHostResponse> PreHostProcessingAsync()
		{
			// Returns null when the host should be called, or an offline response when the card
			// already decided.
			Log.Debug("Initiating user interaction for Contactless EMV");

			if (this.TransactionData == null)
			{
				throw new TransactionFlowException("EMV Contactless pre host processing, transaction data is null", TransactionFlowStatus.InternalError);
			}

			// The pad must be connected because tags, PIN and serial number all come from it
			// below.
			if (!this.LaneContext.PinPad.IsConnected)
			{
				throw new TransactionFlowException("EMV pre host processing, PIN pad is not connected", TransactionFlowStatus.PinPadNotConnected);
			}


			// A direct cast, so card data that is not ContactlessIccCardData throws
			// InvalidCastException here.
			var tags = ((ContactlessIccCardData)this.TransactionData.CardData).Tags;
			var getpin = TransactionData.PinBypassed;
			// The pad may update the bypass flag from the tags through the ref argument. It is
			// copied back before GetCvmPerformed, which uses it to rewrite the CVM results.
			this.LaneContext.PinPad.GetPinByPassedFlag(tags, ref getpin);
			TransactionData.PinBypassed = getpin;
			// Short path for types outside the pre-host list: refresh tags (except for Refund),
			// recompute the CVM and set the signature status.
			if (!TransactionTypesThatRequirePreHostProcessing.Contains(this.TransactionData.TransactionType))
			{

				var logMessage = string.Format("Transaction type '{0}' does not require EMV Contactless pre host processing.", this.TransactionData.TransactionType);
				Log.Info(logMessage, this.TransactionData);
				Log.Certification(logMessage);
				if (this.TransactionData.TransactionType != TransactionType.Refund)
				{
					await this.GetRequiredEmvTagsAsync();
				}
				// Recomputed after the merge so the signature status reflects any tags just
				// fetched.
				this.cvmPerformed = this.GetCvmPerformed();
				this.InitializeSignatureStatus();

				// Null means this step produced no response of its own.
				return null;
			}

			this.PreHostProcessingGetRequiredTags();

			// CVM taken from the tags as read at card presentation.
			this.cvmPerformed = this.GetCvmPerformed();

			// Since && binds tighter than ||, this reads as CheckIfPinNeeded, or a debit payment
			// with no PIN yet.
			if (this.CheckIfPinNeeded(this.cvmPerformed) || this.TransactionData.PaymentType == PaymentType.Debit && this.TransactionData.CardData.CardPinData == null)
			{
				await this.GetPinData().ConfigureAwait(false);
			}

			// A PIN captured on CardData but not yet on TransactionData is moved up and the CVM is
			// set to OnlinePin. This keeps the debit-to-credit check at the end from converting
			// the payment.
			if (this.TransactionData.CardData.CardPinData != null && this.TransactionData.CardPinData == null)
			{
				this.cvmPerformed = CvmPerformed.OnlinePin;
				this.TransactionData.CardPinData = this.TransactionData.CardData.CardPinData;
			}

			// Runs after the CVM is final, because the signature prompt choice depends on it.
			this.InitializeSignatureStatus();

			ContinueEmvTransactionData continueEmvTransactionData = new ContinueEmvTransactionData();

			// Makes sure the interface device serial number tag is present before the host request
			// is built from the tags.
			this.VerifyPinPadSerialNumber();

			// Online types only log here. Force falls to the else branch and asks the card for its
			// offline result.
			if (TransactionTypesThatRequireOnlineProcessing.Contains(this.TransactionData.TransactionType))
			{

				var logMessage = string.Format("Transaction type '{0}' requires EMV Contactless online processing.", this.TransactionData.TransactionType);
				Log.Info(logMessage, this.TransactionData);
				Log.Certification(logMessage);
			}
			else
			{
				// Non-null only when the card approved or declined offline. An offline approval
				// has already queued a Force unless it was rejected for debit.
				IHostResponse offlineResponse = this.PreHostProcessingResultAsync(this.cvmPerformed);
				if (offlineResponse != null)
				{
					var quickChipData = this.LaneContext?.QuickChipData;
					// Quick chip pending means it is enabled in config, not pre-read, not active,
					// not waiting for an amount, and the transaction type's name is a
					// QuickChipTransactionType member. In that case the pad is left alone.
					var quickChipPending = quickChipData != null
						&& quickChipData.IsQuickChipEnabledInConfig
						&& !quickChipData.PreRead
						&& !quickChipData.QuickChip
						&& !quickChipData.WaitingForAmount
						&& Enum.IsDefined(typeof(QuickChipTransactionType), this.TransactionData.TransactionType.ToString());
					if (!quickChipPending)
					{
						var prompts = new PinPadPromptMessagesLocalized(this.LaneContext.PinPad.CultureInfo);
						await PinPadHelper.ShowPinPadMessageAsync(offlineResponse?.StatusCode == TransactionFlowStatus.Success ? prompts.Approved : prompts.Declined, this.LaneContext);
						// Keeps the verdict on screen for two seconds before the pad is reset.
						await Task.Delay(2000);
						await PinPadHelper.ResetPinPadAsync(this.LaneContext);
					}
					return offlineResponse;
				}
			}

			// Reached only when the host is to be called. It may turn Debit into Credit when no
			// PIN was obtained.
			this.PreHostProcessingCheckIfDebitShouldBeConvertedToCredit(this.cvmPerformed);

			return null;
		}

		/// <summary>
		/// Same steps as PreHostProcessingAsync in a different order. The CVM and PIN prompt come
		/// before the bypass flag is read and before the type check, so short-path types can also
		/// prompt. After an offline verdict, chip entries are also finalized on the pad.
		/// </summary>
		public override async Task<IHostResponse> StandardPreHostProcessingAsync()
		{
			Log.Debug("Initiating user interaction for USD Contactless EMV");

			if (this.TransactionData == null)
			{
				throw new TransactionFlowException("EMV Contactless pre host processing, transaction data is null", TransactionFlowStatus.InternalError);
			}

			if (!this.LaneContext.PinPad.IsConnected)
			{
				throw new TransactionFlowException("EMV pre host processing, PIN pad is not connected", TransactionFlowStatus.PinPadNotConnected);
			}

			// Computed before GetPinByPassedFlag, so the bypass rewrite inside GetCvmPerformed
			// uses the earlier PinBypassed value.
			this.cvmPerformed = this.GetCvmPerformed();
			if (this.CheckIfPinNeeded(this.cvmPerformed) || this.TransactionData.PaymentType == PaymentType.Debit && this.TransactionData.CardData.CardPinData == null)
			{
				await this.GetPinData().ConfigureAwait(false);
			}
			var tags = ((ContactlessIccCardData)this.TransactionData.CardData).Tags;
			var getpin = TransactionData.PinBypassed;
			this.LaneContext.PinPad.GetPinByPassedFlag(tags, ref getpin);
			TransactionData.PinBypassed = getpin;
			if (!TransactionTypesThatRequirePreHostProcessing.Contains(this.TransactionData.TransactionType))
			{

				var logMessage = string.Format("Transaction type '{0}' does not require EMV Contactless pre host processing.", this.TransactionData.TransactionType);
				Log.Info(logMessage, this.TransactionData);
				Log.Certification(logMessage);
				if (this.TransactionData.TransactionType != TransactionType.Refund)
				{
					await this.GetRequiredEmvTagsAsync();
				}
				// Recomputed here because a PIN prompt above may have set PinBypassed.
				this.cvmPerformed = this.GetCvmPerformed();
				this.InitializeSignatureStatus();

				return null;
			}

			this.PreHostProcessingGetRequiredTags();

			// Recomputed after the PIN prompt, so a bypass recorded by GetPinData is reflected in
			// the CVM.
			this.cvmPerformed = this.GetCvmPerformed();

			// No PIN prompt follows this point, so only a PIN already on CardData can switch the
			// CVM to OnlinePin.
			if (this.TransactionData.CardData.CardPinData != null && this.TransactionData.CardPinData == null)
			{
				this.cvmPerformed = CvmPerformed.OnlinePin;
				this.TransactionData.CardPinData = this.TransactionData.CardData.CardPinData;
			}

			this.InitializeSignatureStatus();

			ContinueEmvTransactionData continueEmvTransactionData = new ContinueEmvTransactionData();

			this.VerifyPinPadSerialNumber();

			if (TransactionTypesThatRequireOnlineProcessing.Contains(this.TransactionData.TransactionType))
			{
				var logMessage = string.Format("Transaction type '{0}' requires EMV Contactless online processing.", this.TransactionData.TransactionType);
				Log.Info(logMessage, this.TransactionData);
				Log.Certification(logMessage);
			}
			else
			{
				IHostResponse offlineResponse = this.PreHostProcessingResultAsync(this.cvmPerformed);
				if (offlineResponse != null)
				{
					var quickChipData = this.LaneContext?.QuickChipData;
					var quickChipPending = quickChipData != null
						&& quickChipData.IsQuickChipEnabledInConfig
						&& !quickChipData.PreRead
						&& !quickChipData.QuickChip
						&& !quickChipData.WaitingForAmount
						&& Enum.IsDefined(typeof(QuickChipTransactionType), this.TransactionData.TransactionType.ToString());
					if (!quickChipPending)
					{
						var prompts = new PinPadPromptMessagesLocalized(this.LaneContext.PinPad.CultureInfo);
						await PinPadHelper.ShowPinPadMessageAsync(offlineResponse.StatusCode == TransactionFlowStatus.Success ? prompts.Approved : prompts.Declined, this.LaneContext);
						// For ContactlessChip or ContactIcc entry the offline verdict is also sent
						// to the pad. A PinPadException there is absorbed, but other exceptions
						// propagate.
						if (this.TransactionData.CardData.EntryMode == TransactionDataEntryModeDto.ContactlessChip || this.TransactionData.CardData.EntryMode == TransactionDataEntryModeDto.ContactIcc)
						{
							await this.FinishTransactionAsync(offlineResponse);
						}
						await Task.Delay(2000);
						// For approved contactless ICC entries on the pad type tested here, the
						// pad is prepared to resume EMV before the reset.
						if (this.TransactionData.EntryMode == TransactionDataEntryModeDto.ContactlessIcc && this.TransactionData.Lane.PinPad.Type == PinPadType.UUPD8 && offlineResponse.IsApproved)
						{
							await this.TransactionData.Lane.PinPad.SetEmvTDataToResumeEmvAsync().ConfigureAwait(false);
						}
						await PinPadHelper.ResetPinPadAsync(this.LaneContext);
					}

					return offlineResponse;
				}
			}

			this.PreHostProcessingCheckIfDebitShouldBeConvertedToCredit(this.cvmPerformed);

			return null;
		}

		/// <summary>
		/// Finalizes a quick-chip pre-read on the pad and forces the response to approved. It
		/// returns NotRequired, or Unsuccessful when the pad fails.
		/// </summary>
		public override async Task<OfflineProcessingResult> PostHostProcessingPreReadAsync(IHostResponse hostResponse)
		{
			if (this.TransactionData == null)
			{
				throw new TransactionFlowException("EMV pre-read post host processing, transaction data is null", TransactionFlowStatus.InternalError);
			}

			if (hostResponse == null)
			{
				throw new TransactionFlowException("EMV pre-read post host processing, host response is null", TransactionFlowStatus.InternalError);
			}

			var returnValue = OfflineProcessingResult.NotRequired;

			hostResponse.LogMessages = hostResponse.LogMessages ?? new List<string>();

			// Types outside the post-host list are only logged, at info level, and the response is
			// left as it is.
			if (!TransactionTypesThatRequirePostHostProcessing.Contains(this.TransactionData.TransactionType))
			{

				var logMessage = $"Transaction type '{this.TransactionData.TransactionType}' does not require EMV pre-read post host processing.";
				this.LogHostError(hostResponse, logMessage, logMessage, logMessage, true);
			}
			else
			{
				try
				{
					// The offline flag is forced to true while finalizing, so the pre-read event
					// is built as an offline transaction. The flag is restored afterwards.
					var currentIsOfflineTransaction = this.IsOfflineTransaction;

					this.IsOfflineTransaction = true;

					await this.FinishPreReadTransactionAsync(hostResponse);

					// The response is marked approved once the pad finalize returns, whatever the
					// host said.
					hostResponse.IsApproved = true;

					this.IsOfflineTransaction = currentIsOfflineTransaction;
					Log.Info($"TransactionUpdateRequired: {hostResponse.TransactionUpdateRequired}", TransactionData);
				}

				catch (Exception exception)
				{
					// Only pad exceptions become Unsuccessful. Anything else is rethrown with its
					// stack intact.
					if (!(exception is PinPadDriverException || exception is PinPadException))
					{
						throw;
					}

					var logMessage = "[GENAC2 -> Error] Error finishing EMV pre-read transaction. Exception: " + exception.Message;
					var hostMessage = "An error occurred while completing EMV pre-read transaction";
					this.LogHostError(hostResponse, logMessage, hostMessage, logMessage);

					returnValue = OfflineProcessingResult.Unsuccessful;

					return returnValue;
				}
			}

			// On unattended pads, listed types end as not requiring a signature once approved.
			if (hostResponse.IsApproved && TransactionData.Lane.Config.PinPad.IsUnattended &&
				CustomTransactionFlow.TransactionTypeThatRequiredSignatureChangeForUnAttendedDevices.Contains(TransactionData.TransactionType))
			{
				TransactionData.SignatureStatusCodeDto = SignatureStatusCodeDto.SignatureNotRequiredByTransactionType;
			}
			return returnValue;
		}
		



		/// <summary>
		/// Logs the host error.
		/// </summary>
		/// <param name="hostResponse">The host response.</param>
		/// <param name="certMsg">Certification console message</param>
		/// <param name="hostRespMsg">Response message</param>
		/// <param name="logMsg">Log Message</param>
		/// <param name="info">if set to <c>true</c> then used info message;Error, otherwise.</param>
		private void LogHostError(IHostResponse hostResponse, string certMsg, string hostRespMsg, string logMsg, bool info = false)
		{
			// Writes certMsg to the certification log and appends hostRespMsg to the response,
			// which needs non-null LogMessages. logMsg goes to the info or error log depending on
			// the flag.
			Log.Certification(certMsg);

			hostResponse.LogMessages.Add(hostRespMsg);

			if (info)
			{
				Log.Info(logMsg, this.TransactionData);
			}
			else
			{
				Log.Error(logMsg, this.TransactionData);
			}
		}

		/// <summary>
		/// Assumes the CVM result is cardholder verified.
		/// Awaits cardholder interaction if needed.
		/// Retrieves follow-on tags and issuer authentication data from the card.
		/// </summary>
		/// <param name="forceOnline">If the offline result is not needed. Thios will force an online result.</param>
		/// <param name="requestedTags">The requested EMV tags to be returned from continueEmvTransaction. Null or an empty array will default to a null tag request. All data tags will be returned from the pinpad with a null tag request.</param>
		/// <returns><see cref="ContinueEmvTransactionData"/></returns>
		public async Task<ContinueEmvTransactionData> PreHostProcessingContinueEmvTransactionAsync(bool forceOnline, EmvTag[] requestedTags)
		{
			// Runs the pad's continue step, merges the tags it returns, and recomputes the CVM and
			// signature status. Unless forceOnline is set, it also checks the card's offline
			// verdict.
			var prompts = new PinPadPromptMessagesLocalized(this.LaneContext.PinPad.CultureInfo);
			GetSignatureEntryBeginningEventArgs signatureEntryBeginningEvent =
				new GetSignatureEntryBeginningEventArgs(BeginningEventAction.CacheKey)
				{
					Format = this.LaneContext.Config.Transaction?.SignatureFormat ??
							 SignatureFormat.SignatureBasedOnPinPadCapability,
					Prompt = prompts.Signature
				};

			ContinueEmvTransactionBeginningEventArgs continueEmvTransactionBeginningEvent =
				new ContinueEmvTransactionBeginningEventArgs(BeginningEventAction.CacheKey)
				{
					Prompt = prompts.Approved,
					DeclinePrompt = prompts.Declined,
					TotalAmount = this.TransactionData.TotalAmount,
					OtherAmount = this.TransactionData.CashbackAmount,
					ForceOnline = forceOnline,
					RequestedTags = requestedTags,
					PaymentType = this.TransactionData.PaymentType,
					TransactionType = this.TransactionData.TransactionType
				};

			// Both events are handed over together, so the pad can capture a signature inside the
			// same step.
			var continueEmvTransactionData =
				await this.LaneContext.PinPad.ContinueEmvTransactionAsync(continueEmvTransactionBeginningEvent, signatureEntryBeginningEvent);

			// Merged before the CVM is recomputed, so the new CVM and signature status come from
			// the tags this step returned.
			this.MergeEmvTags(continueEmvTransactionData.Tags);
			EmvCertificationTagsLogger.LogEmvTagsForCertification(this.CardData);

			this.cvmPerformed = this.GetCvmPerformed();

			this.InitializeSignatureStatus();

			// With forceOnline set, the returned data goes back as it is and no prompt is shown.
			if (!forceOnline)
			{
				var offline = EmvUtility.CheckOfflineResult(continueEmvTransactionData.Tags);
				// The base class may turn an offline approval into a decline, for example when
				// offline approvals are rejected.
				var declineResult = await this.RejectOfflineApprovalAsync(this.TransactionData, offline);

				switch (declineResult)
				{
					case OfflineProcessingResult.Approved:
					{
						// On an offline approval, the pad's signature is adopted only when one was
						// required.
						if (SignatureStatusCodeExtension.SignatureIsRequired(this.TransactionData.SignatureStatusCodeDto))
						{
							this.TransactionData.SignatureData = continueEmvTransactionData.Signature;
							this.TransactionData.SignatureStatusCodeDto = continueEmvTransactionData.SignatureStatusCodeDto;
							await PinPadHelper.ShowPinPadMessageAsync(prompts.Approved, this.LaneContext);
						}
						else
						{
							this.TransactionData.SignatureStatusCodeDto = this.TransactionData.SignatureStatusCodeDto; 
						}
						return continueEmvTransactionData;
					}
						
					// A decline shows the prompt and then returns the same data. Other results
					// return without a prompt.
					case OfflineProcessingResult.Declined:
						await PinPadHelper.ShowPinPadMessageAsync(prompts.Declined, this.LaneContext);
						break;
				}
			}

			return continueEmvTransactionData;
		}

		/// <summary>
		/// Prompts for cashback and debit PIN if needed.
		/// </summary>
		/// <returns>an asynchronous task</returns>
		public override async Task UserInteractAsync()
		{
			Log.Debug("Initiating user interaction for EMV Contactless", this.TransactionData);

			// Cashback is never offered on this path. The flag is only logged.
			if (this.TransactionData.IsCashbackAllowed)
			{
				Log.Debug("EMV Contactless does not support Cashback in any scenario");
			}

			// Only the pad class tested here gets a PIN prompt on this path, and the CVM is
			// recomputed first to refresh pinRequired.
			if (this.LaneContext.PinPad is VeriFoneFormAgentXpiPinPad)
			{
				this.cvmPerformed = this.GetCvmPerformed();
				// Prompts only when no PIN is held yet and the card's CVM asked for one, and then
				// only for DebitSale or DebitReturn.
				if (this.TransactionData.CardData.CardPinData == null && pinRequired)
				{
					Log.Debug("Getting debit PIN", this.TransactionData);

					PinData cardPinData = null;

					if (this.TransactionData.TransactionType == TransactionType.DebitSale || this.TransactionData.TransactionType == TransactionType.DebitReturn)
					{
						if (this.LaneContext.PinPad.IsConnected && this.TransactionData.IsPinPadInteractiveMode)
						{
							GetPinEntryBeginningEventArgs getPinEntryBeginningEvent =
								new GetPinEntryBeginningEventArgs(BeginningEventAction.CacheKey)
								{
									Prompt = new PinPadPromptMessagesLocalized(this.LaneContext.PinPad.CultureInfo).EnterPin,
									AccountNumber = this.TransactionData.AccountNumber
								};
							cardPinData = await this.LaneContext.PinPad.GetPinEntryAsync(getPinEntryBeginningEvent);
							if (cardPinData != null)
							{
								this.TransactionData.CardData.CardPinData = cardPinData;
							}
							else
							{
								// A null PIN from the pad counts as a bypass. GetCvmPerformed
								// later rewrites the CVM results for bypassed PINs and leaves
								// PinVerified false.
								this.TransactionData.PinBypassed = true;
								this.TransactionData.PinVerified = false;
							}
						}
						else
						{
							if (!this.LaneContext.PinPad.IsConnected)
							{
								Log.Debug("PIN pad is not connected. Cannot get PIN pad.", this.TransactionData);
							}

							if (!this.TransactionData.IsPinPadInteractiveMode)
							{
								Log.Debug("PIN pad is not in interactive mode. Cannot get PIN pad.", this.TransactionData);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Prompts for cashback and debit PIN if needed.
		/// </summary>
		/// <returns>an asynchronous task</returns>
		public override async Task StandardUserInteractAsync()
		{
			Log.Debug("Initiating user interaction for EMV Contactless", this.TransactionData);

			// The fleet prompt runs first, for every transaction, before any cashback check.
			await this.FleetPromptAsync(this.TransactionData).ConfigureAwait(false);

			var cashbackAllowed = this.TransactionData.IsCashbackAllowed;
			// Cashback is only considered for an attended DebitSale on the pad class tested here,
			// with cashback allowed. Any other case returns at once.
			if (!cashbackAllowed ||
				this.TransactionData.TransactionType != TransactionType.DebitSale ||
				this.LaneContext.Config.PinPad.IsUnattended ||
				this.LaneContext.PinPad is IngenicoUppPinPad == false)
			{
				return;
			}

			// Reset to false. Only the card checks below can set it back to true.
			cashbackAllowed = false;

			var contactlessCardData = this.CardData as ContactlessIccCardData;
			if (contactlessCardData == null)
			{
				throw new TransactionFlowException("Card data is not ICC card data", TransactionFlowStatus.InternalError);
			}

			// With no tags at all, cashback stays off.
			if (contactlessCardData.Tags == null)
			{
				Log.Info("ICC card data tags is null", this.TransactionData);
				Log.Certification("ICC card data tags is null");
			}
			else if (!contactlessCardData.Tags.ContainsKey(EmvTag.ApplicationUsageControl))
			{
				Log.Info("ICC card data tags does not contain application usuage control", this.TransactionData);
				Log.Certification("ICC card data tags does not contain application usuage control");

				// Without an application usage control tag, the decision rests on whether the AID
				// is a common US debit AID.
				cashbackAllowed = EmvUtility.IsCommonUsDebitAid(contactlessCardData?.ApplicationIdentifier);
			}
			else
			{
				// With the usage control tag present, the tag check runs for a common US debit
				// AID, or for an EBT cash benefit with cashback allowed. Otherwise cashback stays
				// off.
				if (EmvUtility.IsCommonUsDebitAid(contactlessCardData?.ApplicationIdentifier) || 
					(
						this.TransactionData.EbtType == EbtTypeSelection.CashBenefit && this.TransactionData.IsCashbackAllowed
					)
				)
				{
				    cashbackAllowed = await this.CheckCashbackAllowedAsync(contactlessCardData.Tags);
				}
			}

			if (cashbackAllowed)
			{
				await this.StandardCheckCashback(this.TransactionData, cashbackAllowed).ConfigureAwait(false);
			}
		}

		/// <summary>
		/// Finishes the transaction.
		/// </summary>
		/// <param name="hostResponse">The host response</param>
		/// <returns>
		/// A task that represents the asynchronous operation.
		/// The task result contains the finalized transaction data returned from the card.
		/// </returns>
		internal override async Task<FinalizedTransactionData> FinishTransactionAsync(IHostResponse hostResponse)
		{
			// Gives the pad the host's verdict and response tags and returns the pad's finalized
			// data. A PinPadException becomes a result with a pad-error signature status instead
			// of an exception.
			this.TransactionData.ThrowIfArgIsNull("transactionData");
			hostResponse.ThrowIfArgIsNull("hostResponse");

			// Starts from the current signature status, so that value is the default when no pad
			// result replaces it.
			var finalizedTransactionData = new FinalizedTransactionData { SignatureStatusCodeDto = this.TransactionData.SignatureStatusCodeDto };

			Log.Debug("Finalizing transaction", this.TransactionData);
			if (!string.IsNullOrWhiteSpace(hostResponse.HostResponseMessage))
			{
				var message = "Processor response message: " + hostResponse.HostResponseMessage;

				Log.Trace(message, this.TransactionData);
				Log.Certification(message);
			}

			// The offline flag decides which tags the collector builds for the card.
			var responseTags = this.postHostProcessingTagsCollector.GetPostHostProcessingTagsForPinPad(this.IsOfflineTransaction, hostResponse);

			// When the host response code is not valid for a receipt, it may be replaced with the
			// value from tag 8A in the response tags.
			if (!HostResponseCodeChecker.IsHostResponseCodeValidForReceipt(hostResponse))
			{
				HostResponseCodeChecker.ReplaceHostResponseCodeWithTag8AValueIfValid(responseTags, hostResponse);
			}

			// Approved-except-cashback is handled before the events are built, so the Approved
			// flag and prompts reflect any change it makes.
			if (ApprovedExceptCashbackHandler.IsApprovedExceptCashback(hostResponse, responseTags))
			{
				ApprovedExceptCashbackHandler.HandleApprovedExceptCashback(hostResponse, this.TransactionData);
			}

			var finalizeTransactionBeginningEvent = this.GetFinalizeTransactionEvent(responseTags, hostResponse);
			var getSignatureEntryBeginningEvent = this.GetSignatureEntryBeginningEvent(hostResponse);
			try
			{
				if (SignatureStatusCodeExtension.SignatureIsRequired(this.TransactionData.SignatureStatusCodeDto))
				{
					// Most Pin Pads don't allow this, but just in case
					if (!this.LaneContext.PinPad.CanDoSignatureEntry)
					{
						finalizedTransactionData.SignatureStatusCodeDto = SignatureStatusCodeDto.SignatureRequiredNotSupportedByPinPad;
					}
				}

				// Lane status is set before any pad interaction below.
				this.LaneContext.LaneStatus = LaneStatus.PinPad;
				// Quick chip waiting for an amount: the pad finalize call is skipped and the
				// result is built here instead.
				if (this.LaneContext.QuickChipData != null && this.LaneContext.QuickChipData.QuickChip && this.LaneContext.QuickChipData.WaitingForAmount)
				{
					var tempFinalizedTransactionData = new FinalizedTransactionData();
					// Falls back to an empty event if none was built, so its entry method can be
					// read.
					finalizeTransactionBeginningEvent = finalizeTransactionBeginningEvent ??
														new FinalizeTransactionBeginningEventArgs(
															BeginningEventAction.CacheKey);
					var cardDataEntryMethod = finalizeTransactionBeginningEvent.CardDataEntryMethod;
					// For contact ICC entry, the event is marked offline and approved. Approved
					// ends up true either way, because IsOfflineTransaction is set just before it.
					if (cardDataEntryMethod == CardDataEntryMethods.ContactIcc || cardDataEntryMethod == CardDataEntryMethods.ContactIcc)
					{
						var ebtQuickChipFinalizeForce = OfflineProcessingResult.Approved;
						finalizeTransactionBeginningEvent.IsOfflineTransaction = true;
						finalizeTransactionBeginningEvent.Approved = true;
						finalizeTransactionBeginningEvent.Approved = ebtQuickChipFinalizeForce == OfflineProcessingResult.Approved
						   || finalizeTransactionBeginningEvent.IsOfflineTransaction;

						// Shows the verdict for two seconds unless the host timed out.
						if (finalizeTransactionBeginningEvent.CardDataEntryMethod == CardDataEntryMethods.ContactIcc
						   && hostResponse.StatusCode != TransactionFlowStatus.Timeout)
						{
							var prompts = new PinPadPromptMessagesLocalized(this.LaneContext.PinPad.CultureInfo);
							await PinPadHelper.ShowPinPadMessageAsync(
								hostResponse.IsApproved ? prompts.Approved : prompts.Declined, this.LaneContext);
							await Task.Delay(2000);
						}

						// A signature is taken only when the event asks for one and the host
						// approved. A pad without signature entry gets the not-supported status.
						if (finalizeTransactionBeginningEvent.Approved
							&& finalizeTransactionBeginningEvent.GetSignature
							&& hostResponse.IsApproved)
						{
							if (!this.LaneContext.PinPad.CanDoSignatureEntry)
							{
								tempFinalizedTransactionData.SignatureStatusCodeDto =
									SignatureStatusCodeDto.SignatureRequiredNotSupportedByPinPad;
							}
							else
							{
								tempFinalizedTransactionData.Signature =
									await PinPadHelper.GetSignatureDataAsync(this.LaneContext,
															getSignatureEntryBeginningEvent).ConfigureAwait(false);
								// A null signature leaves the status at its default on the
								// temporary result.
								if (tempFinalizedTransactionData.Signature != null)
								{
									tempFinalizedTransactionData.SignatureStatusCodeDto = SignatureStatusCodeDto.SignaturePresent;
								}
							}
						}
					}

					// For other entry methods the temporary result stays empty, with default
					// signature and status.
					finalizedTransactionData = tempFinalizedTransactionData;
				}
				else
				{
					// Only gift balance queries carry the transaction type on the finalize event.
					if (this.TransactionData.TransactionType == TransactionType.GiftBalanceQuery)
					{
						finalizeTransactionBeginningEvent.TransactionType = this.TransactionData.TransactionType;
					}

					// For all other transactions or interactions, in quick chip or not:
					finalizedTransactionData = await this.LaneContext.PinPad.FinalizeTransactionAsync(
						finalizeTransactionBeginningEvent,
						getSignatureEntryBeginningEvent);

					// A pad that cannot take signatures reports the not-supported status even if
					// the pad call succeeded.
					if (SignatureStatusCodeExtension.SignatureIsRequired(this.TransactionData.SignatureStatusCodeDto)
						&& !this.LaneContext.PinPad.CanDoSignatureEntry)
					{
						finalizedTransactionData.SignatureStatusCodeDto = SignatureStatusCodeDto.SignatureRequiredNotSupportedByPinPad;
					}
				}
			}
			catch (PinPadException exception)
			{
				// A pad error yields SignatureRequiredPinPadError instead of throwing, so callers still
				// get a result with a signature status.
				finalizedTransactionData = new FinalizedTransactionData { SignatureStatusCodeDto = SignatureStatusCodeDto.SignatureRequiredPinPadError };

				// Logged as a lost device connection for this lane and not rethrown.
				Log.Error(
					string.Format(ErrorMessages.DeviceConnectionLost, this.LaneContext.Config.LaneId),
					exception,
					this.TransactionData);
			}

			return finalizedTransactionData;
		}

		/// <summary>
		/// Builds its own finalize event rather than using GetFinalizeTransactionEvent. It never
		/// asks for a signature, sends the host's raw EmvTags, and rethrows selected pad statuses.
		/// </summary>
		internal override async Task<FinalizedTransactionData> FinishPreReadTransactionAsync(IHostResponse hostResponse)
		{
			this.TransactionData.ThrowIfArgIsNull("transactionData");
			hostResponse.ThrowIfArgIsNull("hostResponse");

			Log.Debug("Finalizing pre-read transaction", this.TransactionData);
			if (!string.IsNullOrWhiteSpace(hostResponse.HostResponseMessage))
			{
				Log.Debug("Processor response message: " + hostResponse.HostResponseMessage, this.TransactionData);
			}

			var finalizeTransactionBeginningEvent =
				new FinalizeTransactionBeginningEventArgs(BeginningEventAction.CacheKey)
				{
					Approved = hostResponse.IsApproved,
					CurrencyCode = this.LaneContext.Config.Transaction.CurrencyCode,
					ProcessedOnline = hostResponse.StatusCode != TransactionFlowStatus.NoHostResponse,
					ApprovalCode = hostResponse.HostApprovalNumber,
					IsOfflineTransaction = this.IsOfflineTransaction,
					GetSignature = false,
					ResponseTags = hostResponse.EmvTags,
					Prompt = "Pre-Read Successful",
					QuickChipEnabled = this.LaneContext.Config.Application.QuickChip,
					IsPreReadTransaction = this.LaneContext.QuickChipData?.PreRead ?? false
				};

			// Maps the transaction entry mode to the pad's entry method. Unlisted modes leave the
			// event's default.
			switch (this.TransactionData.EntryMode)
			{
				case TransactionDataEntryModeDto.ContactlessIcc:
				case TransactionDataEntryModeDto.ContactlessChip:
					finalizeTransactionBeginningEvent.CardDataEntryMethod = CardDataEntryMethods.ContactlessIcc;
					break;
				case TransactionDataEntryModeDto.Swiped:
					finalizeTransactionBeginningEvent.CardDataEntryMethod = CardDataEntryMethods.Swiped;
					break;
				case TransactionDataEntryModeDto.ContactIcc:
					finalizeTransactionBeginningEvent.CardDataEntryMethod = CardDataEntryMethods.ContactIcc;
					break;
				case TransactionDataEntryModeDto.Keyed:
					finalizeTransactionBeginningEvent.CardDataEntryMethod = CardDataEntryMethods.Keyed;
					break;
			}

			// One of these four branches always runs, so the initial prompt set in the event above
			// is always replaced.
			var prompts = new PinPadPromptMessagesLocalized(this.LaneContext.PinPad.CultureInfo);
			if (SignatureStatusCodeExtension.SignatureIsRequired(this.TransactionData.SignatureStatusCodeDto))
			{
				finalizeTransactionBeginningEvent.Prompt = prompts.Signature;
			}
			else if (this.TransactionData.TransactionType == TransactionType.GiftActivate)
			{
				finalizeTransactionBeginningEvent.Prompt = prompts.GiftCardActivationDeclined;
			}
			else if (this.TransactionData.TransactionType == TransactionType.GiftBalanceQuery)
			{
				finalizeTransactionBeginningEvent.Prompt = prompts.BalanceQueryFailed;
			}
			else
			{
				finalizeTransactionBeginningEvent.Prompt = prompts.Declined;
			}

			// The host message, upper-cased with the invariant culture, becomes the signature
			// prompt when present. Otherwise the localized signature prompt is used.
			var getSignatureEntryBeginningEvent =
				new GetSignatureEntryBeginningEventArgs(BeginningEventAction.CacheKey)
				{
					Format = this.LaneContext.Config.Transaction.SignatureFormat,
					Prompt =
						string.IsNullOrWhiteSpace(hostResponse.HostResponseMessage)
							? prompts.Signature
							: hostResponse.HostResponseMessage.ToUpper(CultureInfo.InvariantCulture)
				};

			FinalizedTransactionData finalizedData;
			try
			{
				this.LaneContext.LaneStatus = LaneStatus.PinPad;
				finalizedData = await this.LaneContext.PinPad.FinalizeTransactionAsync(finalizeTransactionBeginningEvent, getSignatureEntryBeginningEvent);

				// Most Pin Pads don't allow this, but just in case
				if (SignatureStatusCodeExtension.SignatureIsRequired(this.TransactionData.SignatureStatusCodeDto)
					&& !this.LaneContext.PinPad.CanDoSignatureEntry)
				{
					finalizedData.SignatureStatusCodeDto  = SignatureStatusCodeDto.SignatureRequiredNotSupportedByPinPad;
				}
			}
			catch (PinPadException exception)
			{
				// These four statuses are rethrown for the caller to handle. Any other pad failure
				// becomes a pad-error signature result and is logged as a lost connection.
				if (exception.Status == TransactionFlowStatus.Error ||
					exception.Status == TransactionFlowStatus.ExcessiveInteracComm ||
					exception.Status == TransactionFlowStatus.TryAnotherInterface ||
					exception.Status == TransactionFlowStatus.DeclinedEMV)
				{
					throw;
				}

				finalizedData = new FinalizedTransactionData { SignatureStatusCodeDto = SignatureStatusCodeDto.SignatureRequiredPinPadError };
				Log.Error(
					string.Format(ErrorMessages.DeviceConnectionLost, this.LaneContext.Config.LaneId),
					exception,
					this.TransactionData);
			}

			return finalizedData;
		}

		/// <summary>
		/// The entry method is always ContactlessIcc here. ProcessedOnline is true only when the
		/// host responded, the transaction is not offline and going online did not fail.
		/// GetSignature follows the current signature status.
		/// </summary>
		internal FinalizeTransactionBeginningEventArgs GetFinalizeTransactionEvent(
			TlvCollection responseTags,
			IHostResponse hostResponse)
		{
			var prompts = new PinPadPromptMessagesLocalized(this.LaneContext.PinPad.CultureInfo);
			FinalizeTransactionBeginningEventArgs finalizeTransactionBeginningEvent =
				new FinalizeTransactionBeginningEventArgs(BeginningEventAction.CacheKey)
				{
					Approved = hostResponse.IsApproved,
					CurrencyCode = this.LaneContext.Config.Transaction.CurrencyCode,
					ProcessedOnline =
						hostResponse.StatusCode != TransactionFlowStatus.NoHostResponse &&
						!this.IsOfflineTransaction && !this.FailedToGoOnline,
					ApprovalCode = hostResponse.HostApprovalNumber,
					CardDataEntryMethod = CardDataEntryMethods.ContactlessIcc,
					ResponseTags = responseTags,
					GetSignature =
						SignatureStatusCodeExtension.SignatureIsRequired(this.TransactionData.SignatureStatusCodeDto),
					IsOfflineTransaction = this.IsOfflineTransaction,
					QuickChipEnabled = this.LaneContext.Config.Application.QuickChip,
					IsEmvAuthorizationConfirmation = this.TransactionData.CardData.IsEmvAuthorizationConfirmationResponse
				};

			// The prompt depends on type and verdict. For example, an approved
			// CreatePaymentAccount shows PaymentAccountCreated and a declined one shows
			// PaymentAccountCreationFailed, while other types use Approved or Declined.
			switch (this.TransactionData.TransactionType)
			{
				case TransactionType.CreatePaymentAccount:
					finalizeTransactionBeginningEvent.Prompt = hostResponse.IsApproved ? prompts.PaymentAccountCreated : prompts.PaymentAccountCreationFailed;
					finalizeTransactionBeginningEvent.DeclinePrompt = prompts.PaymentAccountCreationFailed;
					break;
				case TransactionType.UpdatePaymentAccount:
					finalizeTransactionBeginningEvent.Prompt = hostResponse.IsApproved ? prompts.PaymentAccountUpdated : prompts.PaymentAccountUpdateFailed;
					finalizeTransactionBeginningEvent.DeclinePrompt = prompts.PaymentAccountUpdateFailed;
					break;
				default:
					finalizeTransactionBeginningEvent.Prompt = hostResponse.IsApproved ? prompts.Approved : prompts.Declined;
					finalizeTransactionBeginningEvent.DeclinePrompt = prompts.Declined;
					break;
			}

			return finalizeTransactionBeginningEvent;
		}

		/// <summary>
		/// The prompt is the host message upper-cased with the invariant culture, for example "sign
		/// here" becomes "SIGN HERE". A blank message falls back to the localized signature prompt.
		/// </summary>
		internal GetSignatureEntryBeginningEventArgs GetSignatureEntryBeginningEvent(IHostResponse hostResponse)
		{
			var prompts = new PinPadPromptMessagesLocalized(this.LaneContext.PinPad.CultureInfo);
			var getSignatureEntryBeginningEvent = new GetSignatureEntryBeginningEventArgs(BeginningEventAction.CacheKey)
			{
				Format = this.LaneContext.Config.Transaction.SignatureFormat,
				Prompt =
					!string.IsNullOrWhiteSpace(hostResponse.HostResponseMessage)
						? hostResponse.HostResponseMessage.ToUpper(CultureInfo.InvariantCulture)
						: prompts.Signature,
			};

			return getSignatureEntryBeginningEvent;
		}


		/// <summary>
		/// Derives the CVM from the card tags and stores it, together with pinRequired, in the
		/// fields the PIN and signature steps read. It throws when the card data is not contactless
		/// ICC.
		/// </summary>
		private CvmPerformed GetCvmPerformed()
		{
			var cardData = this.CardData as ContactlessIccCardData;
			if (cardData == null)
			{
				throw new TransactionFlowException("Transaction card data is not contactless ICC");
			}

			// For a bypassed PIN, the first byte of the CVM results tag is overwritten with 0x1E
			// before evaluation, which changes the CVM computed below.
			if (this.TransactionData.PinBypassed && cardData.Tags.ContainsKey(EmvTag.CardholderVerificationMethodResults))
			{
				cardData.Tags[EmvTag.CardholderVerificationMethodResults].SetValue((byte)0x1E, 0);
			}

			// Always passed as true, so the CVM is evaluated as for a debit-capable terminal.
			var debitCapable = true;
			bool verified;
			this.cvmPerformed = EmvUtility.GetCvmPerformed(cardData.Tags, out verified, out this.pinRequired, debitCapable);

			// A bypassed PIN leaves PinVerified as it was, false when it was set during the
			// bypass.
			if (!this.TransactionData.PinBypassed)
			{
				this.TransactionData.PinVerified = verified;
			}

			return this.cvmPerformed;
		}

		/// <summary>
		/// Initializes the signature status.
		/// </summary>
		public override void InitializeSignatureStatus()
		{
			// The factory picks a prompt from the transaction data and cvmPerformed, so
			// GetCvmPerformed must run first.
			Log.Debug("Initializing whether signature is required", this.TransactionData);

			if (this.TransactionData == null)
			{
				throw new TransactionFlowException("TransactionData is null.");
			}

			var prompt = SignaturePromptFactory.GetPrompt(this.TransactionData, this.cvmPerformed);
			// Finds the amount-based prompt either directly or one decorator level down, and gives
			// it the total and the signature threshold before the status is read.
			var amountPromptDecorator = prompt as IHasAmountSignaturePrompt ?? (prompt as ISignaturePromptDecorator)?.WrappedPrompt as IHasAmountSignaturePrompt;
			if (amountPromptDecorator != null)
			{
				amountPromptDecorator.TransactionAmount = this.TransactionData.TotalAmount;
				amountPromptDecorator.ThresholdAmount = this.TransactionData.CreditSaleSignatureThresholdAmount;
			}

			this.TransactionData.SignatureStatusCodeDto = prompt.GetStatus();
		}

		/// <summary>
		/// Asks the card tags for the offline verdict, and throws when the card data is not
		/// contactless ICC.
		/// </summary>
		private OfflineProcessingResult CheckOfflineResult()
		{
			var cardData = this.CardData as ContactlessIccCardData;
			if (cardData == null)
			{
				throw new TransactionFlowException("Transaction card data is not EMV Contactless ICC");
			}

			return EmvUtility.CheckOfflineResult(cardData.Tags);
		}

		/// <summary>
		/// Approved gives Success with the total as the approved amount. Any other value,
		/// NotRequired included, gives Declined with no approved amount, so callers filter out
		/// NotRequired first.
		/// </summary>
		internal IHostResponse CreatePreHostProcessingOfflineHostResponse(OfflineProcessingResult offlineProcessingResult)
		{
			var returnValue = new HostResponse
				{
					HostCardLogo = CardLogo.Get(this.TransactionData.AccountNumber),
					HostTransactionDateTime = DateTime.UtcNow,
					HostRequestWasApproved = offlineProcessingResult == OfflineProcessingResult.Approved
				};

			if (offlineProcessingResult == OfflineProcessingResult.Approved)
			{
				returnValue.HostApprovedAmount = this.TransactionData.TotalAmount;
			}

			returnValue.IsApproved = returnValue.HostRequestWasApproved;
			returnValue.StatusCode = returnValue.IsApproved ? TransactionFlowStatus.Success : TransactionFlowStatus.Declined;
			returnValue.LogMessages = new List<string> { "EMV transaction " + (returnValue.IsApproved ? "approved" : "declined") + " by card" };

			return returnValue;
		}

		/// <summary>
		/// Defaults to the host's required tag list. Whatever the pad returns is merged into the
		/// card tags.
		/// </summary>
		private async Task GetRequiredEmvTagsAsync(EmvTag[] requiredTags = null)
		{
			GetRequiredEmvTagsBeginningEventArgs getRequiredEmvTagsBeginningEvent =
				new GetRequiredEmvTagsBeginningEventArgs(BeginningEventAction.CacheKey)
				{
					CurrencyCode = this.LaneContext.Config.Transaction.CurrencyCode,
					Prompt = string.Empty,
					TransactionType = this.TransactionData.TransactionType,
					RequestedTags = requiredTags ?? this.Host.RequiredEmvTags,
					TransactionDataEntryMode = this.TransactionData.EntryMode
				};

			this.MergeEmvTags(await this.LaneContext.PinPad.GetRequiredEmvTagsAsync(getRequiredEmvTagsBeginningEvent));
		}

		/// <summary>
		/// Existing keys are overwritten only by non-empty values, so a tag that already has bytes
		/// keeps them when a zero-length value arrives. New keys are always added, even with empty
		/// values.
		/// </summary>
		private void MergeEmvTags(TlvCollection tags)
		{
			var cardData = this.CardData as ContactlessIccCardData;
			if (cardData == null)
			{
				throw new TransactionFlowException("Transaction card data is not contactless ICC");
			}

			// Makes sure a collection exists even when nothing is merged.
			if (cardData.Tags == null)
			{
				cardData.Tags = new TlvCollection();
			}

			if (tags == null)
			{
				Log.Debug("Merge EMV tags, tags is null", this.TransactionData);
				return;
			}

			foreach (var tagEntry in tags)
			{
				if (cardData.Tags.ContainsKey(tagEntry.Key))
				{
					if (tagEntry.Value.Length > 0)
					{
						cardData.Tags[tagEntry.Key] = tagEntry.Value;
					}
				}
				else
				{
					cardData.Tags.Add(tagEntry.Key, tagEntry.Value);

				}
			}
		}

		/// <summary>
		/// Builds a reversal from the transaction data, credentials, pad identity and capabilities,
		/// and the host transaction id. It must run before the response fields are cleared. new
		/// Guid throws if RequestId is not in Guid format.
		/// </summary>
		private void QueueReversal(IHostResponse hostResponse)
		{
			var reversalRequest = new ReversalRequestDto
			{
				CardHolderPresentCode = this.TransactionData.CardHolderPresentCode,
				Configuration = new TransactionIdRequestConfigurationDto
				{
					MarketCode = TransactionData.MarketCode
				},
				PaymentType = this.TransactionData.PaymentType,
				ReferenceNumber = this.TransactionData.ReferenceNumber,
				ClerkNumber = this.TransactionData.ClerkNumber,
				ConvenienceFeeAmount = this.TransactionData.ConvenienceFeeAmount,
				ShiftId = this.TransactionData.ShiftId,
				TicketNumber = this.TransactionData.TicketNumber,
				TerminalId = this.TransactionData.Credentials.TerminalId,
				TransactionAmount = this.TransactionData.TotalAmount,
				TransactionId = hostResponse.HostTransactionId,
				AccountToken = this.TransactionData.Credentials.AccountToken,
				AccountId = this.TransactionData.Credentials.AccountId,
				AcceptorId = this.TransactionData.Credentials.AcceptorId,
				ApplicationId = this.TransactionData.ApplicationSection.ApplicationId,
				ApplicationVersion = this.TransactionData.ApplicationSection.ApplicationVersion,
				ApplicationName = this.TransactionData.ApplicationSection.ApplicationName,
				TestMode = this.LaneContext.Config.Application.TestMode,
				RequestId = this.TransactionData.RequestId,
				LaneId = this.LaneContext.Config.LaneId,
				CardData = this.CardData,
				TerminalModel = this.LaneContext.PinPad.Model,
				TerminalSerialNumber = this.LaneContext.PinPad.SerialNumber,
				TerminalEMVKernelVersion = this.LaneContext.PinPad.EmvKernelVersion,
				PinPadCapability = new PinPadCapability(
					this.LaneContext.PinPad.CanDoContactlessIccCardEntry,
					this.LaneContext.PinPad.CanDoContactIccCardEntry,
					this.LaneContext.PinPad.CanDoContactlessMsdCardEntry,
					this.LaneContext.PinPad.CanDoSwipedCardEntry,
					this.LaneContext.PinPad.CanDoKeyedCardEntry),
				TerminalEnvironmentCode = this.LaneContext.Config.PinPad.IsUnattended ? Hosts.Express.TerminalEnvironmentCode.LocalUnattended.ToString() : Hosts.Express.TerminalEnvironmentCode.LocalAttended.ToString(),
				TerminalType = this.LaneContext.Config.PinPad.TerminalType,
				EmvEnabled = true,
				AllowPartialApprovals = this.TransactionData.AllowPartialApprovals,
				DuplicateCheckDisable = !this.TransactionData.CheckForDuplicateTransactions
			};

			// The message is saved for automatic publishing on the reversal channel, keyed by the
			// request id.
			this._channelMessagePublisher.CreateAndSaveAutoPublishingMessage(
				reversalRequest,
				new Guid(this.TransactionData.RequestId),
				Channel.PostReversalToHost);

			var messageText = string.Format("Queued Reversal. Amount:[{0}] RequestId:[{1}]", this.TransactionData.TotalAmount, this.TransactionData.RequestId);
			Log.Info(messageText, this.TransactionData);
			Log.Certification(messageText);
		}

		/// <summary>
		/// Queues a Force for an offline card approval. Unlike a reversal it carries no host
		/// transaction id, only the transaction's own approval number.
		/// </summary>
		private void QueueForce()
		{
			var requestDto = new CardForceOfflineRequestDto
			{
				ClerkNumber = this.TransactionData.ClerkNumber,
				TotalAmount = this.TransactionData.TotalAmount,
				ReferenceNumber = this.TransactionData.ReferenceNumber,
				ShiftId = this.TransactionData.ShiftId,
				TicketNumber = this.TransactionData.TicketNumber,
				CardHolderPresentCode = this.TransactionData.CardHolderPresentCode,
				ApprovalNumber = this.TransactionData.ApprovalNumber,
				AccountToken = this.TransactionData.Credentials.AccountToken,
				AccountId = this.TransactionData.Credentials.AccountId,
				AcceptorId = this.TransactionData.Credentials.AcceptorId,
				ApplicationId = this.TransactionData.ApplicationSection.ApplicationId,
				ApplicationVersion = this.TransactionData.ApplicationSection.ApplicationVersion,
				ApplicationName = this.TransactionData.ApplicationSection.ApplicationName,
				TestMode = this.LaneContext.Config.Application.TestMode,
				TerminalId = this.TransactionData.Credentials.TerminalId,
				CardData = this.CardData,
				RequestId = this.TransactionData.RequestId.ToString(),
				LaneId = this.LaneContext.Config.LaneId,
			};

			this._channelMessagePublisher.CreateAndSaveAutoPublishingMessage(
				requestDto,
				new Guid(this.TransactionData.RequestId),
				Channel.PostForceToHost);

			string message = string.Format("Queued transaction as Force. Amount:[{0}] RequestId:[{1}]", requestDto.TotalAmount, requestDto.RequestId);
			Log.Info(message, this.TransactionData);
			Log.Certification(message);
		}

		/// <summary>
		/// Removes the card and optionally resets the pad. A pad failure is logged and swallowed,
		/// and a failed removal also skips the reset.
		/// </summary>
		private async Task RemoveCardAsync(bool isReset)
		{
			try
			{
				await this.LaneContext.PinPad.RemoveCardAsync();
				if (isReset)
				{
					await this.LaneContext.PinPad.ResetAsync();
				}
			}
			catch (PinPadException exception)
			{
				Log.Error("Error with PIN pad remove card or reset", exception, this.TransactionData);
			}
		}

		/// <summary>
		/// Fills the interface device serial number tag, when it is missing or empty, with the last
		/// eight ASCII characters of the pad serial. For example, ABCDEFGHIJ becomes CDEFGHIJ. A
		/// tag that already has a value is kept.
		/// </summary>
		private void VerifyPinPadSerialNumber()
		{
			var pinPadSerialNumber = this.LaneContext.PinPad.SerialNumber;
			// A null serial makes this comparison false, so no truncation happens.
			if (pinPadSerialNumber?.Length > 8)
			{
				pinPadSerialNumber = pinPadSerialNumber.Substring(pinPadSerialNumber.Length - 8);
			}

			var contactlessCardData = this.CardData as ContactlessIccCardData;

			if (contactlessCardData == null)
			{
				Log.Info("Transaction card data is not contactless ICC", this.TransactionData);
				Log.Certification("Transaction card data is not contactless ICC");
				throw new TransactionFlowException("Transaction card data is not contactless ICC");
			}

			if (!contactlessCardData.Tags.ContainsKey(EmvTag.InterfaceDeviceSerialNumber))
			{
				// GetBytes rejects a null string, so the serial has to be non-null whenever the
				// tag needs filling.
				contactlessCardData.Tags.Add(EmvTag.InterfaceDeviceSerialNumber, Encoding.ASCII.GetBytes(pinPadSerialNumber));
			}
			else
			{
				if (contactlessCardData.Tags[EmvTag.InterfaceDeviceSerialNumber] == null ||
					contactlessCardData.Tags[EmvTag.InterfaceDeviceSerialNumber].Length == 0)
				{
					contactlessCardData.Tags[EmvTag.InterfaceDeviceSerialNumber] = Encoding.ASCII.GetBytes(pinPadSerialNumber);
				}
			}
		}

		/// <summary>
		/// Merges, in order, the host's tags, EmvDto.RequiredEmvTags and the certification logging
		/// tags, skipping duplicates, so each tag appears once in first-seen order.
		/// </summary>
		private List<EmvTag> PreHostProcessingGetRequiredTags()
		{
			// Get the required EMV tags from the host interface.
			var tags = new List<EmvTag>(this.Host.RequiredEmvTags);

			// Append tags in EmvDto.RequiredEmvTags.
			foreach (var requiredEmvTag in EmvDto.RequiredEmvTags)
			{
				if (!tags.Contains(requiredEmvTag))
				{
					tags.Add(requiredEmvTag);
				}
			}

			// Append the necessary tags for certification logging
			foreach (var certificationEmvTag in EmvCertificationTagsLogger.TagsToLogForCertification)
			{
				if (!tags.Contains(certificationEmvTag))
				{
					tags.Add(certificationEmvTag);
				}
			}

			return tags;
		}

		/// <summary>
		/// Card approved: a DebitSale with RejectOfflineApproval becomes Declined, and anything
		/// else queues a Force and stays Approved. Card declined: a declined response. NotRequired:
		/// null, so the caller proceeds online.
		/// </summary>
		private IHostResponse PreHostProcessingResultAsync(CvmPerformed cvmPerformed)
		{
			var offlineResult = this.CheckOfflineResult();
			if (offlineResult == OfflineProcessingResult.Approved)
			{
				string offlineMessage = string.Empty;

				bool isDeclineOfflineResult = this.TransactionData.TransactionType == TransactionType.DebitSale && this.TransactionData.RejectOfflineApproval;
				if (isDeclineOfflineResult)
				{
					offlineResult = OfflineProcessingResult.Declined;
					offlineMessage = "REJECTED_OFFLINE_APPROVAL: The transaction was declined offline";
				}
				else
				{
					this.QueueForce();
					offlineMessage = "The transaction was approved offline by the card prior to going online. A request to send a Force online has been queued.";
				}

				Log.Info(offlineMessage, this.TransactionData);
				Log.Certification(offlineMessage);
			}


			if (offlineResult != OfflineProcessingResult.NotRequired)
			{
				return this.CreatePreHostProcessingOfflineHostResponse(offlineResult);
			}

			return null;
		}

		/// <summary>
		/// Converts Debit to Credit when the CVM is None, or is OnlinePin with no PIN held. For
		/// example, debit with OnlinePin and no PIN becomes Credit unless the type is
		/// non-convertible, or debit below the CVM limit is allowed and the PIN was not bypassed.
		/// </summary>
		public override void PreHostProcessingCheckIfDebitShouldBeConvertedToCredit(CvmPerformed cvmPerformed)
		{
			// If no pin and debit should now be credit
			if (this.TransactionData.PaymentType == PaymentType.Debit &&
				(cvmPerformed == CvmPerformed.None || ((cvmPerformed == CvmPerformed.OnlinePin) && this.TransactionData.CardPinData == null)))
			{
				//if transaction type does not support debit to credit, bypass the debit to credit conversion
				if (this.TransactionData.CustomFlow.TransactionTypeNotConvertible)
				{
					// Types marked non-convertible stay as Debit.
					return;
				}

				// Below-limit debit stays as Debit unless the cardholder bypassed the PIN.
				if (this.TransactionData.CustomFlow.AllowDebitOnBellowCvmLimit && !this.TransactionData.PinBypassed)
				{
					return;
				}

				Log.Info("Debit was either identified or selected as the payment type, but is being changed to credit because no PIN was entered.", this.TransactionData);
				Log.Certification("Debit was either identified or selected as the payment type, but is being changed to credit because no PIN was entered.");

				this.TransactionData.PaymentType = PaymentType.Credit;
			}
		}
		/// <summary>
		/// Clears the approval fields and marks the response Declined with code 0, so the receipt
		/// reflects the failed finalize.
		/// </summary>
		private void SetPostHostResponseForErrorAfterOnlineApproval(IHostResponse hostResponse)
		{
			hostResponse.ExpressResponseCode = null;
			hostResponse.ExpressResponseMessage = null;
			hostResponse.HostApprovalNumber = null;
			hostResponse.HostApprovedAmount = 0.00m;
			hostResponse.HostRawResponse = null;
			hostResponse.HostResponseCode = null;
			hostResponse.HostResponseMessage = null;
			hostResponse.HostTransactionId = null;
			hostResponse.StatusCode = TransactionFlowStatus.Declined;
			hostResponse.TriPosHostResponseCode = 0;
		}

		/// <summary>
		/// Clears the same fields for a card decline after an online approval.
		/// </summary>
		private void SetPostHostResponseForDeclineAfterOnlineApproval(IHostResponse hostResponse)
		{
			hostResponse.ExpressResponseCode = null;
			hostResponse.ExpressResponseMessage = null;
			hostResponse.HostApprovalNumber = null;
			hostResponse.HostApprovedAmount = 0.00m;
			hostResponse.HostRawResponse = null;
			hostResponse.HostResponseCode = null;
			hostResponse.HostResponseMessage = null;
			hostResponse.HostTransactionId = null;
			hostResponse.StatusCode = TransactionFlowStatus.Declined;
			hostResponse.TriPosHostResponseCode = 0;
		}

		/// <summary>
		/// Logs the failure, and when the host approved, queues a reversal and clears the response.
		/// The finally block clears it even if queueing fails. The card is always removed and the
		/// pad reset, and errors there are swallowed.
		/// </summary>
		private async Task PostHostProcessingFinalizeExceptionAsync(IHostResponse hostResponse, Exception exception)
		{
			var consoleMessage = "[GENAC2 -> Error] Error finishing EMV transaction. Exception: " + exception.Message;
			Log.Certification(consoleMessage);
			Log.Error(consoleMessage, this.TransactionData);

			hostResponse.LogMessages.Add("An error occurred while completing EMV transaction");

			if (hostResponse.IsApproved)
			{
				try
				{
					hostResponse.LogMessages.Add("The transaction was approved online but an error occurred in finalizing the transaction");
					Log.Info("The transaction was approved online but an error occurred in finalizing the transaction", this.TransactionData);
					this.QueueReversal(hostResponse);
					hostResponse.LogMessages.Add("A request to reverse the online approval has been queued");
					Log.Certification("A request to reverse the online approval has been queued");
					Log.Info("A request to reverse the online approval has been queued", this.TransactionData);
				}
				catch (Exception reversalException)
				{
					Log.Error("An error occured queueing the reversal", reversalException, this.TransactionData);
					hostResponse.LogMessages.Add("An error occured queueing the reversal");

					// HostTransactionId is read here, before the finally block clears it.
					hostResponse.LogMessages.Add("The transaction with transactionId=" + hostResponse.HostTransactionId + " needs to be reversed");
					var reversalMessage = "An error occured queueing the reversal: The transaction with transactionId=" + hostResponse.HostTransactionId + " needs to be reversed";
					Log.Warn(reversalMessage, this.TransactionData);
					Log.Certification(reversalMessage);
				}
				finally
				{
					//Must set host response to an error status so when the receipts are printed the transaction will
					//have the proper message and response code
					this.SetPostHostResponseForErrorAfterOnlineApproval(hostResponse);
				}
			}

			await this.RemoveCardAsync(true);
		}

		/// <summary>
		/// Same reversal pattern as the finalize failure, but the card is not removed.
		/// </summary>
		private void PostHostProcessingCardDecline(IHostResponse hostResponse)
		{
			Log.Certification("[GENAC2 -> Declined by card after online approval] EMV transaction declined by card after online processing. A reversal has been queued.");

			hostResponse.LogMessages.Add("EMV transaction declined by card after online processing");
			Log.Info("EMV transaction declined by card after online processing", this.TransactionData);

			if (hostResponse.IsApproved)
			{
				try
				{
					hostResponse.LogMessages.Add("The transaction was approved online but declined by card after online processing");
					Log.Info("The transaction was approved online but declined by card after online processing", this.TransactionData);
					this.QueueReversal(hostResponse);
					hostResponse.LogMessages.Add("A request to reverse the online approval has been queued");
					Log.Info("A request to reverse the online approval has been queued", this.TransactionData);
				}
				catch (Exception exception)
				{
					hostResponse.LogMessages.Add("An error occured queueing the reversal");
					Log.Error("An error occured queueing the reversal", exception, this.TransactionData);

					hostResponse.LogMessages.Add("The transaction with transactionId=" + hostResponse.HostTransactionId + " needs to be reversed");
					Log.Warn("The transaction with transactionId=" + hostResponse.HostTransactionId + " needs to be reversed", this.TransactionData);
				}
				finally
				{
					// Must set host response to an error status so when the receipts are printed the transaction will
					// have the proper message and response code
					this.SetPostHostResponseForDeclineAfterOnlineApproval(hostResponse);
				}
			}
		}

		/// <summary>
		/// A card approval after a host decline or failure queues a Force. Issuer script results
		/// also queue a transaction update when the host asked for one.
		/// </summary>
		private void PostHostProcessingCardApprove(IHostResponse hostResponse, TlvCollection tags)
		{
			var message = "EMV transaction approved by card after online processing";
			Log.Certification("[GENAC2 -> Approved by card after online approval] " + message + ".");

			hostResponse.LogMessages.Add(message);
			Log.Info(message, this.TransactionData);

			if (!hostResponse.IsApproved)
			{
				this.QueueForce();
				var queuedMessage = "The transaction was declined online or failed to be processed online but was approved by the card after online attempt, so a request to force the online approval has been queued";
				hostResponse.LogMessages.Add(queuedMessage);
				Log.Info(queuedMessage, this.TransactionData);
			}

			if (hostResponse.TransactionUpdateRequired && this.HasIssuerScriptsResult(tags))
			{
				this.QueueTransactionUpdate(hostResponse, tags);
			}
		}

		/// <summary>
		/// True when the card returned issuer script results.
		/// </summary>
		private bool HasIssuerScriptsResult(TlvCollection tags)
		{
			return tags.ContainsKey(EmvTag.IssuerScriptResults);
		}

		/// <summary>
		/// Only the issuer script results tag is copied into the update, along with credentials and
		/// the host transaction id.
		/// </summary>
		private void QueueTransactionUpdate(IHostResponse hostResponse, TlvCollection tags)
		{
			var issuerScriptResult = new TlvCollection();
			issuerScriptResult.Add(new KeyValuePair<EmvTag, byte[]>(EmvTag.IssuerScriptResults, tags[EmvTag.IssuerScriptResults]));

			// Queue an update message.
			var updateRequest = new TransactionUpdateRequestDto
			{
				AccountToken = this.TransactionData.Credentials.AccountToken,
				AccountId = this.TransactionData.Credentials.AccountId,
				AcceptorId = this.TransactionData.Credentials.AcceptorId,
				ApplicationId = this.TransactionData.ApplicationSection.ApplicationId,
				ApplicationVersion = this.TransactionData.ApplicationSection.ApplicationVersion,
				ApplicationName = this.TransactionData.ApplicationSection.ApplicationName,
				TestMode = this.LaneContext.Config.Application.TestMode,
				RequestId = this.TransactionData.RequestId.ToString(),
				TransactionId = hostResponse.HostTransactionId,
				IssuerScriptResults = issuerScriptResult
			};

			this._channelMessagePublisher.CreateAndSaveAutoPublishingMessage(
				updateRequest,
				new Guid(this.TransactionData.RequestId),
				Channel.PostTransactionUpdateToHost);

			var messageText = "Queued TransactionUpdate. TransactionId:[" + updateRequest.TransactionId + "] RequestId:[" + this.TransactionData.RequestId + "]";
			Log.Info(messageText, this.TransactionData);
			Log.Certification(messageText);
		}

		/// <summary>
		/// Same reversal-then-clear pattern when response tags are missing or empty.
		/// </summary>
		private void PostHostProcessingMissingTags(IHostResponse hostResponse)
		{
			var message = "An error occurred while completing EMV transaction, tags are missing or empty";
			Log.Certification(message);

			hostResponse.LogMessages.Add(message);
			Log.Error(message, TransactionData);

			if (hostResponse.IsApproved)
			{
				try
				{
					hostResponse.LogMessages.Add("The transaction was approved online but an error occurred in post host processing");
					Log.Info("The transaction was approved online but an error occurred in post host processing", this.TransactionData);
					this.QueueReversal(hostResponse);
					hostResponse.LogMessages.Add("A request to reverse the online approval has been queued");
					Log.Info("A request to reverse the online approval has been queued", this.TransactionData);
				}
				catch (Exception exception)
				{
					hostResponse.LogMessages.Add("An error occured queueing the reversal");
					Log.Error("An error occured queueing the reversal", exception, this.TransactionData);

					hostResponse.LogMessages.Add("The transaction with transactionId=" + hostResponse.HostTransactionId + " needs to be reversed");
					Log.Warn("The transaction with transactionId=" + hostResponse.HostTransactionId + " needs to be reversed", this.TransactionData);
				}
				finally
				{
					// Must set host response to an error status so when the receipts are printed the transaction will
					// have the proper message and response code
					this.SetPostHostResponseForErrorAfterOnlineApproval(hostResponse);
				}
			}
		}

		/// <summary>
		/// Acts only when a signature is required and the host approved. A pad without signature
		/// entry gets the not-supported status, changed to not required for unattended listed
		/// types.
		/// </summary>
		private async Task GetSignatureData(IHostResponse hostResponse)
		{
			if (SignatureStatusCodeExtension.SignatureIsRequired(TransactionData.SignatureStatusCodeDto) && hostResponse.IsApproved)
			{
				// Most Pin Pads don't allow this, but just in case
				if (!this.LaneContext.PinPad.CanDoSignatureEntry)
				{
					TransactionData.SignatureStatusCodeDto = SignatureStatusCodeDto.SignatureRequiredNotSupportedByPinPad;
					if (TransactionData.Lane.Config.PinPad.IsUnattended &&
						CustomTransactionFlow.TransactionTypeThatRequiredSignatureChangeForUnAttendedDevices.Contains(TransactionData.TransactionType))
					{
						TransactionData.SignatureStatusCodeDto = SignatureStatusCodeDto.SignatureNotRequiredByTransactionType;
					}

					return;
				}

				try
				{
					var beginningEvent = GetSignatureEntryBeginningEvent(hostResponse);

					TransactionData.SignatureData = await this.LaneContext.PinPad.GetSignatureEntryAsync(beginningEvent);
					// A null signature leaves the required status unchanged.
					if (TransactionData.SignatureData != null)
					{
						TransactionData.SignatureStatusCodeDto = SignatureStatusCodeDto.SignaturePresent;
					}
				}
				catch (PinPadException exception)
				{
					// A cardholder cancel and a file timeout become statuses. Other pad errors are
					// rethrown.
					if (exception.Status == TransactionFlowStatus.DeviceFileCancel)
					{
						TransactionData.SignatureStatusCodeDto = SignatureStatusCodeDto.SignatureRequiredCancelledByCardholder;

						Log.Debug("Cardholder cancelled getting the signature", TransactionData);

						return;
					}

					if (exception.Status == TransactionFlowStatus.DeviceFileTimeout)
					{
						TransactionData.SignatureStatusCodeDto = SignatureStatusCodeDto.SignatureRequiredPinPadError;

						Log.Debug("PIN pad timed out while getting the signature", TransactionData);

						return;
					}

					throw;
				}
				catch (TimeoutException)
				{
					// A plain TimeoutException is treated like a pad timeout.
					TransactionData.SignatureStatusCodeDto = SignatureStatusCodeDto.SignatureRequiredPinPadError;

					Log.Debug("PIN pad timed out while getting the signature", TransactionData);
				}
			}
		}

		/// <summary>
		/// Requires a PIN when cashback is requested without a PIN CVM. For example, cashback 5.00
		/// with a Signature CVM returns true. On the pad class tested here, a debit sale or return
		/// whose card asked for a PIN also returns true.
		/// </summary>
		private bool CheckIfPinNeeded(CvmPerformed cvmPerformed)
		{
			// PinAndSignature counts as a PIN CVM only when a PIN is already held.
			var pinCvm = cvmPerformed == CvmPerformed.OnlinePin || (cvmPerformed == CvmPerformed.PinAndSignature && this.TransactionData.CardData.CardPinData != null);

			if (this.TransactionData.CashbackAmount > 0 && !pinCvm)
			{
				return true;
			}

			if (this.LaneContext.PinPad is VeriFoneFormAgentXpiPinPad && this.TransactionData.CardData.CardPinData == null && pinRequired)
			{
				if (this.TransactionData.TransactionType == TransactionType.DebitSale || this.TransactionData.TransactionType == TransactionType.DebitReturn)
				{
					//Always get Pin for Debit
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Prompts for a PIN only when the pad is connected and in interactive mode. Otherwise it
		/// just logs why it could not.
		/// </summary>
		private async Task GetPinData()
		{
			if (this.LaneContext.PinPad.IsConnected && this.TransactionData.IsPinPadInteractiveMode)
			{
				Log.Debug("Getting debit PIN", this.TransactionData);
				GetPinEntryBeginningEventArgs getPinEntryBeginningEvent =
							new GetPinEntryBeginningEventArgs(BeginningEventAction.CacheKey)
							{
								Prompt = new PinPadPromptMessagesLocalized(this.LaneContext.PinPad.CultureInfo).EnterPin,
								AccountNumber = this.TransactionData.AccountNumber
							};
				var cardPinData = await this.LaneContext.PinPad.GetPinEntryAsync(getPinEntryBeginningEvent).ConfigureAwait(false);
				if (cardPinData != null)
				{
					this.TransactionData.CardData.CardPinData = cardPinData;
				}
				else
				{
					// A null PIN from the pad is recorded as bypassed and unverified, which later
					// drives the CVM rewrite and the debit-to-credit conversion.
					this.TransactionData.PinBypassed = true;
					this.TransactionData.PinVerified = false;
				}
			}
			else
			{
				if (!this.LaneContext.PinPad.IsConnected)
				{
					Log.Debug("PIN pad is not connected. Cannot get PIN pad.", this.TransactionData);
				}

				if (!this.TransactionData.IsPinPadInteractiveMode)
				{
					Log.Debug("PIN pad is not in interactive mode. Cannot get PIN pad.", this.TransactionData);
				}
			}
		}
	}
}
