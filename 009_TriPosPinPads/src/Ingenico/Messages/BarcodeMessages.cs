/*
 * Drives the barcode reader of an Ingenico pin pad through set (94) and get (95) requests on one
 * transport. Each configure or set method builds a message code plus an action code and goes
 * through SendSetMessage. That method writes one BarcodeRequestMessage and reads one
 * BarcodeResponseMessage expecting the same identifier and message code. The returned status, or a
 * thrown BarcodeResponseException, carries the device's answer. SetScanLights and SetAimerLights
 * first read the illumination with a get request, so they can change one light while keeping the
 * other. GetBarcodeDataAsync sends nothing and only waits for a 95.09 packet.
 */
using System;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using TriPos.PinPads.Extensions;
using TriPos.PinPads.Transport;
using TriPos.Shared.Common;

namespace TriPos.PinPads.Ingenico.Messages
{
    public class BarcodeMessages
    {
        #region Message Identifier Codes
        private const string SetMessageIdentifier = "94";
        private const string GetMessageIdentifier = "95";
        #endregion Message Identifier Codes

        #region Message Type Codes
        private const string DataReadMessageCode = "09";
        private const string IlluminationMessageCode = "12";
        private const string ImageMessageCode = "11";
        private const string LightingMessageCode = "13";
        private const string PowerMessageCode = "01";
        private const string ScanMessageCode = "02";
        private const string SymbologyMessageCode = "30";
        private const string TriggerMessageCode = "20";
        #endregion Message Type Codes

        #region Action Codes
        /// <summary>
        /// Pads a one-digit value to the two-character action code the set requests carry; for
        /// example, 3 becomes 03.
        /// </summary>
        private const string ActionCodePrefix = "0";
        private const string ResetMessageCode = "00";
        private const string ScanAndPowerMessageCode = "03";
        #endregion Action Codes

        #region Message Data Codes
        /// <summary>
        /// Offset of the two-digit symbology code at the start of a barcode payload.
        /// </summary>
        private int StartIndex = 0;
        #endregion Message Data Codes

        #region Properties
        private IPinPadTransport Transport { get; set; }
        /// <summary>
        /// Multiplier applied to the optional timeout in GetBarcodeDataAsync before it reaches the
        /// transport.
        /// </summary>
        private int TimeoutConstant = 1000;
        #endregion

        #region Constructor
        public BarcodeMessages(IPinPadTransport transport)
        {
            this.Transport = transport;
        }
        #endregion

        #region Public Methods

        public async Task<BarcodeResponseMessageStatusCode.StatusCode> ConfigureIllumination(bool scanLightsOn, bool aimerLightsOn, CancellationToken cancellationToken = default(CancellationToken))
        {
            // Scan light is bit 0 and aimer light is bit 1. Scan only gives 1, aimer only 2, both
            // 3 and neither 0, sent as action codes 01, 02, 03 or 00.
            // ConvertIlluminationActionCodeToBools reads the same encoding back.
            var byteValue = (scanLightsOn ? 1 : 0) + ((aimerLightsOn ? 1 : 0) * 2);
            var result = await this.SendSetMessage(IlluminationMessageCode, ActionCodePrefix + byteValue.ToString(), cancellationToken).ConfigureAwait(false);
            return result;
        }


        public async Task<BarcodeResponseMessageStatusCode.StatusCode> ConfigureImage(BarcodeImageMode imageMode, CancellationToken cancellationToken = default(CancellationToken))
        {
            // The enum value is appended after a single 0, so values 0 to 9 give action codes 00
            // to 09.
            var result = await this.SendSetMessage(ImageMessageCode, ActionCodePrefix + (int)imageMode, cancellationToken).ConfigureAwait(false);
            return result;
        }

        public async Task<BarcodeResponseMessageStatusCode.StatusCode> ConfigureLighting(BarcodeLightingMode lightingMode, CancellationToken cancellationToken = default(CancellationToken))
        {
            var result = await this.SendSetMessage(LightingMessageCode, ActionCodePrefix + (int)lightingMode, cancellationToken).ConfigureAwait(false);
            return result;
        }

