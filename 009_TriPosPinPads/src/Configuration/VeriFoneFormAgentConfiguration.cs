using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Threading.Tasks;
using TriPos.PinPads.Common;
using TriPos.PinPads.Exceptions;
using TriPos.PinPads.VeriFone.Requests.FormAgent;
using TriPos.PinPads.VeriFone.Responses.FormAgent;

namespace TriPos.PinPads.Configuration
{
    /// <summary>
    /// This class is responsible for GetConfiguration/SetConfiguration form agent commands.
    /// This is to ensure that device configurations are only updates when needed.
    /// </summary>
    public class VeriFoneFormAgentConfiguration
    {

        /// <summary>
        /// Sends the form agent requests. It is used both to read device variables and to write
        /// them.
        /// </summary>
        private readonly IRequestHandler _requestHandler;

        /// <summary>
        /// This class is responsible for GetConfiguration/SetConfiguration form agent commands
        /// This is to ensure that device configurations are only updates when needed.
        /// </summary>
        public VeriFoneFormAgentConfiguration(IRequestHandler requestHandler)
        {
            _requestHandler = requestHandler;
        }

        /// <summary>
        /// This function is responsible for sending a form agent command (GetConfiguration).
        /// This is to determine if any device configuration needs to be updated.
        /// </summary>
        public async Task<string> GetConfigurationAsync(string variable, Guid requestGuid)
        {
            // The cast with "as" returns null when the device sends back a variable that is not a
            // string. A name absent from the result also returns null.
            var config = await GetConfigurationAsync(new List<string>() { variable }, requestGuid).ConfigureAwait(false);
            return config[variable] as string;
        }

        /// <summary>
        /// This function is responsible for sending a form agent command (GetConfiguration).
        /// This is to determine if any device configuration needs to be updated.
        /// </summary>
        public async Task<OrderedDictionary> GetConfigurationAsync(List<string> variables, Guid requestGuid)
        {
            var request = new GetConfigVariableRequest
            {
                VariableNames = variables
            };
            var response = await _requestHandler.SendRequestAsync<GetConfigVariableResponse>(request).ConfigureAwait(false);

            // Any unsuccessful response is turned into a PinPadException carrying the device's
            // error message. requestGuid is not used when the request is sent.
            if (!response.Successful)
            {
                throw new PinPadException(PinPadErrorCode.Error, response.ErrorMessage);
            }

            return response.Variables;
        }

        /// <summary>
        /// This function is responsible for sending a form agent command (SetConfiguration).
        /// This updates the device configuration.
        /// </summary>
        public Task SetConfigurationAsync(string variable, string value, Guid requestGuid)
        {
            // A one-entry ordered dictionary, so that the single-variable overload uses the same
            // request path as the multi-variable one.
            var variables = new OrderedDictionary(1)
            {
                {variable, value}
            };
            return SetConfigurationAsync(variables, requestGuid);
        }

        /// <summary>
        /// This function is responsible for sending a form agent command (SetConfiguration).
        /// This updates the device configuration.
        /// </summary>
        public async Task SetConfigurationAsync(OrderedDictionary variables, Guid requestGuid)
        {
            var request = new SetConfigVariableRequest
            {
                Variables = variables
            };
            var response = await _requestHandler.SendRequestAsync<SetConfigVariableResponse>(request).ConfigureAwait(false);

            if (!response.Successful)
            {
                throw new PinPadException(PinPadErrorCode.Error, response.ErrorMessage);
            }
        }
    }
}
