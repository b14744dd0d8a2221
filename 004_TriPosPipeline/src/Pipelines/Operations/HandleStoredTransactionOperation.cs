/*
 * Saves a transaction for later forwarding instead of sending it to the host now. A token-creation
 * request on the DTO is dropped first. The DTO is then turned into host data, with the PIN pad's
 * card-entry capabilities, a DCC request status and BIN attributes added. That data is serialized
 * to JSON with type names and passed with the DTO to the store-and-forward service. The DTO is
 * flagged as stored only after that call returns.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Newtonsoft.Json;
using TriPos.Hosts.Common;
using TriPos.Pipeline.Common;
using TriPos.Pipeline.Pipelines.Dto;
using TriPos.Pipeline.Processes.Transactions.BinLookup;
using TriPos.Pipeline.Services;
using TriPos.Shared.Common;
using TriPos.Shared.Logging;
using TriPos.Shared.Messaging;
using TriPos.Shared.Models;

namespace TriPos.Pipeline.Pipelines.Operations
{
    public class HandleStoredTransactionOperation : Operation<IStoreAndForwardDto>
    {
        private readonly IStoreAndForwardService storeAndForwardService;
        private readonly HostConnectionStatus hostConnectionStatus;

        public HandleStoredTransactionOperation(IStoreAndForwardService storeAndForwardService,
            HostConnectionStatus hostConnectionStatus)
        {
            this.storeAndForwardService = storeAndForwardService;
            this.hostConnectionStatus = hostConnectionStatus;
        }

        public override Task ExecuteAsync(IStoreAndForwardDto data)
        {
            // Runs before the host data is built, so the DTO used from here on no longer carries a
            // token that has a provider.
            handleTokenRequest(data);

            string hostDataMessageAsJson = HostDataMessageAsJson(data);
            this.storeAndForwardService.StoreTransactionToDatabase(hostDataMessageAsJson, data);
            // Reached only if StoreTransactionToDatabase returns without throwing, so the flag is
            // never set for a failed store.
            data.TransactionStored = true;

            return Task.FromResult(0);
        }

        internal string HostDataMessageAsJson(IStoreAndForwardDto data)
        {
            HostData hostData = HostDataHelpers.BuildHostData(data);
            hostData.PinPadCapability = new PinPadCapability(data.Lane.PinPad.CanDoContactlessIccCardEntry,
                data.Lane.PinPad.CanDoContactIccCardEntry,
                data.Lane.PinPad.CanDoContactlessMsdCardEntry,
                data.Lane.PinPad.CanDoSwipedCardEntry,
                data.Lane.PinPad.CanDoKeyedCardEntry);
            // DCCRequested is a string; when it holds the enum name "Cancelled", the name is
            // replaced by the numeric value of Cancelled as text.
            if (hostData.DCCRequested == DCCRequestStatus.Cancelled.ToString())
            {
                hostData.DCCRequested = ((int)DCCRequestStatus.Cancelled).ToString();
            }

            // Detmine and set bin attributes
            BinFlag binFlags = BinFlag.None;
            // For a Quick Chip read that is enabled in config, not pre-read and flagged QuickChip,
            // the comma-separated names are parsed case-insensitively and ORed, so "A,B" gives A |
            // B; Enum.Parse throws on a name that BinFlag lacks.
            if (data.Lane.QuickChipData != null && data.Lane.QuickChipData.IsQuickChipEnabledInConfig && !data.Lane.QuickChipData.PreRead && data.Lane.QuickChipData.QuickChip)
            {
                binFlags = data.Lane.QuickChipData.BinAttributes.Split(',')
                    .Select(obj => (BinFlag)Enum.Parse(typeof(BinFlag), obj, true))
                    .Aggregate(BinFlag.None, (BinFlag first, BinFlag next) => first | next);
            }
            else if (data.GetType().GetProperty("BinFlags") != null)
            {
                // Read by reflection because IStoreAndForwardDto has no BinFlags member; the cast
                // expects the concrete DTO's property to hold a BinFlag value.
                binFlags = (BinFlag)data.GetType().GetProperty("BinFlags").GetValue(data);
            }

            if (binFlags != BinFlag.None)
            {
                // When binFlags is None, BinAttributes stays untouched; otherwise every member
                // except None is added with true when its name appears in the text of binFlags.
                foreach (BinFlag binAttribute in Enum.GetValues(typeof(BinFlag)).Cast<BinFlag>().Except(new[] { BinFlag.None }))
                {
                    hostData.BinAttributes.Add(binAttribute.ToString(), binFlags.ToString().Contains(binAttribute.ToString()));
                }
            }

            // TypeNameHandling.All writes $type entries, so the stored JSON can be read back into
            // the same concrete types.
            JsonSerializerSettings settings = new JsonSerializerSettings()
            {
                TypeNameHandling = TypeNameHandling.All
            };
            string hostDataMessage = JsonConvert.SerializeObject(hostData, settings);

            return hostDataMessage;
        }

        private void handleTokenRequest(IStoreAndForwardDto data)
        {
            Token token = data.Token;
            // Only a token with a provider counts as a creation request; it is logged and removed,
            // and the transaction is still stored.
            if (token?.TokenProvider != null)
            {
                Log.Error($"Token creation not supported in store and forward mode.", data);
                data.Token = null;
            }
        }
    }
}
