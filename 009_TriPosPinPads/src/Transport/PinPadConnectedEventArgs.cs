/*
 * Carries the identity and version strings of a connected pin pad to event handlers. Every value
 * is set once in the constructor and has a private setter. PciVersion is optional and stays null
 * when not given.
 */
namespace TriPos.PinPads.Transport
{
    using System;

    public class PinPadConnectedEventArgs : EventArgs
    {
        public PinPadConnectedEventArgs(string model, string serialNumber, string applicationVersion, string operatingSystemVersion, string securityVersion, string emvKernelVersion, string pciVersion = null)
        {
            this.Model = model;
            this.SerialNumber = serialNumber;
            this.ApplicationVersion = applicationVersion;
            this.OperatingSystemVersion = operatingSystemVersion;
            this.SecurityVersion = securityVersion;
            this.EmvKernelVersion = emvKernelVersion;
            this.PciVersion = pciVersion;
        }

        public string Model { get; private set; }

        public string ApplicationVersion { get; private set; }

        public string EmvKernelVersion { get; private set; }

        public string OperatingSystemVersion { get; private set; }

        public string SerialNumber { get; private set; }

        public string SecurityVersion { get; private set; }

        public string PciVersion { get; private set; }

        /// <summary>
        /// Lists every value in a fixed order; string.Format writes a null value as empty text.
        /// </summary>
        public override string ToString()
        {
            return string.Format("Model: {0}, Serial Number: {1}, Application Version: {2}, OS Version: {3}, Security Version: {4}, " + "EMV Kernel Version: {5}, PCI Version: {6}", this.Model, this.SerialNumber, this.ApplicationVersion, this.OperatingSystemVersion, this.SecurityVersion, this.EmvKernelVersion, this.PciVersion);
        }
    }
}
