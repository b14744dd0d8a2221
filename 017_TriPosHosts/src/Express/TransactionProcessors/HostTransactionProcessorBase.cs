/*
 * Runs one request against an IHost and turns the host's answer into a typed response. The
 * constructor subscribes to the host's HostCompleted and HostError events. ProcessTransactionAsync
 * builds host data through the subclass and awaits the host. It then passes the event args stored
 * in the shared HostResetEvent to UpdateResponse or UpdateResponseAfterError. Both handlers also
 * append the event text to HostLogs, which subclasses attach to the response. Dispose removes the
 * subscriptions.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using TriPos.Hosts.Common;
using TriPos.Hosts.Events;
using TriPos.Shared.Common;
using TriPos.Shared.Extensions;
using TriPos.Shared.Logging;
using TriPos.Shared.Messaging;
using TriPos.Shared.Models;
using TriPos.Shared.Resources;
using TriPos.Shared.Utilities;
using TriPos.Hosts.Interfaces;

namespace TriPos.Hosts.Express.TransactionProcessors
{
    public abstract class HostTransactionProcessorBase<TRequest, TResponse> : IDisposable
        where TRequest : RequestBaseDto
        where TResponse : IHostTransactionProcessorResponse, new()
    {
        /// <summary>
        /// Text of each host event received, in arrival order, later assigned to
        /// Response.Processor.Logs.
        /// </summary>
        internal readonly List<string> HostLogs;
        private readonly IHost host;
        private readonly HostResetEvent hostEventReceived;
        private bool disposed;

        protected HostTransactionProcessorBase(IHost host, TRequest request)
        {
            this.host = host;
            Request = request;
            // A response exists from the start, so the error path has an object to update even
            // though no mapping has run.
            Response = new TResponse();

            HostLogs = new List<string>();
            hostEventReceived = new HostResetEvent();

            this.host.HostCompleted += HandleHostCompleted;
            this.host.HostError += HandleHostError;
        }

        internal TRequest Request { get; set; }

        internal TResponse Response { get; set; }

        internal abstract HostData BuildHostDataFromRequest();

        internal abstract void UpdateResponse(HostCompletedEventArgs hostCompletedArgs);

        public async Task<TResponse> ProcessTransactionAsync()
        {
            Request.ThrowIfArgIsNull("hostRequest");
            Log.Enter(Request);
            Log.Trace("Building host data for request", Request);
            var hostData = BuildHostDataFromRequest();

            Log.Trace(LogMessages.CallHost, Request);
            await host.ProcessTransactionAsync(hostData);

            // The outcome is read straight after the await, without waiting on the reset event
            // here. A completion goes to UpdateResponse, and anything else goes to the error path.
            if (hostEventReceived.IsCompleted)
            {
                Log.Trace("Building host response", Request);
                // The as-casts yield null when the stored args are of the other type; the base
                // error handler copes with null through its null-conditional checks.
                UpdateResponse(hostEventReceived.HostEventArgs as HostCompletedEventArgs);
            }
            else
            {
                Log.Trace("Building host error response", Request);
                UpdateResponseAfterError(hostEventReceived.HostEventArgs as HostErrorEventArgs);
            }

            return Response;
        }

        internal virtual void UpdateResponseAfterError(HostErrorEventArgs hostErrorEventArgs)
        {
            var response = Response as BaseResponseDto;
            if (response != null)
            {
                response.StatusCode = TransactionFlowStatus.ErrorSent;

                if (hostErrorEventArgs?.IsHostConnectionError == true)
                {
                    if (!EnvironmentUtility.IsCloud())
                    {
                        var tposStatus = new HostConnectionStatus();
                        tposStatus.IsOnline = false;
                    }

                    Log.Info("triPOS is offline.", Request);
                }

                // True only for ProcessorCommunicationError; null args or any other code give
                // false.
                Response.Processor.IsProcessorOffline = hostErrorEventArgs?.HostErrorCode ==
                                                        HostErrorCode.ProcessorCommunicationError;
            }

            Response.Processor.Logs = HostLogs;
        }

        public void Dispose()
        {
            Dispose(true);
        }

        protected virtual void Dispose(bool disposing)
        {
            // The flag turns repeated Dispose calls into no-ops, so the handlers are unsubscribed
            // just once.
            if (!disposed)
            {
                if (disposing)
                {
                    // Without this, the host keeps references to this instance and would keep
                    // calling its handlers for later transactions.
                    host.HostCompleted -= HandleHostCompleted;
                    host.HostError -= HandleHostError;
                }

                disposed = true;
            }
        }

        private void HandleHostCompleted(object sender, HostCompletedEventArgs args)
        {
            HostLogs.Add(args.ToString());
            Log.Debug("Processor Completed. Processor Response Message: " + args.HostResponseMessage, Request);
            hostEventReceived.Set(args);
        }

        private void HandleHostError(object sender, HostErrorEventArgs args)
        {
            HostLogs.Add(args.ToString());
            Log.Error("Processor Error Message: " + args.HostErrorMessage, Request);
            Log.Error("Processor Error Code: " + args.HostErrorCode, Request);
            hostEventReceived.Set(args);
        }
    }
}
