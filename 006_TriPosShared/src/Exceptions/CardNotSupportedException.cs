/*
 * Status goes to TriPosException's format constructor, so it appears only through a {0}
 * placeholder in the message.
 */
using TriPos.Shared.Common;

namespace TriPos.Shared.Exceptions
{
    [System.Serializable]
    public class CardNotSupportedException : TriPosException
    {
        public CardNotSupportedException(string message, TransactionFlowStatus status)
            : base(message, status)
        {
        }
    }
}
