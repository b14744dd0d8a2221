/*
 * Carries the identity, version strings, country mode, capability flags and configured state
 * reported for a PIN pad; PaymentDevice logs these fields on connect and reads and writes
 * IsConfigured through Configuration.Data.
 */
using System.Collections.Generic;
using TriPos.Shared.Common;

namespace TriPos.PinPads.PaymentDevices
{
    public class ConfigData : IConfigData
    {
        public string EmvKernelVersion { get; set; }
        public string Model { get; set; }
        public string OperatingSystemVersion { get; set; }
        public string ApplicationVersion { get; set; }
        public string SerialNumber { get; set; }
        public string SecurityVersion { get; set; }
        public string PciVersion { get; set; }
        public CountryCode CountryMode { get; set; }
        public Dictionary<DeviceCapabilities, bool> Capabilities { get; set; }
        public bool IsConfigured { get; set; }
    }
}
