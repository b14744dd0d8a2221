/*
 * Defines the full surface a lane's pin pad offers to the payment flow. It covers capability
 * flags, device identity and version strings, idle and configuration state, connection control,
 * and one async method per prompt or device command. Most prompt methods take the matching
 * beginning-event args object defined in this namespace and return what was entered. EMV work is
 * split across several members: card entry, required tags, continue, finalize, restore-and-clear,
 * resume and quick-chip completion. RequestGuid and TokenSource are settable state held on the pin
 * pad itself rather than passed per call.
 */
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;
using TriPos.PinPads.BeginningEvents;
using TriPos.PinPads.Display;
using TriPos.PinPads.Transport;
using TriPos.Shared;
using TriPos.Shared.Common;
using TriPos.Shared.Configuration;
using TriPos.Shared.Models;

namespace TriPos.PinPads.Common
{
    public interface IPinPad
    {
        /// <summary>
        /// Settable on the instance, whereas the command interfaces elsewhere take a requestGuid on
        /// each call.
        /// </summary>
        System.Guid RequestGuid { get; set; }
        string ApplicationVersion { get; set; }
        /// <summary>
        /// CanDoBarcodeRead, CanDoPrint, CanDoSignatureEntry, CanDoDisplayText and CanDoFullRefund
        /// have setters. The other CanDo flags are read-only through this interface.
        /// </summary>
        bool CanDoBarcodeRead { get; set; }
        bool CanDoCashbackEntry { get; }
        bool CanDoCashbackSelection { get; }
        bool CanDoConvenienceFeeConfirmation { get; }
        bool CanDoKeyedCardEntry { get; }
        bool CanDoPaymentTypeSelection { get; }
        bool CanDoPinEntry { get; }
        bool CanDoPostalCodeEntry { get; }
        bool CanDoPrint { get; set; }

        bool CanDoSecurityCodeEntry { get; }
        bool CanDoSelection { get; }

        bool CanDoSignatureEntry { get; set; }
        bool CanDoSurchargeConfirmation { get; }
        bool CanDoSwipedCardEntry { get; }
        bool CanDoTipEntry { get; }
        bool CanDoTipSelection { get; }
        bool CanDoTotalConfirmation { get; }
        bool CanDoContactIccCardEntry { get; }
        bool CanDoContactlessIccCardEntry { get; }
        bool CanDoContactlessMsdCardEntry { get; }
        bool CanDoYesNo { get; }
        bool CanDoMultiLineDisplay { get; }
        bool CanDoMultiAid { get; }
        bool CanDoDisplayText { get; set; }

        bool CanDoFullRefund { get; set; }

        /// <summary>
        /// EmvKernelVersion, OperatingSystemVersion and SecurityVersion are read-only here, while
        /// ApplicationVersion, Model, SerialNumber and PciVersion can be set.
        /// </summary>
        string EmvKernelVersion { get; }


        bool IsConnected { get; }

        bool IsStandAloneQuickChip { get; set; }

        string Model { get; set; }

        string OperatingSystemVersion { get; }

        PrintFormat PrintFormat { get; }

        string SecurityVersion { get; }

        string SerialNumber { get; set; }

        /// <summary>
        /// Settable, so the transport can be replaced on an existing pin pad.
        /// </summary>
        IPinPadTransport Transport { get; set; }

        PinPadType Type { get; }

        /// <summary>
        /// IdleScreen, IsConfigured, WaitForCardToBeRemoved, PciVersion and CultureInfo are all
        /// read-write state on the pin pad.
        /// </summary>
        PinPadIdleScreenConfig IdleScreen { get; set; }
        bool IsConfigured { get; set; }
        bool WaitForCardToBeRemoved { get; set; }
        string PciVersion { get; set; }
        CultureInfo CultureInfo { get; set; }
        /// <summary>
        /// Helps in releasing forms hung in PinPad
        /// </summary>
        CancellationTokenSource TokenSource { get; set; }

        /// <summary>
        /// Whether the pinpad supports multiple languages
        /// </summary>
        bool IsMultiLanguageSupported { get; set; }

        bool UpdateLaneRequest { get; set; }

        /// <summary>
        ///  Begin transaction
        /// </summary>
        void BeginTransaction();

        /// <summary>
        /// Cancel transaction
        /// </summary>
        Task CancelTransactionAsync();

        /// <summary>
        /// Continue Emv Transaction
        /// </summary>
        /// <param name="continueEmvTransactionBeginningEventArgs">continueEmvTransactionBeginningEventArgs</param>
        /// <param name="getSignatureEntryBeginningEventArgs">getSignatureEntryBeginningEventArgs</param>
        Task<ContinueEmvTransactionData> ContinueEmvTransactionAsync(ContinueEmvTransactionBeginningEventArgs continueEmvTransactionBeginningEventArgs, GetSignatureEntryBeginningEventArgs getSignatureEntryBeginningEventArgs);

