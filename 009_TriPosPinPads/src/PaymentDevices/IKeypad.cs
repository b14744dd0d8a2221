/*
 * Defines reading card data from the keypad. IKeypadCapable exposes such a keypad.
 */
using System.Threading.Tasks;
using TriPos.Shared.Common;

namespace TriPos.PinPads.PaymentDevices
{
    public interface IKeypad
    {
        Task<CardData> GetCardDataAsync();
    }

    public interface IKeypadCapable
    {
        IKeypad Keypad { get; set; }
    }
}
