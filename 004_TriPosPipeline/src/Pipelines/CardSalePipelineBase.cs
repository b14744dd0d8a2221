/*
 * Shared pre-run guard for card-sale pipelines: it rejects initialization data with no Lane
 * (MissingConfigurationException) or no Transaction (PropertyNullException), and leaves data setup
 * and operations to subclasses.
 */
using TriPos.Pipeline.Pipelines.Dto;
using TriPos.Shared.Resources;
using TriPos.Shared.Exceptions;

namespace TriPos.Pipeline.Pipelines
{
    public abstract class CardSalePipelineBase : TransactionPipelineBase<CardSaleInitializeDto, CardSaleTransactionPipelineDto>
    {
        protected override void CheckIfPipelineCanRun()
        {
            if (InitializationData.Lane == null)
            {
                throw new MissingConfigurationException(ExceptionMessages.ContextConfigNull);
            }
            if (InitializationData.Transaction == null)
            {
                throw new PropertyNullException(nameof(InitializationData.Transaction), "Transaction section must be specified to process this transaction.");
            }
        }
    }
}
