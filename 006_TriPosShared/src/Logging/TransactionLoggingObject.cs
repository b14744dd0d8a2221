/*
 * LoggingObject that also declares ITransactionSignature and adds no members.
 */
namespace TriPos.Shared.Logging
{
    public class TransactionLoggingObject : LoggingObject, ITransactionSignature
    {

    }
}
