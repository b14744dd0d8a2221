/*
 * Sends device configuration reads and writes, and clock updates, through the injected request
 * handler. Each operation builds one request, awaits the handler's response and turns an
 * unsuccessful response into a PinPadException carrying that response's error message.
 * Single-value writes, including SetVariable, funnel into the OrderedDictionary overload, so all
 * writes share one request path.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Threading.Tasks;
using TriPos.PinPads.Common;
using TriPos.PinPads.Configuration;
using TriPos.PinPads.Exceptions;
using TriPos.PinPads.VeriFone.Requests.FormAgent;
using TriPos.PinPads.VeriFone.Requests.Xpi;
using TriPos.PinPads.VeriFone.Responses.FormAgent;
using TriPos.PinPads.VeriFone.Responses.Xpi;

namespace TriPos.PinPads.VeriFone
{
    public class VeriFoneXpiPinPadConfiguration : IPinPadConfiguration
    {
        /// <summary>
        /// Supplied by the constructor and used for every request; the class keeps no other state.
        /// </summary>
        private IRequestHandler requestHandler;

        public VeriFoneXpiPinPadConfiguration(IRequestHandler requestHandler)
        {
            this.requestHandler = requestHandler;
        }

        /// <summary>
        /// Gets the configuration variable.
        /// </summary>
        /// <returns>The configuration variable.</returns>
        /// <param name="groupIndex">Variable name.</param>
        public async Task<string> GetConfigurationAsync(string groupIndex)
        {
            // Only the one requested name goes into the list, so the response is expected to carry
            // one value.
            Requests.Xpi.GetConfigurationVariableRequest getConfigurationVariableRequest = new Requests.Xpi.GetConfigurationVariableRequest
            {
                VariableNames = new List<String> { groupIndex }
            };

            GetConfigurationVariableResponse response = await requestHandler.SendRequestAsync(getConfigurationVariableRequest).ConfigureAwait(false);

            if (!response.Successful)
            {
                throw new PinPadException(PinPadErrorCode.Error, response.ErrorMessage);
            }
            
            // Reads just the first entry of Variables, the value for the single name sent,
            // converted with ToString.
            return response.Variables[0].ToString();
        }

        /// <summary>
        /// Sets the configuration.
        /// </summary>
        /// <param name="variable">Variable.</param>
        /// <param name="value">Value.</param>
        public async Task SetConfigurationAsync(string variable, string value)
        {
            // A capacity of one fits the single pair; OrderedDictionary keeps insertion order, and
            // this dictionary becomes the request's Variables.
            OrderedDictionary configuration = new OrderedDictionary(1)
            {
                { variable, value }
            };

            await SetConfigurationAsync(configuration);
        }

        public async Task SetConfigurationAsync(OrderedDictionary variables)
        {
            SetConfigurationVariableRequest setConfigurationVariableRequest = new SetConfigurationVariableRequest
            {
                Variables = variables
            };

            // Every variable in the dictionary goes out in this one request, and a single
            // Successful flag covers the whole batch.
            SetConfigurationVariableResponse response = await requestHandler.SendRequestAsync(setConfigurationVariableRequest);
            
            if (!response.Successful)
            {
                throw new PinPadException(PinPadErrorCode.Error, response.ErrorMessage);
            }
        }
        
        /// <summary>
        /// An XPI variable is set the same way as a configuration variable.
        /// </summary>
        public Task SetVariable(string variableKey, string variableValue)
        {
            return SetConfigurationAsync(variableKey, variableValue);
        }

        public async Task SetDateTime()
        {
            // No fields are set on the clock request here; the time it carries is decided by the
            // request type.
            SetDeviceClockRequest setDeviceClockRequest = new SetDeviceClockRequest();
            
            SetDeviceClockResponse response = await requestHandler.SendRequestAsync(setDeviceClockRequest);
            
            if (!response.Successful)
            {
                throw new PinPadException(PinPadErrorCode.Error, response.ErrorMessage);
            }
        }
    }
}
