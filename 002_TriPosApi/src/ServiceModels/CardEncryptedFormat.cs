/*
 * Encrypted card data formats; the numbering skips 8, going from Format7 to Format9.
 */
namespace TriPos.Api.ServiceModels
{ 
    public enum CardEncryptedFormat
    {
        Default = 0,
        Format1 = 1,
        Format2 = 2,
        Format3 = 3,
        Format4 = 4,
        Format5 = 5,
        Format6 = 6,
        Format7 = 7,
        Format9 = 9,
        Format10 = 10,
        Format11 = 11
    }


}