        /// <summary>
        /// Joins the codes with commas and drops the trailing one, so A and B become A,B.
        /// symbologies must hold at least one entry: with none, Remove is called with start -1 and
        /// throws. Action code 01 is sent when enable is true, 00 otherwise.
        /// </summary>
        public async Task<BarcodeResponseMessageStatusCode.StatusCode> ConfigureSymbologiesAsync(bool enable, string[] symbologies, CancellationToken cancellationToken)
        {
            var payload = new StringBuilder();
            foreach (var symbology in symbologies)
            {
                payload.Append(symbology + ",");
            }
            payload.Remove(payload.Length - 1, 1);
            var result = await this.SendSetMessage(SymbologyMessageCode, enable ? PowerMessageCode : ResetMessageCode, cancellationToken, payload.ToString()).ConfigureAwait(false);

            return result;
        }

        public async Task<BarcodeResponseMessageStatusCode.StatusCode> EnableAllSymbologiesAsync(CancellationToken cancellationToken)
        {
            // Sends a single 00 entry as the symbology list with action 01, giving the packet
            // 94.300100.
            var result = await this.ConfigureSymbologiesAsync(true, new[] { ResetMessageCode }, cancellationToken).ConfigureAwait(false);
            return result;
        }

        public async Task<BarcodeRead> GetBarcodeDataAsync(CancellationToken cancellationToken, int? timeout = null)
        {
            // The result starts as Error with no symbology, so any early return reports a failure.
            var result = new BarcodeRead()
            {
                Result = BarcodeReadResult.Error,
                SymbologyCode = BarcodeSymbology.SymbologyCode.None
            };
            var barcodeResponseMessage = new BarcodeResponseMessage(this.Transport, GetMessageIdentifier, DataReadMessageCode);
            try
            {
                // A null timeout stays null after multiplication and falls back to
                // UserInputTimeout (60000). A timeout of 5 becomes 5000.
                await barcodeResponseMessage.Receive(cancellationToken, (timeout * this.TimeoutConstant) ?? BarcodeResponseMessage.UserInputTimeout).ConfigureAwait(false);
            }
            catch(BarcodeResponseException exception)
            {
                // Error statuses from Receive are mapped to a read result and returned. A
                // TimeoutException thrown when no packet arrives is not caught and reaches the
                // caller.
                result.Result = exception.StatusCode.ToBarcodeReadResult();
                return result;
            }
            const int symbologyCodeLength = 2;
            result.Result = barcodeResponseMessage.Result.ToBarcodeReadResult();
            if (result.Result == BarcodeReadResult.Success)
            {
                // A success payload starts with a two-digit decimal symbology code: 12ABC gives
                // symbology 12 and Data ABC. A payload shorter than two characters leaves the
                // symbology None and Data unset. Non-digit leading characters make Convert.ToInt16
                // throw FormatException.
                if (barcodeResponseMessage?.Payload.Length >= symbologyCodeLength)
                {
                    result.SymbologyCode = (BarcodeSymbology.SymbologyCode)Convert.ToInt16(barcodeResponseMessage.Payload.Substring(this.StartIndex, symbologyCodeLength));
                    result.Data = barcodeResponseMessage.Payload.Substring(symbologyCodeLength);
                }
            }
            return result;
        }

        public async Task<BarcodeResponseMessage> GetIllumination(CancellationToken cancellationToken)
        {
            // Sends 95.12 and returns the whole reply, whose ActionCode is the text after the
            // status character.
            var responseMessage = await this.SendGetMessage(IlluminationMessageCode, cancellationToken).ConfigureAwait(false);

            return responseMessage;
        }

        public async Task<BarcodeResponseMessageStatusCode.StatusCode> Reset(CancellationToken cancellationToken)
        {
            // Message code 00 with action 00, so the packet is 94.0000.
            var result = await this.SendSetMessage(ResetMessageCode, ResetMessageCode, cancellationToken).ConfigureAwait(false);
            return result;
        }

        public async Task<BarcodeResponseMessageStatusCode.StatusCode> SetScanLights(bool scanLightsOn, CancellationToken cancellationToken = default(CancellationToken))
        {
            // Reads the current illumination first so the aimer state is kept. The set request is
            // sent only when the scan state differs; otherwise NoError is returned with no second
            // exchange.
            var currentIllumination = await this.GetIllumination(cancellationToken).ConfigureAwait(false);
            this.ConvertIlluminationActionCodeToBools(currentIllumination.ActionCode, out var currentScanLightsOn, out var aimerLightsOn);

            if (currentScanLightsOn != scanLightsOn)
                return await this.ConfigureIllumination(scanLightsOn, aimerLightsOn, cancellationToken).ConfigureAwait(false);

            return BarcodeResponseMessageStatusCode.StatusCode.NoError;
        }

