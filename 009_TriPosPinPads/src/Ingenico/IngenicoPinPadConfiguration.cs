/*
 * Reads and writes Ingenico RBA configuration over an IPinPadTransport using text packets. A 61.
 * request reads one group and index value, 60. requests write one or more values, and 28. requests
 * set single variables such as the clock. Configuration keys are strings of the form
 * "group_index", which are split and parsed into two integers and then joined with the transport's
 * GS separator. Several values are packed into as few 60. messages as the RBA maximum message
 * length allows, and each packet sent is checked and retried once. Every exchange uses the
 * non-user-input timeout given at construction, and status failures surface as PinPadException
 * with the command prefix in the message.
 */
using System;
using System.Collections.Specialized;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

using TriPos.PinPads.Configuration;
using TriPos.PinPads.Exceptions;
using TriPos.PinPads.Transport;
using TriPos.Shared.Extensions;
using TriPos.Shared.Logging;
using TriPos.Shared.Resources;

namespace TriPos.PinPads.Ingenico
    {
    /// <summary>
    /// Holds no state besides the three values fixed at construction.
    /// </summary>
    public class IngenicoPinPadConfiguration : IPinPadConfiguration
        {
        #region Fields

        private readonly IPinPadTransport _transport;
        /// <summary>
        /// Timeout passed to every WriteReadPacketAsync call in this class, for reads and writes
        /// alike.
        /// </summary>
        private readonly int _nonUserInputTimeout;
        /// <summary>
        /// Upper bound on the length of a batched 60. request;
        /// SetConfigurationAsync(OrderedDictionary) sends a batch before an entry would push it
        /// past this.
        /// </summary>
        private readonly int _rbaMaximumMessageLength;

        #endregion

        #region Constructors

        public IngenicoPinPadConfiguration(IPinPadTransport transport, int nonUserInputTimeout, int rbaMaximumMessageLength)
            {
            _transport = transport;
            _nonUserInputTimeout = nonUserInputTimeout;
            _rbaMaximumMessageLength = rbaMaximumMessageLength;
            }

        #endregion

        #region Methods

        #region GET

        /// <summary>
        /// Prefix of write requests and the expected prefix of their replies; its length also tells
        /// whether a batch already holds an entry.
        /// </summary>
        private const string WriteConfigurationCommand = "60.";

        /// <summary>
        /// Accepts a key such as "1_3" (group 1, index 3); the parts before and after the first '_'
        /// must both parse as integers, and any part after a second '_' is ignored.
        /// </summary>
        public virtual async Task<string> GetConfigurationAsync(string groupIndex)
            {
            var indexes = groupIndex.Split("_", StringSplitOptions.None);
            int group = int.Parse(indexes[0]);
            int index = int.Parse(indexes[1]);
            var value = await GetConfigurationAsync(group, index).ConfigureAwait(false);

            return value;
            }

        /// <summary>
        /// Fragments joined into messages as prefix + command + fragment + detail, e.g.
        /// "IngenicoRBA 61. response len=2".
        /// </summary>
        private const string PinPadExceptionPrefix = "IngenicoRBA ";
        private const string PinPadExceptionNullResponse = " response is null";
        private const string PinPadExceptionResponseLength1 = " response len=";
        private const string PinPadExceptionResponseLength2 = " response length=";
        private const string PinPadExceptionResponseField = " response flds=";
        private const string PinPadExceptionResponseType = " response type=";
        private const string PinPadExceptionResponseError = " response error s=";
        private const string PinPadExceptionResponseStatusCode = " status code=";

        /// <summary>
        /// Sends 61.&lt;group&gt;&lt;GS&gt;&lt;index&gt; and returns the third GS-separated field
        /// of the reply, after checking the reply's length, field count, type and status.
        /// </summary>
        private async Task<string> GetConfigurationAsync(int group, int index)
            {
            StringBuilder request = new StringBuilder(
                "61.");
            request.Append(group);
            request.Append(PinPadTransport.StringGs);
            request.Append(index);

            var response = await _transport.WriteReadPacketAsync(request.ToString(), _nonUserInputTimeout).ConfigureAwait(false);

            if (response == null)
                {
                throw new PinPadException(PinPadErrorCode.Error
                    , PinPadExceptionPrefix + "61." + PinPadExceptionNullResponse);
                }

            // A reply needs "61." plus the one status character read below, so anything under 4
            // bytes is rejected before the Substring call can fail.
            if (response.Length < "61.".Length + 1)
                {
                throw new PinPadException(PinPadErrorCode.Error
                    , PinPadExceptionPrefix + "61." + PinPadExceptionResponseLength1 + response.Length.ToString());
                }

            var preamble = response.ToAsciiString();
            var fields = preamble.Split((byte)29, StringSplitOptions.None); // GS

            // Fewer than three fields means there is no value field to return.
            if (fields.Length < 3)
                {
                throw new PinPadException(PinPadErrorCode.Error
                    , ErrorMessages.TransactionFailed + " : " + PinPadExceptionPrefix + "61." + PinPadExceptionResponseField + fields.Length.ToString());
                }

            if (!fields[0].StartsWith("61."))
                {
                throw new PinPadException(PinPadErrorCode.Error
                    , PinPadExceptionPrefix + "61." + PinPadExceptionResponseType + fields[0]);
                }

            // The character right after "61." is the status; a reply starting "61.2" yields "2".
            var responseErrorStr = fields[0].Substring("61.".Length, 1);
            switch (responseErrorStr)
                {
                case "2": // Valid response, no error
                    // configuration found
                    // fields[2]=value
                    break;
                case "3": // group error
                case "4": // index error
                // Every status other than "2" throws, so the caller never receives a value for a
                // group or index the pin pad rejected.
                default:
                    // Note: Ingenico RBA reports the 61 group error as a index error
                    // and does not report the group error at all - not like the 60 Write Configuration group error.

                    // Unsupported group and index - configuration not found
                    throw new PinPadException(PinPadErrorCode.Error
                        , PinPadExceptionPrefix + "61." + PinPadExceptionResponseError + responseErrorStr);
                }

            return fields[2];
            }

        #endregion

        #region SET

        /// <summary>
        /// Wraps the pair in a one-entry OrderedDictionary so a single write goes through the same
        /// batching, retry and status check as bulk writes; the variable name must therefore also
        /// have the "group_index" form.
        /// </summary>
        public async Task SetConfigurationAsync(string variable, string value)
            {
            // if exception is thrown,
            // a. SetConfigurationAsync(OrderedDictionary) calls this method when dictionary contains only one item
            // and throws, or
            // b. SetConfigurationAsync(OrderedDictionary) calls this method when dictionary contains more than one item 
            // and method in 'b' throws
            var variables = new OrderedDictionary(1);
            variables.Add(variable, value);

            await SetConfigurationAsync(variables).ConfigureAwait(false);
            }

        /// <summary>
        /// Writes variable 201 with the local time as HHmmss (14:05:09 gives "140509") and then
        /// variable 202 with the date as MMddyy, in two separate round trips.
        /// </summary>
        public async Task SetDateTime()
            {
            // send time
            await SetVariable("201", DateTime.Now.ToString("HHmmss")).ConfigureAwait(false);
            // send date
            await SetVariable("202", DateTime.Now.ToString("MMddyy")).ConfigureAwait(false);
            }

        public async Task SetVariable(string variableKey, string variableValue)
            {
            // Key and value are appended with no separator, e.g. key "201" and value "140509" give
            // "28.10000201140509".
            var request = "28.10000" + variableKey + variableValue;

            // write
            var response = await _transport.WriteReadPacketAsync(request, _nonUserInputTimeout).ConfigureAwait(false);

            // read
            int expectedLength = "28.".Length + variableKey.Length;
            // For key "201" the reply must be at least 6 bytes: "28." plus three.
            if (response.Length < expectedLength)
                {
                throw new PinPadException(PinPadErrorCode.Error
                    , PinPadExceptionPrefix + "28." + PinPadExceptionResponseLength2 + response.Length.ToString());
                }
            // A "33.01." reply is not the answer to this request, so the request is sent again and
            // the second reply replaces the first.
            if (response.ToAsciiString().StartsWith("33.01."))
                {
                // MMT should never happen, only on combi pin pads when contact chip is empty
                // send the request again and read the next response
                response = await _transport.WriteReadPacketAsync(request, _nonUserInputTimeout).ConfigureAwait(false);
                }
            var responseType = response.ToAsciiString();

            if (!responseType.StartsWith("28."))
                {
                throw new PinPadException(PinPadErrorCode.Error
                    , PinPadExceptionPrefix + "28." + PinPadExceptionResponseType + responseType);
                }

            // check response status code
            var responseErrorStr = responseType.Substring(3, 1);
            // The status is the fourth character, just after "28."; only "2" counts as success and
            // any other value is put into the exception message.
            switch (responseErrorStr)
                {
                case "2": // Valid response, no error
                    break;

                default:
                    // Return status code
                    throw new PinPadException(PinPadErrorCode.Error
                        , PinPadExceptionPrefix + "28." + PinPadExceptionResponseStatusCode + responseErrorStr);
                }
            }

        /// <summary>
        /// Packs entries in insertion order into 60. requests of the form
        /// 60.&lt;group&gt;&lt;GS&gt;&lt;index&gt;&lt;GS&gt;&lt;value&gt;, with further entries
        /// joined by FS, and sends a packet whenever the next entry would make it too long; an
        /// empty dictionary sends nothing.
        /// </summary>
        public async Task SetConfigurationAsync(OrderedDictionary variables)
            {
            if (variables.Count == 0)
                {
                return;
                }
            StringBuilder request = new StringBuilder(WriteConfigurationCommand);
            for (int variableIndex = 0; variableIndex < variables.Count; )
                {
                // Entries are taken by position so the loop keeps insertion order; a key that is
                // not a string of the form "group_index" makes the cast or the parse throw.
                var variable = variables.Cast<System.Collections.DictionaryEntry>().ElementAt(variableIndex);
                var indexes = ((string)variable.Key).Split("_", StringSplitOptions.None);
                int group = int.Parse(indexes[0]);
                int index = int.Parse(indexes[1]);
                StringBuilder configuration = new StringBuilder();
                // The FS separator is needed only once the batch is longer than the bare "60."
                // prefix.
                string futureSeparator = request.Length > WriteConfigurationCommand.Length ? PinPadTransport.StringFs : string.Empty;
                configuration.Append(group);
                configuration.Append(PinPadTransport.StringGs);
                configuration.Append(index);
                configuration.Append(PinPadTransport.StringGs);
                configuration.Append(variable.Value);

                // E.g. with a limit of 100, a 95-character batch and a 10-character entry (105 >
                // 100), the 95-character batch is sent and the entry starts a fresh 60. request
                // with no leading FS.
                if (request.Length + configuration.Length > _rbaMaximumMessageLength)
                    {
                    // try to send now
                    await SendSetConfiguration(request.ToString()).ConfigureAwait(false);
                    request = new StringBuilder(WriteConfigurationCommand);
                    futureSeparator = string.Empty;
                    }

                request.Append(futureSeparator);
                request.Append(configuration);
                ++variableIndex;
                }
            // Sends the last batch, holding every entry added since the previous send.
            if (request.Length > 0)
                {
                await SendSetConfiguration(request.ToString()).ConfigureAwait(false);
                }
            }

        /// <summary>
        /// Gives each 60. packet up to two tries: a status other than "2" on the first reply
        /// resends the same packet, and a second such reply throws; exceptions thrown while reading
        /// a reply are not retried.
        /// </summary>
        private async Task SendSetConfiguration(string request)
            {
            var success = await SendSetConfigurationWriteRead(request);
            if (success) return;

            // Try again
            // This additional code will allow the config file to be sent to the pin pad even if the "Keypad Type" in Ingenico parameter program (option 9)
            // is set to a type that does not support the configuration
            success = await SendSetConfigurationWriteRead(request);
            if (!success)
                {
                throw new PinPadException(PinPadErrorCode.Error, ErrorMessages.InvalidResponse + " : IngenicoRBA 60. response error s=4");
                }
            }

        /// <summary>
        /// Returns true only when the character after "60." is "2" and false for any other status,
        /// so the caller can retry; a null, short or foreign reply throws instead.
        /// </summary>
        private async Task<bool> SendSetConfigurationWriteRead(string request)
            {
            byte[] response = await _transport.WriteReadPacketAsync(request, _nonUserInputTimeout).ConfigureAwait(false);

            if (response == null)
                {
                throw new PinPadException(PinPadErrorCode.Error, PinPadExceptionPrefix + WriteConfigurationCommand + PinPadExceptionNullResponse);
                }
            if (response.Length < WriteConfigurationCommand.Length + 1)
                {
                throw new PinPadException(PinPadErrorCode.Error
                    , PinPadExceptionPrefix + WriteConfigurationCommand + PinPadExceptionResponseLength1 + response.Length.ToString());
                }

            var responseType = response.ToAsciiString();
            // A reply such as "61.2" fails here, and the message quotes its first three
            // characters.
            if (!responseType.StartsWith(WriteConfigurationCommand))
                {
                throw new PinPadException(PinPadErrorCode.Error,
                    $"{ErrorMessages.InvalidResponse} : {PinPadExceptionPrefix + WriteConfigurationCommand} response type=" + responseType.Substring(0, WriteConfigurationCommand.Length));
                }

            var responseCode = responseType.Substring(WriteConfigurationCommand.Length, 1);

            return responseCode == "2";
            }
        #endregion

        #endregion
        }
    }
