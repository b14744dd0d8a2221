/*
 * Prints a receipt on a lane's PIN pad. After checking that the device can print, the pipeline
 * builds the receipt text from a template filler chosen by the device's print format. It shows
 * status messages around the Print call, and it disables the form and resets the device in
 * finally. The looked-up lane is stored in a field that the template helpers read, so
 * CreateReceipt depends on ProcessRequestAsync having set it first.
 */
using System;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using TriPos.Pipeline.Common;
using TriPos.Shared.Common;
using TriPos.Shared.Exceptions;
using TriPos.Shared.Extensions;
using TriPos.Shared.Logging;
using TriPos.Shared.Models;

namespace TriPos.Pipeline.Processes.Transactions.Processes
{
    public class ReceiptPipeline : IProcessRequest<ReceiptRequestDto, ReceiptResponseDto>
    {
        private readonly ILaneContextProvider laneContextProvider;
        private ILaneContext laneContext;
        /// <summary>
        /// Row width applied to text receipts on Lane6000 and Lane7000 devices only; other devices
        /// keep the filler's own limit.
        /// </summary>
        private const int IngenicoMaxRowPrintSize = 41;

        public ReceiptPipeline(ILaneContextProvider laneContextProvider)
        {
            this.laneContextProvider = laneContextProvider;
        }

        public async Task<ReceiptResponseDto> ProcessRequestAsync(ReceiptRequestDto request)
        {
            Log.Trace("Entering pipeline for Input request", request);

            if (request == null)
            {
                throw new ArgumentNullException("Request cannot be null.");
            }

            // Overwritten with the device's result once Print returns.
            var receiptResponseDto = new ReceiptResponseDto(request.LaneId, PrintResult.Success);

            laneContext = await laneContextProvider.GetLane(request);

            // Checked before the try block, so an unsupported device throws without reaching the
            // reset in finally.
            if (!laneContext.PinPad.CanDoPrint)
            {
                throw new PinPadNotSupportedException("Printing is not supported on the " + laneContext.PinPad.Model + ".");
            }

            try
            {
                // Built inside the try so a template failure, such as an unsupported print format,
                // still reaches the reset in finally.
                string receipt = CreateReceipt(request);

                laneContext.LaneStatus = LaneStatus.PinPad;
                await PinPadHelper.ShowPinPadMessageAsync("PRINTING", laneContext);
                receiptResponseDto.PrintResult = await laneContext.PinPad.Print(receipt);

                if (receiptResponseDto.PrintResult == PrintResult.Success)
                {
                    await PinPadHelper.ShowPinPadMessageAsync("PRINT SUCCESSFUL", laneContext);
                }
                else
                {
                    await PinPadHelper.ShowPinPadMessageAsync("PRINT FAILED", laneContext);
                }
            }
            finally
            {
                // Reset form to go back to default screen.
                await laneContext.PinPad?.DisableFormAsync();
                await laneContext.PinPad.ResetAsync();
            }

            return receiptResponseDto;
        }

        public string CreateReceipt(ReceiptRequestDto request)
        {
            var templateFiller = GetTemplateFiller(request);
            return new Receipt(templateFiller).Create(request);
        }

        private TemplateFiller GetTemplateFiller(ReceiptRequestDto request)
        {
            // Html devices use the request's custom template when one is given, otherwise the
            // embedded HTML template. Text devices do the same with the embedded text template,
            // and they also take attribute settings from the request and a device-based row size.
            if (laneContext.PinPad.PrintFormat == PrintFormat.Html)
            {
                return new HtmlTemplateFiller(request.CustomTemplate ?? GetReceiptTemplate());
            }
            else if(laneContext.PinPad.PrintFormat == PrintFormat.Text)
            {
                TemplateFiller defaultTemplateFiller = new DefaultIngenicoTemplateFiller(request.CustomTemplate ?? GetDefaultReceiptTemplate());
                defaultTemplateFiller.SetPropertyAttributes(request);
                SetMaximumRowSize(defaultTemplateFiller);
                return defaultTemplateFiller;
            }
            
            // Any print format other than Html or Text ends here.
            throw new NotImplementedException("Printing is not supported on the " + laneContext.PinPad.Model + ".");
        }

        private void SetMaximumRowSize(TemplateFiller templateFiller)
        {
            if(laneContext.PinPad.Type == PinPadType.Lane6000 || laneContext.PinPad.Type == PinPadType.Lane7000)
            {
                templateFiller.MaxRowPrintSize = IngenicoMaxRowPrintSize;
            }
        }

        private string GetDefaultReceiptTemplate()
        {
            // Both templates are embedded resources in the assembly that defines Receipt, and each
            // call reads the whole resource into a string.
            var assembly = Assembly.GetAssembly(typeof(Receipt));
            using (Stream stream = assembly.GetManifestResourceStream("TriPos.Shared.Resources.ReceiptSampleTemplate.txt"))
            using (StreamReader reader = new StreamReader(stream))
            {
                return reader.ReadToEnd();
            }
        }

        private string GetReceiptTemplate()
        {
            var assembly = Assembly.GetAssembly(typeof(Receipt));
            using (Stream stream = assembly.GetManifestResourceStream("TriPos.Shared.Resources.ReceiptTemplate.html"))
            using (StreamReader reader = new StreamReader(stream))
            {
                return reader.ReadToEnd();
            }
        }
    }
}
