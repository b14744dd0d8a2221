/*
 * Names the message channels that the publisher, service and subscriber catalog accept in their
 * Channel overloads. Each of those types also has an overload that takes a channel name as a
 * string.
 */
namespace TriPos.Shared.Messaging
{
    public enum Channel
    {
        None,
        DeadMessage,
        FinalizeChannelMessage,
        PersistChannelMessage,
        PostReversalToHost,
        PostForceToHost,
        PostTransactionUpdateToHost,
        TimedSystemEvent,
        AutomaticForwardEvent,

        CriticalPathChannel,
        HeartBeat,
        NewPinPadConnectionManager,
        Sleep,
    }
}
