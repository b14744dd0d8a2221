namespace TriPos.PinPads.Ingenico.UPPDevice
{
	using TriPos.PinPads.Commands;

	/// <summary>Class for IngenicoUpp PIN Pad Choice Input</summary>
	public class IngenicoUppPinPadChoiceInput : IngenicoRbaPinPadChoiceInput
	{
		/// <summary>Initializes a new instance of the <see cref="IngenicoUppPinPadChoiceInput" /> class.</summary>
		/// <param name="ingenicoFormEntry">The ingenico form entry.</param>
		/// <param name="ingenicoPinPadDisplay">The ingenico PIN pad display.</param>
		public IngenicoUppPinPadChoiceInput(
		    IngenicoUppFormEntry ingenicoFormEntry,
		    IngenicoUppPinPadDisplay ingenicoPinPadDisplay)
			: base(ingenicoFormEntry, ingenicoPinPadDisplay)
		{
		}
	}
}
