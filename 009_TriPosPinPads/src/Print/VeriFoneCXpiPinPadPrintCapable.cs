/*
 * Prints receipt text on the PIN pad as a chain of PrintReceiptRequest messages sent through a
 * request handler bound to the given transport. Print rejects blank text, then sends either a
 * one-request job or a segmented job built by VeriFoneCXpiPinPadPrintHelpers. A job opens with a
 * "00" request and closes with a "02" request, and "01" requests carry any middle segments. Each
 * step stops the chain and returns the first result other than PrintResult.Done.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using TriPos.PinPads.Transport;
using TriPos.PinPads.VeriFone.Requests.CXPI;
using TriPos.PinPads.VeriFone.Responses.CXPI;
using TriPos.PinPads.Common;
using TriPos.Shared.Common;
using TriPos.Shared.Logging;

namespace TriPos.PinPads.Print
{
    public class VeriFoneCXpiPinPadPrintCapable : IPrintCapable
    {
        private readonly IRequestHandler requestHandler;

        #region Constructor

        public VeriFoneCXpiPinPadPrintCapable(IPinPadTransport pinPadTransport)
        {
            // Each instance owns its own handler wrapping the transport passed in.
            requestHandler = new RequestHandler(pinPadTransport);
        }

        #endregion

        #region IPrintService Members

        public async Task<PrintResult> Print(string printData)
        {
            Log.Trace("CXPI Print - Preparing to start print job.", null, "Print");
            // Whitespace-only text is rejected along with null and empty text, all with
            // ArgumentNullException.
            if (string.IsNullOrWhiteSpace(printData))
            {
                Log.Trace("CXPI Print - Print data is empty.",
                null, "Print");
                throw new ArgumentNullException(nameof(printData));
            }
                      
            PrintResult result;
            
            // Text of up to 500 characters goes out in a single data-carrying request.
            if (VeriFoneCXpiPinPadPrintHelpers.DataFitsInOneRequest(printData))
            {
               result = await SendOneRequestAndComplete(printData).ConfigureAwait(false);
               return result;
            }
            
            result = await SendMultipleRequestsAndComplete(printData).ConfigureAwait(false);
            return result;

        }

        #endregion

        #region Private Methods

        private async Task<PrintResult> SendOneRequestAndComplete(string printData)
        {
            Log.Trace("CXPI Print - One command.",
              null, "SendOneRequestAndComplete");
            PrintResult result;
            result = await SendFirstPrintRequest(printData).ConfigureAwait(false);
            if (result != PrintResult.Done)
            {
                return result;
            }
            
            // The whole text went in the "00" request, so the closing "02" request carries no
            // data.
            result = await SendFinalPrintRequest(string.Empty).ConfigureAwait(false);
            return result;
        }

        private async Task<PrintResult> SendMultipleRequestsAndComplete(string printData)
        {
            Log.Trace("CXPI Print - Multiple commands.",
             null, "SendMultipleRequestsAndComplete");
            // Reached only for text longer than 500 characters, so there are at least two
            // segments: for 1200 characters they are 500, 500 and 200, sent as "00", "01" and
            // "02".
            List<string> printSegments = VeriFoneCXpiPinPadPrintHelpers.GetPrintSegments(printData);
            PrintResult result;
            result = await SendFirstPrintRequest(printSegments[0]).ConfigureAwait(false);
            
            if (result != PrintResult.Done)
            {
                return result;
            }

            // Segment 0 has already gone out, so the continuation loop starts at index 1.
            int currentSegmentNumber = 1;

            // Stops before the last index so the last segment goes in the closing request; with
            // two segments, as for exactly 1000 characters, no "01" request is sent.
            while (currentSegmentNumber < printSegments.Count - 1)
            {
                result = await SendContinuationPrintRequest(printSegments[currentSegmentNumber]).ConfigureAwait(false);
                if (result != PrintResult.Done)
                {
                    return result;
                }
                currentSegmentNumber++;
            }

            // Here currentSegmentNumber equals printSegments.Count - 1.
            result = await SendFinalPrintRequest(printSegments[currentSegmentNumber]).ConfigureAwait(false);
            return result;
        }

        private async Task<PrintResult> SendFirstPrintRequest(string printDataSegment)
        {
            // "00" marks the first request of a job.
            var request = new PrintReceiptRequest("00", printDataSegment);
            var response =
                await requestHandler.SendRequestAsync<PrintReceiptResponse>(request).ConfigureAwait(false);
            return response.Result;
        }      

        private async Task<PrintResult> SendContinuationPrintRequest(string printDataSegment)
        {
            // "01" marks a middle segment.
            var request = new PrintReceiptRequest("01", printDataSegment);
            var response =
                await requestHandler.SendRequestAsync<PrintReceiptResponse>(request).ConfigureAwait(false);
            return response.Result;           
        }

        private async Task<PrintResult> SendFinalPrintRequest(string printDataSegment)
        {          
            // "02" closes the job; the trace messages around this send log it as the printing
            // step.
            var request = new PrintReceiptRequest("02", printDataSegment);
            Log.Trace("CXPI Print - Start printing.",
                 null, "SendFinalPrintRequest");
            var response =
                    await requestHandler.SendRequestAsync<PrintReceiptResponse>(request).ConfigureAwait(false);
            Log.Trace("CXPI Print - End printing.",
                 null, "SendFinalPrintRequest");
            return response.Result;
          
        }

        #endregion
    }
}
