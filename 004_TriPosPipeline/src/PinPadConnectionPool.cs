/*
 * Keeps one PIN pad per lane and brings that set in line with the master configuration.
 * ManageLanes runs a sweep only when one of three things is true: the throttling policy allows it,
 * the config disk-load time has changed, or a run was forced. A sweep connects and configures
 * every configured lane in parallel, then disconnects pooled lanes that the config no longer
 * lists. Sweeps, lane updates and DisconnectAll share blockConnectionCheck, which starts true, so
 * no sweep runs until StartConnectionMonitor clears it. Subscribers follow each lane through
 * LaneStatusChanged events (Initializing, ShuttingDown, NotInUse).
 */
using System;
using System.Configuration;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using TriPos.Pipeline.Common;
using TriPos.PinPads;
using TriPos.PinPads.BeginningEvents;
using TriPos.PinPads.Common;
using TriPos.PinPads.Exceptions;
using TriPos.PinPads.Resources;
using TriPos.Shared.Common;
using TriPos.Shared.Configuration;
using TriPos.Shared.Exceptions;
using TriPos.Shared.Logging;
using TriPos.Shared.Mapper;
using TriPos.Shared.Messaging;
using TriPos.Shared.Resources;
using TriPos.Shared.Utilities;

namespace TriPos.Pipeline
{
    public class PinPadConnectionPool : IPinPadConnectionPool, ILaneStatusNotifier
    {
        /// <summary>
        /// Set false when ConfigureAsync throws UnsupportedFileException or
        /// ResourceFileNotFoundException, and nothing here sets it back, so every later configure
        /// pass only shows the identification message.
        /// </summary>
        private bool _isValidFile = true;
        private const string CouldNotConnectToPinPad = @"Could not connect to PIN pad.";
        private readonly PinPadCollection _pinPads;
        private readonly IDistributedConfigFactory _configFactory;
        private readonly MessageThrottlingPolicy _messageThrottlingPolicy;
        /// <summary>
        /// Holds the default token until StartConnectionMonitor stores the caller's, and a default
        /// token never reports cancellation.
        /// </summary>
        private CancellationToken cancellationToken;
        /// <summary>
        /// While true, ShouldRefreshConnections returns false whatever else has changed.
        /// </summary>
        private bool blockConnectionCheck;
        /// <summary>
        /// Makes the next unblocked check run a sweep regardless of throttling or config changes.
        /// </summary>
        private bool forceRun;
        /// <summary>
        /// Disk-load time accepted at the last unblocked check; DateTime.MinValue makes the first
        /// check report a change unless the factory also returns MinValue.
        /// </summary>
        private DateTime lastDiskLoadTime;
        /// <summary>
        /// Sent as PreferredAid in place of the lane's own setting for unattended iUC285 or S3000
        /// models.
        /// </summary>
        private const int preferGlobalDebitAid = 2;
        /// <summary>
        /// The TerminalType code in the configuration event is picked from this value or the next
        /// one by the lane's IsUnattended flag.
        /// </summary>
        private const string AttendedDevice = @"22";
        private const string UnattendedDevice = @"25";

        public PinPadConnectionPool(IDistributedConfigFactory configFactory, IPinPadFactory pinPadFactory)
        {
            _configFactory = configFactory;
            _pinPads = new PinPadCollection(pinPadFactory);

            // A missing or non-numeric ManageConnectionsInterval setting falls back to 60, which
            // is handed to the throttling policy.
            if (!int.TryParse(ConfigurationManager.AppSettings["ManageConnectionsInterval"],
                out var interval))
            {
                interval = 60;
            }

            _messageThrottlingPolicy = new MessageThrottlingPolicy(interval, 1000);
            blockConnectionCheck = true;
            forceRun = false;
            lastDiskLoadTime = DateTime.MinValue;
        }

        public event EventHandler<LaneStatusChangedEventArgs> LaneStatusChanged;

        /// <summary>
        /// Opens sweeps and forces the first one; the token is later checked before sweeps and
        /// passed to the parallel lane task.
        /// </summary>
        public void StartConnectionMonitor(CancellationToken cancellationToken)
        {
            blockConnectionCheck = false;
            forceRun = true;
            this.cancellationToken = cancellationToken;
        }

