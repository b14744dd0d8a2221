/*
 * Records the name of the property found null and builds the message "The property [Name] was
 * null." unless one is supplied. The name survives serialization because GetObjectData writes it
 * under a key that the protected constructor reads back.
 */
using System.Runtime.Serialization;

namespace TriPos.Shared.Exceptions
{
    [System.Serializable]
    public class PropertyNullException : TriPosException
    {
        public string PropertyName { get; set; }

        public PropertyNullException(string propertyName)
            : base(string.Format("The property [{0}] was null.", propertyName))
        {
            PropertyName = propertyName;
        }

        public PropertyNullException(string propertyName, string message)
            : base(message)
        {
            PropertyName = propertyName;
        }

        protected PropertyNullException()
        {
        }

        protected PropertyNullException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            PropertyName = info.GetString("PropertyName");
        }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            // This key must match the one read in the serialization constructor.
            info.AddValue("PropertyName", PropertyName);
        }
    }
}
