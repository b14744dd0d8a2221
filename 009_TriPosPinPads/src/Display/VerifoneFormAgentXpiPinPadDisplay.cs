/*
 * Shows text and scrolling item lists on a VeriFone Form Agent pin pad. It builds XIFM, XSFM and
 * XDTX command strings whose fields are split by the transport's field separator.
 * DisplayMessageAsync wraps the form-load, form-show and optional text commands in one XBATCH
 * packet and sends it with a ten-second read timeout. It then splits the reply into per-command
 * responses and checks the first two in order. DisplayTextAsync sends a single XDTX request
 * instead. ScrollAsync uses typed requests through the injected request handler, and needs both
 * the handler and the device form prefix given at construction.
 */
namespace TriPos.PinPads.Display
{
    using Common;
    using Exceptions;
    using System;
    using System.Collections.Generic;
    using System.Text;
    using System.Threading.Tasks;
    using Shared.Common;
    using Shared.Extensions;
    using Shared.Logging;
    using Shared.Resources;
    using Transport;
    using VeriFone.Requests.FormAgent;
    using VeriFone.Responses.FormAgent;

    public class VerifoneFormAgentXpiPinPadDisplay : VerifoneXpiPinPadDisplay
    {
        private readonly IPacketValidator _packetValidator;
        private readonly IRequestHandler _requestHandler;
        private readonly string _deviceFormPrefix;

        //fields for XDTX command 
        private const int XdtxXPosition = 0;
        private const int XdtxYPosition = 40;
        private const int XdtxXWrap = 1000;
        private const int XdtxOptionVisible = 0x0001;
        /// <summary>
        /// The flag words are ORed together: 0x0001 | 0x2000 | 0x8000 gives 40961, which
        /// BuildTextRequest writes as a decimal number.
        /// </summary>
        private const int XdtxOptionIgnoreHeight = 0x0008 << 10;
        private const int XdtxOptionTransparentBackground = 0x0008 << 12;
        private const string XdtxFontName = "VeraMono";
        private const int XdtxForegroundColor = 0x00FFFFFF;
        private const int XdtxBackgroundColor = 0x00000000;
        private const int XdtxFontSize = 22;

        private const string XifmCommand = "XIFM";
        private const int XifmMinimumResponseFieldCount = 2;
        private const string XifmSuccess = "1";
        private const string XdtxCommand = "XDTX";
        private const int XdtxYWrap = 150;
        private const int XdtxMinimumResponseFieldCount = 2;
        private const string XdtxSuccess = "1";
        private const string XsfmCommand = "XSFM";
        private const int XsfmMinimumResponseFieldCount = 2;
        private const string XsfmSuccess = "1";
        private const string BaseFormPrefix = "FA_";
        private const int NonUserInputTimeout = 10 * 1000;  // 10 seconds is our standard non user input timeout

        public VerifoneFormAgentXpiPinPadDisplay(IPinPadTransport transport, IPacketValidator packetValidator, string deviceNumber, IRequestHandler requestHandler = null, string deviceFormPrefix = null) : base(transport)
        {
            _packetValidator = packetValidator;
            // DeviceNumber is the base class property and feeds the form name built in
            // InitializeFormRequest.
            DeviceNumber = deviceNumber;
            _requestHandler = requestHandler;
            _deviceFormPrefix = deviceFormPrefix;
        }

        public override async Task DisplayMessageAsync(string text, Guid requestGuid)
        {
            var messageBatch = new List<string>(new[]
            {
                InitializeFormRequest("MSG", requestGuid), // Command to show the "MSG" based form
                ShowFormRequest(requestGuid)
            });

            // Without text the batch holds only the form load and show commands, so BatchMessages
            // requires at least two inner responses.
            if (!string.IsNullOrEmpty(text))
                messageBatch.Add(BuildTextRequest(text, XdtxXPosition, XdtxYPosition, XdtxXWrap, 400,
                    XdtxOptionVisible | XdtxOptionIgnoreHeight | XdtxOptionTransparentBackground, XdtxFontName,
                    XdtxFontSize, XdtxForegroundColor, XdtxBackgroundColor,
                    requestGuid));

            // Batched responses are indexed in request order, so index 0 is checked as the XIFM
            // reply and index 1 as the XSFM reply.
            var responses = await BatchMessages(messageBatch.ToArray(), requestGuid).ConfigureAwait(false);

            CheckInitializeFormResponse(responses[0], requestGuid);
            CheckFormResponse(responses[1], requestGuid);
        }

