/*
 * Lane admin process whose Process method only writes a trace log entry and hands back null
 * instead of a ProcessResponse.
 */
using TriPos.Pipeline.Processes.Administration.Requests;
using TriPos.Shared.Configuration;
using TriPos.Shared.Exceptions;
using TriPos.Shared.Logging;
using TriPos.Shared.Models;

namespace TriPos.Pipeline.Processes.Transactions.Processes
{
    public class DeleteQueueProcess : LaneAdminProcessBase
    {
        public DeleteQueueProcess(MasterConfig masterConfig, int laneId)
            : base(masterConfig, laneId)
        {
        }

        public override ProcessResponse Process()
        {
            Log.Trace($"Processing {nameof(DeleteQueueProcess)}");

            // Callers receive null here and must handle it themselves.
            return null;
        }
    }
}
