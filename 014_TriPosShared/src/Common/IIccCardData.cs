/*
 * Read-only view of chip card data: common EMV fields as strings, plus GetHexEmvTagOrNull for
 * fetching any other tag by its EmvTag value.
 */
using TriPos.Shared.Common;

namespace TriPos.Shared.Common
{
    public interface IIccCardData
    {
        string ApplicationIdentifier { get; }
        string ApplicationLabel { get; }
        string ApplicationPreferredName { get; }
        string ApplicationTransactionCounter { get; }
        string Cryptogram { get; }
        string IssuerCodeTableIndex { get; }

        string GetHexEmvTagOrNull(EmvTag tag);
    }
}
