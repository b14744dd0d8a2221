/*
 * Holds the dependencies, timeouts and protocol constants shared by every part of
 * VerifoneXpiPinPadEmvConfig. The constructor stores the transport used for raw D-command packets,
 * the display for progress messages, the packet validator for reply length checks and the request
 * handler for typed requests. Each D command has a command string, a "00" success status and a
 * minimum reply length of 5. That length covers the three-character echoed command plus the
 * two-character status read after it. The size constants give the fixed widths of padded fields.
 */
namespace TriPos.PinPads.Configuration
{
    using Common;
    using Display;
    using Transport;
    
    public partial class VerifoneXpiPinPadEmvConfig : IPinPadEmvConfig
    {
        /// <summary>
        /// Used by WriteReadPacketWithChecksAsync to check reply lengths.
        /// </summary>
        protected readonly IPacketValidator PacketValidator;
        /// <summary>
        /// Sends the typed requests: optional flags and configuration variables.
        /// </summary>
        protected IRequestHandler requestHandler;

        /// <summary>
        /// Configuration variable written by ConfigureRemoveCardTimeoutAsync with a value in whole
        /// seconds.
        /// </summary>
        private const string FormAgentXpiRemoveCardTimer = "i02timer";

        /// <summary>
        /// Read timeout for commands that need no cardholder action; most D commands here use it.
        /// </summary>
        protected const int NonUserInputTimeout = 10000;

        /// <summary>
        /// Longer read timeout, used for D18 and the optional-flags request.
        /// </summary>
        protected const int UserInputTimeout = 60000;

        protected const int UserInputWithFixedSixtySecondTimeout = 75000;

        /// <summary>
        /// Default for MsDelayBetweenInitializationCommands, which Task.Delay takes as 5
        /// milliseconds.
        /// </summary>
        private const int MSDelayBetweenInitCommands = 5;

        private const string D12Command = "D12";

        private const string D12Success = "00";

        /// <summary>
        /// Reply status that ClearCaPublicKeyFilesAsync accepts alongside "00".
        /// </summary>
        private const string D12ErrorReadingFile = "05";

        /// <summary>
        /// Must be at least the command length plus the status length, or the status Substring in
        /// the caller would run past the end.
        /// </summary>
        private const int D12MinimumResponseLength = 5;

        private const string D16Command = "D16";

        private const string D16Success = "00";

        private const int D16MinimumResponseLength = 5;

        /// <summary>
        /// Table codes appended to D16 in CreateEmvTablesAsync, one per EmvTableType member.
        /// </summary>
        private const string D16EstTable = "01";

        private const string D16MvtTable = "02";

        private const string D16EestTable = "03";

        private const string D16EmvtTable = "04";

        private const string D13Command = "D13";

        private const string D13Success = "00";

        private const int D13MinimumResponseLength = 5;

        /// <summary>
        /// D13 always sends this many AID slots per RID, padding with blank slots.
        /// </summary>
        private const int D13MaximumNumberOfAids = 10;

        private const int D13AidLength = 32;

        private const int D13AvnLength = 6;

        private const int D13NameLength = 16;

        private const string D11Command = "D11";

        private const string D11Success = "00";

        private const int D11MinimumResponseLength = 5;

        private const string D15Command = "D15";

        private const string D15Success = "00";

        private const int D15MinimumResponseLength = 5;

        /// <summary>
        /// Width of the length slot reserved after each command name and filled in last.
        /// </summary>
        private const int DxxLengthCount = 2;

        private const int CxxLengthCount = 2;

        private const string D14Command = "D14";

        private const string D14Success = "00";

        private const int D14MinimumResponseLength = 5;

        /// <summary>
        /// Padded text widths for D14 fields, each of which is followed by one extra zero byte in
        /// the packet.
        /// </summary>
        private const int D14EmvTacSize = 11;

        private const int D14EmvMaxTdolSize = 65;

        private const int D14EmvMaxDdolSize = 65;

        private const int D14EmvCountryCodeSize = 5;

        private const int D14EmvCurrencyCodeSize = 5;

        private const int D14EmvTermCapabilitiesSize = 7;

        private const int D14EmvAddTermCapabilitiesSize = 11;

        private const int D14EmvTermTypeSize = 3;

        private const int D14EmvMerchCatCodeSize = 5;

        private const int D14EmvTermCatCodeSize = 3;

        private const int D14EmvTermIdSize = 8;

        private const int D14EmvMerchIdSize = 15;

        private const int D14EmvAcquIdSize = 13;

        private const int D14EmvCapkIndSize = 2;

        private const int D14FlagSize = 1;

        private const int D14TimeoutSize = 3;

        private const int D14PinFormatSize = 1;

        private const int D14SecScriptNumSize = 1;

        private const int D14PinMacroNumSize = 2;

        private const string D19Command = "D19";

        private const string D19Success = "00";

        private const int D19MinimumResponseLength = 5;

        /// <summary>
        /// Also used for the D21 default UDOL and the blank D22 field.
        /// </summary>
        private const int D19GroupNameSize = 20;

        /// <summary>
        /// Width of the amount fields in D19, D21 and D23.
        /// </summary>
        private const int D19AmountSize = 12;

        private const int D19EmvTacSize = 10;

        private const int D19TtqSize = 8;

        private const int D19EmvTermCapabilitiesSize = 6;

        private const int D19EmvAddTermCapabilitiesSize = 10;

        private const int D19EmvCountryCodeSize = 3;

        private const int D19EmvCurrencyCodeSize = 3;

        private const string D17Command = "D17";

        private const string D17Success = "00";

        private const int D17MinimumResponseLength = 5;

        private const int D17SupportedAidSize = 32;

        private const string D21Command = "D21";

        private const string D21Success = "00";

        private const int D21MinimumResponseLength = 5;

        private const string D22Command = "D22";

        private const string D22Success = "00";

        private const int D22MinimumResponseLength = 5;

        private const string D23Command = "D23";

        private const string D23Success = "00";

        private const int D23MinimumResponseLength = 5;

        protected IPinPadTransport Transport { get; set; }
        public IPinPadDisplay Display { get; set; }
        public bool RebootDevice { get; set; }

        /// <summary>
        /// Pause between consecutive pin pad commands. It is protected and settable, so a subclass
        /// can change the pacing.
        /// </summary>
        protected int MsDelayBetweenInitializationCommands { get; set; } = MSDelayBetweenInitCommands;

        public VerifoneXpiPinPadEmvConfig(
            IPinPadTransport transport,
            IPinPadDisplay display,
            IPacketValidator packetValidator,
            IRequestHandler requestHandler)
        {
            // The four dependencies are stored as given and used by every command in the class.
            this.PacketValidator = packetValidator;
            this.Transport = transport;
            this.Display = display;
            this.requestHandler = requestHandler;
        }
    }
}
