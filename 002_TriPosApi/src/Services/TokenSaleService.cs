/*
 * Handles a token sale by turning the API request into a pipeline request and returning the
 * pipeline's result. Post validates the request, fetches the lane context, builds a
 * LaneConfiguration from the lane ID and master config, converts the request to a
 * TokenSaleRequestDto, fills auto-rental data, the estimated amount indicator, terminal ID and
 * DCC, checks header credentials, then runs the injected sale process. Failures outside the
 * globally handled types are logged and recorded on the response.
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
	public class TokenSaleService : TriPosService
	{
		private readonly IMapToRequestDto mapToRequestDto;
		private readonly IProcessRequest<TokenSaleRequestDto, TokenSaleResponseDto> tokenSaleProcess;
		private readonly MasterConfig masterConfig;
		private readonly IValidationProvider validationProvider;
		private readonly ILaneContextProvider laneContextProvider;

		public TokenSaleService(IProcessRequest<TokenSaleRequestDto, TokenSaleResponseDto> tokenSaleProcess, MasterConfig masterConfig, IMapToRequestDto mapToRequestDto, IValidationProvider validationProvider, ILaneContextProvider laneContextProvider)
		{
			tokenSaleProcess.ThrowIfArgIsNull(nameof(tokenSaleProcess));
			masterConfig.ThrowIfArgIsNull(nameof(masterConfig));
			mapToRequestDto.ThrowIfArgIsNull(nameof(mapToRequestDto));
			laneContextProvider.ThrowIfArgIsNull(nameof(laneContextProvider));

			this.tokenSaleProcess = tokenSaleProcess;
			this.masterConfig = masterConfig;
			this.mapToRequestDto = mapToRequestDto;
			this.validationProvider = validationProvider;
			this.laneContextProvider = laneContextProvider;
		}

		public async Task<object> Post(TokenSaleRequest request)
		{
			// Initialize response then log the request/response at the end of this method
			TokenSaleResponse response = new TokenSaleResponse(Request);
			using (new LoggingContext(request, response))
			{
				try
				{
					ValidationResult results = validationProvider.Validate(request);
					// Awaited before the validation result is checked, so the lane lookup runs for
					// invalid requests too.
					var laneContext = await laneContextProvider.GetLane(request);

					if (!results.IsValid)
					{
						HandleValidationFailure(results, request);
					}

					var laneConfig = new LaneConfiguration(
						request.LaneId,
						masterConfig,
						null);

					Log.Trace(LogMessages.BuildingPipelineRequest, request);

					// Defaulted so the mapper below never receives a null configuration.
					if (request.Configuration == null)
						request.Configuration = new RequestConfiguration();

					mapToRequestDto.RequestConfigToPipeline(request.Configuration, laneConfig);
					var pipelineRequest = request.ConvertTo<TokenSaleRequestDto>(laneConfig);
					// A null AutoRental stays null; otherwise it is converted to its DTO form.
					pipelineRequest.AutoRental = request.AutoRental?.ToDto();
					// Null or empty becomes "0"; any other value such as "1" passes through
					// unchanged.
					pipelineRequest.EstimatedAmountIndicator = (string.IsNullOrEmpty(request.EstimatedAmountIndicator) ? "0" : request.EstimatedAmountIndicator);

					// The lane's terminal ID overrides the converted one only when a lane context
					// exists and the ID is non-empty.
					if (laneContext != null && !string.IsNullOrEmpty(laneContext.Config.Host.TerminalId))
					{
						pipelineRequest.TerminalId = laneContext.Config.Host.TerminalId;
					}

					pipelineRequest.DCCRequested = DCCRequestStatus.AutoDetect.ToString();

					ParseHttpHeaderCredentialsAndValidate(pipelineRequest);
					// Runs after header credentials have been validated onto the pipeline request;
					// the awaited result is copied into the API response below.
					var pipelineResponse = await tokenSaleProcess.ProcessRequestAsync(pipelineRequest);
					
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
