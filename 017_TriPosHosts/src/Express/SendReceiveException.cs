/*
 * Defines an exception that carries an ExpressErrorCode with its message and optional inner
 * exception. Both internal constructors lead to the three-argument one, which stores the code in a
 * read-only field that ErrorCode exposes.
 */
namespace TriPos.Hosts.Express
{
    using System;
    using System.Runtime.Serialization;

    [Serializable]
    public class SendReceiveException : Exception
    {
        private readonly ExpressErrorCode errorCode;

        /// <summary>
        /// Passes a null inner exception to the full constructor.
        /// </summary>
        internal SendReceiveException(string message, ExpressErrorCode errorCode)
            : this(message, null, errorCode)
        {
        }

        internal SendReceiveException(string message, Exception innerException, ExpressErrorCode errorCode)
            : base(message, innerException)
        {
            this.errorCode = errorCode;
        }

        public ExpressErrorCode ErrorCode
        {
            get
            {
                return this.errorCode;
            }
        }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // Rejects a null info before the base class writes its fields.
            if (info == null)
            {
                throw new ArgumentNullException("info");
            }
            base.GetObjectData(info, context);
            info.AddValue("ErrorCode", ExpressErrorCode.None);
        }
    }
}
