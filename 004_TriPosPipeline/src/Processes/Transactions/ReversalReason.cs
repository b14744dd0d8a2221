/*
 * Reversal reasons pinned to 0 through 5. Timeout, as the zero value, is what an unset field
 * holds.
 */
namespace TriPos.Pipeline.Processes.Transactions
{
    public enum ReversalReason
    {
        Timeout = 0,
        MacCheckError = 1,
        MacSyncError = 2,
        EncryptionError = 3,
        SystemError = 4,
        TerminalDecline = 5
    }
}
