/*
 * Drives the UPP idle screen by filling the OFFLINE.K3Z form through form entry calls. Each
 * override sets a different form slot: the OfflineDefault image slot for the default logo, the
 * Var11 image slot for a custom idle image, or the Var10 text slot for an idle prompt. The other
 * slot ids are passed in arrays after the cancellation token. The default and custom image paths
 * also write a single space into Var10, blanking any earlier prompt text.
 */
namespace TriPos.PinPads.Ingenico.UPPDevice
{
	using System.Collections.Generic;
	using System.Threading;
	using System.Threading.Tasks;

	using TriPos.PinPads.Commands.Idle;
	using TriPos.Shared.Configuration;

	/// <summary>UPP implementation of <see cref="IPinPadIdle" /></summary>
	public class IngenicoUppPinPadIdle : IngenicoPinPadIdle
	{
		#region Fields
		/// <summary>
		/// Kept with its UPP type so TryDefaultIdle can call it; the image and message paths use
		/// the inherited formEntry instead.
		/// </summary>
		private IngenicoUppFormEntry uppFormEntry;
		#endregion

		/// <summary>Initializes a new instance of the <see cref="IngenicoUppPinPadIdle"/> class.</summary>
		/// <param name="uppFormEntry">The UPP form entry.</param>
		/// <param name="uppIdleSettings">The UPP idle settings.</param>
		public IngenicoUppPinPadIdle(IngenicoUppFormEntry uppFormEntry, PinPadIdleScreenConfig uppIdleSettings)
		: base(uppFormEntry, uppIdleSettings)
		{
			this.uppFormEntry = uppFormEntry;
		}

		#region Methods
		/// <inheritdoc />
		protected override async Task TryDefaultIdle(CancellationToken cancellationToken)
		{
			// The default logo goes into the OfflineDefault image control, not the Var11 control
			// that custom images use.
			var rbaIdleImage = new List<UpdateTextItem>
						  {
							  new UpdateTextItem
							  {
								  Id = IngenicoUppPinPadDisplay.OfflineDefault,
								  Text = DefaultLogo,
								  Type = UpdateTextItem.ControlType.Image
							  }
						  };

			var rbaIdlePrompt = new List<UpdateTextItem>
						{
							new UpdateTextItem
								{ Id = IngenicoUppPinPadDisplay.Var10, Text = " ", Type = UpdateTextItem.ControlType.TextField }
						};

			// Passed positionally after the cancellation token: Var11 in the first id array,
			// OfflineDefault in the second.
			var clearIgnoreVariable11 = new[] { IngenicoUppPinPadDisplay.Var11 };
			var ignoreLogo = new[] { IngenicoUppPinPadDisplay.OfflineDefault };

			await this.uppFormEntry.FormEntryAsync(
				IngenicoUppPinPadDisplay.FormName,
				rbaIdleImage,
				null,
				null,
				false,
				rbaIdlePrompt,
				cancellationToken,
				clearIgnoreVariable11,
				ignoreLogo).ConfigureAwait(false);
		}

		/// <inheritdoc />
		protected override async Task<bool> TryIdleImageAsync(PinPadIdleSettings idlesettings, CancellationToken cancellationToken)
		{
			// When custom idle is off, nothing is sent to the device and false is returned.
			if (idlesettings.IsCustomIdleEnabled)
			{
				var updateTextItems = new List<UpdateTextItem>
						{
							new UpdateTextItem
							{
								Id = IngenicoUppPinPadDisplay.Var11,
								Text = idlesettings.IdleImage,
								Type = UpdateTextItem.ControlType.Image
							}
						};

				var rbaIdlePrompt = new List<UpdateTextItem>
						{
							new UpdateTextItem
							{
								Id = IngenicoUppPinPadDisplay.Var10,
								Text = " ",
								Type = UpdateTextItem.ControlType.TextField
							}
						};

				// Here the order is reversed from TryDefaultIdle: OfflineDefault goes in the first
				// id array and Var11 in the second.
				var includedId = new[] { IngenicoUppPinPadDisplay.OfflineDefault };
				var clearIgnoreVariable11 = new[] { IngenicoUppPinPadDisplay.Var11 };

				await this.formEntry.FormEntryAsync(
					IngenicoUppPinPadDisplay.FormName,
					updateTextItems,
					null,
					null,
					false,
					rbaIdlePrompt,
					cancellationToken,
					includedId,
					clearIgnoreVariable11).ConfigureAwait(false);

				return true;
			}

			return false;
		}

		/// <inheritdoc />
		protected override async Task<bool> TryIdleMessageAsync(PinPadIdleSettings idlesettings, CancellationToken cancellationToken)
		{
			// A null, empty or whitespace-only prompt sends nothing and returns false.
			if (!string.IsNullOrWhiteSpace(idlesettings.IdlePrompt))
			{
				var updateTextItems = new List<UpdateTextItem>
						{
							new UpdateTextItem
							{
								Id = IngenicoUppPinPadDisplay.Var10,
								Text = idlesettings.IdlePrompt,
								Type = UpdateTextItem.ControlType.TextField
							}
						};

				// Both image slot ids go in the first id array; the second array is passed as
				// null.
				var ignoredIds = new[] { IngenicoUppPinPadDisplay.Var11, IngenicoUppPinPadDisplay.OfflineDefault };

				await this.formEntry.FormEntryAsync(
					IngenicoUppPinPadDisplay.FormName,
					null,
					null,
					null,
					false,
					updateTextItems,
					cancellationToken,
					ignoredIds,
					null).ConfigureAwait(false);
				return true;
			}

			return false;
		}
		#endregion
	}
}
