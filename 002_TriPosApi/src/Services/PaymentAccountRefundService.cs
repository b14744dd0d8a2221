/*
 * Runs a payment account refund. The API request is checked and given a lane configuration built
 * from the master config. It is then converted into the pipeline DTO, stamped with header
 * credentials and the lane's terminal ID, and handed to the refund pipeline. The pipeline result
 * is copied onto the API response, along with the merchant ID taken from the DTO. Exceptions of
 * the kind the global handler deals with are rethrown; all others are logged and attached to the
 * response, which is returned either way.
 */
namespace TriPos.Api.Services
{
    #region Using Directives

    using System;
    using System.Threading.Tasks;
    using ServiceStack;
    using TriPos.Api.Common;
    using TriPos.Api.ServiceModels;
    using TriPos.Pipeline.Common;
    using TriPos.Pipeline.Processes.Transactions.Processes;
    using TriPos.Shared.Common;
    using TriPos.Shared.Configuration;
    using TriPos.Shared.Extensions;
    using TriPos.Shared.Logging;
    using TriPos.Shared.Models;
    using TriPos.Shared.Resources;

    #endregion

    /// <summary>
    /// PaymentAccountRefund service.
    /// </summary>
    [HeaderValidation]
    public class PaymentAccountRefundService : TriPosService
    {
        private readonly IMapToRequestDto mapToRequestDto;
        private readonly IProcessRequest<PaymentAccountRefundRequestDto, PaymentAccountRefundResponseDto> paymentAccountRefundProcess;
        private readonly ILaneContextProvider laneContextProvider;
        private readonly MasterConfig masterConfig;

        /// <summary>
        /// Initializes a new instance of the <see cref="PaymentAccountRefundService" /> class.
        /// </summary>
        /// <param name="paymentAccountRefundProcess">The payment account refund process.</param>
        /// <param name="masterConfig">masterConfig.</param>
        /// <param name="laneContextProvider">he lane context provider to retrieve the lane configuration context to use for the given request.</param>
        /// <param name="mapToRequestDto">The map profile to use for API request to Pipeline request mapping.</param>
        /// <exception cref="System.ArgumentNullException">paymentAccountRefundProcess
        /// or
        /// masterConfig</exception>
        public PaymentAccountRefundService(
            IProcessRequest<PaymentAccountRefundRequestDto, PaymentAccountRefundResponseDto> paymentAccountRefundProcess,
            MasterConfig masterConfig,
            ILaneContextProvider laneContextProvider,
            IMapToRequestDto mapToRequestDto)
        {
            // All four dependencies are checked here, so Post can use the fields without null
            // checks.
            paymentAccountRefundProcess.ThrowIfArgIsNull(nameof(paymentAccountRefundProcess));
            masterConfig.ThrowIfArgIsNull(nameof(masterConfig));
            mapToRequestDto.ThrowIfArgIsNull(nameof(mapToRequestDto));
            laneContextProvider.ThrowIfArgIsNull(nameof(laneContextProvider));

            this.paymentAccountRefundProcess = paymentAccountRefundProcess;
            this.masterConfig = masterConfig;
            this.mapToRequestDto = mapToRequestDto;
            this.laneContextProvider = laneContextProvider;
        }

        /// <summary>
        /// Processes a request to perform a PaymentAccountRefund.
        /// </summary>
        /// <param name="request">The request.</param>
        /// <returns>The response to the PaymentAccountRefund request.</returns>
        /// <exception cref="Exception">paymentAccountRefundProcess</exception>
        public async Task<object> Post(PaymentAccountRefundRequest request)
        {
            PaymentAccountRefundResponse response = new PaymentAccountRefundResponse(this.Request);

            using (new LoggingContext(request, response))
            {
                try
                {
                    // This check runs inside the try, so missing required values end up as a
                    // processor log on the response, unless their exception is one left to the
                    // global handler.
                    request.CheckForNullRequiredValues();

                    var laneConfig = new Pipeline.Common.LaneConfiguration(request.LaneId, this.masterConfig, null);

                    Log.Trace(LogMessages.BuildingPipelineRequest, request);

                    // A missing Configuration is replaced with an empty one, so
                    // RequestConfigToPipeline always receives a non-null object to apply to
                    // laneConfig.
                    if (request.Configuration == null)
                    {
                        request.Configuration = new RequestConfiguration();
                    }

                    // ConvertTo is given laneConfig afterwards, so any settings this call places
                    // on it are in effect during the conversion.
                    this.mapToRequestDto.RequestConfigToPipeline(request.Configuration, laneConfig);

                    PaymentAccountRefundRequestDto pipelineRequest = request.ConvertTo<PaymentAccountRefundRequestDto>(laneConfig);
                    // DCC handling is always set to the Host status for refunds, overriding
                    // whatever the conversion produced.
                    pipelineRequest.DCCRequested = DCCRequestStatus.Host.ToString();
                    this.ParseHttpHeaderCredentialsAndValidate(pipelineRequest, false);
                    // The lane lookup takes the DTO after header parsing, and the lane's host
                    // TerminalId then replaces the DTO's TerminalId.
                    ILaneContext laneContext = await this.laneContextProvider.GetLane(pipelineRequest);
                    pipelineRequest.TerminalId = laneContext.Config.Host.TerminalId;
                    PaymentAccountRefundResponseDto pipelineResponse = await this.paymentAccountRefundProcess.ProcessRequestAsync(pipelineRequest);

                    Log.Trace(LogMessages.PopulatingAPIResponse, request);
                    response.PopulateWith(pipelineResponse);
                    // MerchantId comes from the DTO's AcceptorId rather than from the pipeline
                    // response.
                    response.MerchantId = pipelineRequest.AcceptorId;
                }
                catch (Exception ex)
                {
                    // A bare throw keeps the original stack trace for exceptions left to the
                    // global handler.
                    if (IsGlobalExceptionHandlerExceptionType(ex))
                    {
                        throw;
                    }
                    Log.Error(LogMessages.PostError, ex, request);
                    response.AddProcessorLog(ex);
                }
            }

            return response;
        }
    }
}
