namespace TriPos.PinPads.Ingenico.UPPDevice
{
	using System.Collections.Generic;
	using System.Threading.Tasks;

	using TriPos.PinPads.Display;

	/// <summary>Class containing the spec for the UPP device.</summary>
	public class IngenicoUppPinPadDisplay : IngenicoPinPadDisplay
	{
		#region Fields
		private readonly IngenicoUppFormEntry _formEntry;

		/// <summary>
		/// The variable that used by the form file. Different device types have different variables that
		/// resolve to correct output
		/// </summary>
		public const string Var11 = "VAR11";

		/// <summary>
		/// The variable that used by the form file. Different device types have different variables that
		/// resolve to correct output
		/// </summary>
		public const string Var10 = "VAR10";

		/// <summary>The default logo name</summary>
		public const string OfflineDefault = "offlineDefault";

		/// <summary>The form name</summary>
		public const string FormName = "OFFLINE.K3Z";

		/// <summary>The default logo name</summary>
		public const string DefaultLogo = "TRIPOS.PNG";
		#endregion

		/// <summary>Initializes a new instance of the <see cref="IngenicoUppPinPadDisplay" /> class.</summary>
		/// <param name="formEntry">The form entry.</param>
		public IngenicoUppPinPadDisplay(IngenicoUppFormEntry formEntry)
			: base(formEntry)
		{
			this._formEntry = formEntry;
		}

		#region Public Methods

		/// <summary>Displays the text.</summary>
		/// <param name="text">The text.</param>
		/// <param name="requestGuid">The request unique identifier.</param>
		/// <returns></returns>
		public override async Task DisplayTextAsync(string text, System.Guid requestGuid)
		{
			if (!string.IsNullOrWhiteSpace(text))
			{
			// Characters the device cannot show are replaced with spaces before the text is sent
			// to VAR10.
			List<UpdateTextItem> updateTextItems = new List<UpdateTextItem>
						{
							new UpdateTextItem
								{ Id = IngenicoUppPinPadDisplay.Var10, Text = this.SpacesForInvalidCharacters(text), Type = UpdateTextItem.ControlType.TextField },
						};

			// VAR11 and the logo are left as they are, so only the text field changes.
			string[] ignoredIds = { IngenicoUppPinPadDisplay.Var11, IngenicoUppPinPadDisplay.OfflineDefault };

			await this._formEntry.FormEntryAsync(
						IngenicoUppPinPadDisplay.FormName,
						null, null, null, false,
						updateTextItems: updateTextItems).ConfigureAwait(false);
			}
			else
			{
				// With blank text the form falls back to the idle layout: the default logo is
				// shown and VAR10 is cleared with a single space, not an empty string.
				var rbaIdleImage = new List<UpdateTextItem>
						{
							new UpdateTextItem
							{
								Id = IngenicoUppPinPadDisplay.OfflineDefault,
								Text = IngenicoUppPinPadDisplay.DefaultLogo,
								Type = UpdateTextItem.ControlType.Image
							}
						};

				var rbaIdlePrompt = new List<UpdateTextItem>
						{
							new UpdateTextItem
								{ Id = IngenicoUppPinPadDisplay.Var10, Text = " ", Type = UpdateTextItem.ControlType.TextField }
						};

				var clearIgnoreVariable11 = new[] { IngenicoUppPinPadDisplay.Var11 };
				var ignoreLogo = new[] { IngenicoUppPinPadDisplay.OfflineDefault };

				await this._formEntry.FormEntryAsync(
					IngenicoUppPinPadDisplay.FormName,
					rbaIdleImage,
					null, null, false,
					updateTextItems: rbaIdlePrompt).ConfigureAwait(false);
			}
		}
		#endregion
	}
}
