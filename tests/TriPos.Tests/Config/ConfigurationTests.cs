/*
 * Drives the configuration routes of the running program over HTTP through StartedProgram.Send and
 * Post, then checks both the JSON answers and the triPOS.config text the program writes. Read
 * tests look for one fragment of each route's answer. Write tests first read the file's whole
 * text, then send a PUT, POST or DELETE, and assert on the answer, on the file and on a later GET.
 * Each write test hands the saved text to program.RestoreConfig in a finally block, so a failing
 * assertion still leaves the shipped settings for the next test sharing the started program
 * through the collection. The culture test reads a copy of the file in a temporary folder instead.
 */
using System;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Threading;
using TriPos.Pipeline.Settings;
using TriPos.Shared.Configuration;
using TriPos.Tests.Pipeline;
using Xunit;

namespace TriPos.Tests.Config
{
    /// <summary>
    /// Job 11: the configuration routes of the started program, saved to the triPOS.config beside it. Every test that
    /// changes the file puts its text back and has the program read it again.
    /// </summary>
    [Collection(StartedProgram.Name)]
    public class ConfigurationTests
    {
        /// <summary>
        /// Resolved against the test assembly's base directory; every write test reads and restores
        /// this one path, and the shared collection keeps them from running at once.
        /// </summary>
        private static readonly string ConfigPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "triPOS.config");

        /// <summary>
        /// A full body for the transaction PUT. isGiftSupported and isEbtFoodStampSupported are
        /// true, and the read-back asserts on exactly those values. The cashback test strips the
        /// maximumCashbackAmount pair from this exact text, so the pair must keep its trailing
        /// comma.
        /// </summary>
        private const string TransactionBody =
            "{\"allowPartialApprovals\":false,\"confirmOriginalAmount\":false,\"creditAvsEntryCondition\":\"Never\",\"checkForDuplicateTransactions\":false," +
            "\"currencyCode\":\"Usd\",\"isCashBackAllowed\":false,\"isDebitSupported\":false,\"isEmvSupported\":false,\"isGiftSupported\":true," +
            "\"isEbtFoodStampSupported\":true,\"isEbtCashBenefitSupported\":false,\"confirmConvenienceFeeAmount\":false,\"isTipAllowed\":false," +
            "\"marketCode\":\"Retail\",\"creditSaleSignatureThresholdAmount\":0,\"signatureFormat\":\"PointsLittleEndian\",\"maximumCashbackAmount\":0," +
            "\"emvFallbackAllowed\":\"AllowAfterChipError\",\"cardReadRetries\":3,\"store\":{\"storeMode\":\"PerRequest\",\"unprocessedTotalAmountLimit\":100}," +
            "\"forward\":{\"forwardMode\":\"PerRequest\"},\"isDynamicCurrencyConversionEnabled\":false,\"isAmexDebitAllowed\":false}";

        /// <summary>
        /// Shared by the serial and ip lane bodies: the test puts laneId 7 in front and the device
        /// object after, so this text has no braces of its own. The description Lane 7 is what the
        /// update replaces, while preferredAid and the 55.50 limit are checked after the update to
        /// show they were kept.
        /// </summary>
        private const string LaneFields =
            "\"description\":\"Lane 7\",\"driver\":\"Null\",\"isContactlessMsdEntryAllowed\":false,\"isContactlessEmvEntryAllowed\":false," +
            "\"isManualEntryAllowed\":true,\"terminalId\":\"0007\",\"terminalType\":\"PointOfSale\",\"preferredAid\":\"1\",\"store\":{\"transactionAmountLimit\":55.50}";

        private readonly StartedProgram program;

        public ConfigurationTests(StartedProgram program)
        {
            this.program = program;
        }

