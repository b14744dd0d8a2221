/*
 * A single message string binds to TriPosException's message constructor, so no formatting is
 * applied.
 */
using System;

namespace TriPos.Shared.Exceptions
{
    [Serializable]
    public class InvalidRecordStatusForForwardRequestException : TriPosException
    {
        public InvalidRecordStatusForForwardRequestException(string message)
            : base(message)
        {
        }
    }
}
