/*
 * Puts a VeriFone FormAgent XPI device into its idle screen by first resetting terminal state,
 * then sending a batch that initialises and shows a form and draws on it. The stored
 * PinPadIdleSettings decide the content: a full-screen image when custom idle is enabled,
 * otherwise a wrapped text prompt, otherwise the bare welcome form. The image and text attempts
 * report failure by returning false, which moves on to the next choice; only the final default
 * attempt throws on a failed batch.
 */
using System;
using System.Threading.Tasks;
using TriPos.PinPads.Common;
using TriPos.PinPads.Exceptions;
using TriPos.PinPads.VeriFone;
using TriPos.PinPads.VeriFone.Requests.FormAgent;
using TriPos.PinPads.VeriFone.Requests.Xpi;
using TriPos.PinPads.VeriFone.Responses.FormAgent;
using TriPos.Shared.Utilities;
using System.Threading;

namespace TriPos.PinPads.Commands.Idle
{
    /// <summary>
    /// Base class for devices using FormAgent for the Idle screen.
    /// </summary>
    /// <seealso cref="TriPos.PinPads.Commands.Idle.IPinPadIdle" />
    public class VeriFoneFormAgentXpiPinPadIdle : IPinPadIdle
    {
        #region Constants.
        /// <summary>
        /// Text placement for the idle prompt: left edge, 40 units down, wrap column 1000, font
        /// size 22; images instead start at the top.
        /// </summary>
        private const int XdtxXPosition = 0;
        private const int XdtxYPosition = 40;
        private const int XdtxXWrap = 1000;
        private const int XdtxFontSize = 22;
        #endregion

        #region Protected Constants.
        protected const int NonUserInputTimeout = 10000;
        #endregion

        #region Variables
        private readonly IRequestHandler requestHandler;
        /// <summary>
        /// Index into veriFoneHelper.ScreenSizes, giving the width and height used for the
        /// full-screen idle image.
        /// </summary>
        private MxType type;
        /// <summary>
        /// Prefixed onto MSG or WELC to name the device form to load.
        /// </summary>
        private string deviceFormPrefix;
        private readonly VeriFoneHelper veriFoneHelper;
        protected PinPadIdleSettings pinPadIdleSettings;
        #endregion

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="requestHandler"></param>
        /// <param name="type"></param>
        /// <param name="veriFoneHelper"></param>
        /// <param name="deviceFormPrefix"></param>
        /// <param name="idleSettings"></param>
        public VeriFoneFormAgentXpiPinPadIdle(IRequestHandler requestHandler, MxType type, VeriFoneHelper veriFoneHelper, string deviceFormPrefix, PinPadIdleSettings idleSettings)
        {
            this.requestHandler = requestHandler;
            this.type = type;
            this.veriFoneHelper = veriFoneHelper;
            this.deviceFormPrefix = deviceFormPrefix;
            this.pinPadIdleSettings = idleSettings;
        }

        /// <summary>
        /// Sends the device to idle.
        /// </summary>
        /// <param name="requestGuid">The request unique identifier.</param>
        /// <param name="idleMessage">Prompt</param>
        public async Task GoIdleAsync(Guid requestGuid, string idleMessage = null)
        {
            await GoIdleAsync(requestGuid, CancellationToken.None, idleMessage);
        }

        public async Task GoIdleAsync(Guid requestGuid, CancellationToken cancellationToken, string idleMessage = null)
        {
            // The reset is sent and awaited before any idle form is drawn.
            await requestHandler.SendRequestAsync(new ResetTerminalStateRequest(), cancellationToken);

            if (EnvironmentUtility.IsCloud())
            {
                // Fixed 500 ms pause in the cloud before drawing; it does not observe the
                // cancellation token.
                await Task.Delay(500);
            }
            await DisplayIdleMessageAsync(requestGuid, cancellationToken);
        }

