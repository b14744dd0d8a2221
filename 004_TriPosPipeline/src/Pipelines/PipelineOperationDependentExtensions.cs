using System;

namespace TriPos.Pipeline.Pipelines
{
    /// <summary>
    /// Fills a pipeline's operation list from its OperationTypes, in list order.
    /// </summary>
    public static class PipelineOperationDependentExtensions
    {
        /// <summary>
        /// Passes one operation per type in OperationTypes to RegisterOperation; resolve makes
        /// the operation of a type (the container of the start program).
        /// </summary>
        public static T RegisterOperations<T>(this T dependent, Func<Type, object> resolve) where T : IPipelineOperationDependent
        {
            foreach (var operationType in dependent.OperationTypes)
            {
                dependent.RegisterOperation(resolve(operationType));
            }

            return dependent;
        }
    }
}
