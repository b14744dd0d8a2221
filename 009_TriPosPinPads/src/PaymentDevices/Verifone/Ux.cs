namespace TriPos.PinPads.PaymentDevices.Verifone
{
    using System;
    using System.Threading.Tasks;
    using BeginningEvents;
    using Common;
    using Shared.Common;
    using Transport;
    using Commands.Reboot;
    using Commands.Reset;
    using Exceptions;

    /// <summary>
    /// Verifone UX 300
    /// </summary>
    public class Ux : PaymentDevice,
        ICardReaderCapable,
        IChipReaderCapable,
        IDisplayCapable,
        IContactlessChipReaderCapable,
        IContactlessMSDReaderCapable,
        IDataEntryCapable,
        IChoiceInputCapable
    {
        /// <summary>
        /// The user input with fixed sixty second timeout for more verbose user display
        /// </summary>
        protected const int UserInputWithFixedSixtySecondTimeout = 1000 * 75;

        /// <summary>
        /// The user input with fixed sixty second user input timeout
        /// </summary>
        protected const int UserInputTimeout = 1000 * 60;

        /// <summary>
        /// Gets the type of the pin pad.
        /// </summary>
        /// <value>
        /// The type of the pin pad.
        /// </value>
        public override PinPadType Type => PinPadType.Verifone;

        /// <summary>
        /// Gets or sets the display.
        /// </summary>
        /// <value>
        /// The display.
        /// </value>
        public IDisplay Display { get; set; }

        /// <summary>
        /// Gets or sets the card reader.
        /// </summary>
        /// <value>
        /// The card reader.
        /// </value>
        public ICardReader CardReader { get; set; }

        /// <summary>
        /// Gets or sets the chip reader.
        /// </summary>
        /// <value>
        /// The chip reader.
        /// </value>
        public IChipReader ChipReader { get; set; }

        /// <summary>
        /// Gets or sets the data entry.
        /// </summary>
        /// <value>
        /// The data entry.
        /// </value>
        public IDataEntry DataEntry { get; set; }

        /// <summary>
        /// Gets or sets the contactless chip reader.
        /// </summary>
        /// <value>
        /// The contactless chip reader.
        /// </value>
        public IContactlessChipReader ContactlessChipReader { get; set; }

        /// <summary>
        /// Gets or sets the contactless MSD reader.
        /// </summary>
        /// <value>
        /// The contactless MSD reader.
        /// </value>
        public IContactlessMSDReader ContactlessMSDReader { get; set; }

        /// <summary>
        /// Gets or sets the choice input.
        /// </summary>
        /// <value>
        /// The choice input.
        /// </value>
        public IChoiceInput ChoiceInput { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="Ux"/> class.
        /// </summary>
        /// <param name="transport">The transport.</param>
        public Ux(IPinPadTransport transport) :
            base(transport)
        {
            // Construction order matters. Each collaborator is passed to the ones created after
            // it, and the factory needs Reset, PacketValidator and RequestGuid to be ready.
            RequestHandler = new RequestHandler(transport);
            
            // Display is still null here, because it is created by the factory further down.
            // Reboot and Reset therefore receive a null display.
            Reboot = new VerifoneCXpiPinPadReboot(transport, Display);
            Reset = new VerifoneCXpiPinPadReset(transport, Display, Reboot);
            PacketValidator = new PacketValidator();

            var factory = new CXpiSubdeviceFactory(this, transport, PacketValidator, Reset, RequestGuid);
            Display = factory.CreateDisplay();
            // Configuration gets the real display, since it is built after the factory creates it.
            Configuration = new CXpiConfiguration(transport, PacketValidator, RequestHandler, Reset, Display, Reboot);
            Connection = new XpiConnection(transport, PacketValidator, RequestHandler);
            CardReader = factory.CreateCardReader();
            ChipReader = factory.CreateChipReader(PacketValidator);
            DataEntry = factory.CreateDataEntry();
            // No contactless readers are assigned, so ContactlessChipReader and
            // ContactlessMSDReader stay null despite the interfaces this class implements.
            ChoiceInput = factory.CreateChoiceInput();

            // Subscribes to connection events last, so handlers never see a partly built device.
            Initialize();
        }

        /// <summary>
        /// Gets the serial number.
        /// </summary>
        /// <returns>Device serial number.</returns>
        public override string GetSerialNumber()
        {
            // Returns null rather than throwing when Configuration has been replaced by a
            // different type.
            CXpiConfiguration config = Configuration as CXpiConfiguration;
            if (config == null)
            {
                return null;
            }

            return config.GetSerialNumber();
        }

        /// <summary>
        /// Initializes this instance.
        /// </summary>
        protected void Initialize()
        {
            if (Transport != null)
            {
                Transport.PinPadConnected += TransportOnPinPadConnected;
                Transport.PinPadDisconnected += TransportOnPinPadDisconnected;
            }
        }

        private void TransportOnPinPadDisconnected(object sender, EventArgs eventArgs)
        {
            PinPadDisconnectedEventArgs disconnected = new PinPadDisconnectedEventArgs();
            OnPinPadDisconnected(disconnected);
        }

        /// <summary>
        /// Called when [pin pad connected].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="eventArgs">The <see cref="EventArgs"/> instance containing the event data.</param>
        protected virtual void TransportOnPinPadConnected(object sender, EventArgs eventArgs)
        {
            // Reads identity, sets encryption, and resets the device synchronously on the
            // transport's event thread. If this throws, the connected event is never raised.
            Configuration.SetConfigData(RequestGuid);

            OnPinPadConnected(null);
        }

        protected override Task<bool> CheckConnectionAsync()
        {
            return Connection.CheckConnectionAsync(RequestGuid);
        }

        public override async Task ConfigureAsync(ConfigurationEvent configurationBeginningEventArgs)
        {
            // Card reader flags are set before the base configuration runs, so the settings are
            // already in place during base configuration and the reboot-time step.
            CardReader.IsEmvEnabled = configurationBeginningEventArgs.EmvEnabled;
            CardReader.IsKeyedEntryEnabled = configurationBeginningEventArgs.IsKeyedEntryAllowed;
            CardReader.WaitForCardToBeRemoved = configurationBeginningEventArgs.WaitForCardToBeRemoved;
            await base.ConfigureAsync(configurationBeginningEventArgs);
        }
    }
}
