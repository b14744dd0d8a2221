/*
 * Defines the top-level payment device: its type, transport, configuration, reset and reboot
 * parts, serial number and connection state. It also covers connecting and disconnecting,
 * connection checks and a connection error event. During a transaction it can cancel, check for an
 * inserted card or wait for the card to be removed.
 */
using System;
using System.Threading.Tasks;
using TriPos.PinPads.BeginningEvents;
using TriPos.PinPads.Commands.Reboot;
using TriPos.PinPads.Commands.Reset;
using TriPos.PinPads.Transport;
using TriPos.Shared.Common;

namespace TriPos.PinPads.PaymentDevices
{
    public interface IPaymentDevice
    {
        PinPadType Type { get; }
        IPinPadTransport Transport { get; set; }
        /// <summary>
        /// This is the Guid of the current request, the same kind of value passed to the display
        /// and configuration calls.
        /// </summary>
        Guid RequestGuid { get; set; }
        IConfiguration Configuration { get; set; }
        IPinPadReset Reset { get; set; }
        IPinPadReboot Reboot { get; set; }
        string SerialNumber { get; set; }
        bool IsConnected { get;  }

        bool IsConfigured { get; set; }

        Task ConfigureAsync(ConfigurationEvent configurationBeginningEventArgs);
        String GetSerialNumber();
        bool StartConnection();
        void StopConnection();

        /// <summary>
        /// Raised on connection errors. The two methods that follow are the matching asynchronous
        /// connection checks.
        /// </summary>
        event EventHandler<EventArgs> PinPadConnectionError;
        Task CheckConnectionAfterExceptionAsync();
        Task CheckPinPadConnectionAsync();
        
        //Handling transaction
        void BeginTransaction();
        Task CancelTransactionAsync();
        Task<bool> CheckIfACardIsInsertedAsync();
        Task<bool> WaitToRemoveCardAsync();
        bool IsPreReadTransaction { get; set; }
    }
}
