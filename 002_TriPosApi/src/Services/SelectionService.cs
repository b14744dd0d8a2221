namespace TriPos.Api.Services
{
    using System;
    using System.Linq;
    using System.Threading.Tasks;

    using ServiceStack;
    using ServiceStack.FluentValidation.Results;
    using ServiceStack.Web;

    using TriPos.Api.Common;
    using TriPos.Api.Exceptions;
    using TriPos.Api.ServiceModels;
    using TriPos.Api.Validators;
    using TriPos.Pipeline.Processes.Transactions.Processes;
    using TriPos.Shared.Extensions;
    using TriPos.Shared.Logging;
    using TriPos.Shared.Mapper;
    using TriPos.Shared.Models;
    using TriPos.Shared.Resources;

    /// <summary>
    /// Processes /selection request from API 
    /// </summary>
    [HeaderValidation]
    public class SelectionService : TriPosService
    {
        /// <summary>
        /// The yes/no text pipeline
        /// </summary>
        private readonly IProcessRequest<YesNoTextRequestDto, SelectionResponseDto> yesNoTextPipeline;

        /// <summary>
        /// The multi option pipeline
        /// </summary>
        private readonly IProcessRequest<PinPadSelectionRequestDto, SelectionResponseDto> multiOptionPipeline;

        /// <summary>
        /// The multi option text pipeline
        /// </summary>
        private readonly IProcessRequest<GetSelectionTextRequestDto, SelectionResponseDto> multiOptionTextPipeline;

        /// <summary>
        /// The tri pos mapper
        /// </summary>
        private readonly ITriPOSMapper triPosMapper;

        /// <summary>
        /// Gets or sets the validation provider.
        /// </summary>
        /// <value>
        /// The validation provider.
        /// </value>
        public IValidationProvider ValidationProvider { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="SelectionService"/> class.
        /// </summary>
        /// <param name="yesNoTextPipeline">The yes no text pipeline.</param>
        /// <param name="multiOptionPipeline">The multi option pipeline.</param>
        /// <param name="multiOptionTextPipeline">The multi option text pipeline.</param>
        /// <param name="triPosMapper">The tri pos mapper.</param>
        /// <param name="validationProvider">The provider.</param>
        public SelectionService(
            IProcessRequest<YesNoTextRequestDto, SelectionResponseDto> yesNoTextPipeline,
            IProcessRequest<PinPadSelectionRequestDto, SelectionResponseDto> multiOptionPipeline,
            IProcessRequest<GetSelectionTextRequestDto, SelectionResponseDto> multiOptionTextPipeline,
            ITriPOSMapper triPosMapper,
            IValidationProvider validationProvider)
        {
            // Every dependency is checked before any field is assigned, so a half-built service is
            // never left behind when one argument is null.
            yesNoTextPipeline.ThrowIfArgIsNull("yesNoTextPipeline");
            multiOptionPipeline.ThrowIfArgIsNull("multiOptionPipeline");
            multiOptionTextPipeline.ThrowIfArgIsNull("multiOptionTextPipeline");
            triPosMapper.ThrowIfArgIsNull("triPosMapper");
            validationProvider.ThrowIfArgIsNull("validationProvider");

            this.yesNoTextPipeline = yesNoTextPipeline;
            this.multiOptionPipeline = multiOptionPipeline;
            this.multiOptionTextPipeline = multiOptionTextPipeline;
            this.triPosMapper = triPosMapper;
            this.ValidationProvider = validationProvider;
        }

        /// <summary>
        /// Gets the selection from the form reader.
        /// </summary>
        /// <param name="apiSelectionRequest">The API selection request.</param>
        /// <returns>
        /// The selection of the form.
        /// </returns>
        /// <exception cref="InvalidFormTypeException">Must provide a valid form</exception>
        public async Task<object> Get(SelectionRequest apiSelectionRequest)
        {
            // The blank check runs before validation so a missing form fails with the form error
            // rather than a list of field errors.
            if (string.IsNullOrWhiteSpace(apiSelectionRequest.Form))
            {
                throw new InvalidFormTypeException("Must provide a valid form");
            }

            // All validator errors are joined with commas into one exception message, so the
            // caller sees every failure at once.
            ValidationResult result = ValidationProvider.Validate(apiSelectionRequest);

            if (!result.IsValid)
            {
                throw new RequestValidationException(
                    string.Join(",", 
                    result.Errors.Select(e => e.ErrorMessage).ToList()));
            }

            // The response is built from the incoming web request, which the response types in
            // this API take in their constructors.
            SelectionResponse apiResponse = new SelectionResponse(Request);

            // The logging context wraps both request and response, so pipeline logs for this call
            // can be tied to both.
            using (LoggingContext loggingContext = new LoggingContext(apiSelectionRequest, apiResponse))
            {
                Log.Trace(LogMessages.BuildingPipelineRequest, apiSelectionRequest);

                SelectionForm selectionForm;

                // Parsing ignores case, so "multioption" and "MultiOption" both select the same
                // form; text that names no member is rejected with the raw form value in the
                // message.
                if (!Enum.TryParse(apiSelectionRequest.Form, true, out selectionForm))
                {
                    throw new InvalidFormTypeException(apiSelectionRequest.Form);
                }

                // A form value that parses but has no case here, such as a numeric string naming
                // no listed member, falls through and returns an unpopulated response.
                switch (selectionForm)
                {
                    case SelectionForm.YesNoTextArea:
                        await this.ProcessYesNoTextRequestAsync(apiSelectionRequest, apiResponse);
                        break;
                    case SelectionForm.MultiOption:
                        await this.ProcessMultiOptionRequestAsync(apiSelectionRequest, apiResponse);
                        break;
                    case SelectionForm.MultiOptionTextArea:
                        await this.ProcessMultiOptionTextRequestAsync(apiSelectionRequest, apiResponse);
                        break;
                }
            }

            return apiResponse;
        }

        /// <summary>
        /// Processes the multi option request asynchronous.
        /// </summary>
        /// <param name="request">The request.</param>
        /// <param name="apiResponse">The API response.</param>
        /// <returns>Task</returns>
        private async Task ProcessMultiOptionRequestAsync(SelectionRequest request, SelectionResponse apiResponse)
        {
            // Each form maps the same API request to its own pipeline DTO, so a new form needs its
            // own mapping as well as its own pipeline.
            PinPadSelectionRequestDto processRequest = this.triPosMapper.Map<SelectionRequest, PinPadSelectionRequestDto>(request);
            SelectionResponseDto pipelineResponse = await this.multiOptionPipeline.ProcessRequestAsync(processRequest);

            // The pipeline result is copied onto the API response in place; nothing is returned
            // from this method.
            apiResponse.PopulateUsing(pipelineResponse);
        }

        /// <summary>
        /// Processes the yes no text request asynchronously.
        /// </summary>
        /// <param name="request">The request.</param>
        /// <param name="apiResponse">The API response.</param>
        /// <returns>Task</returns>
        private async Task ProcessYesNoTextRequestAsync(SelectionRequest request, SelectionResponse apiResponse)
        {
            YesNoTextRequestDto processRequest = this.triPosMapper.Map<SelectionRequest, YesNoTextRequestDto>(request);
            SelectionResponseDto pipelineResponse = await this.yesNoTextPipeline.ProcessRequestAsync(processRequest);

            apiResponse.PopulateUsing(pipelineResponse);
        }

        /// <summary>
        /// Processes the multi option text request asynchronously.
        /// </summary>
        /// <param name="request">The request.</param>
        /// <param name="apiResponse">The API response.</param>
        /// <returns>Task</returns>
        private async Task ProcessMultiOptionTextRequestAsync(SelectionRequest request, SelectionResponse apiResponse)
        {
            GetSelectionTextRequestDto processRequest = this.triPosMapper.Map<SelectionRequest, GetSelectionTextRequestDto>(request);
            SelectionResponseDto pipelineResponse = await this.multiOptionTextPipeline.ProcessRequestAsync(processRequest);

            apiResponse.PopulateUsing(pipelineResponse);
        }
    }
}
