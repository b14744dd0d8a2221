namespace TriPos.PinPads.Ingenico.Messages
{
    public class BarcodeResponseMessageStatusCode
    {
        /// <summary>
        /// Each value is the ASCII code of the status character in the reply, e.g. 0x39 is '9'.
        /// </summary>
        public enum StatusCode
        {
            NoError = 0x30,

            ReservedDoNotUse = 0x31,

            GenericError = 0x32,

            ConfigurationError = 0x43,

            NoErrorBarcodeDataReturnedInPlainText = 0x39,

            NoErrorBarcodeDataReturnedEncrypted = 0x38,

            BarcodeDataReadError = 0x52,

            EncryptionError = 0x45,

            Timeout = 0x46,

            /// <summary>
            /// InvalidResponse is used here for a reply whose header doesn't match the one
            /// expected.
            /// </summary>
            InvalidResponse = 0x47,

            /// <summary>
            /// The read returned more data than fits in one reply. No device code for these two is
            /// known here, so they hold values a one-byte device reply cannot carry.
            /// </summary>
            BarcodeDataOverflow = 0x100,

            BarcodeDataOverflowAfterBuild = 0x101
        }
    }
}
