/*
 * Mutable record of a pin pad's identity, software versions, account, acceptor and lane
 * assignment, and missed heartbeat count, exposed through IPinPadDeviceInformation.
 */
using TriPos.Shared.Common;
using TriPos.Shared.Logging;
using TriPos.Shared.PinPads;

namespace TriPos.PinPads.Common
{
    public class PinPadDeviceInformation : IPinPadDeviceInformation
    {
        public string PinPadApplicationVersion1 { get; set; }
        public string PinPadApplicationVersion2 { get; set; }
        public string PinPadOperatingSystemVersion { get; set; }
        public string PinPadSecurityVersion { get; set; }
        public string PinPadEmvKernelVersion { get; set; }

        public string SerialNumber { get; set; }
        public string Model { get; set; }
        public string PinPadRawDeviceInformation { get; set; }
        public PinPadType PinPadType { get; set; }
        public int AccountId { get; set; }
        public string AcceptorId { get; set; }
        public int LaneId { get; set; }
        public ushort MissedHeartbeatCount { get; set; }
        public int PinPadId { get; set; }

        /// <summary>
        /// Formats the serial number, id, model, heartbeat count and four version strings; the
        /// operating system version, raw information, type, account, acceptor and lane are left
        /// out.
        /// </summary>
        public override string ToString()
        {
            return $"SerialNumber: {SerialNumber}, " +
                   $"PinPadId: {PinPadId}, " +
                   $"Model: {Model}, " +
                   $"MissedHeartbeatCount: {MissedHeartbeatCount}, " +
                   $"PinPadApplicationVersion1: {PinPadApplicationVersion1}, " +
                   $"PinPadApplicationVersion2: {PinPadApplicationVersion2}, " +
                   $"PinPadSecurityVersion: {PinPadSecurityVersion}, " +
                   $"PinPadEmvKernelVersion: {PinPadEmvKernelVersion}";
        }
    }
}
