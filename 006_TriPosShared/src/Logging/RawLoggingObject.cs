/*
 * Log entry holding an unstructured string with request, account and acceptor identifiers.
 */
using System;

namespace TriPos.Shared.Logging
{
    public class RawLoggingObject
    {
        public string RawString { get; set; }

        public Guid? RequestId { get; set; }

        public int AccountId { get; set; }

        public string AcceptorId { get; set; }
    }
}
