/*
 * Derives directly from Exception and carries only the message it is given.
 */
using System;

namespace TriPos.Shared.Exceptions
{
    [Serializable]
    public class FeatureNotSupportedForCardEntryModeException : Exception
    {
        public FeatureNotSupportedForCardEntryModeException(string message)
            : base(message)
        {
        }
    }
}
