/*
 * Handles a GET that shows a prompt with selectable options on a lane's PIN pad. The request is
 * checked for required fields first. It is then converted into a pipeline DTO using a lane
 * configuration built from its lane id and the master config, and sent through the injected
 * selection process. The pipeline result is copied onto the response, with the conversion and
 * processing done inside a logging context.
 */
using ServiceStack;
using System.Threading.Tasks;
using TriPos.Api.Common;
using TriPos.Api.Exceptions;
using TriPos.Api.ServiceModels;
using TriPos.Pipeline.Processes.Transactions.Processes;
using TriPos.Shared.Configuration;
using TriPos.Pipeline.Common;
using TriPos.Shared.Models;
using TriPos.Shared.Extensions;

namespace TriPos.Api.Services
{
    [HeaderValidation]
    public class PinPadSelectionService : TriPosService
    {
        private readonly IProcessRequest<PinPadSelectionRequestDto, SelectionResponseDto> pinPadSelectionProcess;
        private readonly MasterConfig masterConfig;

        public PinPadSelectionService(IProcessRequest<PinPadSelectionRequestDto, SelectionResponseDto> pinPadSelectionProcess,
                                        MasterConfig masterConfig)
        {
            pinPadSelectionProcess.ThrowIfArgIsNull(nameof(pinPadSelectionProcess));
            masterConfig.ThrowIfArgIsNull(nameof(masterConfig));

            this.pinPadSelectionProcess = pinPadSelectionProcess;
            this.masterConfig = masterConfig;
        }

        public async Task<object> Get(PinPadSelectionRequest pinPadSelectionRequest)
        {
            var apiResponse = new PinPadSelectionResponse(Request);
            // Required-field checks run before the logging context opens, so a rejected request
            // throws without entering it.
            CheckForNullParameters(pinPadSelectionRequest);

            using (new LoggingContext(pinPadSelectionRequest, apiResponse))
            {
                var pinPadSelectionRequestDto = GetPipelineSelectionRequestDto(pinPadSelectionRequest);

                var pipelineResponse = await pinPadSelectionProcess.ProcessRequestAsync(pinPadSelectionRequestDto);
                apiResponse.PopulateWith(pipelineResponse);
            }

            return apiResponse;
        }

        /// <summary>
        /// Builds the pipeline request by converting with the lane configuration resolved from
        /// LaneId. Both prompt text forms are then set explicitly, because the request names them
        /// PromptText and MultiLinePromptText while the DTO names them Text and MultiLineText.
        /// </summary>
        private PinPadSelectionRequestDto GetPipelineSelectionRequestDto(
            PinPadSelectionRequest pinPadSelectionRequest)
        {
            LaneConfiguration lane = new LaneConfiguration(pinPadSelectionRequest.LaneId, masterConfig);
            var pinPadSelectionRequestDto = pinPadSelectionRequest.ConvertTo<PinPadSelectionRequestDto>(lane);
            pinPadSelectionRequestDto.Text = pinPadSelectionRequest.PromptText;
            pinPadSelectionRequestDto.MultiLineText = pinPadSelectionRequest.MultiLinePromptText;
            
            // Send this text as a timed message
            pinPadSelectionRequestDto.DisplayTimedMessage = true;

            return pinPadSelectionRequestDto;
        }

        /// <summary>
        /// At least one of PromptText or MultiLinePromptText must be non-empty, Options must be
        /// non-empty, and LaneId must be nonzero. For example, a request with only
        /// MultiLinePromptText, options set and LaneId 3 passes, while LaneId 0 fails even if
        /// everything else is set.
        /// </summary>
        private void CheckForNullParameters(PinPadSelectionRequest customSelectionPinPadPromptRequest)
        { 
            if (string.IsNullOrEmpty(customSelectionPinPadPromptRequest.PromptText) && string.IsNullOrEmpty(customSelectionPinPadPromptRequest.MultiLinePromptText))
            {
                throw new RequestArgumentNullException("promptText or multiLinePromptText");
            }

            if (string.IsNullOrEmpty(customSelectionPinPadPromptRequest.Options))
            {
                throw new RequestArgumentNullException("options");
            }

            if (customSelectionPinPadPromptRequest.LaneId == 0)
            {
                throw new RequestArgumentNullException("laneId");
            }
        }
    }
}
