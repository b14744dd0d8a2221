/*
 * Plain exception for a missing resource file. It carries only a message, with no path or inner
 * exception.
 */
using System;

namespace TriPos.PinPads.Exceptions
{
    [Serializable]
    public class ResourceFileNotFoundException : Exception
    {
        public ResourceFileNotFoundException()
        {
        }

        public ResourceFileNotFoundException(string message)
            : base(message)
        {
        }
    }
}
