/*
 * EMV data encryption formats, with Default as 0 and Format1 to Format3 as 1 to 3.
 */
namespace TriPos.Shared.Models
{
    public enum EncryptedEmvFormat
    {
        Default,
        Format1,
        Format2,
        Format3
    }
}