        /// <summary>
        /// The config is read once and used for both steps: connecting lanes finishes for every
        /// lane before orphans are removed. forceRun is cleared only after GetMasterConfig
        /// succeeds, so a failed read leaves the forced run pending.
        /// </summary>
        public void ManageLanes()
        {
            MasterConfig masterConfig = null;

            if (!ShouldRefreshConnections())
            {
                return;
            }

            Log.Trace("Managing lanes.");
            blockConnectionCheck = true;
            try
            {
                masterConfig = _configFactory.GetMasterConfig();
                forceRun = false;
                RefreshConnectionsFromMasterConfig(masterConfig);
                RemoveOrphanedPinPads(masterConfig);
            }
            finally
            {
                // Cleared even if either step above throws, so later ManageLanes calls still run.
                blockConnectionCheck = false;
            }
        }

        public bool TryGetPinPad(int laneId, out IPinPad pinPad)
        {
            var lanePinPadExisted = _pinPads.TryGetValue(laneId, out pinPad);
            Log.Debug($"PIN pad with laneId:{laneId} was found?[{lanePinPadExisted}]");
            return lanePinPadExisted;
        }

        /// <summary>
        /// Only sets a flag, so the sweep happens on the next ManageLanes call, and only if sweeps
        /// are not blocked.
        /// </summary>
        public void RefreshConnections() => forceRun = true;

        /// <summary>
        /// Leaves blockConnectionCheck set, so sweeps stay off until StartConnectionMonitor or a
        /// finished UpdatePinPadAndGotoIdleAsync clears it.
        /// </summary>
        public void DisconnectAll()
        {
            Log.Debug("Disconnecting all PIN pads.");
            blockConnectionCheck = true;
            foreach (var lane in _pinPads.Keys)
            {
                Disconnect(lane);
            }
        }

        /// <summary>
        /// When the config changed but sweeps are blocked or cancelled, lastDiskLoadTime is not
        /// updated, so the same change is reported again on the next call. When it is stored, the
        /// next call sees no change until the disk is reloaded again.
        /// </summary>
        private bool ShouldRefreshConnections()
        {
            var shouldReconcileConnections = _messageThrottlingPolicy.ReadyToRun();
            var hasConfigurationBeenUpdated = CheckIfConfigurationHasBeenUpdated();

            if (hasConfigurationBeenUpdated)
            {
                Log.Trace("Configuration has been updated, run a sweep.");
                if (!blockConnectionCheck && !cancellationToken.IsCancellationRequested)
                    lastDiskLoadTime = _configFactory.GetLastDiskLoadTime();
            }

            return !cancellationToken.IsCancellationRequested &&
                   (forceRun || shouldReconcileConnections || hasConfigurationBeenUpdated) && !blockConnectionCheck;
        }

        /// <summary>
        /// Uses inequality, not ordering, so a load time earlier than the stored one also counts as
        /// an update.
        /// </summary>
        private bool CheckIfConfigurationHasBeenUpdated()
        {
            return !DateTime.Equals(_configFactory.GetLastDiskLoadTime(), lastDiskLoadTime);
        }

        /// <summary>
        /// Example: the pool holds lanes 1, 2 and 3 and the config lists 1 and 3, so lane 2 gets
        /// ShuttingDown, is removed, then gets NotInUse.
        /// </summary>
        private void RemoveOrphanedPinPads(MasterConfig config)
        {
            Log.Trace("Attempting to remove orphaned PIN pads.");
            foreach (var pinPad in _pinPads)
            {
                var matchingLane = config.Lanes.AllLanes.FirstOrDefault(x => x.LaneId == pinPad.Key);

                if (matchingLane is null) Disconnect(pinPad.Key);
            }
        }

