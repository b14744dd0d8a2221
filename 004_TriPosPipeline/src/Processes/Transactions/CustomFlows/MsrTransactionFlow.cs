/*
 * Holds the shared post-host logic for MSR custom flows. Both pre-host steps only initialise the
 * signature status and return no host response. The post-host steps finish the transaction on the
 * PIN pad and turn failures into either a rethrow or QueueForLater. PIN pad cancel, timeout,
 * device-swap and lost-connection statuses are generally rethrown, while other errors usually
 * become QueueForLater. The pre-read path forces the offline flag while
 * FinishPreReadTransactionAsync builds its event args. Debit handling switches to credit when no
 * usable PIN verification exists, and GetDebitPinAsync prompts for the PIN and stores it on the
 * transaction.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using TriPos.Shared.Extensions;

namespace TriPos.Pipeline.Processes.Transactions.CustomFlows;

internal abstract class MsrTransactionFlow : CustomTransactionFlow
{
	protected MsrTransactionFlow
	(
		Common.ILaneContext laneContext,
		Hosts.Interfaces.IHost host,
		Pipelines.Dto.ITransactionFlowDto transactionData,
		Shared.Common.CardData cardData
	)
		: base (laneContext, host, transactionData, cardData)
	{ }

	public override async Task<Shared.Common.OfflineProcessingResult> PostHostProcessingPreReadAsync
	(
		Hosts.Interfaces.IHostResponse hostResponse
	)
	{
		Shared.Logging.Log.Debug ("MSR post host pre-read processing", TransactionData);

		// Null inputs are reported as a TransactionFlowException with LocalError status, not
		// through ThrowIfArgIsNull as in the other methods.
		if (TransactionData is null)
		{
			throw new Shared.Exceptions.TransactionFlowException
			(
				"MSR pre-read post host processing, transaction data is null",
				Shared.Common.TransactionFlowStatus.LocalError
			);
		}

		if (hostResponse is null)
		{
			throw new Shared.Exceptions.TransactionFlowException
			(
				"MSR pre-read post host processing, host response is null",
				Shared.Common.TransactionFlowStatus.LocalError
			);
		}

		var returnValue = Shared.Common.OfflineProcessingResult.Successful;

		// The response's log list is made non-null before any finishing work runs.
		if (hostResponse.LogMessages is null)
		{
			hostResponse.LogMessages = new List<string> ();
		}

		try
		{
			// The current offline flag is saved and forced to true, so the finalize event args
			// built in FinishPreReadTransactionAsync carry IsOfflineTransaction as true. The saved
			// value is written back after finishing returns.
			var currentIsOfflineTransaction = IsOfflineTransaction;

			IsOfflineTransaction = true;

			await FinishPreReadTransactionAsync (hostResponse);
			// Approval is set here rather than read from the host, so every pre-read whose finish
			// returns counts as approved.
			hostResponse.IsApproved = true;

			IsOfflineTransaction = currentIsOfflineTransaction;
		}
		catch (PinPads.Exceptions.PinPadException pinPadException)
			when (pinPadException.Status == Shared.Common.TransactionFlowStatus.RequestCanceled
				|| pinPadException.Status == Shared.Common.TransactionFlowStatus.RequestTimeout
				|| pinPadException.Status == Shared.Common.TransactionFlowStatus.DeviceSwappingFailed
				|| pinPadException.Status == Shared.Common.TransactionFlowStatus.PinpadConnectionLost)
		{
			throw;
		}
		catch (Exception)
		{
			// Any other failure during the pre-read finish tells the caller to queue the transaction for
			// later instead of failing it.
			returnValue = Shared.Common.OfflineProcessingResult.QueueForLater;
			return returnValue;
		}

		// After the assignment above, IsApproved is true here. On an unattended PIN pad,
		// transaction types in TransactionTypeThatRequiredSignatureChangeForUnAttendedDevices are
		// marked SignatureNotRequiredByUnattendedPinPad.
		if (hostResponse.IsApproved)
		{
			if (TransactionData.Lane.Config.PinPad.IsUnattended
				&& TransactionTypeThatRequiredSignatureChangeForUnAttendedDevices.Contains (TransactionData.TransactionType))
			{
				TransactionData.SignatureStatusCodeDto = Shared.Common.SignatureStatusCodeDto.SignatureNotRequiredByUnattendedPinPad;
			}
		}

		return returnValue;
	}

	/// <summary>
	/// Finishes a host-processed transaction and reports Successful or QueueForLater. It adjusts
	/// the signature status before and after the PIN pad finish, may show an approved or declined
	/// message for QuickChip flows, and logs a missing token.
	/// </summary>
	public override async Task<Shared.Common.OfflineProcessingResult> PostHostProcessingAsync
	(
		Hosts.Interfaces.IHostResponse hostResponse
	)
	{
		Shared.Logging.Log.Debug ("MSR post host processing", TransactionData);

		TransactionData.ThrowIfArgIsNull ();
		hostResponse.ThrowIfArgIsNull ();

		var returnValue = Shared.Common.OfflineProcessingResult.Successful;

		if (hostResponse.LogMessages is null)
		{
			hostResponse.LogMessages = new List<string> ();
		}

		// Both balance types drop the signature requirement only when the host status is Success
		// and CustomFlow is non-null with IsQuickChip false. A null CustomFlow does not match the
		// pattern, so the status is left as it was. This is set before finishing, so the later
		// SignatureIsRequired check sees it.
		if (TransactionData.TransactionType == Shared.Common.TransactionType.BalanceCredit
			|| TransactionData.TransactionType == Shared.Common.TransactionType.BalanceDebit)
		{
			if (hostResponse.StatusCode == Shared.Common.TransactionFlowStatus.Success && TransactionData.CustomFlow is { IsQuickChip: false })
			{
				TransactionData.SignatureStatusCodeDto = Shared.Common.SignatureStatusCodeDto.SignatureNotRequiredByThresholdAmount;
			}
		}

		Shared.Common.FinalizedTransactionData finalizedData;

		try
		{
			finalizedData = await FinishTransactionAsync (hostResponse);
		}
		catch (TimeoutException)
		{
			Shared.Logging.Log.Debug ("Resetting PIN pad after timeout", null);

			await LaneContext
				.PinPad
				.ResetAsync ()
				.ConfigureAwait (false);

			return Shared.Common.OfflineProcessingResult.Successful;
		}
		catch (Exception)
		{
			return Shared.Common.OfflineProcessingResult.QueueForLater;
		}

		// The finalized signature and status replace the transaction's values only while the
		// current status still requires a signature.
		if ( Shared.Common.SignatureStatusCodeExtension.SignatureIsRequired (TransactionData.SignatureStatusCodeDto) )
		{
			TransactionData.SignatureData = finalizedData.Signature;
			TransactionData.SignatureStatusCodeDto = finalizedData.SignatureStatusCodeDto;
		}

		// returnValue is still Successful at this point. So for a QuickChip flow, the timed
		// message appears when the response is not approved but the host status is Success.
		if (TransactionData.CustomFlow is { IsQuickChip: true })
		{
			if (returnValue == Shared.Common.OfflineProcessingResult.DeclinedOnline
				|| !hostResponse.IsApproved)
			{
				if (returnValue != Shared.Common.OfflineProcessingResult.DeclinedOffline
					&& hostResponse.StatusCode == Shared.Common.TransactionFlowStatus.Success)
				{
					var pinPadPromptMessages = new PinPads.Resources.PinPadPromptMessagesLocalized (LaneContext.PinPad.CultureInfo);

					await Common.PinPadHelper.DisplayTimedMessageAsync
					(
						hostResponse.IsApproved
							? pinPadPromptMessages.Approved
							: pinPadPromptMessages.Declined,
						false,
						LaneContext
					)
					.ConfigureAwait (false);
				}
			}
		}

		// A token provider without a token id is only logged; the result is not changed.
		if (hostResponse.TokenProvider is not null && hostResponse.TokenId is null)
		{
			Shared.Logging.Log.Error ("Token could not be created.", TransactionData);
		}

		// This is the same unattended-PIN-pad signature override as in the pre-read path, here
		// also guarded against a null Lane.
		if (hostResponse.IsApproved && TransactionData.Lane is not null)
		{
			if (TransactionData.Lane.Config.PinPad.IsUnattended
				&& TransactionTypeThatRequiredSignatureChangeForUnAttendedDevices.Contains (TransactionData.TransactionType))
			{
				TransactionData.SignatureStatusCodeDto = Shared.Common.SignatureStatusCodeDto.SignatureNotRequiredByUnattendedPinPad;
			}
		}

		return returnValue;
	}

	/// <summary>
	/// Both pre-host variants only initialise the signature status and return a completed task
	/// holding a null host response.
	/// </summary>
	public override Task<Hosts.Interfaces.IHostResponse?> PreHostProcessingAsync ()
	{
		InitializeSignatureStatus ();

		return Task.FromResult ((Hosts.Interfaces.IHostResponse?) null);
	}

	public override Task<Hosts.Interfaces.IHostResponse?> StandardPreHostProcessingAsync ()
	{
		InitializeSignatureStatus ();

		return Task.FromResult ((Hosts.Interfaces.IHostResponse?) null);
	}

	/// <summary>
	/// Builds the finalize and signature event args from the host response and lane config, then
	/// asks the PIN pad to finalize. The PIN pad result is returned, or on a non-fatal PIN pad
	/// error a result carrying only SignatureRequiredPinPadError. Any exception that is not a PIN
	/// pad exception propagates.
	/// </summary>
	internal override async Task<Shared.Common.FinalizedTransactionData> FinishPreReadTransactionAsync
	(
		Hosts.Interfaces.IHostResponse hostResponse
	)
	{
		TransactionData.ThrowIfArgIsNull ("transactionData");
		hostResponse.ThrowIfArgIsNull ();

		var finalizedData = new Shared.Common.FinalizedTransactionData
		{
			SignatureStatusCodeDto = TransactionData.SignatureStatusCodeDto
		};

		Shared.Logging.Log.Debug ("Finalizing pre-read transaction", TransactionData);

		if (!string.IsNullOrWhiteSpace (hostResponse.HostResponseMessage))
		{
			Shared.Logging.Log.Debug ($"Processor response message: {hostResponse.HostResponseMessage}", TransactionData);
		}

		// ProcessedOnline is true for every host status except LocalError. IsPreReadTransaction
		// follows the lane's QuickChip pre-read flag and is false when QuickChipData is null.
		// GetSignature is fixed to false.
		var finalizeTransactionBeginningEventArgs = new PinPads.BeginningEvents.FinalizeTransactionBeginningEventArgs (PinPads.BeginningEvents.BeginningEventAction.GetAction)
		{
			GetSignature = false,
			Approved = hostResponse.IsApproved,
			CurrencyCode = LaneContext.Config.Transaction.CurrencyCode,
			ProcessedOnline = hostResponse.StatusCode != Shared.Common.TransactionFlowStatus.LocalError,
			ApprovalCode = hostResponse.HostApprovalNumber,
			ResponseTags = hostResponse.EmvTags,
			IsOfflineTransaction = IsOfflineTransaction,
			Prompt = "Pre-Read Successful",
			IsPreReadTransaction = LaneContext.QuickChipData is { PreRead: true },
		};

		// Keyed and FSwipe both map to SwipeOrManualEntry. Any other entry mode leaves
		// CardDataEntryMethod at its default.
		switch (TransactionData.EntryMode)
		{
			case Shared.Models.TransactionDataEntryModeDto.Keyed
			or Shared.Models.TransactionDataEntryModeDto.FSwipe:
				{
					finalizeTransactionBeginningEventArgs.CardDataEntryMethod =
						Shared.Common.CardDataEntryMethods.SwipeOrManualEntry;
					break;
				}

			case Shared.Models.TransactionDataEntryModeDto.ContactIcc:
				{
					finalizeTransactionBeginningEventArgs.CardDataEntryMethod =
						Shared.Common.CardDataEntryMethods.ContactIcc;
					break;
				}

			case Shared.Models.TransactionDataEntryModeDto.ContactlessIcc:
				{
					finalizeTransactionBeginningEventArgs.CardDataEntryMethod =
						Shared.Common.CardDataEntryMethods.ContactlessIcc;
					break;
				}
		}

		// The signature prompt is the host message upper-cased with the invariant culture when the
		// message is not blank; for example, "approved" becomes "APPROVED". Otherwise it is the
		// localized signature prompt.
		var getSignatureEntryBeginningEventArgs = new PinPads.BeginningEvents.GetSignatureEntryBeginningEventArgs (PinPads.BeginningEvents.BeginningEventAction.GetAction)
		{
			Format = LaneContext.Config.Transaction.SignatureFormat,
			Prompt = !string.IsNullOrWhiteSpace (hostResponse.HostResponseMessage)
				? hostResponse.HostResponseMessage.ToUpper (CultureInfo.InvariantCulture)
				: new PinPads.Resources.PinPadPromptMessagesLocalized (LaneContext.PinPad.CultureInfo).Signature,
		};

		try
		{
			if (Shared.Common.SignatureStatusCodeExtension.SignatureIsRequired (TransactionData.SignatureStatusCodeDto) == true
				&& LaneContext.PinPad.CanDoSignatureEntry == false)
			{
				finalizedData.SignatureStatusCodeDto = Shared.Common.SignatureStatusCodeDto.SignatureRequiredPinPadError;
			}

			// Lane status becomes TransactionComplete when enhanced lane status is configured,
			// otherwise Idle. This is set before the PIN pad finalize call.
			LaneContext.LaneStatus = LaneContext.Config.Application.EnhancedLaneStatus
				? Common.LaneStatus.TransactionComplete
				: Common.LaneStatus.Idle;

			finalizedData = await LaneContext
				.PinPad
				.FinalizeTransactionAsync (finalizeTransactionBeginningEventArgs, getSignatureEntryBeginningEventArgs)
				.ConfigureAwait (false);
		}
		catch (PinPads.Exceptions.PinPadException pinPadException)
		{
			// Cancel, timeout, device-swap and lost-connection statuses rethrow. Other PIN pad
			// errors are logged with the lane id and replaced by a result marked
			// SignatureRequiredPinPadError.
			if (pinPadException.Status == Shared.Common.TransactionFlowStatus.RequestCanceled
				|| pinPadException.Status == Shared.Common.TransactionFlowStatus.RequestTimeout
				|| pinPadException.Status == Shared.Common.TransactionFlowStatus.DeviceSwappingFailed
				|| pinPadException.Status == Shared.Common.TransactionFlowStatus.PinpadConnectionLost)
			{
				throw;
			}

			finalizedData = new Shared.Common.FinalizedTransactionData
			{
				SignatureStatusCodeDto = Shared.Common.SignatureStatusCodeDto.SignatureRequiredPinPadError
			};

			Shared.Logging.Log.Error
			(
				string.Format (Shared.Resources.ErrorMessages.DeviceConnectionLost, LaneContext.Config.LaneId),
				pinPadException,
				TransactionData
			);
		}

		return finalizedData;
	}

	/// <summary>
	/// Only debit payments are checked. Debit switches to credit when the CVM flags contain neither
	/// NoCvmRequired nor PinVerified, or when PinVerified is set but no PIN data was captured.
	/// Example: flags with only NoCvmRequired keep debit; PinVerified with CardPinData null becomes
	/// credit.
	/// </summary>
	public override void PreHostProcessingCheckIfDebitShouldBeConvertedToCredit (Shared.Common.CvmPerformed cvmPerformed)
	{
		if (TransactionData.PaymentType == Shared.Common.PaymentType.Debit)
		{
			if (( cvmPerformed & ( Shared.Common.CvmPerformed.NoCvmRequired | Shared.Common.CvmPerformed.PinVerified ) ) == 0
				|| ( ( cvmPerformed & Shared.Common.CvmPerformed.PinVerified ) == Shared.Common.CvmPerformed.PinVerified
					&& TransactionData.CardPinData is null ))
			{
				Shared.Logging.Log.Info ("Debit was either identified or selected as the payment type, but is being changed to credit because no PIN was entered.", TransactionData);
				Shared.Logging.Log.Certification ("Debit was either identified or selected as the payment type, but is being changed to credit because no PIN was entered.");
				TransactionData.PaymentType = Shared.Common.PaymentType.Credit;
			}
		}
	}

	/// <summary>
	/// Non-debit payments return null without touching CardPinData. For debit, CashOut, a
	/// disconnected PIN pad or a non-interactive mode skip the prompt, so CardPinData is
	/// overwritten with null. Otherwise the PIN pad's PIN entry result is stored and returned.
	/// </summary>
	internal async Task<Shared.Common.PinData?> GetDebitPinAsync ()
	{
		Shared.Common.PinData? pinData = null;

		if (TransactionData.PaymentType == Shared.Common.PaymentType.Debit)
		{
			Shared.Logging.Log.Debug ("Getting debit PIN", TransactionData);

			if (TransactionData.TransactionType != Shared.Common.TransactionType.CashOut)
			{
				if (LaneContext.PinPad.IsConnected && TransactionData.IsPinPadInteractiveMode)
				{
					var getPinEntryBeginningEventArgs = new PinPads.BeginningEvents.GetPinEntryBeginningEventArgs (PinPads.BeginningEvents.BeginningEventAction.Continue)
					{
						Prompt = new PinPads.Resources.PinPadPromptMessagesLocalized (LaneContext.PinPad.CultureInfo).EnterPin,
						AccountNumber = TransactionData.AccountNumber,
					};

					pinData = await LaneContext.PinPad.GetPinEntryAsync (getPinEntryBeginningEventArgs);
				}
				else
				{
					if (!LaneContext.PinPad.IsConnected)
					{
						Shared.Logging.Log.Debug ("PIN pad is not connected. Cannot get PIN pad.", TransactionData);
					}

					if (!TransactionData.IsPinPadInteractiveMode)
					{
						Shared.Logging.Log.Debug ("PIN pad is not in interactive mode. Cannot get PIN pad.", TransactionData);
					}
				}
			}

			TransactionData.CardPinData = pinData;
		}

		return pinData;
	}
}
