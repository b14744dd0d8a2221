/*
 * Unlike its siblings built on TriPosException, this stores the given status in
 * TransactionFlowException.Status.
 */
using System;
using TriPos.Shared.Common;

namespace TriPos.Shared.Exceptions
{
    [Serializable]
    public class EmvFallbackException : TransactionFlowException
    {
        public EmvFallbackException(string message, TransactionFlowStatus status)
            : base(message, status)
        { }
    }
}
