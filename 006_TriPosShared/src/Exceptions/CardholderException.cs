/*
 * Plain Exception that records the cardholder action in Data under the key "code" for handlers to
 * read back.
 */
using System;
using TriPos.Shared.Common;

namespace TriPos.Shared.Exceptions
{
    [Serializable]
    public class CardholderException : Exception
    {
        public const string CardholderCancelledMessage = "Cardholder cancelled PIN pad operation.";

        public CardholderException(string message, CardholderAction code) : base(message)
        {
            Data["code"] = code;
        }
    }
}
