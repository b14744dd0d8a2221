using System.Linq;
using System.Threading.Tasks;
using TriPos.Pipeline.Pipelines.Dto;
using TriPos.Shared.Models;

namespace TriPos.Pipeline.Pipelines.Operations
{
    /// <summary>
    /// Process standard initialize signature status operation
    /// </summary>
    public class StandardInitializeSignatureStatusOperation : Operation<IStandardInitializeSignatureStatusDto>
    {
        /// <summary>
        /// List of transaction data entry modes that will be validated for a pin.
        /// </summary>
        private static readonly TransactionDataEntryModeDto[] TransactionEntryModeThatRequirePin = { TransactionDataEntryModeDto.ContactIcc, TransactionDataEntryModeDto.ContactlessIcc };

        /// <summary>
        /// Sets the Signature status to required
        /// </summary>
        /// <param name="data">standard initialize reqruie signature dto</param>
        /// <returns>Task.</returns>
        public override async Task ExecuteAsync(IStandardInitializeSignatureStatusDto data)
        {
            // Signature status is initialized only for EMV contact and contactless entry; any
            // other entry mode leaves it unchanged.
            if (TransactionEntryModeThatRequirePin.Contains(data.EntryMode))
            {
                data.CustomFlow.InitializeSignatureStatus();
            }
          
            await Task.FromResult(0);
        }
    }
}
