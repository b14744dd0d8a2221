using System.Collections.Specialized;
using System.Threading.Tasks;

namespace TriPos.PinPads.Configuration
{
    public interface IPinPadConfiguration
    {
        /// <summary>
        /// Asynchronously gets a configuration value.
        /// </summary>
        /// <param name="groupIndex">The variable index.</param>
        /// <returns>The configuration value.</returns>
        Task<string> GetConfigurationAsync(string groupIndex);

        /// <summary>
        /// Asynchronously sets a configuration variable's value.
        /// </summary>
        /// <param name="variable">The variable.</param>
        /// <param name="value">The value.</param>
        Task SetConfigurationAsync(string variable, string value);
        /// <summary>
        /// Sets several variables in dictionary order; variables can depend on one another, so
        /// order matters.
        /// </summary>
        Task SetConfigurationAsync(OrderedDictionary variables);

        /// <summary>
        /// Asynchronously sets the value of the pinpad variable
        /// </summary>
        /// <param name="variableKey"></param>
        /// <param name="variableValue"></param>
        Task SetVariable(string variableKey, string variableValue);
        
        /// <summary>
        /// Asynchronously sets the pinpad date and time
        /// </summary>
        Task SetDateTime();
    }
}
