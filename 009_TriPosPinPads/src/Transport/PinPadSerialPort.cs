/*
 * Extends SerialPort so callers learn when the PIN pad's port disappears. Open opens the port,
 * sets lastDeviceArrivalState and subscribes a WMI device-removal watcher and a pin-change
 * handler; Close undoes the subscriptions before closing. A DSR change while the port is open, or
 * a WMI removal after which this port name is no longer listed, clears the flag and raises
 * PinPadSerialPortRemoval on a thread-pool thread.
 */
using System;
using System.IO.Ports;
using System.Management;
using System.Threading.Tasks;
using TriPos.Shared.Logging;

namespace TriPos.PinPads.Transport
{
    public class PinPadSerialPort : SerialPort
    {
        /// <summary>
        /// The event type is appended to this prefix, giving a WQL query that ends in "EventType =
        /// 3".
        /// </summary>
        private const string DeviceEventQueryString = "SELECT * FROM Win32_DeviceChangeEvent WHERE EventType = ";
        private const int DeviceRemovalEventType = 3;

        private ManagementEventWatcher deviceRemovalEventWatcher;
        public event EventHandler<EventArgs> PinPadSerialPortRemoval;

        /// <summary>
        /// Open sets this true, and each removal path sets it false before raising;
        /// DeviceRemovalEvent raises only while it is still true.
        /// </summary>
        private bool lastDeviceArrivalState;

        private void RegisterEvents()
        {
            // The watcher is built only when none exists, so a second Open without Close reuses
            // it.
            if (deviceRemovalEventWatcher == null)
            {
                var queryString = $"{DeviceEventQueryString}{DeviceRemovalEventType}";
                var deviceRemovalEventQuery = new WqlEventQuery(queryString);

                deviceRemovalEventWatcher = new ManagementEventWatcher(deviceRemovalEventQuery);
                deviceRemovalEventWatcher.EventArrived += DeviceRemovalEvent;
                deviceRemovalEventWatcher.Start();
            }

            PinChanged += OnPinChanged;
        }

        public static string[] GetConnectedDevices()
        {
            return GetPortNames();
        }

        /// <summary>
        /// Hides rather than overrides SerialPort.Open, so a call through a SerialPort reference
        /// skips the flag and the event registration.
        /// </summary>
        public new void Open()
        {
            base.Open();
            lastDeviceArrivalState = true;
            RegisterEvents();
        }

        /// <summary>
        /// Also hides the base method; events are detached first, then after closing the caller is
        /// blocked for one second, and any exception from either step is discarded.
        /// </summary>
        public new void Close()
        {
            System.Diagnostics.Trace.WriteLine("Close");
            UnregisterEvents();
            try
            {
                base.Close();
                Task.Delay(1000).GetAwaiter().GetResult();
            }
            catch
            {
            }
        }

        private void OnPinChanged(object sender, SerialPinChangedEventArgs serialPinChangedEventArgs)
        {
            // Only DSR changes count, and only while the port is open.
            if (serialPinChangedEventArgs.EventType == SerialPinChange.DsrChanged)
                if (IsOpen)
                {
                    lastDeviceArrivalState = false;
                    OnPinPadSerialPortRemoval();
                }
        }

        private void UnregisterEvents()
        {
            if (deviceRemovalEventWatcher != null)
            {
                deviceRemovalEventWatcher.Stop();
                deviceRemovalEventWatcher.EventArrived -= DeviceRemovalEvent;
                deviceRemovalEventWatcher = null;
            }

            PinChanged -= OnPinChanged;
        }


        /// <summary>
        /// WMI reports removals of any device, so the handler checks whether this port's name is
        /// still in GetPortNames and treats only its absence as removal.
        /// </summary>
        private void DeviceRemovalEvent(object sender, EventArrivedEventArgs e)
        {
            Log.Warn("Port disconnected");

            if (!string.IsNullOrEmpty(PortName))
                if (lastDeviceArrivalState)
                {
                    var result =
                        Array.Find(GetConnectedDevices(), portName => portName == PortName);
                    System.Diagnostics.Trace.WriteLine(string.IsNullOrEmpty(result) ? "<null or empty>" : result,
                        "removal");

                    if (string.IsNullOrEmpty(result))
                    {
                        lastDeviceArrivalState = false;
                        OnPinPadSerialPortRemoval();
                    }
                }
        }

        /// <summary>
        /// The local copy keeps a concurrent unsubscribe from nulling the delegate between check
        /// and call; BeginInvoke keeps subscribers off the WMI or serial event thread.
        /// </summary>
        private void OnPinPadSerialPortRemoval()
        {
            EventHandler<EventArgs> handler = PinPadSerialPortRemoval;
            if (handler != null)
                handler.BeginInvoke(this, new EventArgs(), null, null);
        }
    }
}
