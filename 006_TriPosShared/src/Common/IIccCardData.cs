namespace TriPos.Shared.Common
{
    /// <summary>
    /// Read-only view of chip card data; the string members are expected to carry text taken from
    /// EMV tags.
    /// </summary>
    public interface IIccCardData
    {
        string ApplicationIdentifier { get; }
        string ApplicationLabel { get; }
        string ApplicationPreferredName { get; }
        string ApplicationTransactionCounter { get; }
        /// <summary>
        /// Cryptogram is exposed as a string; GetHexEmvTagOrNull returns null rather than throwing
        /// when a tag is absent.
        /// </summary>
        string Cryptogram { get; }
        string IssuerCodeTableIndex { get; }

        /// <summary>
        /// Returns a hex string (without spaces) of the specified EMV tag. If EMV tag is not
        /// present in current instance, function will return null.
        /// </summary>
        /// <param name="tag"></param>
        /// <returns></returns>
        string GetHexEmvTagOrNull(EmvTag tag);
    }
}
