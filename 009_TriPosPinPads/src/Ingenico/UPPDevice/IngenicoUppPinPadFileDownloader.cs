namespace TriPos.PinPads.Ingenico.UPPDevice
{
	using System.Threading.Tasks;

	using TriPos.PinPads.Commands;
	using TriPos.PinPads.Commands.Reboot;
	using TriPos.PinPads.Configuration;
	using TriPos.PinPads.Transport;
	using TriPos.Shared.Logging;

	/// <inheritdoc />
	public class IngenicoUppPinPadFileDownloader : IngenicoPinPadFileDownloader
	{
		/// <summary>
		/// The fileWriteBlockMaxSize constant, as specified by technical documentation.
		/// </summary>
		private const int FileWriteBlockMaxSize = 8000;

		/// <summary>
		///   Initializes a new instance of the <see cref="IngenicoUppPinPadFileDownloader" /> class.
		/// </summary>
		/// <param name="transport">
		///   The open transport with the PIN pad.
		/// </param>
		/// <param name="pinPadConfiguration">The pin pad configuration</param>
		/// <param name="pinPadReboot">The PIN pad reboot.</param>
		/// <param name="formEntry">The form entry.</param>
		public IngenicoUppPinPadFileDownloader(
			IPinPadTransport transport,
			IPinPadConfiguration pinPadConfiguration,
			IPinPadReboot pinPadReboot,
			IFormEntry formEntry = null)
			: base(transport, pinPadConfiguration, pinPadReboot, formEntry)
		{
		}

		/// <summary>
		/// Get the actual file write block size.
		/// </summary>
		/// <returns> The file write block size. </returns>
		public override int GetFileWriteBlockSize()
		{
			// Every write uses a block of at most 8000 bytes.
			return FileWriteBlockMaxSize;
		}

		/// <summary>
		/// Will reboot the device once a file requires it.
		/// </summary>
		/// <param name="fileName">The file being downloaded to PIN pad.</param>
		/// <returns>
		/// A task.
		/// </returns>
		protected override async Task RebootRequired(string fileName)
		{
			// The comparison ignores case, so "tags.xml" also triggers a reboot; no other file
			// name does.
			if (fileName.ToUpper() == "TAGS.XML")
			{
				Log.Info("IngenicoRBA or IngenicoUPP will be rebooted because of TAGS.XML file");
				Log.Trace("IngenicoRBA or IngenicoUPP waiting for restart...");

				// Reboot the pinpad
				await this.RebootAsync(false).ConfigureAwait(false);
			}
		}
	}
}
