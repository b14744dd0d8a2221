/*
 * Answers three status queries: lane status, host status and the service's own status. Lane status
 * builds a lane context from the request and returns its status. Host status converts the request
 * with a lane configuration built from the master config, applies credentials from the HTTP
 * headers, runs the host status pipeline, and returns the result with a merchant id. In the lane
 * and host handlers, InvalidCredentialException is rethrown for upstream handling, while any other
 * failure is logged and added to the response.
 */
using ServiceStack;
using System;
using System.Security.Authentication;
using System.Threading.Tasks;
using TriPos.Api.Common;
using TriPos.Api.ServiceModels;
using TriPos.Pipeline.Common;
using TriPos.Pipeline.Processes.Transactions.Processes;
using TriPos.Shared.Configuration;
using TriPos.Shared.Extensions;
using TriPos.Shared.Logging;
using TriPos.Shared.Models;
using TriPos.Shared.Resources;

namespace TriPos.Api.Services
{
    [HeaderValidation]
    public class StatusService : TriPosService
    {  
        private readonly IProcessRequest<HostStatusRequestDto, HostStatusResponseDto> _hostStatusProcess;
        private readonly ILaneProvider _laneProvider;
        private readonly MasterConfig _masterConfig;

        public StatusService(MasterConfig masterConfig,
            IProcessRequest<HostStatusRequestDto, HostStatusResponseDto> hostStatusProcess,
            ILaneProvider laneProvider)
        {
            masterConfig.ThrowIfArgIsNull(nameof(masterConfig));
            hostStatusProcess.ThrowIfArgIsNull(nameof(hostStatusProcess));

            _masterConfig = masterConfig;
            _hostStatusProcess = hostStatusProcess;
            _laneProvider = laneProvider;
        }

        /// <summary>
        /// Only the lane status handler carries this attribute; the host and service status
        /// handlers do not.
        /// </summary>
        [ValidateCloudRequests]
        public async Task<object> Get(LaneStatusRequest request)
        {
            var response = new LaneStatusResponse(Request);

            using (new LoggingContext(request, response))
            {
                // The InvalidCredentialException clause must stay ahead of the general Exception
                // clause. Otherwise, credential failures would become ordinary response errors
                // instead of reaching the upstream handler.
                try
                {
                    var laneContext = await _laneProvider.CreateLaneContextAsync(request).ConfigureAwait(false);
                    response.Status = laneContext.LaneStatus;
                }
                catch (InvalidCredentialException)
                {
                    //  Let this exception bubble up and be handled upstream
                    throw;
                }
                catch (Exception ex)
                {
                    Log.Error(LogMessages.GetError, ex, request);
                    response.AddError(ex);
                }

                return response;
            }
        }

        public async Task<object> Get(HostStatusRequest apiRequest)
        {
            var apiResponse = new HostStatusResponse(Request);

            using (new LoggingContext(apiRequest, apiResponse))
            {
                try
                {
                    Log.Trace(LogMessages.BuildingPipelineRequest, apiRequest);

                    var lane = new LaneConfiguration(_masterConfig);
                    var pipelineRequest = apiRequest.ConvertTo<HostStatusRequestDto>(lane);

                    // This runs before the pipeline call, so the request sent to the host already
                    // carries whatever it sets from the headers.
                    ParseHttpHeaderCredentialsAndValidate(pipelineRequest, true);

                    var pipelineResponse = await _hostStatusProcess.ProcessRequestAsync(pipelineRequest).ConfigureAwait(false);

                    Log.Trace(LogMessages.PopulatingAPIResponse, apiRequest);
                    apiResponse.PopulateWith(pipelineResponse);
                    // MerchantId comes from the pipeline request's AcceptorId, as set by the
                    // conversion and header parsing above, not from the pipeline response.
                    apiResponse.MerchantId = pipelineRequest.AcceptorId;
                }
                catch (InvalidCredentialException)
                {
                    //  Let this exception bubble up and be handled upstream
                    throw;
                }
                catch (Exception ex)
                {
                    Log.Error(LogMessages.GetError, ex, apiRequest);
                    apiResponse.AddError(ex);
                }

                return apiResponse;
            }
        }

        /// <summary>
        /// This needs no lane, pipeline or logging context. It just echoes the request's Echo value
        /// back in a new response.
        /// </summary>
        public object Get(TriPosStatusRequest request)
        {
            return new TriPosStatusResponse(request.Echo);
        }
    }
}
