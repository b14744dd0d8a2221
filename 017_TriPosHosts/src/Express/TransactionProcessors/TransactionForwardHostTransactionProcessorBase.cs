/*
 * Base for processors that forward a prepared HostData to the host and turn the host's event into
 * a TransactionProcessResponse. The constructor subscribes to the host's completed and error
 * events, and either handler records the event text in HostLogs and sets the shared reset event
 * with its args. ProcessTransactionAsync awaits the host call, then checks whether the reset event
 * holds a completion and routes to UpdateResponse or UpdateResponseAfterError. Dispose
 * unsubscribes the handlers and disposes the reset event, so an instance should be disposed after
 * use to detach it from the host.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using TriPos.Hosts.Common;
using TriPos.Hosts.Events;
using TriPos.Shared.Common;
using TriPos.Shared.Extensions;
using TriPos.Shared.Models;
using TriPos.Hosts.Interfaces;
using Log = TriPos.Shared.Logging.Log;

namespace TriPos.Hosts.Express.TransactionProcessors
{
    public abstract class TransactionForwardHostTransactionProcessorBase : IDisposable
    {
        private readonly IHost host;
        /// <summary>
        /// Shared between the event handlers, which set it, and ProcessTransactionAsync, which
        /// reads it after the host call returns.
        /// </summary>
        private readonly HostResetEvent hostEventReceived;

        private bool disposed;

        /// <summary>
        /// Accumulates the string form of each host event received; this same list instance is
        /// attached to the response.
        /// </summary>
        protected readonly List<string> HostLogs;

        protected TransactionForwardHostTransactionProcessorBase(IHost host, HostData hostData)
        {
            if (host == null)
            {
                throw new ArgumentNullException(nameof(host));
            }

            if (hostData == null)
            {
                throw new ArgumentNullException(nameof(hostData));
            }

            this.host = host;
            HostData = hostData;

            // Created up front so UpdateResponseAfterError can set status fields on it without
            // building a response first.
            this.Response = new TransactionProcessResponse();

            HostLogs = new List<string>();

            hostEventReceived = new HostResetEvent();

            // Subscribing here means events raised during ProcessTransactionAsync are captured;
            // the handlers stay attached until Dispose.
            this.host.HostCompleted += HandleHostCompleted;
            this.host.HostError += HandleHostError;
        }

        /// <summary>
        ///     Processes a call to host for transaction
        ///     1. Calls host.ProcessTransaction
        ///     2. Checks whether hostResetEvent was completed (From result of Host.HostComplete or Host.HostError)
        ///     3. Builds a response from the Result of Host Event
        ///     4. Return Response
        /// </summary>
        public async Task<TransactionProcessResponse> ProcessTransactionAsync()
        {
            HostData.ThrowIfArgIsNull("hostdata");

            Log.Trace(Shared.Resources.LogMessages.CallHost, HostData);

            // Process the transaction on the host services
            await host.ProcessTransactionAsync(HostData);

            // When IsCompleted is false the stored args are cast to HostErrorEventArgs; if they
            // are of another type, the as-cast gives null, which UpdateResponseAfterError handles
            // through its null-conditional.
            if (hostEventReceived.IsCompleted)
            {
                Log.Trace("Building host response", HostData);
                UpdateResponse(hostEventReceived.HostEventArgs as HostCompletedEventArgs);
            }
            else
            {
                Log.Trace("Building host error response", HostData);
                UpdateResponseAfterError(hostEventReceived.HostEventArgs as HostErrorEventArgs);
            }

            return Response;
        }

        internal HostData HostData { get; set; }

        internal TransactionProcessResponse Response { get; set; }

        internal abstract void UpdateResponse(HostCompletedEventArgs hostCompletedArgs);

        internal virtual void UpdateResponseAfterError(HostErrorEventArgs hostErrorEventArgs)
        {
            Response.StatusCode = TransactionFlowStatus.SourceSystemError;
            Response.Processor.Logs = HostLogs;
            // Offline is reported only for a processor communication error; null args compare
            // unequal and give false.
            Response.Processor.IsProcessorOffline = hostErrorEventArgs?.HostErrorCode == HostErrorCode.ProcessorCommunicationError;
            Response.Processor.ProcessorRequestFailed = true;
        }

        #region IDisposable
        public void Dispose()
        {
            Dispose(true);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!disposed)
            {
                // Handlers are detached only on explicit disposal; without Dispose, the host's
                // event delegates keep referencing this instance.
                if (disposing)
                {
                    host.HostCompleted -= HandleHostCompleted;
                    host.HostError -= HandleHostError;
                    hostEventReceived.Dispose();
                }

                disposed = true;
            }
        }
        #endregion
        #region EventHandlers
        private void HandleHostCompleted(object sender, HostCompletedEventArgs args)
        {
            HostLogs.Add(args.ToString());

            Log.Debug("Processor Completed. Processor Response Message: " + args.HostResponseMessage, HostData);

            hostEventReceived.Set(args);
        }

        private void HandleHostError(object sender, HostErrorEventArgs args)
        {
            HostLogs.Add(args.ToString());

            Log.Error("Processor Error Message: " + args.HostErrorMessage);
            Log.Error("Processor Error Code: " + args.HostErrorCode);

            hostEventReceived.Set(args);
        }
        #endregion
    }
}
