using System;

namespace TriPos.Shared.Exceptions
{
    /// <summary>
    /// This exception can be thrown when there is an attempt to deserialize a logical
    /// LogicalMessageInstance as an incompatible message type.
    /// </summary>
    [Serializable]
    public class InstanceDataMessageDeserializationException : Exception
    {
        /// <summary>
        /// Placeholders: {0} is the expected type, {1} the published type, {2} the caller member
        /// name.
        /// </summary>
        public const string MessageTemplate = @"You can not deserialize this message instance into '{0}' when it was published as '{1}'. CalledFrom:{2}";

        public InstanceDataMessageDeserializationException(Type expectedReturnType,
                                                           Type declaredMessageType,
                                                           string callerMemberName)
            : base(string.Format(MessageTemplate, expectedReturnType, declaredMessageType, callerMemberName)) { }
    }
}
