/*
 * Prints string data and reports a PrintResult. This differs from the PaymentDevices interface of
 * the same name, which exposes a printer instead.
 */
using System.Threading.Tasks;
using TriPos.Shared.Common;

namespace TriPos.PinPads.Print
{
    public interface IPrintCapable
    {
        Task<PrintResult> Print(string printData);
    }
}