        public string InitializeFormRequest(string name, Guid requestGuid)
        {
            // With DeviceNumber "3" and name "MSG" this gives XIFM, a field separator, then
            // "3_FA_MSG". With no device number the name is just "FA_MSG".
            var devicePrefix = string.IsNullOrEmpty(DeviceNumber) ? string.Empty : DeviceNumber + "_";
            return XifmCommand + PinPadTransport.StringFs + devicePrefix + BaseFormPrefix + name;
        }

        public string BuildTextRequest(string text, int x, int y, int wrapX, int wrapY, int options, string fonts, int fontSize, int foregroundColor, int backgroundColor, Guid requestGuid)
        {
            // Fields go in the order x, y, wrapY, wrapX, options, font name, font size, text, then
            // colours, so the vertical wrap is written before the horizontal one.
            var requestBuilder = new StringBuilder(XdtxCommand);
            requestBuilder.Append(PinPadTransport.StringFs);
            requestBuilder.Append(x);
            requestBuilder.Append(PinPadTransport.StringFs);
            requestBuilder.Append(y);
            requestBuilder.Append(PinPadTransport.StringFs);
            requestBuilder.Append(wrapY);
            requestBuilder.Append(PinPadTransport.StringFs);
            requestBuilder.Append(wrapX);
            requestBuilder.Append(PinPadTransport.StringFs);
            requestBuilder.Append(options);
            requestBuilder.Append(PinPadTransport.StringFs);
            requestBuilder.Append(fonts);
            requestBuilder.Append(PinPadTransport.StringFs);
            requestBuilder.Append(fontSize);
            requestBuilder.Append(PinPadTransport.StringFs);
            requestBuilder.Append(text);
            requestBuilder.Append(PinPadTransport.StringFs);
            // Colours print as six uppercase hex digits: white on black gives
            // "FFFFFF|000000|000000", with the last part always zeros.
            requestBuilder.AppendFormat("{0:X6}|{1:X6}|000000", foregroundColor, backgroundColor);
            return requestBuilder.ToString();
        }

        public string ShowFormRequest(Guid requestGuid)
        {
            return XsfmCommand + PinPadTransport.StringFs + "1";
        }

        public async Task<string[]> BatchMessages(string[] messages, Guid requestGuid)
        {
            var requestBuilder = new StringBuilder("XBATCH");
            requestBuilder.Append(PinPadTransport.StringFs);
            // Commands are joined with the record separator between them and not after the last
            // one. Three commands give c1 RS c2 RS c3 after the XBATCH field.
            for (var i = 0; i < messages.Length; i++)
            {
                if (i > 0)
                    requestBuilder.Append(PinPadTransport.StringRs);
                requestBuilder.Append(messages[i]);
            }

            // The length of "XBATCH", six, is passed to the packet validator as the minimum
            // response length.
            var response = await WriteReadPacketStringAsync(requestBuilder.ToString(), NonUserInputTimeout, requestGuid, "XBATCH".Length).ConfigureAwait(false);
            // Splitting into at most two fields keeps every field separator after the first inside
            // field 1. As a result, each inner response, such as XIFM, separator, 1, stays whole
            // for its own check.
            var responseFields = response.Split(PinPadTransport.Fs, XifmMinimumResponseFieldCount, StringSplitOptions.None);
            _packetValidator.ValidateResponseFieldsLength(responseFields, "XBATCH", XifmMinimumResponseFieldCount);

            if (responseFields[0] != "XBATCH")
            {
                throw new PinPadException(PinPadErrorCode.Error, ErrorMessages.ChipReadError + " : VerifoneFA XBATCH response type=" + responseFields[0]);
            }
            // A return value of "0" means the batch failed as a whole, and no inner responses are
            // read.
            if (responseFields[1] == "0")
            {
                throw new PinPadException(PinPadErrorCode.Error, "VerifoneFA XBATCH response returnValue=" + responseFields[1] +
                                                                 " msg=" + (responseFields.Length >= 3 ? responseFields[2] : string.Empty));
            }
            // Field 1 is cut into one response per batched command. Fewer pieces than commands
            // sent throws; extra pieces are returned as well.
            var innerFields = responseFields[1].Split(0x1E, StringSplitOptions.None);
            if (innerFields.Length < messages.Length)
            {
                throw new PinPadException(PinPadErrorCode.Error, "VerifoneFA XBATCH response responses flds=" + responseFields.Length);
            }
            return innerFields;
        }

