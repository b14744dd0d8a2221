/*
 * Holds the identity and version strings a device reports, its country mode, a map of the features
 * it supports and a configured flag.
 */
using System.Collections.Generic;
using TriPos.Shared.Common;

namespace TriPos.PinPads.PaymentDevices
{
    public interface IConfigData
    {
        string EmvKernelVersion { get; set; }
        string Model { get; set; }
        string OperatingSystemVersion { get; set; }
        string ApplicationVersion { get; set; }
        string SerialNumber { get; set; }
        string SecurityVersion { get; set; }
        string PciVersion { get; set; }
        CountryCode CountryMode { get; set; }
    
        /// <summary>
        /// Maps each DeviceCapabilities value to whether the device supports it.
        /// </summary>
        Dictionary<DeviceCapabilities, bool> Capabilities { get; set; }

        bool IsConfigured { get; set; }


    }
}
