/*
 * Reads one barcode reply packet and splits it by position after the expected identifier and type
 * prefix. Receive sets Result from the single status character, then fills Payload for
 * barcode-data statuses or ActionCode for NoError, and throws for everything else.
 * GetBarcodeDataAsync and SendGetMessage read the filled object afterwards.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using TriPos.PinPads.Transport;
using TriPos.Shared.Extensions;

namespace TriPos.PinPads.Ingenico.Messages
{
    public class BarcodeResponseMessage 
    {
        #region Constants
        public const int NonUserInputTimeout = 10000;
        public const int UserInputTimeout = 60000;
        #endregion Constants

        #region Message Constants
        /// <summary>
        /// PayloadConst skips the status character and two more characters before the barcode data.
        /// ActionCodeConst is the width of the status character.
        /// </summary>
        private const int PayloadConst = 3;
        private const int ActionCodeConst = 1;
        #endregion Message Constants

        #region Constructor
        public BarcodeResponseMessage(IPinPadTransport transport, string identifierCode, string typeCode)
        {
            this.Transport = transport;
            this.IdentifierCode = identifierCode;
            this.TypeCode = typeCode;
        }
        #endregion Constructor

        #region Members
        public IPinPadTransport Transport { get; set; }
        public string IdentifierCode { get; set; }
        public string TypeCode { get; set; }
        public string ActionCode { get; set; }
        public BarcodeResponseMessageStatusCode.StatusCode Result { get; set; }
        public string Payload { get; set; }
        #endregion Members

        #region Methods
        public async Task<BarcodeResponseMessageStatusCode.StatusCode> Receive(CancellationToken cancellationToken, int timeout = NonUserInputTimeout)
        {
            // Result is reset before reading, so after a TimeoutException or a prefix mismatch it
            // holds NoError rather than an earlier status.
            this.Result = BarcodeResponseMessageStatusCode.StatusCode.NoError;
            var rawResponse = await this.ReadPacketAsync(timeout).ConfigureAwait(false);
            // A null packet is reported as TimeoutException, not as a status code.
            if (rawResponse == null)
                throw new TimeoutException();
            var response = rawResponse.ToAsciiString();
            var expectedIdentifierAndTypeCode =  this.IdentifierCode + "." + this.TypeCode;
            if(!response.StartsWith(expectedIdentifierAndTypeCode))
                throw new BarcodeResponseException(BarcodeResponseMessageStatusCode.StatusCode.InvalidResponse);
            // The status character is cast by its character code to the enum: '0' (0x30) is
            // NoError, '9' (0x39) plain-text data and '8' (0x38) encrypted data. For the reply
            // 95.12003, prefix 95.12 is followed by status 0, and ActionCode becomes 03. A reply
            // ending right at the prefix makes Substring throw ArgumentOutOfRangeException.
            this.Result = (BarcodeResponseMessageStatusCode.StatusCode)response.Substring(expectedIdentifierAndTypeCode.Length, ActionCodeConst).ToCharArray()[0];
            if (this.Result == BarcodeResponseMessageStatusCode.StatusCode.NoErrorBarcodeDataReturnedInPlainText ||
                this.Result == BarcodeResponseMessageStatusCode.StatusCode.NoErrorBarcodeDataReturnedEncrypted)
            {
                this.Payload = response.Substring(expectedIdentifierAndTypeCode.Length + PayloadConst);
            }
            else if (this.Result == BarcodeResponseMessageStatusCode.StatusCode.NoError)
            {
                this.ActionCode = response.Substring(expectedIdentifierAndTypeCode.Length + ActionCodeConst);
            }
            else
            {
                // Any other character, whether listed in the enum or not, is thrown with its raw
                // value.
                throw new BarcodeResponseException(this.Result);
            }
            return this.Result;
        }

        public Task<byte[]> ReadPacketAsync(int readTimeout, bool sendAck = true)
        {
            // sendAck is passed to the transport unchanged; Receive leaves it at true.
            return this.Transport.ReadPacketAsync(readTimeout, sendAck);
        }
        #endregion Methods
    }
}
