/*
 * Shows the Ingenico idle screen by filling a form through IFormEntry, trying three choices in
 * order: a custom image (cloud only), a configured text prompt, then the default logo. The choice
 * is driven by the PinPadIdleScreenConfig held in a field, which one overload replaces for good
 * and another swaps for a single call and then restores. Each attempt sends one form with a single
 * VAR1 control, holding either an image name or text.
 */
using System.Threading.Tasks;
using System;
using TriPos.PinPads.Ingenico;
using TriPos.Shared.Utilities;
using System.Collections.Generic;
using TriPos.PinPads.Common;
using TriPos.Shared.Configuration;
using System.Threading;

namespace TriPos.PinPads.Commands.Idle
{
    /// <summary>
    /// Ingenico pin pad idle.
    /// </summary>
    public class IngenicoPinPadIdle : IPinPadIdle
    {
        /// <summary>
        /// The form entry.
        /// </summary>
        protected readonly IFormEntry formEntry;

        /// <summary>
        /// Both forms are filled through the VAR1 control; the logo form takes an image name, the
        /// prompt form takes text.
        /// </summary>
        private const string IdleFormWithLogo = "IDLEL.K3Z";
        private const string IdleFormWithPrompt = "IDLEP.K3Z";

        protected const string DefaultLogo = "TRIPOS.PNG";
        private const string Var1 = "VAR1";

        /// <summary>
        /// May be null; every read goes through null-conditional access, so a missing config falls
        /// through to the default logo.
        /// </summary>
        protected PinPadIdleScreenConfig pinPadIdleSettings;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="formEntry">A formEntry.</param>
        public IngenicoPinPadIdle(IFormEntry formEntry, PinPadIdleScreenConfig pinPadIdleScreenConfig)
        {
            this.formEntry = formEntry;
            pinPadIdleSettings = pinPadIdleScreenConfig;
        }

        /// <summary>
        /// Displays the idle screen.
        /// </summary>
        public async Task GoIdleAsync(Guid requestGuid)
        {
            await GoIdleAsync(requestGuid, CancellationToken.None);
        }

        public async Task GoIdleAsync(Guid requestGuid, CancellationToken cancellationToken)
        {
            // Example: a config with Message "Welcome" and no image gives IsCustomIdleEnabled
            // false, so the image step is skipped and the prompt form shows "Welcome"; a null
            // config leaves both empty and the default logo is shown.
            var idleSettings = new PinPadIdleSettings
            {
                IdlePrompt = pinPadIdleSettings?.Message,
                IdleImage = pinPadIdleSettings?.Image,
                IdleImageExtension = null,
                IsCustomIdleEnabled = !string.IsNullOrWhiteSpace(pinPadIdleSettings?.Image)
            };

            var idleWithImage = await TryIdleImageAsync(idleSettings, cancellationToken);

            // The || short-circuits, so the prompt is not sent once an image has been shown.
            var idleWithMessage = idleWithImage || await TryIdleMessageAsync(idleSettings, cancellationToken);

            if (!idleWithMessage)
            {
                await TryDefaultIdle(cancellationToken: cancellationToken);
            }
        }

        /// <summary>
        /// Replaces the stored config permanently before idling, unlike the idleMessage overload,
        /// which restores it afterwards.
        /// </summary>
        public async Task GoIdleAsync(Guid requestGuid, PinPadIdleScreenConfig pinPadIdleSettings)
        {
            this.pinPadIdleSettings = pinPadIdleSettings;
            // Resolves to the single-argument overload, which goes on with CancellationToken.None.
            await GoIdleAsync(requestGuid);
        }

        protected virtual async Task TryDefaultIdle(CancellationToken cancellationToken)
        {
            var entryData = new List<UpdateTextItem>
            {
                new UpdateTextItem()
                {
                    Id = Var1,
                    Text = DefaultLogo,
                    Type = UpdateTextItem.ControlType.Image
                }
            };

            await formEntry.FormEntryAsync(IdleFormWithLogo, entryData, null, null, cancellationToken).ConfigureAwait(false);
        }

        protected virtual async Task<bool> TryIdleImageAsync(PinPadIdleSettings idlesettings, CancellationToken cancellationToken)
        {
            // Custom images are used only when running in the cloud; elsewhere this returns false
            // even with an image configured.
            if (EnvironmentUtility.IsCloud() && idlesettings.IsCustomIdleEnabled)
            {
                var entryData = new List<UpdateTextItem>
                {
                    new UpdateTextItem()
                    {
                        Id = Var1,
                        Text = idlesettings.IdleImage,
                        Type = UpdateTextItem.ControlType.Image
                    }
                };

                await formEntry.FormEntryAsync(IdleFormWithLogo, entryData, null, null, cancellationToken).ConfigureAwait(false);

                // True is returned once the form call completes; no device result is checked here.
                return true;
            }

            return false;
        }

        protected virtual async Task<bool> TryIdleMessageAsync(PinPadIdleSettings idlesettings, CancellationToken cancellationToken)
        {
            if (!string.IsNullOrWhiteSpace(idlesettings.IdlePrompt))
            {
                var entryData = new List<UpdateTextItem>
                {
                    new UpdateTextItem()
                    {
                        Id = Var1,
                        Text = idlesettings.IdlePrompt,
                        Type = UpdateTextItem.ControlType.TextField
                    }
                };

                await formEntry.FormEntryAsync(IdleFormWithPrompt, entryData, null, null, cancellationToken).ConfigureAwait(false);

                return true;
            }

            return false;

        }

        public async Task GoIdleAsync(Guid requestGuid, string idleMessage = null)
        {
            await GoIdleAsync(requestGuid, CancellationToken.None, idleMessage);
        }

        public async Task GoIdleAsync(Guid requestGuid, CancellationToken cancellationToken, string idleMessage = null)
        {
            var idleScreenConfig = pinPadIdleSettings;
            if (!string.IsNullOrWhiteSpace(idleMessage))
            {
                // The message goes on a copy for this call only, so the shared config (which may be
                // missing) and later idle calls keep their own message.
                pinPadIdleSettings = new PinPadIdleScreenConfig { Message = idleMessage, Image = idleScreenConfig?.Image };
            }

            try
            {
                // C# prefers the overload that needs no defaulted parameter, so this calls the
                // two-argument version rather than this method again.
                await GoIdleAsync(requestGuid, cancellationToken);
            }
            finally
            {
                // Restores the stored config even when idling throws or is cancelled.
                pinPadIdleSettings = idleScreenConfig;
            }
        }
    }
}
