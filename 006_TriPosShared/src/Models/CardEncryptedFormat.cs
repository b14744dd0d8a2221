/*
 * Card encryption formats. Default through Format7 take the values 0 to 7. Format9 is set
 * explicitly to 9, so Format10 and Format11 become 10 and 11.
 */
namespace TriPos.Shared.Models
{
    public enum CardEncryptedFormat
    {
        Default,
        Format1,
        Format2,
        Format3,
        Format4,
        Format5,
        Format6,
        Format7,
        Format9 = 9,
        Format10,
        Format11
    }
}
