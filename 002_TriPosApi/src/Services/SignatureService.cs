/*
 * Returns a signature captured on a lane, choosing the capture path from the request's Form value.
 * Both 'simple' and an empty Form send a SignatureRequestDto through the signature pipeline and
 * copy the result onto the response's Signature. The empty case also sets GotoIdle. 'contract'
 * maps the request to a contract signature request, validates it and sends it through the contract
 * pipeline, while any other value is rejected. A timeout becomes a SignatureRequired status with
 * empty data, and other failures are logged and added to the response as errors.
 */
using ServiceStack;
using System.Linq;
using System.Threading.Tasks;
using TriPos.Api.Common;
using TriPos.Api.Exceptions;
using TriPos.Api.ServiceModels;
using TriPos.Api.Validators;
using TriPos.Pipeline.Processes.Transactions.Processes;
using TriPos.Shared.Logging;
using TriPos.Shared.Mapper;
using TriPos.Shared.Models;
using TriPos.Shared.Resources;

namespace TriPos.Api.Services
{
    [HeaderValidation]
    public class SignatureService : TriPosService
    {
        private readonly IProcessRequest<SignatureRequestDto, SignatureResponseDto> _requestSignaturePipeline;
        private readonly IProcessRequest<RequestContractSignatureDto, RequestContractSignatureResponseDto> _requestContractSignaturePipeline;
        private readonly ITriPOSMapper _triPosMapper;
        private readonly IValidationProvider _validationProvider;

        private const string InvalidValueInFormProperty = "Your request's 'form' property contains an invalid value. The only valid options are 'simple' and 'contract'.";

        public SignatureService(IProcessRequest<SignatureRequestDto, SignatureResponseDto> requestSignaturePipeline,
                                IProcessRequest<RequestContractSignatureDto, RequestContractSignatureResponseDto> requestContractSignaturePipeline,
                                ITriPOSMapper triPosMapper,
                                IValidationProvider validationProvider)
        {
            _requestSignaturePipeline = requestSignaturePipeline;
            _requestContractSignaturePipeline = requestContractSignaturePipeline;
            _triPosMapper = triPosMapper;
            _validationProvider = validationProvider;
        }
        
        public async Task<GetLaneSignatureResponse> Get(GetLaneSignatureRequest request)
        {
            // The response is prefilled from the request, so values it shares with the request are
            // present even when processing below fails.
            var response = new GetLaneSignatureResponse(Request).PopulateWith(request);

            using (new LoggingContext(request, response))
            {
                try
                {
                    switch (request.Form)
                    {
                        case "simple":
                            response = await GetSimpleSignatureAsync(request, response).ConfigureAwait(false);
                            break;
                        case "contract":
                            var contractSignatureRequest = _triPosMapper.Map<GetLaneSignatureRequest, ContractSignatureRequest>(request);
                            response = await GetContractSignatureAsync(contractSignatureRequest, response).ConfigureAwait(false);
                            break;
                        // An empty Form takes the legacy simple path. A null Form matches no case
                        // and falls through to the default, which rejects it.
                        case "":
                            response = await GetSimpleSignatureLegacyAsync(request, response).ConfigureAwait(false);
                            break;
                        default:
                            // This throw is inside the try, so the general handler below catches
                            // it and returns it as a response error instead of letting it escape.
                            throw new RequestValidationException(InvalidValueInFormProperty);
                    }
                }
                catch (System.TimeoutException tEx)
                {
                    Log.Error(LogMessages.GetError, tEx, request);
                    response.Signature.SignatureStatusCode = SignatureStatusCode.SignatureRequired;
                    response.Signature.SignatureData = new byte[0];
                }
                catch (System.Exception ex)
                {
                    Log.Error(LogMessages.GetError, ex, request);
                    response.AddError(ex);
                }

                return response;
            }
        }

        /// <summary>
        /// Contract requests are validated only here, after mapping from the lane request. All
        /// error messages are joined with commas into one exception, which the caller's general
        /// handler turns into a response error.
        /// </summary>
        private async Task<GetLaneSignatureResponse> GetContractSignatureAsync(ContractSignatureRequest request, GetLaneSignatureResponse response)
        {
            var validationResult = _validationProvider.Validate(request);
            if (!validationResult.IsValid)
            {
                throw new RequestValidationException(string.Join(",", validationResult.Errors.Select(e => e.ErrorMessage)));
            }

            Log.Trace(LogMessages.BuildingPipelineRequest, request);
            var pipelineRequest = _triPosMapper.Map<ContractSignatureRequest, RequestContractSignatureDto>(request);

            var pipelineResponse = await _requestContractSignaturePipeline.ProcessRequestAsync(pipelineRequest).ConfigureAwait(false);
            response.PopulateUsing(pipelineResponse);

            return response;
        }

        /// <summary>
        /// The simple and legacy paths send to the same signature pipeline and fill only
        /// response.Signature, leaving the values prefilled from the request as they are.
        /// </summary>
        private async Task<GetLaneSignatureResponse> GetSimpleSignatureAsync(GetLaneSignatureRequest request, GetLaneSignatureResponse response)
        {
            var pipelineRequest = request.ConvertTo<SignatureRequestDto>();

            var pipelineResponse = await _requestSignaturePipeline.ProcessRequestAsync(pipelineRequest).ConfigureAwait(false);
            response.Signature.PopulateUsing(pipelineResponse);

            return response;
        }

        /// <summary>
        /// This matches the simple path except that GotoIdle is set on the pipeline request before
        /// it is sent.
        /// </summary>
        private async Task<GetLaneSignatureResponse> GetSimpleSignatureLegacyAsync(GetLaneSignatureRequest request, GetLaneSignatureResponse response)
        {
            var pipelineRequest = request.ConvertTo<SignatureRequestDto>();
            pipelineRequest.GotoIdle = true;

            var pipelineResponse = await _requestSignaturePipeline.ProcessRequestAsync(pipelineRequest).ConfigureAwait(false);
            response.Signature.PopulateUsing(pipelineResponse);

            return response;
        }
    }
}
