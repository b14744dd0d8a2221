/*
 * Process response with a typed Result; the parameterless constructor leaves it default, so null
 * for reference types.
 */
namespace TriPos.Shared.Models
{
    public class TypedProcessResponse<T> : ProcessResponse
    {
        public TypedProcessResponse()
        {
            Result = default(T);
        }

        public TypedProcessResponse(T initialResult)
        {
            Result = initialResult;
        }

        public T Result { get; set; }
    }
}
