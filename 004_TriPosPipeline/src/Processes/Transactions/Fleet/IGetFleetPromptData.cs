/*
 * Gathers fleet prompt data for a transaction using the lane context. It returns a bare Task, so
 * any output must go into the DTO or elsewhere.
 */
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using TriPos.Pipeline.Common;
using TriPos.Pipeline.Pipelines.Dto;

namespace TriPos.Pipeline.Processes.Transactions.Fleet {
    public interface IGetFleetPromptData {
        Task GetFleetPromptDataAsync(ITransactionFlowDto transactionData, ILaneContext laneContext);
    }
}
