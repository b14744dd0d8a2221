/*
 * Handles receipt POST requests. It validates the request, converts it to a DTO, sends it through
 * the receipt pipeline and copies the lane ID and print result into the response. Nothing here
 * catches exceptions, so validation failures and pipeline exceptions leave the method instead of
 * being written into the response. When the pipeline returns null, the response falls back to the
 * request's lane ID and a NoInformation print result.
 */
using ServiceStack.FluentValidation;
using ServiceStack.FluentValidation.Results;
using System;
using System.Linq;
using System.Threading.Tasks;
using TriPos.Api.Common;
using TriPos.Api.Exceptions;
using TriPos.Api.ServiceModels;
using TriPos.Api.Validators;
using TriPos.Pipeline.Processes.Transactions.Processes;
using TriPos.Shared.Extensions;
using TriPos.Shared.Logging;
using TriPos.Shared.Models;

namespace TriPos.Api.Services
{
    /// <summary>
    /// Api service for processing receipt requests.
    /// </summary>
    [HeaderValidation]
    public class ReceiptService : TriPosService
    {
        private readonly IProcessRequest<ReceiptRequestDto, ReceiptResponseDto> _receiptPipeline;

        /// <summary>
        /// The property has a public setter, so the provider given to the constructor can be
        /// swapped after construction.
        /// </summary>
        public IValidationProvider ValidationProvider { get; set; }

        public ReceiptService(IProcessRequest<ReceiptRequestDto, ReceiptResponseDto> ReceiptPipeline,
            IValidationProvider validationProvider)
        {
            ReceiptPipeline.ThrowIfArgIsNull(nameof(ReceiptPipeline));
            validationProvider.ThrowIfArgIsNull(nameof(validationProvider));
            _receiptPipeline = ReceiptPipeline;
            ValidationProvider = validationProvider;
        }

        /// <summary>
        /// Accepts the Post data and applies processing to it.
        /// </summary>
        /// <param name="receiptRequest">Post data to be processed</param>
        /// <returns>Receipt Response</returns>
        public async Task<object> Post(ReceiptRequest receiptRequest)
        {
            var receiptResponse = new ReceiptResponse(Request);
            using (new LoggingContext(receiptRequest, receiptResponse))
            {
                ValidationResult validationResult;
                try
                {
                    // If the validator itself throws, only the message is logged at debug level
                    // and the exception is rethrown unchanged.
                    validationResult = ValidationProvider.Validate(receiptRequest);
                }
                catch (Exception ex)
                {
                    Log.Debug(ex.Message);
                    throw;
                }
                if (!validationResult.IsValid)
                {
                    // Errors are joined with commas into a single message, so failures "A" and "B"
                    // become "A,B".
                    throw new RequestValidationException(string.Join(",", validationResult.Errors.Select(e => e.ErrorMessage)));
                }

                Log.Trace(Shared.Resources.LogMessages.BuildingPipelineRequest, receiptRequest);
                // ConfigureAwait(false) lets the code after the await run without the original
                // synchronization context. That code only fills in the local response.
                var transactionPipelineResponse = await _receiptPipeline.ProcessRequestAsync(receiptRequest.ToDto()).ConfigureAwait(false);

                if (transactionPipelineResponse != null)
                {
                    receiptResponse.LaneId = transactionPipelineResponse.LaneId;
                    receiptResponse.PrintResult = transactionPipelineResponse.PrintResult;
                }
                else
                {
                    // With no pipeline result, the response echoes the request's own lane ID and
                    // reports that no print information is available.
                    receiptResponse.LaneId = receiptRequest.LaneId;
                    receiptResponse.PrintResult = Shared.Common.PrintResult.NoInformation;
                }
            }

            return receiptResponse;
        }
    }
}