        /// <summary>
        /// The last two rows both read serial lane 1, one for its pad driver and one for the store
        /// limit of 100 in the shipped file.
        /// </summary>
        [Theory]
        [InlineData("api/v1/configuration", "\"rel\":\"lanesConfiguration\"")]
        [InlineData("api/v1/configuration/application", "\"testMode\":\"APPCONFIG\"")]
        [InlineData("api/v1/configuration/host", "\"driver\":\"Express\"")]
        [InlineData("api/v1/configuration/server", "\"listeningPort\":")]
        [InlineData("api/v1/configuration/transaction", "\"marketCode\":\"Retail\"")]
        [InlineData("api/v1/configuration/lanes", "\"laneId\":1,")]
        [InlineData("api/v1/configuration/lanes/ip", "\"ipLanes\":[]")]
        [InlineData("api/v1/configuration/lanes/serial", "\"laneId\":1,")]
        [InlineData("api/v1/configuration/lanes/serial/1", "\"driver\":\"Null\"")]
        [InlineData("api/v1/configuration/lanes/serial/1", "\"transactionAmountLimit\":100")]
        public void ConfigurationRoutesReadTheShippedConfig(string path, string expected)
        {
            // Item1 of the tuple is the HTTP status and Item2 the body text.
            var answer = program.Send(HttpMethod.Get, path);

            Assert.Equal(HttpStatusCode.OK, answer.Item1);
            // The status alone is not taken as success: the body's own _hasErrors flag must be
            // false too.
            Assert.Contains("\"_hasErrors\":false", answer.Item2);
            Assert.Contains(expected, answer.Item2);
        }

        [Fact]
        public void TransactionSettingsAreSavedAndReadBack()
        {
            // The text is kept before the PUT so the finally block can write it back even when an
            // assertion fails.
            var original = File.ReadAllText(ConfigPath);
            try
            {
                var put = program.Send(HttpMethod.Put, "api/v1/configuration/transaction", TransactionBody);
                var get = program.Send(HttpMethod.Get, "api/v1/configuration/transaction");

                Assert.Contains("\"transactionUpdated\":true", put.Item2);
                // The file stores the flag as an XML element with True capitalised, while the JSON
                // read-back gives lowercase true; checking the file shows the PUT was written to
                // disk and not only answered.
                Assert.Contains("<isEbtFoodStampSupported>True</isEbtFoodStampSupported>", File.ReadAllText(ConfigPath));
                Assert.Contains("\"isGiftSupported\":true", get.Item2);
                Assert.Contains("\"isEbtFoodStampSupported\":true", get.Item2);
                Assert.Contains("\"cardReadRetries\":3", get.Item2);
            }
            finally
            {
                // Runs whether or not the asserts passed, putting the shared program and file back
                // before the next test of the collection.
                program.RestoreConfig(original);
            }
        }

        [Fact]
        public void TransactionSettingsWithoutCashbackNeedNoMaximumCashbackAmount()
        {
            var original = File.ReadAllText(ConfigPath);
            try
            {
                // Replace drops the pair together with its comma, leaving valid JSON without
                // maximumCashbackAmount while isCashBackAllowed stays false.
                var put = program.Send(HttpMethod.Put, "api/v1/configuration/transaction", TransactionBody.Replace("\"maximumCashbackAmount\":0,", ""));

                // The answer body is the assertion message, so a rejected PUT shows what the
                // program said.
                Assert.True(put.Item2.Contains("\"transactionUpdated\":true"), put.Item2);
            }
            finally
            {
                program.RestoreConfig(original);
            }
        }

        /// <summary>The threshold is written with a dot in the file and read the same on a machine whose culture has a decimal comma.</summary>
        [Fact]
        public void SignatureThresholdIsReadTheSameOnADecimalCommaCulture()
        {
            // The culture belongs to the thread, so it is saved here and restored in the finally
            // block; otherwise de-DE would stay on this thread for whatever runs next.
            var culture = Thread.CurrentThread.CurrentCulture;
            using (var folder = new TempFolder())
            {
                // The copy puts the threshold first inside transaction, written with a dot as
                // 25.5. Under de-DE the dot is a group separator, so a culture-dependent parse
                // would give 255 and fail the assertion.
                var path = folder.File("triPOS.config", File.ReadAllText(ConfigPath).Replace("<transaction>", "<transaction><creditSaleSignatureThresholdAmount>25.5</creditSaleSignatureThresholdAmount>"));
                try
                {
                    Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");

                    // The manager is handed the copy's path, not the program's file; its threshold
                    // compares as a double, while TransactionConfig's backing text must parse to
                    // the decimal 25.5.
                    Assert.Equal(25.5, new TransactionSettingsManager(null).GetSetting(path).CreditSaleSignatureThresholdAmount);
                    Assert.Equal(25.5m, new TransactionConfig { CreditSaleSignatureThresholdAmountBacking = "25.5" }.CreditSaleSignatureThresholdAmount);
                }
                finally
                {
                    Thread.CurrentThread.CurrentCulture = culture;
                }
            }
        }

