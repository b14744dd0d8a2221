using Welsavo.TriPos.LaneConfiguration.Contracts.Models;
using System;
using System.Threading.Tasks;
using TriPos.PinPads.Common;
using TriPos.Shared.Common;
using TriPos.Shared.Configuration;
using TriPos.Shared.Exceptions;
using TriPos.Shared.Extensions;
using TriPos.Shared.Logging;
using TriPos.Shared.Requests;

namespace TriPos.Pipeline.Common
{
    public class LaneContext : ILaneContext, IRequestId
    {
        public LaneContext()
        { }

        public LaneContext(ILaneIdentifier laneIdentifier, MasterConfig masterConfig, LaneConfigurationSettings laneConfigurationSettings = null)
        {
            Initialize(laneIdentifier, masterConfig, laneConfigurationSettings);
            SetLaneConfigurationSettings(laneConfigurationSettings);
        }

        public void Initialize(ILaneIdentifier laneIdentifier, MasterConfig masterConfig, LaneConfigurationSettings laneConfigurationSettings = null)
        {
            laneIdentifier.ThrowIfArgIsNull(nameof(laneIdentifier));
            masterConfig.ThrowIfArgIsNull(nameof(masterConfig));

            Log.Debug($"Creating a LaneContext for lane [{laneIdentifier.LaneId}]", laneIdentifier);

            RequestId = laneIdentifier.RequestId;
            Config = new LaneConfiguration(laneIdentifier.LaneId, masterConfig, laneConfigurationSettings);

            if (string.IsNullOrWhiteSpace(Config.PinPad?.Driver))
            {
                throw new PinPadDriverException("The triPOS configuration does not define a PIN pad driver.");
            }

            Log.Info($"PinPadConfig for lane [{laneIdentifier.LaneId}]: BaudRate:{Config.PinPad.BaudRate}, ComPort:{Config.PinPad.ComPort}, Driver:{Config.PinPad.Driver}, IpAddress:{Config.PinPad.IpAddress}, IpPort:{Config.PinPad.IpPort}, TerminalType:{Config.PinPad.TerminalType}, IsUnattended:{Config.PinPad.IsUnattended}",laneIdentifier);
            SetStoreSettings(laneConfigurationSettings);
        }

        private void SetStoreSettings(LaneConfigurationSettings laneConfigSetting = null)
        {
            var laneStoreConfig = laneConfigSetting == null ? LaneStoreConfig.CreateDefault() : new LaneStoreConfig
            {
                ContactlessEmvEnabled = laneConfigSetting.ContactlessEmvEnabled,
                ContactlessMsdEnabled = laneConfigSetting.ContactlessMsdEnabled,
                QuickChipEnabled = laneConfigSetting.QuickChipEnabled,
                QuickChipDataLifetime = laneConfigSetting.QuickChipDataLifetime,
                Processor = laneConfigSetting.Processor,
                Language = laneConfigSetting.Language,
                Countrycode = laneConfigSetting.CountryCode,
                CurrencyCode = laneConfigSetting.CurrencyCode
            };

            StoreConfiguration = Config.SetStoreConfiguration(laneStoreConfig);

            if (QuickChipData == null && (StoreConfiguration?.QuickChipEnabled ?? false))
            {
                QuickChipData = new QuickChipData();
            }
        }

        private void SetLaneConfigurationSettings(LaneConfigurationSettings laneConfigurationSetting)
        {
            Config.SetLaneConfiguration(laneConfigurationSetting);
        }

        public LaneConfiguration Config { get; set; }
        public IQuickChipData QuickChipData { get; set; }
        public IPinPad PinPad { get; set; }
        public LaneStatus LaneStatus { get; set; }
        public LaneStoreConfiguration StoreConfiguration { get; set; }
        public int PinPadId { get; set; }
        public string RequestId { get; set; }


        public IDisposable ClearQuickChipDataTimer { get; set; }

        public Task ClearQuickChipDataTimerAsync()
        {
            ClearQuickChipDataTimer?.Dispose();
            ClearQuickChipDataTimer = null;
            return Task.CompletedTask;
        }

        public async Task ClearQuickChipDataAsync(bool fromPreReadTimeout = false, bool okToReset = true)
        {
            QuickChipData?.Clear();

            // We must reset the device to clear Waiting for Amount message.
            Log.Info($"Cleared QuickChipData for PinPad {PinPadId} on lane {Config.LaneId}; Resetting device to clear Waiting for Amount message.");
            System.Threading.Thread.Sleep(300);
            if (fromPreReadTimeout)
            {
                // Soft device reset.
                await PinPad.ResetAsync();
            }
        }
    }
}
