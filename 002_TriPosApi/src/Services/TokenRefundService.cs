/*
 * Handles a token refund by turning the API request into a pipeline request and returning the
 * pipeline's result. Post validates the request, fetches the lane context, builds a
 * LaneConfiguration from the lane ID and master config, converts the request to a
 * TokenRefundRequestDto, sets terminal ID and DCC, checks header credentials, then runs the
 * injected refund process. Failures outside the globally handled types are logged and recorded on
 * the response.
 */
using AutoMapper;
using ServiceStack;
using ServiceStack.FluentValidation.Results;
using System;
using System.Threading.Tasks;
using TriPos.Api.Common;
using TriPos.Api.ServiceModels;
using TriPos.Api.Validators;
using TriPos.Pipeline.Common;
using TriPos.Pipeline.Processes.Transactions.Processes;
using TriPos.Shared.Common;
using TriPos.Shared.Configuration;
using TriPos.Shared.Exceptions;
using TriPos.Shared.Extensions;
using TriPos.Shared.Logging;
using TriPos.Shared.Models;
using TriPos.Shared.Resources;

namespace TriPos.Api.Services
{
	[HeaderValidation]
	public class TokenRefundService : TriPosService
	{
		private readonly IMapToRequestDto _mapToRequestDto;
		private readonly IValidationProvider _validationProvider;
		private readonly IProcessRequest<TokenRefundRequestDto, TokenRefundResponseDto> _tokenRefundProcess;
		private readonly MasterConfig _masterConfig;
		private readonly ILaneContextProvider laneContextProvider;

		public TokenRefundService(IProcessRequest<TokenRefundRequestDto, TokenRefundResponseDto> tokenRefundProcess, MasterConfig masterConfig, IMapToRequestDto mapToRequestDto, IValidationProvider validationProvider, ILaneContextProvider laneContextProvider)
		{
			tokenRefundProcess.ThrowIfArgIsNull(nameof(tokenRefundProcess));
			masterConfig.ThrowIfArgIsNull(nameof(masterConfig));
			mapToRequestDto.ThrowIfArgIsNull(nameof(mapToRequestDto));
			laneContextProvider.ThrowIfArgIsNull(nameof(laneContextProvider));

			_tokenRefundProcess = tokenRefundProcess;
			_masterConfig = masterConfig;
			_mapToRequestDto = mapToRequestDto;
			_validationProvider = validationProvider;
			this.laneContextProvider = laneContextProvider;
		}

		public async Task<object> Post(TokenRefundRequest request)
		{
			// Initialize response then log the request/response at the end of this method
			TokenRefundResponse response = new TokenRefundResponse(Request);
			using (new LoggingContext(request, response))
			{
				try
				{
					var results = _validationProvider.Validate(request);
					// The lane lookup is awaited before the validation result is checked, so it
					// also runs for invalid requests.
					var laneContext = await laneContextProvider.GetLane(request);
					
					if (!results.IsValid)
					{
						HandleValidationFailure(results, request);
					}

					var laneConfig = new LaneConfiguration(
						request.LaneId,
						_masterConfig,
						null);

					Log.Trace(LogMessages.BuildingPipelineRequest, request);

					// A missing Configuration becomes an empty one so the mapper always receives
					// an object.
					if (request.Configuration == null)
						request.Configuration = new RequestConfiguration();

					_mapToRequestDto.RequestConfigToPipeline(request.Configuration, laneConfig);

					var pipelineRequest = request.ConvertTo<TokenRefundRequestDto>(laneConfig);

					// A non-empty terminal ID from the lane context replaces whatever the
					// conversion set; with no lane context or an empty ID the converted value
					// stands.
					if (laneContext != null && !string.IsNullOrEmpty(laneContext.Config.Host.TerminalId))
					{
						pipelineRequest.TerminalId = laneContext.Config.Host.TerminalId;
					}

					// DCC is always requested as AutoDetect, whatever the incoming request held.
					pipelineRequest.DCCRequested = DCCRequestStatus.AutoDetect.ToString();
					ParseHttpHeaderCredentialsAndValidate(pipelineRequest);
					// Header credentials were parsed and validated onto the pipeline request just
					// before this; ConfigureAwait(false) lets the rest of Post continue without
					// the captured context.
					var pipelineResponse = await _tokenRefundProcess.ProcessRequestAsync(pipelineRequest).ConfigureAwait(false);

					//PipelineResponse to WsdlResponse 
					Log.Trace(LogMessages.PopulatingAPIResponse, request);
					response.PopulateWith(pipelineResponse);
					
					//MerchantId required when MSF disabled
					response.MerchantId = pipelineRequest.AcceptorId;
				}
				catch (Exception ex)
				{
					if (IsGlobalExceptionHandlerExceptionType(ex))
						throw;

					Log.Error(LogMessages.PostError, ex, request);

					// Failures are recorded with AddProcessorLog and the response is still
					// returned.
					response.AddProcessorLog(ex);
				}
			}

			return response;
		}
	}
}
