namespace TriPos.Api.Exceptions
{
    using System;
    using System.Collections.Generic;
    using ServiceStack;
    using ServiceStack.Web;
    using TriPos.Api.Common;
    using TriPos.Shared.Logging;
    using TriPos.Shared.Utilities;

    /// <summary>
    /// The type that represents the invoker of Uncaught Exception Handlers.
    /// </summary>
    public class UncaughtExceptionHandlerInvoker
    {
        // http://docs.servicestack.net/exception-handling

        private readonly IDictionary<Type, Action<IRequest, IResponse, Exception>> uncaughtExceptionHandlers;

        /// <summary>
        /// Creates the with default uncaught exception handlers.
        /// </summary>
        /// <returns></returns>
        public static UncaughtExceptionHandlerInvoker CreateWithDefaultUncaughtExceptionHandlers()
        {
            // Removing the Exception entry breaks the fallback for every unregistered type.
            return new UncaughtExceptionHandlerInvoker(new Dictionary<Type, Action<IRequest, IResponse, Exception>>
            {
                                        // Exception types and their associated Uncaught Exception Handler
                                        { typeof(InvalidRequestIdHeaderException), new BadRequestUncaughtExceptionHandler().HandleException },
                                        { typeof(InvalidApplicationIdException), new BadRequestUncaughtExceptionHandler().HandleException },
                                        { typeof(Exception), new DefaultUncaughtExceptionHandler().HandleException },
                                        { typeof(WebServiceException), new WebServiceExceptionHandler().HandleException },
                                        { typeof(System.Runtime.Serialization.SerializationException), new SerializationExceptionHandler().HandleException },
                                        { typeof(MethodNotAllowedException), new MethodNotAllowedExceptionHandler().HandleException },
                                });
        }

        /// <summary>
        /// Initializes a new instance of the uncaught exception handler invoker.
        /// </summary>
        public UncaughtExceptionHandlerInvoker() : this(new Dictionary<Type, Action<IRequest, IResponse, Exception>> { { typeof(Exception), new DefaultUncaughtExceptionHandler().HandleException } })
        {
        }

        /// <summary>
        /// Initializes a new instance of the uncaught exception handler invoker with the specified registry of uncaught exception handlers.
        /// </summary>
        /// <param name="uncaughtExceptionHandlers">The registry of uncaught exception handlers.</param>
        public UncaughtExceptionHandlerInvoker(IDictionary<Type, Action<IRequest, IResponse, Exception>> uncaughtExceptionHandlers)
        {
            this.uncaughtExceptionHandlers = uncaughtExceptionHandlers;
        }

        /// <summary>
        /// Per-call state is kept in fields, so one instance must not handle concurrent requests.
        /// </summary>
        private Exception Exception { get; set; }

        private IRequest HttpRequest { get; set; }

        private IResponse HttpResponse { get; set; }

        /// <summary>
        /// Invokes the specific or default uncaught exception handler depending on if one is defined for the specific type of exception.
        /// When <see cref="EnvironmentUtility.IsCloud"/> is set to true, the response headers are used to set the transaction exit error.
        /// </summary>
        /// <param name="httpRequest">The request</param>
        /// <param name="httpResponse">The response</param>
        /// <param name="operationName">The name of the service operation</param>
        /// <param name="exception">The exception</param>
        public void InvokeHandler(IRequest httpRequest, IResponse httpResponse, string operationName, Exception exception)
        {
            this.HttpRequest = httpRequest;
            this.HttpResponse = httpResponse;
            this.Exception = exception;

            // No request DTO is available on this path, so the log carries no request id.
            if (exception != null)
            {
                // The LaneService operations and the invalid application type do not have a specific request associated with it, so it needs to handle null.
                Log.Error(exception.Message, exception);
            }

            // Unlike the service invoker, the exit is logged before the handler runs, so the
            // status code it sees is not yet the error status.
            if (EnvironmentUtility.IsCloud())
            {
                var transactionSignatureHelper = new TransactionSignature();
                transactionSignatureHelper.SetTransactionSignatureFromRequestAndResponse(httpRequest, httpResponse);
                Log.LogTransactionExitError(transactionSignatureHelper, operationName);
            }

            if (this.HandlerIsDefinedForThisExceptionType())
            {
                this.InvokeSpecificHandler();
            }
            else
            {
                this.InvokeDefaultHandler();
            }
        }

        private bool HandlerIsDefinedForThisExceptionType()
        {
            // Exact-type match only; a null exception throws here.
            return this.uncaughtExceptionHandlers.ContainsKey(this.Exception.GetType());
        }

        private void InvokeSpecificHandler()
        {
            var exceptionType = this.Exception.GetType();

            this.uncaughtExceptionHandlers[exceptionType].Invoke(this.HttpRequest, this.HttpResponse, this.Exception);
        }

        private void InvokeDefaultHandler()
        {
            var defaultExceptionType = typeof(Exception);

            // Throws KeyNotFoundException when the registry has no Exception entry.
            this.uncaughtExceptionHandlers[defaultExceptionType].Invoke(this.HttpRequest, this.HttpResponse, this.Exception);
        }
    }
}