        /// <summary>
        /// Runs three checks in turn: the string is at least as long as the command name, it has at
        /// least two fields, and it carries the XIFM name and a "1" result. Any failure throws
        /// PinPadException.
        /// </summary>
        public void CheckInitializeFormResponse(string response, Guid requestGuid)
        {
            _packetValidator.ValidateResponseStringLength(response, XifmCommand, XifmCommand.Length);
            var responseFields = response.Split(PinPadTransport.Fs, StringSplitOptions.None);
            _packetValidator.ValidateResponseFieldsLength(responseFields, XifmCommand, XifmMinimumResponseFieldCount);
            if (responseFields[0] != XifmCommand)
            {
                throw new PinPadException(PinPadErrorCode.Error, "VerifoneFA XIFM response type=" + responseFields[0]);
            }
            if (responseFields[1] != XifmSuccess)
            {
                throw new PinPadException(PinPadErrorCode.Error, "VerifoneFA XIFM response returnValue=" + responseFields[1]);
            }
        }

        /// <summary>
        /// Applies the same three checks as CheckInitializeFormResponse to an XSFM reply.
        /// </summary>
        public void CheckFormResponse(string response, Guid requestGuid)
        {
            _packetValidator.ValidateResponseStringLength(response, XsfmCommand, XsfmCommand.Length);
            var responseFields = response.Split(PinPadTransport.Fs, StringSplitOptions.None);
            _packetValidator.ValidateResponseFieldsLength(responseFields, XsfmCommand,
                XsfmMinimumResponseFieldCount);
            if (responseFields[0] != XsfmCommand)
            {
                throw new PinPadException(PinPadErrorCode.Error,
                    "VerifoneFA XSFM response type=" + responseFields[0]);
            }

            if (responseFields[1] != XsfmSuccess)
            {
                throw new PinPadException(PinPadErrorCode.Error,
                    "VerifoneFA XSFM response returnValue=" + responseFields[1]);
            }
        }

        public async Task<string> WriteReadPacketStringAsync(string packet, int readTimeout, Guid requestGuid, int? minLength = null)
        {
            var response = await WriteReadPacketAsync(packet, readTimeout, requestGuid, minLength).ConfigureAwait(false);
            return response.ToAsciiString();
        }

        public async Task<byte[]> WriteReadPacketAsync(string packet, int readTimeout, Guid requestGuid, int? minLength = null)
        {
            var response = await Transport.WriteReadPacketAsync(packet, readTimeout).ConfigureAwait(false);
            // The raw reply goes to the packet validator, together with the sent packet and
            // minLength, before any caller splits it.
            _packetValidator.ValidateResponseLength(response, packet, minLength);
            return response;
        }

        public override Task DisplayTextAsync(string text, Guid requestGuid)
        {
            // Uses a vertical wrap of 150 (XdtxYWrap), whereas DisplayMessageAsync passes 400 for
            // the same field.
            return DisplayText(text, XdtxXPosition, XdtxYPosition, XdtxXWrap, XdtxYWrap,
                 XdtxOptionVisible | XdtxOptionIgnoreHeight | XdtxOptionTransparentBackground,
                XdtxFontName, XdtxFontSize, XdtxForegroundColor, XdtxBackgroundColor, requestGuid);
        }

