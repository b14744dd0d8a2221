/*
 * Lists the pin pad lifecycle events: connection open and close, lane add and remove, system
 * removal, heartbeats and scheduled reboot.
 */
namespace TriPos.Shared.Logging
{
    public enum PinPadEventType
    {
        ConnectionOpened,
        ConnectionClosed,
        AddedToLane,
        RemovedFromLane,
        RemovedFromSystem,
        ReceivedHeartbeat,
        MissedHeartbeat,
        ScheduledDeviceReboot
    }
}	
