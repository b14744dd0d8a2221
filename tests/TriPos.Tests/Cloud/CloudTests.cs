/*
 * Covers cloud mode in two groups. CloudChecksTests needs no app setting: it checks the cloud
 * request-id rules and that the lane settings retriever caches what it reads from an in-memory
 * client until the entry is dropped. CloudModeTests uses the shared started program and wraps each
 * cloud-dependent step in a CloudMode scope, which writes CloudMode=true into the loaded
 * configuration when created and restores the earlier value on dispose. ConfigFactory hands a
 * fixed MasterConfig with one template lane, id -1, to the cloud PIN pad and lane providers.
 */
using System;
using System.Configuration;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Threading.Tasks;
using LaneConfigurationStub;
using TriPos.Api.Common;
using TriPos.Api.Exceptions;
using TriPos.Api.ServiceModels;
using TriPos.PinPads;
using TriPos.PinPads.Test;
using TriPos.Pipeline.Common;
using TriPos.Pipeline.Processes.Transactions.Processes;
using TriPos.Shared.Configuration;
using TriPos.Shared.Models;
using TriPos.Tests.Api;
using TriPos.Tests.Pipeline;
using Welsavo.TriPos.LaneConfiguration.Contracts.Extensions;
using Welsavo.TriPos.LaneConfiguration.Contracts.Models;
using Xunit;

namespace TriPos.Tests.Cloud
{
    /// <summary>Cloud mode's own checks that need no app setting: request id, lane settings.</summary>
    public class CloudChecksTests
    {
        [Theory]
        [InlineData(null, "Request id header is mandatory")]
        [InlineData("12345", null)]
        public void Cloud_request_id_header_is_mandatory_and_must_be_a_guid(string requestId, string message)
        {
            var filter = new RequestIdFilter(new CloudHeaderRequestId());
            var request = new FakeRequest();
            if (requestId != null)
            {
                request.Headers["tp-request-id"] = requestId;
            }

            var error = Assert.Throws<InvalidRequestIdHeaderException>(() => filter.PopulateRequestId(request, request.Response, new SaleRequest { LaneId = 1 }));

            // Both rows must throw; only the missing-header row checks the message, and the
            // non-GUID row only has to be refused.
            if (message != null)
            {
                Assert.StartsWith(message, error.Message);
            }
        }

        [Fact]
        public async Task Lane_settings_added_through_the_client_are_read_back_until_dropped()
        {
            var client = new InMemoryLaneConfigurationClient();
            // The same lane DTO is used to add, read and remove, since the retriever drops its
            // cache entry by that lane.
            var lane = new LaneIdentifierDto(3, "1045281", "3928907", Guid.NewGuid().ToString());
            var retriever = new LaneConfigurationSettingsRetriever(client);

            await client.AddLaneConfigurationAsync(lane, new LaneConfigurationSettings { UserInputTimeout = 45, LaneLockingEnabled = true });
            var first = await retriever.GetLaneConfigurationSettingsAsync(lane);
            Assert.True(await client.IsLaneLockingEnabled(3, 1045281, "3928907", Guid.NewGuid()));
            await client.UpdateLaneConfigurationAsync(lane, new LaneConfigurationSettings { UserInputTimeout = 60 });
            // Same object as the first read despite the update to 60: the retriever serves its
            // cached settings until the entry is removed.
            var kept = await retriever.GetLaneConfigurationSettingsAsync(lane);
            Assert.True(retriever.RemoveLaneConfigSettingsFromDictionary(lane));
            // With the entry removed the retriever asks the client again and now sees 60.
            var fresh = await retriever.GetLaneConfigurationSettingsAsync(lane);

            Assert.Equal(45, first.UserInputTimeout);
            Assert.Same(first, kept);
            Assert.Equal(60, fresh.UserInputTimeout);
        }
    }

    /// <summary>
    /// Cloud mode switched on in memory (app setting CloudMode) for the started program and the cloud PIN pad factory;
    /// runs in the started program's collection, alone, and switches it back off.
    /// </summary>
    [Collection(StartedProgram.Name)]
    public class CloudModeTests
    {
        private readonly StartedProgram program;

        public CloudModeTests(StartedProgram program)
        {
            this.program = program;
        }

