using System;
using System.Threading;
using TriPos.Shared.Common;
using TriPos.Shared.Configuration;

namespace TriPos.PinPads.BeginningEvents
{
    /// <summary>
    /// Event to ask the PED to configure required features.
    /// </summary>
    public class ConfigurationEvent : EventBase
    {
        /// <summary>
        /// Prompt to display when going into the idle state
        /// </summary>
        public string IdlePrompt { get; set; }

        /// <summary>
        /// Image the the PED can load and use while going into the idle state
        /// </summary>
        public string IdleImage { get; set; }

        /// <summary>
        /// List of BIN's that the PED should send the while card track without further processing.  This would be used by the host in the future
        /// to indicate to the POS to ask for the Card Expiration Date and CVV on a special card BIN without requiring EMV EntryMode
        /// </summary>
        public string[] PassthroughBins { get; set; }

        /// <summary>
        /// MCC code:  https://www.merchantmaverick.com/complete-list-of-merchant-category-codes/
        /// </summary>
        public string MerchantCategoryCode { get; set; }

        /// <summary>
        /// Set this for attended EMV transactions.
        /// No default will be set if not provided.
        /// </summary>
        public string TerminalCategoryCode { get; set; }

        /// <summary>
        /// Enable Magstripe Contactless
        /// </summary>
        public bool ContactlessMsd { get; set; }

        /// <summary>
        /// Enable EMV chip entry
        /// </summary>
        public bool EmvEnabled { get; set; }

        /// <summary>
        /// Enable EMV contactless entry
        /// </summary>
        public bool EmvContactlessEnabled { get; set; }

        /// <summary>
        /// Deprecated
        /// Time in seconds to wait for input before timing out the transaction
        /// </summary>
        public int UserInputTimeout { get; set; }
        /// <summary>
        /// Time in seconds to wait for input before timing out the transaction
        /// </summary>
        public int CardReadTimeout { get; set; }

        /// <summary>
        /// Gets or sets the EMV Enhanced configuration.
        /// </summary>
        public EmvConfiguration EmvConfiguration { get; set; }

        /// <summary>
        /// Is Keyed Entry Allowed.
        /// </summary>
        public bool IsKeyedEntryAllowed { get; set; }

        /// <summary>
        /// test mode should be skipped.
        /// </summary>
        public bool UnitTest { get; set; }

        /// <summary>
        /// Terminal Id.
        /// </summary>
        public string TerminalId { get; set; }

        /// <summary>
        /// Terminal Type.
        /// </summary>
        public string TerminalType { get; set; }

        /// <summary>
        /// How long to reboot the device.
        /// </summary>
        public TimeSpan RebootTime { get; set; }

        /// <summary>
        /// Should card be removed from payment device after transaction.
        /// </summary>
        public bool WaitForCardToBeRemoved { get; set; }

        /// <summary>
        /// Is this an unattended device?
        /// </summary>
        public bool IsUnattended { get; set; }

        /// <summary>
        /// Should custom aid screen be displayed?
        /// </summary>
        public bool? IsDisplayCustomAidScreen { get; set; }

        /// <summary>
        /// Should device be rebooted even if restart is not necessary?
        /// </summary>
        public bool ForceReboot { get; set; }

        /// <summary>
        /// The preferred network.
        /// </summary>
        public int PreferredAid { get; set; }

        /// <summary>
        /// The pin pad application version
        /// </summary>
        public string PinPadApplicationVersion { get; set; }

        /// <summary>
        /// Is full amount quickchip supported.
        /// </summary>
        public bool QuickChipEnabled { get; set; }

        /// <summary>
        /// Is Debit supported.
        /// </summary>
        public bool IsDebitSupported { get; set; }

        /// <summary>
        /// Is Refund supported.
        /// </summary>
        public bool IsDebitRefundSupported { get; set; }

        /// <summary>
        /// Processor name
        /// </summary>
        public ProcessorName Processor { get; set; }

        /// <summary>
        /// The pin pad PCI version
        /// </summary>
        public string PinPadPciVersion { get; set; }

        /// <summary>
        /// Is display confirm total amount screen
        /// </summary>
        public bool IsConfirmTotalAmountScreenDisplayed { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [is transaction fee applicable].
        /// </summary>
        public bool IsConfirmCreditSurchargeScreenDisplayed { get; set; }

        /// <summary>
        /// Contactless Event Delay Time in seconds
        /// </summary>
        public decimal ContactlessEventDelayTime { get; set; }

        /// <summary>
        /// True if this is an event to update the LANE
        /// </summary>
        public bool UpdateLaneRequest { get; set; }

        /// <summary>
        /// Gets or sets a value indicating is full refund is enabled or not.
        /// </summary>
        public bool IsFullRefundEnabled { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the CSC reading is enabled or not.
        /// </summary>
        public bool IsCscSupported { get;  set; }

        /// <summary>
        /// Ges or sets value indicating whether Fleet is enabled or not.
        /// </summary>
        public bool IsFleetEnabled { get; set; }

        /// <summary>
        /// Gets or sets whether or not allow debit for AMEX cards
        /// </summary>
        public bool IsAmexDebitAllowed { get; set; }
        /// <summary>
        /// Defaults to None, so configuration work cannot be cancelled unless the caller supplies a
        /// token.
        /// </summary>
        public CancellationToken CancellationToken { get; set; } = CancellationToken.None;
    }
}