        private async Task DisplayText(string text, int x, int y, int wrapX, int wrapY, int options, string fonts,
            int fontSize, int foregroundColor, int backgroundColor, Guid requestGuid)
        {
            var request = BuildTextRequest(text, x, y, wrapX, wrapY, options, fonts, fontSize, foregroundColor,
                backgroundColor, requestGuid);
            // No minimum length is given here; CheckTextResponse does the length and field checks
            // on the decoded string.
            var response = await WriteReadPacketStringAsync(request, NonUserInputTimeout, requestGuid).ConfigureAwait(false);

            CheckTextResponse(response, requestGuid);
        }

        public override async Task ScrollAsync(ScrollingDisplayData scrollingData, Guid requestGuid)
        {
            // Both are optional constructor arguments, so a display built without them can still
            // show text but throws here.
            if ((_requestHandler == null) || (_deviceFormPrefix == null))
            {
                throw new PinPadException(PinPadErrorCode.Error,
                    "The VerifoneFormAgentXpiPinPadDisplay is not properly configured to execute a scrolling display.");
            }
            
            // Get the scroll form name
            const string captionPropertyName = "CAPTION";
            var scrollFormName = _deviceFormPrefix + "SCRLLDSPL";

            var batchRequest = new BatchRequest();

            // Get the current form
            var getLoadedFormRequest = new GetLoadedFormRequest();
            var getLoadedFormResponse =
                await _requestHandler.SendRequestAsync(getLoadedFormRequest).ConfigureAwait(false);

            // if the current form is not the scroll form, init that form first
            if (getLoadedFormResponse.Successful && (getLoadedFormResponse.FormName != scrollFormName))
            {
                batchRequest.Requests.Add(new InitFormRequest { FormName = scrollFormName });
            }

            // Create the batch request
            batchRequest.Requests.Add(new AddListBoxItemRequest
            {
                ControlId = 1,
                ItemIndex = ((scrollingData.Direction == ScrollingDirection.Up) && scrollingData.InsertIndex.HasValue)
                    ? scrollingData.InsertIndex.Value
                    : (int) scrollingData.Direction,
                ItemText = scrollingData.LineItem,
                KeepCopy = true
            });
            // Controls 3, 5 and 7 receive the subtotal, tax and total, each set as the string
            // property named CAPTION.
            batchRequest.Requests.Add(new SetPropValueRequest
            {
                ControlId = 3,
                PropName = captionPropertyName,
                PropType = VerifonePropertyType.String,
                PropValue = scrollingData.SubTotal
            });
            batchRequest.Requests.Add(new SetPropValueRequest
            {
                ControlId = 5,
                PropName = captionPropertyName,
                PropType = VerifonePropertyType.String,
                PropValue = scrollingData.Tax
            });
            batchRequest.Requests.Add(new SetPropValueRequest
            {
                ControlId = 7,
                PropName = captionPropertyName,
                PropType = VerifonePropertyType.String,
                PropValue = scrollingData.Total
            });
            batchRequest.Requests.Add(new ShowFormRequest());

            var batchResponse = await _requestHandler.SendRequestAsync(batchRequest).ConfigureAwait(false);

            // A failed batch throws PinPadException with the handler's error message; a successful
            // one returns nothing.
            if (!batchResponse.Successful)
            {
                throw new PinPadException(PinPadErrorCode.Error, batchResponse.ErrorMessage);
            }
        }

        /// <summary>
        /// Applies the same three checks as the form replies, this time to an XDTX reply.
        /// </summary>
        public void CheckTextResponse(string response, Guid requestGuid)
        {
            _packetValidator.ValidateResponseStringLength(response, XdtxCommand, XdtxCommand.Length);
            var responseFields = response.Split(PinPadTransport.Fs, StringSplitOptions.None);
            _packetValidator.ValidateResponseFieldsLength(responseFields, XdtxCommand, XdtxMinimumResponseFieldCount);
            if (responseFields[0] != XdtxCommand)
            {
                throw new PinPadException(PinPadErrorCode.Error, "VerifoneFA XDTX response type=" + responseFields[0]);
            }
            if (responseFields[1] != XdtxSuccess)
            {
                throw new PinPadException(PinPadErrorCode.Error, "VerifoneFA XDTX response returnValue=" + responseFields[1]);
            }
        }
    }
}
