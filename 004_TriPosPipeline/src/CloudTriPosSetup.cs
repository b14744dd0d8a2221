/*
 * Builds the master configuration and an EMV configuration once, at construction, with test mode
 * from the master settings choosing which EMV factory is used. Initialization then loads the BIN
 * table named in the application settings and validates the EMV configuration, which is skipped
 * when none was produced. Validation failures are logged as warnings rather than thrown.
 */
using System.Threading;
using TriPos.PinPads;
using TriPos.Pipeline.Processes.Transactions.BinLookup;
using TriPos.Shared.Common;
using TriPos.Shared.Configuration;
using TriPos.Shared.Exceptions;
using TriPos.Shared.Logging;

namespace TriPos.Pipeline
{
    public class CloudTriPosSetup : ITriPosSetup
    {
        private readonly MasterConfig _masterConfig;
        private readonly EmvConfiguration _emvConfig;

        public CloudTriPosSetup(IConfigFactory configFactory)
        {
            this._masterConfig = configFactory.GetMasterConfig();
            var emvConfigFactory =
                new EmvConfigurationFactory(ApplicationConfig.IsTestMode(this._masterConfig.Application.TestMode));

            this._emvConfig = emvConfigFactory.GetEmvConfiguration(ProcessorName.Default);
        }

        public void InitializeTriPos(CancellationToken cancellationToken)
        {
            BinTable.Instance(this._masterConfig.Application.BinFileName, true);

            if (this._emvConfig != null)
            {
                try
                {
                    this._emvConfig.Validate();
                }
                catch (EmvConfigurationException ex)
                {
                    Log.Warn("Error validating EMV configuration", ex);
                }
            }
        }
    }
}
