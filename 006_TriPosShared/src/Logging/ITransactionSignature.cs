/*
 * Summarizes one API transaction for logging: amount, ids, lane, endpoint, the host's response
 * code and the returned HTTP status.
 */
using System;
using System.Net;

namespace TriPos.Shared.Logging
{
    public interface ITransactionSignature
    {
        decimal Amount                  { get; set; }
        /// <summary>
        /// RequestId is nullable here, unlike the plain Guid in IHeaderRequestValues, so a record
        /// can exist without one.
        /// </summary>
        Guid?   RequestId               { get; set; }
        HttpStatusCode StatusCode       { get; set; }
        int     AccountId               { get; set; }
        int     LaneId                  { get; set; }
        string  AcceptorId              { get; set; }
        string  ApplicationId           { get; set; }
        string  ExpressResponseCode     { get; set; }
        string  APIEndpoint             { get; set; }
        string  TransactionId           { get; set; }
    }
}
