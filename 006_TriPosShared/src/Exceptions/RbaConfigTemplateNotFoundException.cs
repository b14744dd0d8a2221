/*
 * Derives directly from Exception and carries only a message.
 */
using System;

namespace TriPos.Shared.Exceptions
{
    [Serializable]
    public class RbaConfigTemplateNotFoundException : Exception
    {
        public RbaConfigTemplateNotFoundException(string message) : base(message)
        {
        }
    }
}