        /// <summary>
        /// Blocks the caller until every lane has been checked. Per-lane exceptions are logged and
        /// swallowed, so one failing lane stops neither the others nor the orphan removal. The
        /// token only reaches StartNew; if it is already cancelled, the task is cancelled and the
        /// wait throws.
        /// </summary>
        private void RefreshConnectionsFromMasterConfig(MasterConfig config)
        {
            Task.Factory.StartNew(() => Parallel.ForEach(config.Lanes.AllLanes, (laneConfig, loopState) =>
            {
                Log.Trace($"Checking lane:{laneConfig.LaneId}");
                try
                {
                    CheckConnectConfigureAsync(laneConfig.LaneId, config, laneConfig).GetAwaiter().GetResult();
                }
                catch (Exception e)
                {
                    Log.Error($"Error on connection check: {laneConfig.LaneId}", e);
                }
            }), cancellationToken).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Both status events are raised even when no PIN pad was stored for the lane.
        /// </summary>
        private void Disconnect(int laneId)
        {
            LaneStatusChanged?.Invoke(this, new LaneStatusChangedEventArgs(laneId, LaneStatus.ShuttingDown));
            Log.Debug($"Lane status for lane {laneId} changed to ShuttingDown.");
            var lanePinPadRemoved = _pinPads.TryRemove(laneId);
            Log.Debug($"PIN pad with laneId:{laneId} was removed? [{lanePinPadRemoved}]");

            LaneStatusChanged?.Invoke(this, new LaneStatusChangedEventArgs(laneId, LaneStatus.NotInUse));
            Log.Debug($"Lane status for lane {laneId} changed to NotInUse.");
        }

        /// <summary>
        /// Pauses sweeps while an existing lane's PIN pad takes the current lane settings and
        /// reboot time. When WaitForCardToBeRemoved is set, it also refreshes the idle screen and
        /// resets the pad. A lane with no pooled PIN pad returns at once.
        /// </summary>
        public async Task UpdatePinPadAndGotoIdleAsync(int laneId, bool updateLaneRequest = false)
        {
            // Blocks sweeps while the lane is updated; every path clears the block again because
            // errors are caught inside or the block is cleared before rethrowing.
            blockConnectionCheck = true;
            MasterConfig config;
            try
            {
                config = _configFactory.GetMasterConfig();
            }
            catch
            {
                blockConnectionCheck = false;
                throw;
            }
            var laneConfig = config.Lanes.AllLanes.FirstOrDefault(x => x.LaneId == laneId);
            Log.Debug($"Updating the PIN pad for lane {laneId}");

            if (!TryGetPinPad(laneId, out var pinPad))
            {
                blockConnectionCheck = false;
                return;
            }

            try
            {
                // Writes the resolved message, including any test-mode suffix, back into the
                // lane's idle screen so PopulateUsing receives it.
                laneConfig.PinPad.IdleScreen.Message = GetPinPadIdleMessage(config, laneConfig);
                pinPad.PopulateUsing(laneConfig.PinPad);
                pinPad.UpdateLaneRequest = updateLaneRequest;

                if (pinPad.WaitForCardToBeRemoved)
                {
                    await pinPad.RefreshIdleScreenAsync().ConfigureAwait(false);
                    await pinPad.ResetAsync().ConfigureAwait(false);
                }

                // The lane's reboot time wins, and the application default is used only when the
                // lane has none.
                await pinPad
                    .SetRebootTimeAsync(laneConfig.PinPad.GetRebootTime() ?? config.Application.GetDefaultRebootTime())
                    .ConfigureAwait(false);

                Log.Debug($"Updated the PIN pad for lane [{laneId}].");
            }
            catch (Exception e)
            {
                Log.Error($"Error updating the PIN pad for lane [{laneId}]: {e}", e);
                pinPad.StopConnection();
            }

            blockConnectionCheck = false;
        }

        /// <summary>
        /// GetOrAdd creates the lane's PIN pad on first sight. Configuration runs on every sweep,
        /// even for pads already connected and configured. Initializing is raised only when the pad
        /// was unconnected or unconfigured. In that case a success raises NotInUse twice, once in
        /// the try and once in finally.
        /// </summary>
        private async Task CheckConnectConfigureAsync(int laneId, MasterConfig config, LaneConfig laneConfig)
        {
            var pinPad = _pinPads.GetOrAdd(laneId);
            var isInitializing = !pinPad.IsConnected || !pinPad.IsConfigured;

            if (isInitializing) LaneStatusChanged?.Invoke(this, new LaneStatusChangedEventArgs(laneId, LaneStatus.Initializing));
            try
            {
                if (!pinPad.IsConnected)
                {
                    Log.Debug($"PIN pad connection status:{pinPad.IsConnected}, for lane:{laneConfig.LaneId}");
                    if (!pinPad.StartConnection())
                        throw new PinPadDriverException(
                            $"Error starting connection to pinpad on lane[{laneConfig.LaneId}]");
                    Log.Debug($"PIN pad connection status:{pinPad.IsConnected}, for lane:{laneConfig.LaneId}");
                }

                await ConfigurePinPadAsync(pinPad, laneConfig, config).ConfigureAwait(false);
                if (isInitializing)
                    LaneStatusChanged?.Invoke(this, new LaneStatusChangedEventArgs(laneId, LaneStatus.NotInUse));

            }
            catch (Exception e)
            {
                Log.Error($"Error initializing the PIN pad on lane [{laneConfig.LaneId}]: " + CouldNotConnectToPinPad,
                    e);
            }
            finally
            {
                if (isInitializing)
                    LaneStatusChanged?.Invoke(this, new LaneStatusChangedEventArgs(laneId, LaneStatus.NotInUse));
            }

            // Checked after the catch, so a configuration failure alone does not throw; only a pad
            // that is still unconnected does, and RefreshConnectionsFromMasterConfig logs that.
            if (!pinPad.IsConnected)
            {
                pinPad?.StopConnection();
                throw new PinPadDriverException(
                    $"Error initializing the PIN pad on lane [{laneConfig.LaneId}]: " + CouldNotConnectToPinPad);
            }
        }

        /// <summary>
        /// Shows the running assembly's file version, the lane id and the serial number as a timed
        /// message, with labels taken from the pad's culture.
        /// </summary>
        private static async Task IdentifyPinPadAsync(int resetDelayMs, IPinPad pinPad, LaneConfig laneConfig,
            bool resetPinPad)
        {
            var prompts = new PinPadPromptMessagesLocalized(pinPad.CultureInfo);
            var version =
                FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location);
            var message =
                string.Format($@"{prompts.Version}: {
                        version.FileVersion
                    } {prompts.Lane}: {
                        laneConfig.LaneId
                    } {prompts.Serial}: {
                        pinPad.SerialNumber
                    }");

            await pinPad.DisplayTimedMessageAsync(message, resetDelayMs, resetPinPad).ConfigureAwait(false);
        }

