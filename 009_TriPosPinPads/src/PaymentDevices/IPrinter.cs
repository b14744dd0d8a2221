/*
 * Defines printing a string with a bool result, in a settable print format.
 */
using System.Threading.Tasks;
using TriPos.Shared.Common;

namespace TriPos.PinPads.PaymentDevices
{
    public interface IPrinter
    {
        Task<bool> Print(string data);
        PrintFormat PrintFormat { get; set; }

    }
}
