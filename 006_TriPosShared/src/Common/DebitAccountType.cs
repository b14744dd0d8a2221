/*
 * Debit account choices, where None is 0 and NotSelected, declared last, is 3.
 */
using JsonConverter = Newtonsoft.Json.JsonConverterAttribute;

namespace TriPos.Shared.Common
{
    /// <summary>
    /// Debit account types.
    /// </summary>
    public enum DebitAccountType
    {
        None,
        Checking,
        Savings,

        NotSelected,
    }
}