        /// <summary>
        /// A bad resource file makes configuration stop after identification, without a reset. An
        /// unconfigured pad first gets the application culture and an identifying message with
        /// reset, and FreedomPay processors also enable full refunds. The event is then built and
        /// sent.
        /// </summary>
        private async Task ConfigurePinPadAsync(IPinPad pinPad, LaneConfig laneConfig, MasterConfig config)
        {
            // Display time passed to the identification message.
            var resetDelayMs = 3000;
            if (!_isValidFile)
            {
                Log.Error(@"Disk file is not valid.");

                pinPad.CultureInfo = config.Application.CultureInfo;
                await IdentifyPinPadAsync(resetDelayMs, pinPad, laneConfig, false).ConfigureAwait(false);
                return;
            }

            if (!pinPad.IsConfigured)
            {
                pinPad.CultureInfo = config.Application.CultureInfo;
                await IdentifyPinPadAsync(resetDelayMs, pinPad, laneConfig, true).ConfigureAwait(false);
                if (config.Host.Processor == ProcessorName.FreedomPay)
                    pinPad.CanDoFullRefund = true;
            }

            var prompts = new PinPadPromptMessagesLocalized(config.Application.CultureInfo);
            var isTestMode = ApplicationConfig.IsTestMode(config.Application.TestMode);
            // A null EMV configuration turns both EmvEnabled and EmvContactlessEnabled off.
            var emvConfiguration =
                new EmvConfigurationFactory(isTestMode)
                    .GetEmvConfiguration(config.Host.Processor, laneConfig.PinPad.IsUnattended, pinPad.Model);
            // In WaitForCardToBeRemoved, && binds tighter than ||: it is FreedomPay, or
            // ReturnResponseBeforeCardRemoval is off and the pad is attended or not an excluded
            // model. Example: an unattended S3000 on another processor gives false, and an
            // attended lane with the setting off gives true. iUC285 and S3000 are matched
            // case-sensitively on pinPad.Model, while ux300 is matched on the lowercased
            // lane-config model.
            var configurationEvent = new ConfigurationEvent
            {
                IdlePrompt = GetPinPadIdleMessage(config, laneConfig),
                IdleImage = laneConfig.PinPad.IdleScreen?.Image,
                CountryCode = config.Application.CountryCode,
                LanguageCode = config.Application.Language,
                CurrencyCode = config.Transaction.CurrencyCode,
                Prompt = prompts.Configuring,
                RemoveCardPrompt = prompts.RemoveCard,
                WaitingForAmountPrompt = prompts.WaitingForAmount,
                TerminalId = laneConfig.Host.TerminalId,
                Processor = config.Host.Processor,
                EmvConfiguration = emvConfiguration,
                EmvEnabled = emvConfiguration != null && config.Transaction.IsEmvSupported,
                EmvContactlessEnabled = emvConfiguration != null && pinPad.CanDoContactlessIccCardEntry &&
                                        laneConfig.PinPad.IsContactlessEmvEntryAllowed,
                UserInputTimeout = laneConfig.PinPad.UserInputTimeout,
                CardReadTimeout = laneConfig.PinPad.CardReadTimeout,
                ContactlessMsd = laneConfig.PinPad.IsContactlessMsdEntryAllowed,
                IsConfirmTotalAmountScreenDisplayed = laneConfig.PinPad.IsConfirmTotalAmountScreenDisplayed,
                IsConfirmCreditSurchargeScreenDisplayed = laneConfig.PinPad.IsConfirmCreditSurchargeScreenDisplayed,
                TerminalCategoryCode = config.Transaction.GetTerminalCatCode(),
                TerminalType = laneConfig.PinPad.IsUnattended ? UnattendedDevice : AttendedDevice,
                RebootTime = laneConfig.PinPad.GetRebootTime() ?? config.Application.GetDefaultRebootTime(),
                IsUnattended = laneConfig.PinPad.IsUnattended,
                WaitForCardToBeRemoved =
                    config.Host.Processor == ProcessorName.FreedomPay ||
                    !config.Application.ReturnResponseBeforeCardRemoval &&
                    (!laneConfig.PinPad.IsUnattended || !pinPad.Model.Contains("iUC285")
                                                     && !pinPad.Model.Contains("S3000")
                                                     && !laneConfig.PinPad.Model.ToLower().Contains("ux300")),
                IsDisplayCustomAidScreen = laneConfig.PinPad.IsDisplayCustomAidScreen &&
                                           pinPad.CanDoMultiAid,
                PreferredAid = laneConfig.PinPad.IsUnattended &&
                               (pinPad.Model.Contains("iUC285") || pinPad.Model.Contains("S3000"))
                    ? preferGlobalDebitAid
                    : laneConfig.PinPad.PreferredAid,
                PinPadApplicationVersion = pinPad.ApplicationVersion,
                QuickChipEnabled = config.Application.QuickChip,
                IsDebitSupported = config.Transaction.IsDebitSupported,
                IsDebitRefundSupported = config.Transaction.IsDebitRefundSupported,
                PinPadPciVersion = pinPad.PciVersion,
                ContactlessEventDelayTime = config.Transaction.ContactlessEventDelayTime,
                UpdateLaneRequest = pinPad.UpdateLaneRequest,
                IsFullRefundEnabled = pinPad.CanDoFullRefund,
                IsCscSupported = config.Transaction.IsCscSupported,
                IsFleetEnabled = config.Transaction.IsFleetSupported,
                IsAmexDebitAllowed = config.Transaction.IsAmexDebitAllowed
            };

            // Only logs the conflict, and configuration goes ahead.
            CheckIfQuickChipAndFleetTurnedOn(config.Transaction.IsFleetSupported, config.Application.QuickChip);
            Log.Debug($"Configuring PIN pad on lane:{laneConfig.LaneId}");
            try
            {
                await pinPad.ConfigureAsync(configurationEvent).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                // Only these two exceptions mark the file invalid and propagate; any other failure
                // is swallowed, leaving IsConfigured to show the outcome in the log below.
                if (ex is UnsupportedFileException || ex is ResourceFileNotFoundException)
                {
                    _isValidFile = false;
                    throw;
                }
            }

            Log.Debug(
                $"PIN pad configuration status {pinPad.IsConfigured}, for lane:{laneConfig.LaneId}");
        }

