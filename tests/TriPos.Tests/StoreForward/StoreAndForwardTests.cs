using System;
using System.Configuration;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using Newtonsoft.Json.Linq;
using ServiceStack;
using TriPos.Hosts.Test;
using TriPos.Pipeline.Common;
using TriPos.Pipeline.Pipelines.Dto;
using TriPos.Pipeline.Processes.Transactions.BinLookup;
using TriPos.Pipeline.Processes.Transactions.Processes;
using TriPos.Pipeline.Services;
using TriPos.Shared.Common;
using TriPos.Shared.Configuration;
using TriPos.Shared.Exceptions;
using TriPos.Shared.LocalStorage.Models;
using TriPos.Shared.LocalStorage.Repositories;
using TriPos.Shared.Messaging;
using TriPos.Tests.Pipeline;
using Xunit;

namespace TriPos.Tests.StoreForward
{
    /// <summary>
    /// Job: store and forward on lane 1 of the started program (its triPOS.config: store mode Automatic, forward mode
    /// Automatic, lane limit 100.00). With the gateway stand-in stopped the host goes offline at the first failed request or
    /// the next connectivity check (HostConnectivityInterval, 15 s by default); credit sales, that first one too, are
    /// approved offline and stored; GET lists them, DELETE marks one deleted, and once the stand-in is back a stored sale
    /// is sent by itself.
    /// </summary>
    [Collection(StartedProgram.Name)]
    public class StoreAndForwardTests
    {
        private readonly StartedProgram program;
        private readonly string gatewayUrl = ConfigurationManager.AppSettings["HostUrl"];

        public StoreAndForwardTests(StartedProgram program)
        {
            this.program = program;
        }

        [Fact]
        public void A_sale_made_while_the_host_is_down_is_stored_listed_deleted_or_forwarded_when_it_is_back()
        {
            var status = HostContext.Resolve<HostConnectionStatus>();
            var gatewayStopped = false;
            try
            {
                program.Gateway.Stop();
                gatewayStopped = true;
                // The first sale finds the host still marked online: its failed request turns into a stored offline sale.
                var first = JObject.Parse(Sale("3.00"));
                Assert.True((bool)first["isApproved"] && (bool)first["transactionStored"], first.ToString());
                Until(() => !status.IsOnline);

                var deleted = StoreSale("3.01");
                var delete = program.Send(HttpMethod.Delete, "api/v1/storedtransactions/1/" + deleted);
                Assert.True(delete.Item1 == HttpStatusCode.OK, delete.Item2);
                Assert.Equal("Deleted", State(deleted));
                Assert.Equal(HttpStatusCode.NotFound, program.Send(HttpMethod.Delete, "api/v1/storedtransactions/1/" + deleted).Item1);

                // Over the lane's transactionAmountLimit the sale is not stored.
                var before = Stored().Count();
                Sale("150.00");
                Assert.Equal(before, Stored().Count());

                var forwarded = StoreSale("3.02");
                program.Gateway.Start(gatewayUrl);
                gatewayStopped = false;
                Until(() => State(forwarded) != "Stored" && State(forwarded) != "Processing");
                Assert.Equal("Processed", State(forwarded));
                Assert.Contains(program.Gateway.Requests, r => r.Contains("3.02"));
            }
            finally
            {
                if (gatewayStopped)
                {
                    program.Gateway.Start(gatewayUrl);
                }

                Until(() => status.IsOnline);
            }
        }

        /// <summary>A manual store of a credit-capable (check) card run as debit is stored as a credit sale.</summary>
        [Fact]
        public void A_credit_capable_card_run_as_debit_is_stored_as_credit()
        {
            using var temp = new TempFolder();
            var service = new StoreAndForwardService(new StoredMessageRepository(temp.File("stored.db")), HostContext.Resolve<IConfigFactory>(), new HostConnectionStatus());
            var sale = new CardSaleTransactionPipelineDto
            {
                Action = "Store", OriginalAmount = 5m, PaymentType = PaymentType.Debit, BinFlags = BinFlag.CheckCard,
                Lane = new LaneContext { StoreConfiguration = new LaneStoreConfiguration { TransactionAmountLimit = 100m } }
            };

            Assert.True(service.ShouldStoreTransaction(sale));
            Assert.Equal(PaymentType.Credit, sale.PaymentType);
        }

