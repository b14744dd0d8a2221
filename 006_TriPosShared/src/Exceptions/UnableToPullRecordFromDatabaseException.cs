/*
 * Exception subtype with a parameterless and a message constructor, and no extra data.
 */
using System;

namespace TriPos.Shared.Exceptions
{
    [Serializable]
    public class UnableToPullRecordFromDatabaseException : Exception
    {
         public UnableToPullRecordFromDatabaseException() {}

         public UnableToPullRecordFromDatabaseException(string message) : base(message) {}
    }
}
