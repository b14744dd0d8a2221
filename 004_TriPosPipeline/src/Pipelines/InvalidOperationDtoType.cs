/*
 * Exception thrown when an operation receives a DTO of the wrong type; its message names all three
 * types.
 */
using System;

namespace TriPos.Pipeline.Pipelines
{
    public class InvalidOperationDtoType : Exception
    {
        public InvalidOperationDtoType(Type operationType, Type givenType, Type expectedDtoType) : base(
            message: $"Invalid DTO type of: {givenType} for Operation: {operationType}. Expected a DTO of type: {expectedDtoType}")
        {
        }
    }
}
