/*
 * Per-request header values: a numeric account id, an acceptor id and a request Guid.
 */
using System;

namespace TriPos.Shared.Logging
{
    public interface IHeaderRequestValues
    {
        int     AccountId   { get; set; }
        string  AcceptorId  { get; set; }
        Guid    RequestId   { get; set; }
    }
}
