using TriPos.Shared.Common;

namespace TriPos.Shared.PinPads
{
    /// <summary>
    ///     Defines PinPad Fields for Core
    /// </summary>
    public interface IPinPadDeviceInformation
    {
        string PinPadApplicationVersion1 { get; set; } /* PP_DI_1 */
        string PinPadApplicationVersion2 { get; set; } /* PP_DI_2 */
        string PinPadOperatingSystemVersion { get; set; } /* PP_OP */
        string PinPadSecurityVersion { get; set; } /* PP_SE */
        string PinPadEmvKernelVersion { get; set; } /* PP_EMV_KERNEL */
        string SerialNumber { get; set; } /* PP_SERIAL */
        string Model { get; set; } /* PP_MODEL */
        /// <summary>
        /// The comments after each property give the device field it holds; the raw information may
        /// be cut to 512 bytes.
        /// </summary>
        string PinPadRawDeviceInformation { get; set; } /* DEVICE_INFORMATION Can be limited to 512 bytes because of dynamic payload size CONF-8822*/
        PinPadType PinPadType { get; set; }

        int AccountId { get; set; }
        string AcceptorId { get; set; }
        int LaneId { get; set; }

        /// <summary>
        /// ushort, so the count ranges from 0 to 65535.
        /// </summary>
        ushort MissedHeartbeatCount { get; set; }

        int PinPadId { get; set; }
    }
}
