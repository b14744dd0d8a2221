namespace TriPos.Pipeline.Resources
{
    /// <summary>
    /// Log strings of the transaction processes.
    /// </summary>
    internal static class TransactionProcessMessages
    {
        internal const string InitializingHostRequest = "Initializing host request.";
    }
}
