namespace TriPos.Shared.Messaging
{
    /// <summary>
    /// None is 0, so an unset Channel value reads as None.
    /// </summary>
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

        // Further names the callers use.
        CardForceOffline,
        CardForceOfflineRequestChannel,
        CriticalPathChannel,
        EmvReversal,
        ForcesChannel,
        HeartBeat,
        NewPinPadConnectionManager,
        POST_AUTOMATIC_FORWARD_CHANNEL,
        PostReversal,
        PostTransactionUpdate,
        Reversal,
        ReversalsChannel,
        Sleep,
        TransactionUpdate,
        TransactionUpdateChannel,
    }
}
