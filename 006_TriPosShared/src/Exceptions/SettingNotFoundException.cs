/*
 * TriPosException subtype with a public message constructor and protected parameterless and
 * SerializationInfo constructors for deserialization.
 */
using System.Runtime.Serialization;

namespace TriPos.Shared.Exceptions
{
    [System.Serializable]
    public class SettingNotFoundException : TriPosException
    {
        public SettingNotFoundException(string message)
            : base(message)
        {
        }

        protected SettingNotFoundException()
        {
        }

        protected SettingNotFoundException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
