/*
 * Builds the Z52 prompt-for-input request string from a prompt, an echo flag, a timeout, a maximum
 * entry count and an input-type flag.
 */
using TriPos.PinPads.Transport;

namespace TriPos.PinPads.VeriFone.Requests.CXPI
{
    public class PromptForInputRequest
    {
        public const string Command = "Z52";

        private const string EchoInput = "1";

        private const string DoNotEchoInput = "0";

        private const string AlphanumericInput = "0";

        private const string NumericInput = "1";

        private readonly string prompt;
        private readonly bool echoInput;
        private readonly int timeout;
        private readonly int maximumEntries;
        private readonly bool alphanumeric;

        public PromptForInputRequest(string prompt, bool echoInput, int timeout, int maximumEntries, bool alphanumeric)
        {
            this.prompt = prompt;
            this.echoInput = echoInput;
            this.timeout = timeout;
            this.maximumEntries = maximumEntries;
            this.alphanumeric = alphanumeric;
        }

        public string CreateRequestString()
        {
            // The timeout is in milliseconds and is divided down to whole seconds. Example: prompt
            // "ZIP", echo on, 30500 ms, 5 entries, numeric gives "Z52ZIP<FS>103005<FS>1". D3 and
            // D2 only pad, so larger values add digits.
            return Command + prompt + PinPadTransport.StringFs + DetermineEchoInput() + $"{timeout / 1000:D3}" +
                   $"{maximumEntries:D2}" + PinPadTransport.StringFs + DetermineAlphanumericInput();
        }

        private string DetermineEchoInput()
        {
            if (!echoInput)
            {
                return DoNotEchoInput;
            }

            return EchoInput;
        }

        /// <summary>
        /// The mapping is inverted from the flag's sense: alphanumeric true sends "0" and false
        /// sends "1".
        /// </summary>
        private string DetermineAlphanumericInput()
        {
            if (!alphanumeric)
            {
                return NumericInput;
            }

            return AlphanumericInput;
        }
    }
}
