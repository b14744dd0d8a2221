/*
 * Builds the per-lane view of point-of-sale configuration by combining shared MasterConfig
 * sections with one lane's entry and optional per-lane override settings. The constructor takes
 * the application, host, server and transaction sections from MasterConfig and, for a positive
 * lane id, looks the lane up through the GetLaneConfig hook and passes it to SetLaneConfig.
 * SetLaneConfig then fills the terminal id, pin pad, store settings (through SetStoreConfiguration
 * and its fallback-chain helpers) and the EMV configuration. SetLaneConfiguration applies
 * overrides afterwards, so it relies on SetLaneConfig having already set LaneConfig and
 * StoreConfiguration.
 */
using Welsavo.TriPos.LaneConfiguration.Contracts.Models;
using System;
using System.Linq;
using TriPos.Shared.Common;
using TriPos.Shared.Configuration;
using TriPos.Shared.Exceptions;
using TriPos.Shared.Extensions;
using TriPos.Shared.Logging;
using TriPos.Shared.Resources;
using TriPos.Shared.Requests;

namespace TriPos.Pipeline.Common
{
    public class LaneConfiguration
    {
        /// <summary>
        /// Kept after construction because GetLaneConfig reads its Lanes, and SetLaneConfig reads
        /// its Application.TestMode and Host.Processor to build the EMV configuration.
        /// </summary>
        private readonly MasterConfig _masterConfig;

        /// <summary>
        /// Passes lane id 0, so the LaneId &lt;= 0 check returns early: no lane is looked up, and
        /// LaneConfig, StoreConfiguration and Emv stay null.
        /// </summary>
        public LaneConfiguration(MasterConfig masterConfig)
            : this(0, masterConfig, null)
        {
        }

        public bool LaneLockingEnabled { get; set; } = true;
        public PinPadConfig PinPad { get; set; } = new PinPadConfig();

        /// <summary>
        /// laneConfigurationSettings is only stored here; the overrides it holds are applied
        /// separately through SetLaneConfiguration.
        /// </summary>
        public LaneConfiguration(int laneId, MasterConfig masterConfig, LaneConfigurationSettings laneConfigurationSettings = null)
        {
            // masterConfig is dereferenced on the following lines, so it is checked before any
            // section is read.
            masterConfig.ThrowIfArgIsNull();

            LaneId = laneId;
            _masterConfig = masterConfig;
            Application = _masterConfig.Application;
            // Host is taken from CloneShallow rather than the master's own reference, because
            // SetLaneConfig writes TerminalId and OverrideLaneConfiguration writes
            // ProcessorBacking on it.
            Host = _masterConfig.Host.CloneShallow();
            Server = _masterConfig.Server;
            Transaction = _masterConfig.Transaction;
            

            if (laneConfigurationSettings != null)
            {
                LaneConfigurationSettingsFromRedis = laneConfigurationSettings;
            }

            // Zero or negative ids, for example 0 from the single-argument constructor, skip the
            // lane lookup entirely and leave the lane-specific members unset.
            if (LaneId <= 0)
            {
                return;
            }

            SetLaneConfig(GetLaneConfig(this));
        }

        /// <summary>
        /// Leaves every member at its default: only LaneLockingEnabled (true) and PinPad (a new
        /// PinPadConfig) have values.
        /// </summary>
        internal LaneConfiguration()
        {
        }

        /// <summary>
        /// A public static delegate, so reassigning it changes the lane lookup for every instance
        /// constructed afterwards. The default finds the lane in the master config's Lanes by this
        /// instance's LaneId.
        /// </summary>
        public static Func<LaneConfiguration, LaneConfig> GetLaneConfig = config => config._masterConfig.Lanes.GetLane(config.LaneId);
        public ApplicationConfig Application { get; set; }

        public EmvConfiguration Emv { get; set; }

        public HostConfig Host { get; set; }
        public int LaneId { get; set; }
        public ServerConfig Server { get; set; }
        public TransactionConfig Transaction { get; set; }

