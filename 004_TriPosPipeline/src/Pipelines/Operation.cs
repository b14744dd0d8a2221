/*
 * Base for typed pipeline steps: the untyped ExecuteAsync casts with as, so T or any subclass
 * reaches the typed override, and anything else throws InvalidOperationDtoType.
 */
using System.Threading.Tasks;

namespace TriPos.Pipeline.Pipelines
{
    public abstract class Operation<T> : IOperation<T>, IOperation where T : class
    {
        public abstract Task ExecuteAsync(T data);

        /// <exception cref="InvalidOperationDtoType"></exception>
        public Task ExecuteAsync(object data)
        {
            var expectedData = data as T;

            if(expectedData != null)
            {
                return ExecuteAsync(expectedData);
            }
            
            throw new InvalidOperationDtoType(GetType(), data.GetType(), typeof(T));
        }
    }
}
