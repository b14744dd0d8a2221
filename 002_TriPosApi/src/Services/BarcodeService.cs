using ServiceStack;
using System.Threading.Tasks;
using TriPos.Api.Common;
using TriPos.Api.ServiceModels;
using TriPos.Pipeline.Processes.Transactions.Processes;
using TriPos.Shared.Models;

namespace TriPos.Api.Services
{
    /// <summary>
    /// This service serves a request to read the barcode of a given symbology
    /// </summary>
    [HeaderValidation]
    public class BarcodeService : TriPosService
    {
        private readonly IProcessRequest<BarcodeRequestDto, BarcodeResponseDto> requestBarcodePipeline;

        /// <summary>
        /// Initializes a new instance of the <see cref="BarcodeService"/> class.
        /// </summary>
        /// <param name="requestBarcodePipeline">The request barcode pipeline.</param>
        public BarcodeService(IProcessRequest<BarcodeRequestDto, BarcodeResponseDto> requestBarcodePipeline)
        {
            this.requestBarcodePipeline = requestBarcodePipeline;
        }

        /// <summary>
        /// Gets the specified request.
        /// </summary>
        /// <param name="request">The request.</param>
        public async Task<BarcodeResponse> Get(BarcodeRequest request)
        {
            // The response is seeded from the request through ServiceStack's auto-mapping before
            // the pipeline runs, so request fields it shares with the response are copied even if
            // the read later fails.
            var barcodeResponse = AutoMappingUtils.PopulateWith(new BarcodeResponse(this.Request), request);
           
            using (var loggingContext = new LoggingContext(request, barcodeResponse))
            {
                var response = await this.requestBarcodePipeline.ProcessRequestAsync(AutoMappingUtils.ConvertTo<BarcodeRequestDto>(request));

                barcodeResponse.LaneId = response.LaneId;
                // Read is dereferenced without a null check, so a pipeline response that has no
                // Read throws here.
                barcodeResponse.Result = response.Read.Result;
                barcodeResponse.ReadData = response.Read.Data;                              
                // Only the symbology code is copied from the read; no other symbology field is
                // filled in here.
                barcodeResponse.Symbology = new BarcodeSymbology { Code = response.Read.SymbologyCode};

                return barcodeResponse;
            }
        }
    }
}
