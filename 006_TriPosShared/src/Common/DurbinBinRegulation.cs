using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace TriPos.Shared.Common
{
    /// <summary>
    /// Durbin Bin regulation
    /// </summary>
    public enum DurbinBinRegulation
    {
        /// <summary>
        /// Unknown regulation type.
        /// </summary>
        Unknown = 0,

        /// <summary>
        /// Non regulated Visa or MC or Discover card
        /// </summary>
        NotRegulated = 1,

        /// <summary>
        /// Regulated Visa or MC or Discover card
        /// </summary>
        Regulated = 2,

        /// <summary>
        /// Regulated Visa or MC or Discover card with fraud prevention capabilities.
        /// </summary>
        RegulatedWithFraudAdj = 3,

        /// <summary>
        /// Non regulated Visa preferred card.
        /// </summary>
        NotRegulatedPreferred = 4,

        /// <summary>
        /// Regulated Visa preferred card.
        /// </summary>
        RegulatedPreferred = 5,

        /// <summary>
        /// Regulated Visa preferred card with fraud prevention capabilities.
        /// </summary>
        RegulatedWithFraudAdjPreferred = 6,

        Exempt,
        Indeterminate,
        Named,
        None,
        Prepaid,
    }
}
