/*
 * Defines keypad data entry for PIN capture and for prompted input returned as a string.
 * IDataEntryCapable exposes it on a device.
 */
using System.Threading.Tasks;
using TriPos.PinPads.BeginningEvents;
using TriPos.Shared.Common;

namespace TriPos.PinPads.PaymentDevices
{
    public interface IDataEntry
    {
        Task<PinData> GetPinEntryAsync(GetPinEntryBeginningEventArgs getPinEntryBeginningEventArgs);
        Task<string> GetInputAsync(InputPromptType promptType, CountryCode countryCode);
    }

    public interface IDataEntryCapable
    {
        IDataEntry DataEntry { get; set; }
    }
}
