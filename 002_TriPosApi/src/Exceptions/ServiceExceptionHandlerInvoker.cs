namespace TriPos.Api.Exceptions
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Security.Authentication;
    using ServiceStack.Web;
    using TriPos.Api.Common;
    using TriPos.Shared.Common;
    using TriPos.Shared.Exceptions;
    using TriPos.Shared.Logging;
    using TriPos.Shared.Requests;
    using TriPos.Shared.Utilities;

    /// <summary>
    /// The type that represent the invoker of service exception handlers.
    /// </summary>
    public class ServiceExceptionHandlerInvoker
    {
        /// <summary>
        /// Keys are matched by exact type; a subclass of a registered exception does not inherit
        /// its handler.
        /// </summary>
        private readonly IDictionary<Type, Func<IRequest, Exception, ErrorResponse>> serviceExceptionHandlers;

        /// <summary>
        /// Creates the with default service exception handlers.
        /// </summary>
        /// <returns></returns>
        public static ServiceExceptionHandlerInvoker CreateWithDefaultServiceExceptionHandlers()
        {
            // The entry for Exception is the required fallback; InvokeDefaultHandler fails if it
            // is missing.
            return new ServiceExceptionHandlerInvoker(new Dictionary<Type, Func<IRequest, Exception, ErrorResponse>>
            {
                                        // Exception types and their associated Service Exception Handler
                                        { typeof(Exception), new DefaultServiceExceptionHandler().HandleException },
                                        { typeof(RequestArgumentNullException), new BadRequestExceptionHandler().HandleException },
                                        { typeof(UnsupportedPaymentTypeException), new BadRequestExceptionHandler().HandleException },
                                        { typeof(HealthcareDisabledException), new BadRequestExceptionHandler().HandleException },
                                        { typeof(HealthcareFieldsCountExceedException), new BadRequestExceptionHandler().HandleException },
                                        { typeof(NegativeValueException), new BadRequestExceptionHandler().HandleException },
                                        { typeof(HealthcareFieldsSumExceedTotalException), new BadRequestExceptionHandler().HandleException },
                                        { typeof(CardNotSupportedException), new BadRequestExceptionHandler().HandleException },
                                        { typeof(ArgumentException), new BadRequestExceptionHandler().HandleException },
                                        { typeof(FeatureNotSupportedForCardEntryModeException), new FeatureNotSupportedExceptionHandler().HandleException },
                                        { typeof(RequestValidationException), new BadRequestExceptionHandler().HandleException },
                                        { typeof(InvalidFormTypeException), new BadRequestExceptionHandler().HandleException },
                                        { typeof(LaneException), new BadRequestExceptionHandler().HandleException },
                                        { typeof(InvalidPromptTypeException), new BadRequestExceptionHandler().HandleException },
                                        { typeof(PinPadNotSupportedException), new BadRequestExceptionHandler().HandleException },
                                        { typeof(RequestAndStoredTransactionTypeMismatchException), new BadRequestExceptionHandler().HandleException },
                                        { typeof(InvalidCredentialException), new UnauthorizedExceptionHandler().HandleException },
                                        { typeof(CardReadException), new NotFoundExceptionHandler().HandleException },
                                        { typeof(StoredMessageNotFoundException), new NotFoundExceptionHandler().HandleException },
                                        { typeof(LaneIdNotFoundException), new NotFoundExceptionHandler().HandleException },
                                        { typeof(InvalidRecordStatusForForwardRequestException), new NotFoundExceptionHandler().HandleException },
                                        { typeof(PaymentAccountNotFoundException), new NotFoundExceptionHandler().HandleException },
                                        { typeof(CardNotFoundException), new NotFoundExceptionHandler().HandleException },
                                        { typeof(MethodNotAllowedException), new MethodNotAllowedDefaultExceptionHandler().HandleException },
                                        { typeof(StoredTransactionsExceedLimitException), new MethodNotAllowedDefaultExceptionHandler().HandleException },
                                        { typeof(CardholderException), new CardholderExceptionHandler().HandleException },
                                        { typeof(PaymetricTokenCreateException), new InternalServerErrorExceptionHandler().HandleException },
                                        { typeof(UnableToPersistTransactionException), new InternalServerErrorExceptionHandler().HandleException },
                                        { typeof(UnableToPullRecordFromDatabaseException), new InternalServerErrorExceptionHandler().HandleException },
                                        { typeof(StoredMessageContentIsBlankException), new InternalServerErrorExceptionHandler().HandleException },
                                        { typeof(InstanceDataMessageDeserializationException), new InternalServerErrorExceptionHandler().HandleException },
                                });
        }

        /// <summary>
        /// Initializes a new instance of the service exception handler invoker.
        /// </summary>
        public ServiceExceptionHandlerInvoker() : this(new Dictionary<Type, Func<IRequest, Exception, ErrorResponse>> { { typeof(Exception), new DefaultServiceExceptionHandler().HandleException } })
        {
        }

        /// <summary>
        /// Initializes a new instance of the service exception handler invoker with the specified registry of service exception handlers.
        /// </summary>
        /// <param name="serviceExceptionHandlers">The registry of service exception handlers.</param>
        public ServiceExceptionHandlerInvoker(IDictionary<Type, Func<IRequest, Exception, ErrorResponse>> serviceExceptionHandlers)
        {
            // The parameterless constructor passes a registry with only the Exception fallback.
            this.serviceExceptionHandlers = serviceExceptionHandlers;
        }

        /// <summary>
        /// Per-call state is kept in fields, so one instance must not handle concurrent requests.
        /// </summary>
        private Exception Exception { get; set; }

        private IRequest HttpRequest { get; set; }

        /// <summary>
        /// Invokes the a specific or default service exception handler depending on if one is defined for the specific type of exception.
        /// When <see cref="EnvironmentUtility.IsCloud"/> is set to true, the response headers are used to set the transaction exit error.
        /// </summary>
        /// <param name="httpRequest">The request</param>
        /// <param name="requestDto">The service operation RequestDto</param>
        /// <param name="exception">The exception</param>
        /// <returns>the error response from the service exception handler</returns>
        public object InvokeHandler(IRequest httpRequest, object requestDto, Exception exception)
        {
            // The cast yields null for requests that are not lane identifiers, and that null is
            // passed on to the log.
            var untypedRequestDto = requestDto as ILaneIdentifier;
            this.HttpRequest = httpRequest;
            this.Exception = exception;

            if (exception != null)
            {
                // The TP-Request-ID is read when it is available.
                // If the error message is coming from the LaneService route, it does not have a specific request associated with it, so it needs to handle null.
                // The TP-Request-ID is usually available when the error message is coming from one of the TransactionService operations.
                Log.Error(exception.Message, exception, (IRequestId)untypedRequestDto);
            }

            // Lookup is by exact runtime type; unregistered types, subclasses included, go to the
            // Exception entry.
            object response = this.HandlerIsDefinedForThisExceptionType() ? this.InvokeSpecificHandler() : this.InvokeDefaultHandler();

            // Runs after the handler so the exit log sees the status code it has just set.
            if (EnvironmentUtility.IsCloud())
            {
                var transactionSignatureHelper = new TransactionSignature();
                transactionSignatureHelper.SetTransactionSignatureFromRequestAndResponse(httpRequest, httpRequest.Response);
                Log.LogTransactionExitError(transactionSignatureHelper, requestDto);
            }

            return response;
        }

        private bool HandlerIsDefinedForThisExceptionType()
        {
            // A null exception throws here, even though the logging above tolerates null.
            return this.serviceExceptionHandlers.ContainsKey(this.Exception.GetType());
        }

        private object InvokeSpecificHandler()
        {
            var exceptionType = this.Exception.GetType();

            return this.serviceExceptionHandlers[exceptionType].Invoke(this.HttpRequest, this.Exception);
        }

        private object InvokeDefaultHandler()
        {
            var defaultExceptionType = typeof(Exception);

            return this.serviceExceptionHandlers[defaultExceptionType].Invoke(this.HttpRequest, this.Exception);
        }
    }
}
