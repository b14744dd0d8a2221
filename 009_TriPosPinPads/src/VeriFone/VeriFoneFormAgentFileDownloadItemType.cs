/*
 * Selects which connections a download item applies to: all, USB only or TCP/IP only.
 */
namespace TriPos.PinPads.VeriFone
{
    public enum VeriFoneFormAgentFileDownloadItemType
    {
        All,
        UsbOnly,
        TcpIpOnly
    }
}
