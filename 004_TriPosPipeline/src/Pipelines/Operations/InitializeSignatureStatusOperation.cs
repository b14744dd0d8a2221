/*
 * Resets the flow's signature status, but only when quick chip is enabled. In the cloud, the quick
 * chip flag is read from the store configuration. Otherwise it is read from the lane's application
 * configuration.
 */
using System.Threading.Tasks;
using TriPos.Pipeline.Pipelines.Dto;
using TriPos.Shared.Utilities;

namespace TriPos.Pipeline.Pipelines.Operations
{
    /// <summary>
    /// InitializeSignatureStatus Operation
    /// </summary>
    public class InitializeSignatureStatusOperation: Operation<IInitializeSignatureStatusDto>
    {
        /// <summary>
        /// Sets the Signature status to required
        /// </summary>
        /// <param name="data">Initialize reqruie signature dto</param>
        /// <returns>Task.</returns>
        public override async Task ExecuteAsync(IInitializeSignatureStatusDto data)
        {
            var isQuickChipEnabled = EnvironmentUtility.IsCloud() ? System.Convert.ToBoolean(data.CustomFlow.LaneContext.StoreConfiguration.QuickChipEnabled) : data.Lane.Config.Application.QuickChip;
            if (isQuickChipEnabled)
            {
                data.CustomFlow.InitializeSignatureStatus();
            }
            // Awaiting a completed task keeps the method asynchronous while all of its work is
            // synchronous.
            await Task.FromResult(0);
        }
    }
}