        /// <summary>Sends the sale and returns the request id of the stored transaction it left.</summary>
        private string StoreSale(string amount)
        {
            var before = Stored().Select(t => (string)t["tpRequestId"]).ToList();
            var answer = Sale(amount);
            var stored = Stored().Where(t => (decimal)t["totalAmount"] == decimal.Parse(amount) && !before.Contains((string)t["tpRequestId"])).ToList();
            Assert.True(stored.Count == 1, answer);
            Assert.Equal("Stored", (string)stored[0]["state"]);
            return (string)stored[0]["tpRequestId"];
        }

        private string Sale(string amount)
        {
            var body = "{\"laneId\":1,\"transactionAmount\":\"" + amount + "\",\"configuration\":{\"marketCode\":\"Retail\",\"tipOptions\":{}}}";
            var answer = program.Post("api/v1/sale", body);
            for (var i = 0; i < 20 && answer.Item2.Contains("Could not find a PIN pad"); i++)
            {
                Thread.Sleep(500);
                answer = program.Post("api/v1/sale", body);
            }

            Assert.True(answer.Item1 == HttpStatusCode.OK, answer.Item2);
            return answer.Item2;
        }

        private JToken[] Stored()
        {
            var answer = program.Send(HttpMethod.Get, "api/v1/storedtransactions/1");
            Assert.True(answer.Item1 == HttpStatusCode.OK, answer.Item2);
            return JObject.Parse(answer.Item2)["storedTransactions"].ToArray();
        }

        private string State(string requestId) => (string)Stored().Single(t => (string)t["tpRequestId"] == requestId)["state"];

        private static void Until(Func<bool> condition)
        {
            for (var i = 0; i < 160 && !condition(); i++)
            {
                Thread.Sleep(250);
            }

            Assert.True(condition());
        }
    }

    /// <summary>The rules the forward rests on: the state a stored record must be in, and the type a forward must name.</summary>
    public class ForwardRuleTests
    {
        private static StoredTransaction Stored(string type, string originalRequestId = "") => new StoredTransaction
        {
            RequestId = Guid.NewGuid(), TriPosType = "HostData", InstanceAsJson = "{}", TransactionType = type,
            State = StoredTransactionState.Stored.ToString(), TotalAmount = 1m, OriginalRequestId = originalRequestId
        };

        [Theory]
        [InlineData(TransactionType.CardSale, true)]
        [InlineData(TransactionType.Refund, false)]
        public void A_forward_takes_a_stored_record_of_its_own_type_once(TransactionType requestType, bool forwards)
        {
            using var temp = new TempFolder();
            var repository = new StoredMessageRepository(temp.File("stored.db"));
            var sale = Stored(TransactionType.CardSale.ToString());
            repository.Save(sale);
            var process = new ForwardProcess(repository, new NullHost(new MasterConfig(), new HostConnectionStatus()));

            if (!forwards)
            {
                Assert.Throws<RequestAndStoredTransactionTypeMismatchException>(() => process.GetStoredMessage(sale.RequestId, requestType));
                return;
            }

            Assert.Equal(sale.RequestId, process.GetStoredMessage(sale.RequestId, requestType).RequestId);
            process.MarkStoredMessageProcessing(sale.RequestId);
            Assert.Equal(StoredTransactionState.Processing.ToString(), repository.Read(sale.RequestId).State);
            Assert.Throws<StoredMessageNotFoundException>(() => process.MarkStoredMessageProcessing(sale.RequestId));
        }

        [Fact]
        public void Stored_sales_without_an_original_request_id_are_not_tied_to_each_other()
        {
            using var temp = new TempFolder();
            var repository = new StoredMessageRepository(temp.File("stored.db"));
            var first = Stored("CardSale");
            repository.Save(first);
            repository.Save(Stored("CardSale"));
            repository.Save(Stored("Completion", first.RequestId.ToString()));

            Assert.Empty(repository.GetTransactionDetailsOfOriginalRequestId(string.Empty));
            Assert.Single(repository.GetTransactionDetailsOfOriginalRequestId(first.RequestId.ToString()));
        }
    }
}