        public void SetLaneConfig(LaneConfig config)
        {
            // A null config means the lookup found no lane for LaneId. The fatal log and the
            // exception carry the same formatted message with the lane id.
            if (config == null)
            {
                Log.Fatal(string.Format(ConfigurationMessages.CouldNotFindRequestLane, LaneId));
                throw new LaneConfigurationNotFoundException(string.Format(ConfigurationMessages.CouldNotFindRequestLane, LaneId));
            }

            // Assigned before the steps below because CheckIfUnattended and the
            // SetStoreConfiguration helpers read LaneConfig.
            LaneConfig = config;

            Host.TerminalId = config.Host.TerminalId;
            // config is non-null here, so this yields config.PinPad, or a new PinPadConfig when
            // the lane has no pin pad.
            PinPad = (LaneConfig?.PinPad ?? new PinPadConfig());
            
            // Passes the lane's own Store section; when it is null, the helpers fall through to
            // LaneConfig.Store, the application settings or the defaults.
            SetStoreConfiguration(config.Store);
            // This must follow the LaneConfig assignment, because CheckIfUnattended reads
            // LaneConfig to pick the unattended value. The unattended flag is read from PinPad, so
            // a lane without a pin pad uses the default set above.
            Emv = new EmvConfigurationFactory(ApplicationConfig.IsTestMode(_masterConfig.Application.TestMode)).GetEmvConfiguration(_masterConfig.Host.Processor, PinPad.IsUnattended, CheckIfUnattended());
        }

