/*
 * Checks how lane settings move between the typed LaneConfigurationSettings and the text-based
 * LaneConfigurationFields, and how one lane's settings reach the pipeline. A round trip from typed
 * to text, back to typed and to text again must give the same text for every property that was
 * set, and a missing currency code makes the way back throw. A small Client answers only
 * GetLaneConfigurationAsync, returning fixed settings and recording the identifier it was asked
 * with. The last two tests build per-lane configurations from one MasterConfig and check that lane
 * values stay out of the shared master.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using TriPos.Pipeline.Common;
using TriPos.Shared.Common;
using TriPos.Shared.Configuration;
using TriPos.Shared.Models;
using Welsavo.TriPos.LaneConfiguration.Contracts.Extensions;
using Welsavo.TriPos.LaneConfiguration.Contracts.Interfaces;
using Welsavo.TriPos.LaneConfiguration.Contracts.Models;
using Xunit;

namespace TriPos.Tests.LaneConfiguration
{
    public class LaneConfigurationFieldsTests
    {
        [Fact]
        public void Settings_become_text_fields_and_back()
        {
            // AllowDebit is left unset, which the assertions below depend on.
            var settings = new LaneConfigurationSettings
            {
                PreferredAid = PreferredAid.PreferGlobalDebitAID,
                IsManualEntryAllowed = true,
                UserInputTimeout = 30,
                CashbackOptions = new LaneConfigCashbackOptions { SelectionAmounts = "5,10", ManualEntry = new LaneConfigCashbackManualEntry { AmountIncrement = 5, MaximumAmount = 100 } },
                CreditAvsEntryCondition = AvsEntryRequiredType.Keyed,
                CurrencyCode = CurrencyCodeDto.Usd,
                MarketCode = MarketCodeDto.ECommerce,
                SignatureFormat = SignatureFormat.Ascii3Byte,
                EmvFallbackAllowed = EmvFallbackDto.AllowAfterChipError,
                Processor = ProcessorName.TSYS,
                CountryCode = CountryCode.Can,
                Language = LanguageCode.French,
                QuickChipDataLifetime = 60,
                LaneLockingEnabled = true,
                PinPadType = "Null",
            };

            var fields = settings.ToLaneConfigurationFields();
            var back = fields.ToLaneConfigurationSettings();

            // PreferGlobalDebitAID turns into the text 2, the currency enum into its name, true
            // into True, and the unset AllowDebit stays null.
            Assert.Equal(("2", "Usd", "True", null), (fields.PreferredAid, fields.CurrencyCode, fields.LaneLockingEnabled, fields.AllowDebit));
            var again = back.ToLaneConfigurationFields();
            // Reflection walks every public property of LaneConfigurationFields; only the non-null
            // ones are compared, so unset fields may differ after the round trip.
            foreach (var property in typeof(LaneConfigurationFields).GetProperties())
            {
                if (property.GetValue(fields) != null) Assert.Equal(property.GetValue(fields), property.GetValue(again));
            }
            // On the way back, the null AllowDebit becomes false.
            Assert.False(back.AllowDebit);
            fields.CurrencyCode = null;
            // CurrencyCode gets no such default: a null value makes the conversion throw
            // ArgumentNullException.
            Assert.Throws<ArgumentNullException>(() => fields.ToLaneConfigurationSettings());
        }

        [Theory]
        [InlineData(true, true)]
        [InlineData(false, false)]
        [InlineData(null, false)]
        public async Task Lane_locking_is_enabled_only_when_the_lane_says_so(bool? laneLockingEnabled, bool expected)
        {
            // The fake client returns settings whose LaneLockingEnabled is the row's value; a null
            // value counts as not enabled.
            var client = new Client(new LaneConfigurationSettings { LaneLockingEnabled = laneLockingEnabled });

            // The call's lane 1 and account 42 go into the identifier, as the second assertion
            // checks.
            Assert.Equal(expected, await client.IsLaneLockingEnabled(1, 42, "acceptor", Guid.NewGuid()));
            Assert.Equal(("42", 1), (client.Asked.AccountId, client.Asked.LaneId));
        }

        [Fact]
        public void Two_lanes_of_one_master_config_keep_their_own_terminal_ids()
        {
            var master = new MasterConfig();
            master.Lanes.SerialLanes.Add(new LaneConfig { LaneId = 1, Host = new HostConfig { TerminalId = "0001" } });
            master.Lanes.SerialLanes.Add(new LaneConfig { LaneId = 2, Host = new HostConfig { TerminalId = "0002" } });

            // Both lanes come from the same master, each picking its own serial lane entry by id.
            var lane1 = new TriPos.Pipeline.Common.LaneConfiguration(1, master);
            var lane2 = new TriPos.Pipeline.Common.LaneConfiguration(2, master);

            // Each lane gets its own Host with its lane's terminal id, while the master's Host
            // keeps a null terminal id, so building lane 2 left lane 1 and the master untouched.
            Assert.Equal(("0001", "0002", null), (lane1.Host.TerminalId, lane2.Host.TerminalId, master.Host.TerminalId));
        }

        [Fact]
        public void A_lanes_settings_stay_out_of_the_master_config()
        {
            var master = new MasterConfig();
            master.Lanes.SerialLanes.Add(new LaneConfig { LaneId = 1, PinPad = new PinPadConfig { Driver = "Null" } });

            // LaneContext applies the lane settings to its own Config for lane 1.
            var lane = new LaneContext(new RequestBaseDto { LaneId = 1 }, master, new LaneConfigurationSettings { MarketCode = MarketCodeDto.ECommerce, Language = LanguageCode.French, Processor = ProcessorName.TSYS });

            Assert.Equal(("ECommerce", "French", "TSYS"), (lane.Config.Transaction.MarketCodeBacking, lane.Config.Application.LanguageBacking, lane.Config.Host.ProcessorBacking));
            // The master keeps its untouched values: null market code and processor, and an empty
            // language backing.
            Assert.Equal((null, "", null), (master.Transaction.MarketCodeBacking, master.Application.LanguageBacking, master.Host.ProcessorBacking));
        }

        /// <summary>
        /// Only the read of one lane is implemented; every other member throws
        /// NotSupportedException, so a test that reached one would fail.
        /// </summary>
        private class Client : ILaneConfigurationClient
        {
            private readonly LaneConfigurationSettings _settings;

            public Client(LaneConfigurationSettings settings) => _settings = settings;

            public ILaneIdentifier Asked { get; private set; }

            public Task<LaneConfigurationSettings> GetLaneConfigurationAsync(ILaneIdentifier laneIdentifier)
            {
                // The identifier is kept for the assertions before the fixed settings are
                // returned.
                Asked = laneIdentifier;
                return Task.FromResult(_settings);
            }

            public Task<Dictionary<int, LaneConfigurationSettings>> GetAllLaneConfigurationsAsync(ILaneIdentifier laneIdentifier) => throw new NotSupportedException();

            public Task<LaneConfigurationSettings> AddLaneConfigurationAsync(ILaneIdentifier laneIdentifier, LaneConfigurationSettings settings) => throw new NotSupportedException();

            public Task<LaneConfigurationSettings> UpdateLaneConfigurationAsync(ILaneIdentifier laneIdentifier, LaneConfigurationSettings settings) => throw new NotSupportedException();

            public Task<bool> DeleteLaneConfigurationAsync(ILaneIdentifier laneIdentifier) => throw new NotSupportedException();
        }
    }
}
