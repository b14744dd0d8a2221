using System;
using Newtonsoft.Json.Converters;
using JsonConverter = Newtonsoft.Json.JsonConverterAttribute;

namespace TriPos.Shared.Common
{
    /// <summary>
    /// Cardholder Action
    /// </summary>
    public enum CardholderAction
    {
        /// <summary>
        /// Okay pressed.
        /// </summary>
        OK,
        /// <summary>
        /// Cancel pressed.
        /// </summary>
        Cancel,
        /// <summary>
        /// Timeout on screen.
        /// </summary>
        Timeout,

        CancelTransaction,
    }
}