        /// <summary>
        /// Returns a non-empty value only when the lane's pin pad is marked unattended and its
        /// Driver equals the one name tested below. For example, an unattended pin pad with any
        /// other driver, or an attended one with that driver, both yield an empty string.
        /// </summary>
        public string CheckIfUnattended()
        {
            if (LaneConfig?.PinPad != null && LaneConfig.PinPad.IsUnattended)
            {
                if (LaneConfig?.PinPad.Driver == "IngenicoRba")
                {
                    return "iUC285";
                }
                else
                {
                    return string.Empty;
                }
            }
            else
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// StoreConfiguration is replaced before the getters run, so any getter that reads
        /// StoreConfiguration sees this fresh instance and not an earlier one. The default store
        /// config is wrapped in Lazy, so it is only created when a contactless chain falls through
        /// every other source.
        /// </summary>
        public LaneStoreConfiguration SetStoreConfiguration(LaneStoreConfig laneConfig)
        {
            var defaultLaneStoreConfig = new Lazy<LaneStoreConfig>(() => LaneStoreConfig.CreateDefault());

            StoreConfiguration = new LaneStoreConfiguration();
            StoreConfiguration.StoreMode = GetStoreConfigurationStoreMode();
            StoreConfiguration.TransactionAmountLimit = GetStoreConfigurationTransactionAmountLimit(laneConfig);
            StoreConfiguration.ContactlessEmvEnabled = GetStoreConfigurationContactlessEmvEnabled(laneConfig, defaultLaneStoreConfig);
            StoreConfiguration.ContactlessMsdEnabled = GetStoreConfigurationContactlessMsdEnabled(laneConfig, defaultLaneStoreConfig);
            StoreConfiguration.QuickChipDataLifetime = GetStoreConfigurationQuickChipDataLifetime(laneConfig);
            StoreConfiguration.QuickChipEnabled = GetStoreConfigurationQuickChipEnabled(laneConfig);

            return StoreConfiguration;
        }

        /// <summary>
        /// A null argument does nothing. Otherwise the settings are logged as JSON at debug level
        /// and applied. This requires that SetLaneConfig has already run, because the override
        /// dereferences LaneConfig.PinPad and StoreConfiguration.
        /// </summary>
        public void SetLaneConfiguration(LaneConfigurationSettings laneConfigurationSettings)
        {
            if (laneConfigurationSettings != null)
            {
                Log.Debug("Retrieved Lane Configuration settings from Configuration store: " + laneConfigurationSettings.ToJsonString());

                OverrideLaneConfiguration(laneConfigurationSettings);
            }
        }

        /// <summary>
        /// Precedence is the passed store config, then the current lane's Store, then the
        /// application-wide QuickChip flag.
        /// </summary>
        private bool GetStoreConfigurationQuickChipEnabled(LaneStoreConfig laneConfig)
        {
            return laneConfig?.QuickChipEnabled ?? LaneConfig?.Store?.QuickChipEnabled ?? Application.QuickChip;
        }

        /// <summary>
        /// Same precedence as QuickChipEnabled; the application value is cast to uint to match the
        /// store field.
        /// </summary>
        private uint GetStoreConfigurationQuickChipDataLifetime(LaneStoreConfig laneConfig)
        {
            return laneConfig?.QuickChipDataLifetime ?? LaneConfig?.Store?.QuickChipDataLifetime ?? (uint)Application.QuickChipDataLifetime;
        }

        /// <summary>
        /// Five sources are tried in order: the passed store config, the lane's Store, the
        /// StoreConfiguration being built, the pin pad's contactless MSD permission, and finally
        /// the lazily created default. For example, with no store values and a pin pad that allows
        /// MSD entry, the pin pad's value is used.
        /// </summary>
        private bool? GetStoreConfigurationContactlessMsdEnabled(LaneStoreConfig laneConfig, Lazy<LaneStoreConfig> defaultLaneStoreConfig)
        {
            return laneConfig?.ContactlessMsdEnabled ??
                LaneConfig?.Store?.ContactlessMsdEnabled ??
                StoreConfiguration?.ContactlessMsdEnabled ??
                LaneConfig?.PinPad?.IsContactlessMsdEntryAllowed ??
                defaultLaneStoreConfig.Value.ContactlessMsdEnabled;
        }

        /// <summary>
        /// Mirrors the MSD chain, using the contactless EMV fields and the pin pad's EMV entry
        /// permission.
        /// </summary>
        private bool? GetStoreConfigurationContactlessEmvEnabled(LaneStoreConfig laneConfig, Lazy<LaneStoreConfig> defaultLaneStoreConfig)
        {
            return laneConfig?.ContactlessEmvEnabled ??
                LaneConfig?.Store?.ContactlessEmvEnabled ??
                StoreConfiguration?.ContactlessEmvEnabled ??
                LaneConfig?.PinPad?.IsContactlessEmvEntryAllowed ??
                defaultLaneStoreConfig.Value.ContactlessEmvEnabled;
        }

        /// <summary>
        /// There is no chained fallback here. A non-null laneConfig supplies its limit even when
        /// that limit is null, and the lane's Store limit is used only when laneConfig itself is
        /// null.
        /// </summary>
        private decimal? GetStoreConfigurationTransactionAmountLimit(LaneStoreConfig laneConfig)
        {
            return laneConfig == null ? LaneConfig?.Store?.TransactionAmountLimit : laneConfig.TransactionAmountLimit;
        }

        /// <summary>
        /// Falls back to EnableStoreAndForward when StoreConfiguration has no StoreMode.
        /// </summary>
        private StoreForwardModeDto GetStoreConfigurationStoreMode()
        {
            return StoreConfiguration?.StoreMode ?? StoreForwardModeDto.EnableStoreAndForward;
        }

        /// <summary>
        /// Null until SetStoreConfiguration runs; OverrideLaneConfiguration edits this object in
        /// place.
        /// </summary>
        public LaneStoreConfiguration StoreConfiguration { get; set; }

        /// <summary>
        /// Null until SetLaneConfig runs; the getters and CheckIfUnattended use null-conditional
        /// access to tolerate that.
        /// </summary>
        private LaneConfig LaneConfig { get; set; }

        private LaneConfigurationSettings LaneConfigurationSettingsFromRedis { get; set; }

        /// <summary>
        /// Each nullable setting that has a value replaces the current value, and a null leaves the
        /// current value unchanged. Most targets are string backing fields, so values are converted
        /// with ToString; a bool false, for example, is stored as "False".
        /// </summary>
        private void OverrideLaneConfiguration(LaneConfigurationSettings laneConfigurationSettings)
        {
            // Transaction and Application are reassigned to their CloneShallow results before any
            // field is written, so the writes below go to those results. LaneConfig.PinPad is
            // written directly.
            Transaction = Transaction.CloneShallow();
            Application = Application.CloneShallow();
            LaneConfig.PinPad.IsDisplayCustomAidScreenBacking = laneConfigurationSettings.IsDisplayCustomAidScreen?.ToString() ?? LaneConfig.PinPad.IsDisplayCustomAidScreenBacking;
            LaneConfig.PinPad.IsManualEntryAllowedBacking = laneConfigurationSettings.IsManualEntryAllowed?.ToString() ?? LaneConfig.PinPad.IsManualEntryAllowedBacking;
            Transaction.IsDebitSupportedBacking = laneConfigurationSettings.AllowDebit?.ToString() ?? Transaction.IsDebitSupportedBacking;
            Transaction.IsDebitRefundSupportedBacking = laneConfigurationSettings.IsDebitRefundSupported?.ToString() ?? Transaction.IsDebitRefundSupportedBacking;
            Transaction.IsEbtCashBenefitSupportedBacking = laneConfigurationSettings.IsEbtCashBenefitSupported?.ToString() ?? Transaction.IsEbtCashBenefitSupportedBacking;
            Transaction.IsEbtRefundSupportedBacking = laneConfigurationSettings.IsEbtRefundSupported?.ToString() ?? Transaction.IsEbtRefundSupportedBacking;
            Transaction.IsEbtFoodStampSupportedBacking = laneConfigurationSettings.IsEbtFoodStampSupported?.ToString() ?? Transaction.IsEbtFoodStampSupportedBacking;
            Transaction.IsCashbackAllowedBacking = laneConfigurationSettings.IsCashbackAllowed?.ToString() ?? Transaction.IsCashbackAllowedBacking;
            Transaction.CashbackAmountIncrementBacking = laneConfigurationSettings.CashbackOptions?.ManualEntry?.AmountIncrement?.ToString() ?? Transaction.CashbackAmountIncrementBacking;
            // A supplied selection list replaces the existing list as a whole; it is not merged
            // with it.
            Transaction.CashbackSelections = laneConfigurationSettings.CashbackOptions?.SelectionAmounts ?? Transaction.CashbackSelections;
            Transaction.MaximumCashbackAmountBacking = laneConfigurationSettings.CashbackOptions?.ManualEntry?.MaximumAmount?.ToString() ?? Transaction.MaximumCashbackAmountBacking;
            Transaction.IsCscSupportedBacking = laneConfigurationSettings.IsCSCSupported?.ToString() ?? Transaction.IsCscSupportedBacking;
            Transaction.IsGiftSupportedBacking = laneConfigurationSettings.IsGiftSupported?.ToString() ?? Transaction.IsGiftSupportedBacking;
            Transaction.ConfirmConvenienceFeeAmountBacking = laneConfigurationSettings.ConfirmConvenienceFeeAmount?.ToString() ?? Transaction.ConfirmConvenienceFeeAmountBacking;
            Transaction.ConfirmOriginalAmountBacking = laneConfigurationSettings.ConfirmOriginalAmount?.ToString() ?? Transaction.ConfirmOriginalAmountBacking;
            Transaction.AllowPartialApprovalsBacking = laneConfigurationSettings.AllowPartialApprovals?.ToString() ?? Transaction.AllowPartialApprovalsBacking;
            LaneConfig.PinPad.UserInputTimeoutBacking = laneConfigurationSettings.UserInputTimeout?.ToString() ?? LaneConfig.PinPad.UserInputTimeoutBacking;
            // These four write straight into the StoreConfiguration built by
            // SetStoreConfiguration, so a supplied value takes precedence over every source in the
            // getter chains.
            StoreConfiguration.ContactlessEmvEnabled = laneConfigurationSettings.ContactlessEmvEnabled ?? StoreConfiguration.ContactlessEmvEnabled;
            StoreConfiguration.ContactlessMsdEnabled = laneConfigurationSettings.ContactlessMsdEnabled ?? StoreConfiguration.ContactlessMsdEnabled;
            StoreConfiguration.QuickChipEnabled = laneConfigurationSettings.QuickChipEnabled ?? StoreConfiguration.QuickChipEnabled;
            StoreConfiguration.QuickChipDataLifetime = laneConfigurationSettings.QuickChipDataLifetime ?? StoreConfiguration.QuickChipDataLifetime;
            Host.ProcessorBacking = laneConfigurationSettings.Processor?.ToString() ?? Host.ProcessorBacking;
            Transaction.CurrencyCodeBacking = laneConfigurationSettings.CurrencyCode?.ToString() ?? Transaction.CurrencyCodeBacking;
            Application.CountryCodeBacking = laneConfigurationSettings.CountryCode?.ToString() ?? Application.CountryCodeBacking;
            Application.LanguageBacking = laneConfigurationSettings.Language?.ToString() ?? Application.LanguageBacking;

            // This runs after the AllowDebit and IsDebitRefundSupported assignments above, so when
            // the settings name this processor both debit flags end up "true", even if AllowDebit
            // was false. The test reads the processor from the settings, not from Host.
            if (laneConfigurationSettings.Processor == ProcessorName.GlobalPayment)
            {
                Transaction.IsDebitSupportedBacking = "true";
                Transaction.IsDebitRefundSupportedBacking = "true";
            }
            Transaction.IsTipPromptAllowedBacking = laneConfigurationSettings.IsTipPromptAllowed?.ToString() ?? Transaction.IsTipPromptAllowedBacking;
            Transaction.IsTipAllowedBacking = laneConfigurationSettings.IsTipAllowed?.ToString() ?? Transaction.IsTipAllowedBacking;
            // Like CashbackSelections, the tip list is replaced as a whole when supplied.
            Transaction.TipSelections = laneConfigurationSettings.TipSelections ?? Transaction.TipSelections;

            //add lane config setting for confirm total amount screen, and for convenience fee before passing to transaction. Default to existing config (no changes)
            Transaction.IsConfirmTotalAmountScreenDisplayedBacking = laneConfigurationSettings.IsConfirmTotalAmountScreenDisplayed?.ToString() ?? Transaction.IsConfirmTotalAmountScreenDisplayedBacking;
            Transaction.IsConfirmCreditSurchargeScreenDisplayedBacking = laneConfigurationSettings.IsConfirmCreditSurchargeScreenDisplayed?.ToString() ?? Transaction.IsConfirmCreditSurchargeScreenDisplayedBacking;
            Transaction.ContactlessEventDelayTimeBacking = laneConfigurationSettings.ContactlessEventDelayTime?.ToString() ?? Transaction.ContactlessEventDelayTimeBacking;
            Transaction.SignatureFormatBacking = laneConfigurationSettings.SignatureFormat?.ToString() ?? Transaction.SignatureFormatBacking;
            Transaction.CreditSaleSignatureThresholdAmountBacking = laneConfigurationSettings.ThresholdAmount?.ToString() ?? Transaction.CreditSaleSignatureThresholdAmountBacking;
            Transaction.IsGiftSupportedBacking = laneConfigurationSettings.IsGiftSupported?.ToString() ?? Transaction.IsGiftSupportedBacking;

            //Check For Duplicates and Override the Transaction.CheckForDuplicateTransactionsBacking value
            Transaction.CheckForDuplicateTransactionsBacking = laneConfigurationSettings.CheckForDuplicateTransactions?.ToString() ?? Transaction.CheckForDuplicateTransactionsBacking;

            Transaction.IsHealthcareSupportedBacking = laneConfigurationSettings.IsHealthcareSupported?.ToString() ?? Transaction.IsHealthcareSupportedBacking;

            Transaction.IsEmvSupportedBacking = laneConfigurationSettings.IsEmvSupported?.ToString() ?? Transaction.IsEmvSupportedBacking;
            Transaction.EmvFallbackBacking = laneConfigurationSettings.EmvFallbackAllowed?.ToString() ?? Transaction.EmvFallbackBacking;

            Transaction.MarketCodeBacking = laneConfigurationSettings.MarketCode?.ToString() ?? Transaction.MarketCodeBacking;
            Transaction.CreditAvsEntryConditionBacking = laneConfigurationSettings.CreditAvsEntryCondition?.ToString() ?? Transaction.CreditAvsEntryConditionBacking;
            Transaction.IsDynamicCurrencyConversionEnabledBacking = laneConfigurationSettings.IsDynamicCurrencyConversionEnabled?.ToString() ?? Transaction.IsDynamicCurrencyConversionEnabledBacking;
            Transaction.IsAmexDebitAllowedBacking = laneConfigurationSettings.IsAmexDebitAllowed?.ToString() ?? Transaction.IsAmexDebitAllowedBacking;
           

            //Lane Locking Configuration Setting
            if (laneConfigurationSettings.LaneLockingEnabled.HasValue)
            {
                // Changed only when the setting has a value; otherwise the property keeps its
                // current value, which defaults to true.
                LaneLockingEnabled = (bool)laneConfigurationSettings.LaneLockingEnabled;
            }

            Transaction.IsFleetSupportedBacking = laneConfigurationSettings.IsFleetSupported?.ToString() ?? Transaction.IsFleetSupportedBacking;
        }
    }
}
