/*
 * TriPosException subtype carrying a TransactionFlowStatus; the message-only constructor leaves
 * Status at the enum's default value. Serialization stores Status as its member name and parses it
 * back, so renaming an enum member stops earlier serialized data from restoring.
 */
using System;
using System.Runtime.Serialization;
using TriPos.Shared.Common;
using TriPos.Shared.Extensions;

namespace TriPos.Shared.Exceptions
{
    [Serializable]
    public class TransactionFlowException : TriPosException
    {
        public TransactionFlowStatus Status { get; set; }

        public TransactionFlowException(string message) : base(message) { }

        public TransactionFlowException(string message, TransactionFlowStatus status) : base(message)
        {
            Status = status;
        }

        public TransactionFlowException(string message, TransactionFlowStatus status, Exception innerException)
            : base(innerException, message)
        {
            Status = status;
        }

        protected TransactionFlowException()
        { }

        protected TransactionFlowException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            // Reads the "Status" entry that GetObjectData writes, so both key names must stay
            // identical.
            Status = info.GetString("Status").ParseToEnum<TransactionFlowStatus>();
        }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            info.AddValue("Status", Status.ToString());
        }
    }
}