        /// <summary>
        /// Each row names the route segment, the device object appended to the body, and the XML
        /// element the save should produce for lane 7 of that kind.
        /// </summary>
        [Theory]
        [InlineData("serial", "\"serial\":{\"comPort\":\"COM7\",\"dataBits\":\"8\",\"parity\":\"None\",\"stopBits\":\"One\",\"handshake\":\"None\",\"baudRate\":\"19200\"}", "<serialLane laneId=\"7\"")]
        [InlineData("ip", "\"ip\":{\"address\":\"127.0.0.1\",\"port\":\"12000\"}", "<ipLane laneId=\"7\"")]
        public void LanesAreAddedUpdatedAndDeletedInTheConfig(string kind, string device, string savedElement)
        {
            var original = File.ReadAllText(ConfigPath);
            try
            {
                // Lane 7's body: laneId, the shared fields, then the serial or ip device object.
                var body = "{\"laneId\":7," + LaneFields + "," + device + "}";

                var created = program.Send(HttpMethod.Post, "api/v1/configuration/lanes/" + kind, body);
                Assert.Contains("\"laneCreated\":true", created.Item2);
                // The element is matched together with its description attribute, which ties it to
                // the lane just posted.
                Assert.Contains(savedElement + " description=\"Lane 7\"", File.ReadAllText(ConfigPath));

                // Same body with only the description changed; the read after it shows the other
                // fields survived the update.
                var updated = program.Send(HttpMethod.Put, "api/v1/configuration/lanes/" + kind + "/7", body.Replace("Lane 7", "Lane Seven"));
                Assert.Contains("\"laneUpdated\":true", updated.Item2);
                var read = program.Send(HttpMethod.Get, "api/v1/configuration/lanes/" + kind + "/7").Item2;
                Assert.Contains("\"description\":\"Lane Seven\"", read);
                Assert.Contains("\"preferredAid\":\"1\"", read);
                Assert.Contains("\"transactionAmountLimit\":55.50", read);

                var deleted = program.Send(HttpMethod.Delete, "api/v1/configuration/lanes/" + kind + "/7");
                Assert.Contains("\"laneDeleted\":true", deleted.Item2);
                // After the DELETE no element of that kind for lane 7 is left in the file, and a
                // GET answers with a doesn't exist message instead of the lane.
                Assert.DoesNotContain(savedElement, File.ReadAllText(ConfigPath));
                Assert.Contains("doesn't exist", program.Send(HttpMethod.Get, "api/v1/configuration/lanes/" + kind + "/7").Item2);
            }
            finally
            {
                program.RestoreConfig(original);
            }
        }

        [Fact]
        public void PreReadSaleWaitingForTheAmountIsCancelled()
        {
            var original = File.ReadAllText(ConfigPath);
            try
            {
                // Turns quickChip on with a data lifetime of 60; the answer is not checked, and
                // the loop below waits until the lane acts on these settings.
                program.Send(HttpMethod.Put, "api/v1/configuration/application", "{\"testMode\":\"APPCONFIG\",\"expressRequestTimeOut\":\"45\",\"quickChip\":\"true\",\"quickChipDataLifetime\":\"60\"}");
                // The settings just saved are read again by the lane's pad sweep: the pre-read is asked until the lane takes it.
                var preRead = program.Post("api/v1/sale", "{\"laneId\":1,\"transactionAmount\":\"0.00\",\"preRead\":true}");
                // Up to 20 more tries, 250 ms apart (about five seconds), until an answer carries
                // a preReadId.
                for (var i = 0; i < 20 && !preRead.Item2.Contains("\"preReadId\""); i++)
                {
                    Thread.Sleep(250);
                    preRead = program.Post("api/v1/sale", "{\"laneId\":1,\"transactionAmount\":\"0.00\",\"preRead\":true}");
                }

                Assert.Contains("\"preReadId\"", preRead.Item2);
                // A preReadId alone is not enough: the status code must also be
                // QuickChipDataAvailable.
                Assert.Contains("\"statusCode\":\"QuickChipDataAvailable\"", preRead.Item2);

                var cancel = program.Post("api/v1/cancel", "{\"laneId\":1}");

                // The body is the assertion message, so a failed cancel shows the program's
                // answer.
                Assert.True(cancel.Item1 == HttpStatusCode.OK, cancel.Item2);
                Assert.Contains("\"_type\":\"cancelTransactionResponse\"", cancel.Item2);
            }
            finally
            {
                program.RestoreConfig(original);
            }
        }
    }
}
