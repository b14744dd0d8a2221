using System;

using TriPos.PinPads.Commands.Reset;
using TriPos.PinPads.Common;
using TriPos.PinPads.Transport;

namespace TriPos.PinPads.PaymentDevices.Verifone
{
	/// <summary>
	/// XPI Subdevice Factory
	/// </summary>
	public class XpiSubdeviceFactory
	{
		/// <summary>
		/// Every subdevice shares this transport and request GUID, so all of them talk over the
		/// same connection and log under the same request.
		/// </summary>
		protected readonly PaymentDevice parentDevice;
		protected readonly IPinPadTransport transport;
		protected readonly IPacketValidator packetValidator;
		protected readonly IPinPadReset reset;
		protected readonly Guid requestGuid;
		public XpiSubdeviceFactory(PaymentDevice parentDevice, IPinPadTransport transport, IPacketValidator packetValidator, IPinPadReset reset, Guid requestGuid)
		{
			this.parentDevice = parentDevice;
			this.transport = transport;
			this.packetValidator = packetValidator;
			this.reset = reset;
			this.requestGuid = requestGuid;
		}
		/// <summary>
		/// Create Card Reader
		/// </summary>
		/// <returns></returns>
		public ICardReader CreateCardReader()
		{
			// Each card reader gets its own new extractor from the overridable factory method.
			return new XpiCardReader(parentDevice, CreateEncryptedCardDataExtractor(), transport, packetValidator, requestGuid);
		}
		/// <summary>
		/// Create Chip Reader
		/// </summary>
		/// <param name="packetValidator"></param>
		/// <returns></returns>
		public IChipReader CreateChipReader(IPacketValidator packetValidator)
		{
			// This uses the validator passed in, not the stored one, and it hides the field of the
			// same name.
			return new XpiChipReader(CreateEncryptedCardDataExtractor(), transport, reset, packetValidator, requestGuid);
		}
		/// <summary>
		/// Create Display
		/// </summary>
		/// <returns></returns>
		public IDisplay CreateDisplay()
		{
			// The display only gets the transport, with no validator or request GUID.
			return new XpiDisplay(transport);
		}
		/// <summary>
		/// Create Data Entry
		/// </summary>
		/// <returns></returns>
		public IDataEntry CreateDataEntry()
		{
			return new XpiDataEntry(transport, packetValidator, requestGuid);
		}
		/// <summary>
		/// Create Choice Input
		/// </summary>
		/// <returns></returns>
		public IChoiceInput CreateChoiceInput()
		{
			return new XpiChoiceInput(transport, requestGuid);
		}
		/// <summary>
		/// Create Encrypted Card Data Extractor
		/// </summary>
		/// <returns></returns>
		public virtual IEncryptedCardDataExtractor CreateEncryptedCardDataExtractor()
		{
			return new XpiEncryptedCardDataExtractor(transport, requestGuid);
		}
	}
}
