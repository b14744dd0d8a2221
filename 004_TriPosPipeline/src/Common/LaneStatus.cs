/*
 * Enumerates the states a lane can report, from idle and locked through each pin pad prompt, card
 * handling and host waits, to reset, dirty and shutdown.
 */
namespace TriPos.Pipeline.Common
{
	public enum LaneStatus
	{
		/// <summary>
		/// NotInUse is the first member, so it is the value (0) that any unset LaneStatus field or
		/// property holds.
		/// </summary>
		NotInUse,
		Pipeline,
		PinPad,
		Host,
		ShuttingDown,
		Initializing,
		PromptingForCardInput,
		PromptingToConfirmAmount,
		PromptingToConfirmCashBack,
		PromptingForCashBackAmount,
		PromptingToConfirmTipAmount,
		PromptingToConfirmTotalAmount,
		PromptingForPinEntry,
		PromptingFinishPreProcessing,
		PromptingProcessing,
		PromptingToRemoveCard,
		PromptingForQuickChipPreRead,
		CompletingQuickChipPreRead,
		PromptingToConfirmConvenienceFeeAmount,
		PromptingToConfirmCreditSurchargeAmount,
		PromptingToConfirmDCCAmount,
		Busy,
		CardDuringEnhanced,
		Dirty,
		Idle,
		IdleWithCard,
		Locked,
		Logo,
		MessageAndLogo,
		ProcessingTransactions,
		PromptingCustomerForPayment,
		PromptingFinishPostProcessing,
		QuickChipPreRead,
		RemovingCard,
		RequiresReset,
		Reset,
		ResumingEmv,
		SigningEmv,
		Transacting,
		TransactionComplete,
		TransactionInProgress,
		Unlocked,
		WaitingForApproval,
		WaitingForApprovalNoCheckHealth
	}
}
