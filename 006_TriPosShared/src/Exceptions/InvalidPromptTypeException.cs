using System;

namespace TriPos.Api.Exceptions
{
    /// <summary>
    /// Thrown when a PIN pad is asked for an input prompt type it has no prompt for; the API answers
    /// it with Bad Request.
    /// </summary>
    [Serializable]
    public class InvalidPromptTypeException : Exception
    {
        public InvalidPromptTypeException(string message) : base(message)
        {
        }
    }
}