        [Theory]
        [InlineData("GET", "api/v1/configuration")]
        [InlineData("GET", "api/v1/configuration/lanes")]
        [InlineData("GET", "api/v1/configuration/application")]
        [InlineData("PUT", "api/v1/configuration/transaction")]
        public void Configuration_services_answer_405_in_cloud_mode(string verb, string path)
        {
            // Only PUT sends a body, an empty JSON object; the GETs send none.
            var json = verb == "PUT" ? "{}" : null;
            Tuple<HttpStatusCode, string> answer;
            // Disposed at the end of the block, so the setting is restored even when Send throws.
            using (new CloudMode())
            {
                answer = program.Send(new HttpMethod(verb), path, json);
            }

            // The body is the failure message, so a wrong status shows what came back.
            Assert.True(answer.Item1 == HttpStatusCode.MethodNotAllowed, answer.Item2);
            Assert.Contains("not supported in triPOS Cloud", answer.Item2);
            // Outside the scope the same GET answers 200, so the program reads the setting on each
            // request and does not keep the cloud value.
            Assert.Equal(HttpStatusCode.OK, program.Send(HttpMethod.Get, "api/v1/configuration").Item1);
        }

        [Fact]
        public void Every_cloud_lane_gets_the_pin_pad_of_the_template_lane()
        {
            // Only the template lane -1 is configured, yet lane 42 is asked for below and must get
            // a pad of the template's DebitNull driver.
            var masterConfig = new MasterConfig();
            masterConfig.Lanes.IpLanes.Add(new LaneConfig
            {
                LaneId = -1,
                PinPad = new PinPadConfig { Driver = "DebitNull", IpAddress = "127.0.0.1", IpPortBacking = "12000" }
            });
            var provider = new CloudPinPadProvider(new CloudPinPadFactory(new ConfigFactory(masterConfig)));

            using (new CloudMode())
            {
                Assert.True(provider.TryGetPinPad(new LaneIdentifierDto(42, "1", "2", null), out var pinPad));
                Assert.IsType<DebitNullPinPad>(pinPad);
            }
        }

        /// <summary>
        /// The app setting CloudMode set to true in memory and put back. Under Mono, ConfigurationManager.AppSettings is made
        /// anew on each read from the loaded configuration, so the setting is changed there.
        /// </summary>
        private sealed class CloudMode : IDisposable
        {
            /// <summary>
            /// Captured when the scope is created, before Set; null if the setting was absent, in
            /// which case Dispose removes it again.
            /// </summary>
            private readonly string previous = ConfigurationManager.AppSettings["CloudMode"];

            public CloudMode()
            {
                Set("true");
            }

            public void Dispose()
            {
                Set(previous);
            }

            private static void Set(string value)
            {
                // Reads ConfigurationManager's private static configSystem field and that object's
                // non-public Configuration property by reflection, so this depends on the
                // runtime's internal member names.
                var configSystem = typeof(ConfigurationManager).GetField("configSystem", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
                var configuration = (System.Configuration.Configuration)configSystem.GetType().GetProperty("Configuration", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(configSystem);
                // Removed first so the key ends up with just the new value, or with none when
                // restoring an absent setting.
                configuration.AppSettings.Settings.Remove("CloudMode");
                if (value != null)
                {
                    configuration.AppSettings.Settings.Add("CloudMode", value);
                }
            }
        }

        /// <summary>
        /// Returns the same MasterConfig instance on every call, and its Dispose does nothing, so
        /// the config object is never torn down.
        /// </summary>
        private sealed class ConfigFactory : IConfigFactory
        {
            private readonly MasterConfig masterConfig;

            public ConfigFactory(MasterConfig masterConfig)
            {
                this.masterConfig = masterConfig;
            }

            public MasterConfig GetMasterConfig() => masterConfig;

            public void Dispose()
            {
            }
        }

        [Fact]
        public async Task Cloud_display_on_the_template_ingenico_pad_ends_without_a_NullReferenceException()
        {
            // Template lane -1 again, this time with another driver and model on loopback.
            var masterConfig = new MasterConfig();
            masterConfig.Lanes.IpLanes.Add(new LaneConfig
            {
                LaneId = -1,
                PinPad = new PinPadConfig { Driver = "IngenicoRba", Model = "iSC250", IpAddress = "127.0.0.1", IpPortBacking = "9" }
            });
            var config = new ConfigFactory(masterConfig);
            var pads = new CloudPinPadProvider(new CloudPinPadFactory(config));
            // The retriever wraps an empty in-memory client, so lane 5 has no stored lane
            // settings.
            var lanes = new LaneProvider(config, pads, laneConfigurationSettingsRetriever: new LaneConfigurationSettingsRetriever(new InMemoryLaneConfigurationClient()));

            using (new CloudMode())
            {
                // Record.ExceptionAsync returns the thrown exception or null; any outcome,
                // including success, passes except a NullReferenceException.
                var error = await Record.ExceptionAsync(() => new DisplayPipeline(new LaneContextProvider(config, pads, lanes)).ProcessRequestAsync(new DisplayRequestDto { LaneId = 5, Text = "cloud" }));

                Assert.IsNotType<NullReferenceException>(error);
            }
        }
    }
}