        /// <summary>
        /// A lane message that is null or whitespace falls back to the global one, and if both are
        /// blank the result is empty with no test-mode suffix. Example: lane "  ", global
        /// "Welcome", test mode on gives "Welcome\n" followed by the localized TestMode prompt.
        /// </summary>
        private static string GetPinPadIdleMessage(MasterConfig config, LaneConfig laneConfig)
        {
            var laneLevelIdleScreenMessage = laneConfig.PinPad.IdleScreen?.Message;
            var globalIdleMessage = config.Application.PinPadIdleMessage;
            var idleMessage =
                string.IsNullOrWhiteSpace(laneLevelIdleScreenMessage)
                    ? globalIdleMessage
                    : laneLevelIdleScreenMessage;

            if (string.IsNullOrWhiteSpace(idleMessage)) return string.Empty;

            if (ApplicationConfig.IsTestMode(config.Application?.TestMode))
            {
                var prompts = new PinPadPromptMessagesLocalized(config.Application.CultureInfo);
                var testModeMessage = prompts.TestMode;
                return idleMessage + "\n" + testModeMessage;
            }

            return idleMessage;
        }

        /// <summary>
        /// Reports a combination that is not allowed without stopping the caller.
        /// </summary>
        private void CheckIfQuickChipAndFleetTurnedOn(bool IsFleetSupported, bool QuickChip)
        {
            if (IsFleetSupported && QuickChip)
            {
                Log.Error(ErrorMessages.QuickChipAndFleetNotAllowed);
            }
        }
    }
}