        /// <summary>
        /// The only prompt-style member here whose Task carries no result.
        /// </summary>
        Task FilePutAsync(FilePutBeginningEventArgs filePutBeginningEventArgs);

        /// <summary>
        /// Finalize Transaction
        /// </summary>
        ///  <param name="finalizeTransactionEventArgs">finalizeTransactionEventArgs</param>
        /// <param name="getSignatureEntryBeginningEventArgs">getSignatureEntryBeginningEventArgs</param>
        Task<FinalizedTransactionData> FinalizeTransactionAsync(FinalizeTransactionBeginningEventArgs finalizeTransactionEventArgs, GetSignatureEntryBeginningEventArgs getSignatureEntryBeginningEventArgs);

        /// <summary>
        /// Returns the requested EMV data as a TlvCollection of tag-length-value entries.
        /// </summary>
        Task<TlvCollection> GetRequiredEmvTagsAsync(GetRequiredEmvTagsBeginningEventArgs getRequiredEmvTagsBeginningEventArgs);

        /// <summary>
        /// Takes the same ConfigurationEvent type that IPinPadEmvConfig.ConfigEmvAsync uses.
        /// </summary>
        Task ConfigureAsync(ConfigurationEvent args);

        /// <summary>
        /// Get card entry
        /// </summary>
        /// <param name="getCardEntryBeginningEventArgs">getCardEntryBeginningEventArgs</param>
        /// <returns>Response type</returns>
        Task<CardData> GetCardEntryAsync(GetCardEntryBeginningEventArgs getCardEntryBeginningEventArgs);

        /// <summary>
        /// Cashback entry and selection both resolve to a decimal amount, even though the selection
        /// args offer integer Amounts.
        /// </summary>
        Task<decimal> GetCashbackEntryAsync(GetCashbackEntryBeginningEventArgs getCashbackEntryBeginningEventArgs);

        Task<decimal> GetCashbackSelectionAsync(GetCashbackSelectionBeginningEventArgs getCashbackSelectionBeginningEventArgs);

        Task<PaymentType> GetPaymentTypeSelectionAsync(GetPaymentTypeSelectionBeginningEventArgs getPaymentTypeSelectionBeginningEventArgs);

        Task<PinData> GetPinEntryAsync(GetPinEntryBeginningEventArgs getPinEntryBeginningEventArgs);

        Task<string> GetPostalCodeEntryAsync(GetPostalCodeEntryBeginningEventArgs getPostalCodeEntryBeginningEventArgs);

        Task<SecurityCodeData> GetSecurityCodeEntryAsync(GetSecurityCodeEntryBeginningEventArgs getSecurityCodeEntryBeginningEventArgs);

        /// <summary>
        /// Both selection members return an int; the second takes a request DTO instead of
        /// beginning-event args.
        /// </summary>
        Task<int> GetSelectionAsync(GetSelectionBeginningEventArgs getSelectionBeginningEventArgs);

        Task<int> GetSelectionTextAsync(GetSelectionTextRequestDto request);

        /// <summary>
        /// Synchronous and separate from the settable SerialNumber property.
        /// </summary>
        string GetSerialNumber();

        Task<SignatureData> GetSignatureEntryAsync(GetSignatureEntryBeginningEventArgs getSignatureEntryBeginningEventArgs);

        /// <summary>
        /// When transactionDataEntryMode is omitted, it takes the enum's zero value.
        /// </summary>
        Task RestoreAndClearStateEmvFlow(bool isApproved, TransactionType transactionType, TransactionDataEntryModeDto transactionDataEntryMode = default(TransactionDataEntryModeDto));

        Task<decimal> GetTipEntryAsync(GetTipEntryBeginningEventArgs getTipEntryBeginningEventArgs);

        /// <summary>
        /// Returns a decimal even when the args offer Percentages, so any choice comes back as an
        /// amount.
        /// </summary>
        Task<decimal> GetTipSelectionAsync(GetTipSelectionBeginningEventArgs getTipSelectionBeginningEventArgs);

        Task<bool> GetTotalConfirmationAsync(GetTotalConfirmationBeginningEventArgs getTotalConfirmationBeginningEventArgs);

        /// <summary>
        /// Returns an int rather than a bool, like IChoiceFormEntry.GetYesNoDCCAsync.
        /// </summary>
        Task<int> GetDCCConfirmationAsync(GetDCCConfirmationBeginningEventArgs getDCCConfirmationBeginningEventArgs);

        Task<bool> GetWantCashbackAsync(GetWantCashbackBeginningEventArgs getWantCashbackBeginningEventArgs);