        public async Task<BarcodeResponseMessageStatusCode.StatusCode> SetAimerLights(bool aimerLightsOn, CancellationToken cancellationToken = default(CancellationToken))
        {
            // Mirrors SetScanLights: the scan state read back is kept, and only the aimer state
            // can change.
            var currentIllumination = await this.GetIllumination(cancellationToken).ConfigureAwait(false);
            this.ConvertIlluminationActionCodeToBools(currentIllumination.ActionCode, out var currentScanLightsOn, out var currentAimerLightsOn);

            if (currentAimerLightsOn != aimerLightsOn)
                return await this.ConfigureIllumination(currentScanLightsOn, aimerLightsOn, cancellationToken).ConfigureAwait(false);

            return BarcodeResponseMessageStatusCode.StatusCode.NoError;
        }

        protected void ConvertIlluminationActionCodeToBools(string actionCode, out bool scanLightsOn, out bool aimerLightsOn)
        {
            // Reads the encoding written by ConfigureIllumination, reusing the codes 01, 02 and 03
            // as values: 03 means both lights on, 02 only the aimer, 01 only the scan light. The
            // whole action code is compared, so 00 or any other text, including text with extra
            // characters, gives both false.
            aimerLightsOn = (actionCode == ScanMessageCode) || (actionCode == ScanAndPowerMessageCode);
            scanLightsOn = (actionCode == PowerMessageCode) || (actionCode == ScanAndPowerMessageCode);
        }

        public async Task<BarcodeResponseMessageStatusCode.StatusCode> SetPowerAsync(bool on, CancellationToken cancellationToken = default(CancellationToken))
        {
            // Power, trigger and scan requests share one pattern: their own message code, with
            // action 01 when the flag is true and 00 otherwise. The power request, for example, is
            // 94.0101 or 94.0100.
            var result = await this.SendSetMessage(PowerMessageCode, on ? PowerMessageCode : ResetMessageCode, cancellationToken).ConfigureAwait(false);

            return result;
        }

        public async Task<BarcodeResponseMessageStatusCode.StatusCode> SetTriggerAsync(bool enable, CancellationToken cancellationToken = default(CancellationToken))
        {
            var result = await this.SendSetMessage(TriggerMessageCode, enable ? PowerMessageCode : ResetMessageCode, cancellationToken).ConfigureAwait(false);

            return result;
        }

        public async Task<BarcodeResponseMessageStatusCode.StatusCode> SetScanAsync(bool start, CancellationToken cancellationToken = default(CancellationToken))
        {
            var result = await this.SendSetMessage(ScanMessageCode, start ? PowerMessageCode : ResetMessageCode, cancellationToken).ConfigureAwait(false);

            return result;
        }

        #endregion Public Methods

        #region Private Methods

        /// <summary>
        /// Write comes before read on the same transport. The reply must start with 94 and the same
        /// message code, or Receive throws BarcodeResponseException with InvalidResponse. Error
        /// statuses and a missing packet also surface as exceptions, so a returned value is NoError
        /// or one of the two barcode-data statuses.
        /// </summary>
        public async Task<BarcodeResponseMessageStatusCode.StatusCode> SendSetMessage(string messageCode, string actionCode, CancellationToken cancellationToken, string payLoad = null)
        {
            var requestMessage = new BarcodeRequestMessage(this.Transport, SetMessageIdentifier, messageCode, actionCode, payLoad);
            await requestMessage.Send(cancellationToken).ConfigureAwait(false);

            var responseMessage = new BarcodeResponseMessage(this.Transport, SetMessageIdentifier, messageCode);
            var result = await responseMessage.Receive(cancellationToken).ConfigureAwait(false);
            return result;
        }

        public async Task<BarcodeResponseMessage> SendGetMessage(string messageCode, CancellationToken cancellationToken)
        {
            // Get requests carry no action code or payload, so the packet is 95. plus the message
            // code. The reply is returned whole rather than as a status.
            var requestMessage = new BarcodeRequestMessage(this.Transport, GetMessageIdentifier, messageCode);
            await requestMessage.Send(cancellationToken).ConfigureAwait(false);

            var responseMessage = new BarcodeResponseMessage(this.Transport, GetMessageIdentifier, messageCode);
            await responseMessage.Receive(cancellationToken).ConfigureAwait(false);

            return responseMessage;
        }
        #endregion Private Methods
    }
}
