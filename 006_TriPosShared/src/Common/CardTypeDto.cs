/*
 * Classifies a card as Unknown, Financial or NonFinancial, numbered 0 to 2 implicitly.
 */
using Newtonsoft.Json.Converters;
using JsonConverter = Newtonsoft.Json.JsonConverterAttribute;


namespace TriPos.Shared.Common
{
    /// <summary>
    /// Card Types
    /// </summary>
    public enum CardTypeDto
    {
        Unknown,

        Financial,

        NonFinancial
    }
}
