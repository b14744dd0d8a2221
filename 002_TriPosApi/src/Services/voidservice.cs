/*
 * Handles POST void requests for a lane. The lane context is fetched first, and a lane
 * configuration is built from the lane id and master config. The request is then mapped into a
 * VoidRequestDto, using a default TransactionIdRequestConfiguration when none is given. Header
 * credentials override the body, and the terminal, currency and DCC fields are set from the lane
 * before the void process runs. Credential failures are rethrown; other errors are logged and
 * returned in the response.
 */
using System;
using System.Security.Authentication;
using System.Threading.Tasks;
using Welsavo.TriPos.LaneConfiguration.Contracts.Models;
using TriPos.Api.Common;
using TriPos.Api.ServiceModels;
using TriPos.Pipeline.Processes.Transactions.Processes;
using TriPos.Pipeline.Common;
using TriPos.Shared.Common;
using ServiceStack;
using TriPos.Shared.Configuration;
using TriPos.Shared.Exceptions;
using TriPos.Shared.Extensions;
using TriPos.Shared.Logging;
using TriPos.Shared.Models;
using TriPos.Shared.Resources;

namespace TriPos.Api.Services
{
    [HeaderValidation]
    public class VoidService : TriPosService
    {
        private readonly IMapToRequestDto _mapToRequestDto;
        private readonly IProcessRequest<VoidRequestDto, VoidResponseDto> _voidProcess;
        private readonly MasterConfig _masterConfig;
        private readonly ILaneContextProvider _laneContextProvider;

        public VoidService(IProcessRequest<VoidRequestDto, VoidResponseDto> voidProcess, MasterConfig masterConfig,IMapToRequestDto mapToRequestDto,ILaneContextProvider laneContextProvider)
        {
            voidProcess.ThrowIfArgIsNull(nameof(voidProcess));
            masterConfig.ThrowIfArgIsNull(nameof(masterConfig));
            mapToRequestDto.ThrowIfArgIsNull(nameof(mapToRequestDto));
            laneContextProvider.ThrowIfArgIsNull(nameof(laneContextProvider));

            _voidProcess = voidProcess;
            _masterConfig = masterConfig;
            _mapToRequestDto = mapToRequestDto;
            _laneContextProvider = laneContextProvider;
        }

        public async Task<object> Post(VoidRequest request)
        {
            var apiResponse = new VoidResponse(Request);

            using (new LoggingContext(request, apiResponse))
            {
                // Sits outside the try, so a failure to get the lane propagates to the caller
                // instead of being returned as a response error.
                var lane = await _laneContextProvider.GetLane(request).ConfigureAwait(false);

                try
                {
                    var laneConfig = new LaneConfiguration(request.LaneId,_masterConfig, null);

                    Log.Trace(LogMessages.BuildingPipelineRequest, request);

                    // A default configuration keeps the mapping step below from receiving null.
                    if(request.Configuration == null)
                        request.Configuration = new TransactionIdRequestConfiguration();

                    _mapToRequestDto.RequestConfigToPipeline(request.Configuration, laneConfig);
                    var pipelineRequest = request.ConvertTo<VoidRequestDto>(laneConfig);

                    // Credentials are validated with terminal id checks on, using the terminal id
                    // from the converted request; the lane's terminal id replaces it only after
                    // validation.
                    this.ParseHttpHeaderCredentialsAndValidate(pipelineRequest);
                    pipelineRequest.TerminalId = lane.Config.Host.TerminalId;
                    pipelineRequest.TerminalType = lane.Config.PinPad.TerminalType;
                    pipelineRequest.CurrencyCode = lane.Config.Transaction.CurrencyCode;
                    // DCC handling is set to follow the transaction instead of taking a value from
                    // the request.
                    pipelineRequest.DCCRequested = DCCRequestStatus.UseTransaction.ToString();

                    var getBatchResponse =
                        await _voidProcess.ProcessRequestAsync(pipelineRequest).ConfigureAwait(false);

                    Log.Trace(LogMessages.PopulatingAPIResponse, request);

                    apiResponse.PopulateWith(getBatchResponse);
                    // Read after header parsing, so the merchant id reflects an acceptor id
                    // supplied through headers.
                    apiResponse.MerchantId = pipelineRequest.AcceptorId;
                }
                catch (InvalidCredentialException)
                {
                    // Credential failures are not recorded in the response and propagate out of
                    // the method.
                    throw;
                }
                catch (Exception e)
                {
                    // Any other failure is logged and recorded both as a response error and in the
                    // processor log, and the partly filled response is still returned.
                    Log.Error(LogMessages.PostError, e, request);
                    apiResponse.AddError(e, "", "");
                    apiResponse.AddProcessorLog(e);
                }
            }

            return apiResponse;
        }
    }
}
