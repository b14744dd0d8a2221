/*
 * Reads the master config once, at construction. Initialization logs the runtime mode and loads
 * the bin table from the configured file name. It then starts the PIN pad connection monitor with
 * the caller's cancellation token, outside the cloud environment.
 */
using System.Threading;
using TriPos.Pipeline.Processes.Transactions.BinLookup;
using TriPos.Shared.Configuration;
using TriPos.Shared.Logging;
using TriPos.Shared.Messaging;
using TriPos.Shared.Utilities;

namespace TriPos.Pipeline
{
    public class TriPosSetup : ITriPosSetup
    {
        private readonly MasterConfig _masterConfig;
        private readonly TriPos.PinPads.Common.IPinPadConnectionPool _pinPadConnectionPool;

        public TriPosSetup(IConfigFactory configFactory,
            TriPos.PinPads.Common.IPinPadConnectionPool pinPadConnectionPool)
        {
            _masterConfig = configFactory.GetMasterConfig();
            _pinPadConnectionPool = pinPadConnectionPool;
        }

        public void InitializeTriPos(CancellationToken cancellationToken)
        {
            Log.Trace("Initializing triPOS");
            if (EnvironmentUtility.IsMono())
            {
                Log.Trace("Starting in mono mode.");
            }
            else
            {
                Log.Trace("Staring in default mode.");
            }

            // Called for its effect only; the returned instance is not kept.
            BinTable.Instance(_masterConfig.Application.BinFileName);

            // In the cloud environment the monitor is never started, so the pool never receives
            // the cancellation token here.
            if (!EnvironmentUtility.IsCloud())
            {
                _pinPadConnectionPool.StartConnectionMonitor(cancellationToken);
            }
        }
    }
}