        Task<bool> GetYesNoAsync(GetYesNoBeginningEventArgs getYesNoBeginningEventArgs);

        /// <summary>
        /// Input, display and yes/no text prompts take request DTOs rather than beginning-event
        /// args.
        /// </summary>
        Task<string> GetInputAsync(InputRequestDto request);

        Task DisplayAsync(DisplayRequestDto request);

        /// <summary>
        /// Overload of DisplayAsync for scrolling data instead of a display request.
        /// </summary>
        Task DisplayAsync(ScrollingDisplayData scrollingData);

        /// <summary>
        /// ResetAsync, SoftResetAsync and the synchronous ResetPinPad are separate members.
        /// </summary>
        Task ResetAsync();

        Task SoftResetAsync();

        /// <summary>
        /// waitForRestart defaults to true when omitted.
        /// </summary>
        Task RebootAsync(bool waitForRestart = true);

        Task<bool> RemoveCardAsync();

        /// <summary>
        /// options defaults to null when omitted.
        /// </summary>
        Task<BarcodeRead> ScanBarcodeAsync(BarcodeScanOptions options = null);

        /// <summary>
        /// Returns a Task despite having no Async suffix.
        /// </summary>
        Task<PrintResult> Print(string printData);

        /// <summary>
        /// StartConnection reports a bool, while StopConnection returns nothing.
        /// </summary>
        bool StartConnection();

        void StopConnection();

        Task WaitAsync(WaitBeginningEventArgs waitBeginningEventArgs);

        Task<bool> GetYesNoTextAsync(YesNoTextRequestDto request);

        Task<SignatureData> GetContractSignatureAsync(RequestContractSignatureDto request, GetSignatureEntryBeginningEventArgs getSignatureEntryBeginningEventArgs);

        Task ClearDisplayAsync();

        Task DisableFormAsync();

        Task RefreshIdleScreenAsync();

        /// <summary>
        /// Reset the pinpad
        /// </summary>
        void ResetPinPad();

        /// <summary>
        /// Display the message provided on the pinpad.
        /// </summary>
        /// <param name="message"></param>
        Task ShowPinPadMessageAsync(string message);

        /// <summary>
        /// The delay and whether to reset afterwards are chosen per call.
        /// </summary>
        Task DisplayTimedMessageAsync(string message, int delayMs, bool resetPinPad);

        Task CheckConnectionAfterExceptionAsync();

        Task CheckPinPadConnectionAsync();


        /// <summary>
        /// Sets the reboot time as a TimeSpan; GetRebootTimeAsync reads it back in the same form.
        /// </summary>
        Task SetRebootTimeAsync(System.TimeSpan rebootTime, bool waitForReboot = true);

        Task<System.TimeSpan> GetRebootTimeAsync();

        /// <summary>
        /// Overload that also takes the IPinPadReset to use; both forms default waitForReboot to
        /// true.
        /// </summary>
        Task SetRebootTimeAsync(Commands.Reset.IPinPadReset pinPadReset, System.TimeSpan rebootTime, bool waitForReboot = true);

        /// <summary>
        /// Card presence is exposed through IsCardInsertedAsync, CheckIfACardIsInsertedAsync,
        /// WaitForCardToBeRemovedAsync and WaitToRemoveCardAsync, plus the WaitForCardToBeRemoved
        /// property.
        /// </summary>
        Task<bool> IsCardInsertedAsync();

        /// <summary>
        /// Waits for the card to be removed by checking for timeout.
        /// </summary>
        /// <param name="timeout">The timeout between checking.</param>
        /// <returns>true if removed</returns>
        Task<bool> WaitForCardToBeRemovedAsync(int timeout, bool beep = true);

        Task<bool> CheckIfACardIsInsertedAsync();

        Task SetEmvTDataToResumeEmvAsync();

        Task<bool> WaitToRemoveCardAsync();

        Task CompleteEmvQuickChipTransactionAsync();

        /// <summary>
        /// Reports through the ref argument instead of a return value, so the caller's flag goes in
        /// and may come back changed.
        /// </summary>
        void GetPinByPassedFlag(TlvCollection keyValuePairs, ref bool pinByPassed);

        /// <summary>
        /// Returns a Task despite having no Async suffix; IsMultiLanguageSupported is the related
        /// flag.
        /// </summary>
        Task SetLanguage(LanguageCode language);
        /// <summary>
        /// Get Fleet Prompt Settings
        /// </summary>
        /// <param name="fleetPromptList"></param>
        Task<FleetDto> GetFleetPromptsAsync(System.Collections.Generic.List<SupportedFleetPrompts> fleetPromptList);
        /// <summary>
        /// isFleetEnabled defaults to false when omitted.
        /// </summary>
        Task<string> GetFleetPDSeqNumberAsync(bool isFleetEnabled = false);
    }
}