        private BatchRequest BuildCommonRequest(PinPadIdleSettings idlesettings)
        {
            // The form is chosen from the instance's stored settings: MSG when a prompt or custom
            // image is set, else WELC; for example a prefix P gives PMSG or PWELC.
            var showMsg = !string.IsNullOrWhiteSpace(pinPadIdleSettings.IdlePrompt) || pinPadIdleSettings.IsCustomIdleEnabled;

            var formName = deviceFormPrefix + (showMsg ? "MSG" : "WELC");
            var initFormRequest = new InitFormRequest
            {
                FormName = formName
            };

            var showFormRequest = new ShowFormRequest();

            var batchRequest = new BatchRequest();
            batchRequest.Requests.Add(initFormRequest);
            // Init precedes show, and callers append their draw request after both.
            batchRequest.Requests.Add(showFormRequest);
            return batchRequest;
        }

        private async Task<bool> TryIdleImageAsync(PinPadIdleSettings idlesettings, CancellationToken cancellationToken)
        {
            if (pinPadIdleSettings.IsCustomIdleEnabled)
            {
                var batchRequest = BuildCommonRequest(idlesettings);

                var scrnSize = veriFoneHelper.ScreenSizes[(int)type];
                // The image covers the whole screen from the top-left corner, sized from the
                // device type.
                var displayImageRequest = new DisplayImageAtRequest
                {
                    X = XdtxXPosition,
                    Y = 0,
                    Width = scrnSize.Width,
                    Height = scrnSize.Height,
                    ImageFileName = pinPadIdleSettings.IdleImage
                };
                batchRequest.Requests.Add(displayImageRequest);
                var response = await requestHandler.SendRequestAsync<BatchResponse>(batchRequest, cancellationToken);
                // A failed batch returns false rather than throwing, so the text prompt is tried
                // next.
                return response.Successful;
            }

            return false;
        }

        private async Task<bool> TryIdleMessageAsync(PinPadIdleSettings idlesettings, CancellationToken cancellationToken)
        {
            if (!string.IsNullOrWhiteSpace(pinPadIdleSettings.IdlePrompt))
            {
                var batchRequest = BuildCommonRequest(idlesettings);

                var scrnSize = veriFoneHelper.ScreenSizes[(int)type];
                var displayTextRequest = new DisplayTextRequest
                {
                    Text = pinPadIdleSettings.IdlePrompt,
                    X = XdtxXPosition,
                    Y = XdtxYPosition,
                    WrapColumn = XdtxXWrap,
                    WrapRow = 400,
                    FontSize = XdtxFontSize
                };

                batchRequest.Requests.Add(displayTextRequest);
                var response = await requestHandler.SendRequestAsync<BatchResponse>(batchRequest, cancellationToken);
                // Returns the batch result; false leads on to the default welcome form.
                return response.Successful;
            }

            return false;
        }

        private async Task TryDefaultIdle(CancellationToken cancellationToken)
        {
            // Sends only the init and show requests, drawing nothing else on the form.
            var batchRequest = BuildCommonRequest(PinPadIdleSettings.Default);

            var response = await requestHandler.SendRequestAsync<BatchResponse>(batchRequest, cancellationToken);
            if (!response.Successful)
            {
                // Unlike the image and text attempts, a failed default batch throws with the
                // device's error message.
                throw new PinPadException(PinPadErrorCode.Error, response.ErrorMessage);
            }
        }

        private async Task DisplayIdleMessageAsync(Guid requestGuid, CancellationToken cancellationToken)
        {
            var idleWithImage = await TryIdleImageAsync(pinPadIdleSettings, cancellationToken);

            // Short-circuits: text is tried only when no image batch succeeded.
            var idleWithMessage = idleWithImage || await TryIdleMessageAsync(pinPadIdleSettings, cancellationToken);

            if (!idleWithMessage)
            {
                await TryDefaultIdle(cancellationToken: cancellationToken);
            }
        }
    }
}
