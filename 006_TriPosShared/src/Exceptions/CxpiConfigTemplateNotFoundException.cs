/*
 * Derives directly from Exception, not TriPosException, and carries only a message.
 */
using System;

namespace TriPos.Shared.Exceptions
{
    [Serializable]
    public class CxpiConfigTemplateNotFoundException : Exception
    {
        public CxpiConfigTemplateNotFoundException(string message) : base(message)
        {
        }
    }
}
