/*
 * Turns an IInstanceDataMessage's JSON back into a typed object, but only when the type name in
 * TriPosType resolves to exactly the requested type. DeserializeInstanceDataMessage throws on a
 * missing or mismatched type. TryDeserializeMessageInstanceData wraps it, logs any failure as a
 * warning and returns false instead.
 */
using System;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using TriPos.Shared.Exceptions;
using TriPos.Shared.Extensions;
using TriPos.Shared.Logging;
using TriPos.Shared.LocalStorage.Models;

namespace TriPos.Shared.Messaging
{
    public static class InstanceDataMessageExtensions
    {
        public static TInstance DeserializeInstanceDataMessage<TInstance>(this IInstanceDataMessage message, [CallerMemberName] string callerMemberName = "")
        {
            // Uses the same TypeNameHandling.All setting as the publisher, so type names embedded
            // in the JSON are honoured.
            var jsonSerializerSettings = new JsonSerializerSettings { TypeNameHandling = TypeNameHandling.All };

            message.ThrowIfArgIsNull(nameof(message));

            //if type is missing then ChannelMessageData can't know what to deserialize to
            if (message.TriPosType == null)
            {
                throw new NullReferenceException($"{callerMemberName} was unable to deserialize message into expected type:{typeof(TInstance)} IInstanceDataMessage.InstanceAsJson:{message.InstanceAsJson} IInstanceDataMessage.TryPosType:{message.TriPosType} IInstanceDataMessage.RequestId:{message.RequestId}");
            }

            // Type.GetType returns null for a name it can't resolve, and a null then fails the
            // equality check below.
            Type typeToDeserializeInto = Type.GetType(message.TriPosType);

            // Requires exact equality: a recorded derived type fails even when TInstance is its
            // base class.
            if (typeof(TInstance) != typeToDeserializeInto)
            {
                throw new InstanceDataMessageDeserializationException(typeof(TInstance), typeToDeserializeInto, callerMemberName);
            }

            return JsonConvert.DeserializeObject<TInstance>(message.InstanceAsJson, jsonSerializerSettings);
        }

        public static bool TryDeserializeMessageInstanceData<TInstance>(this IInstanceDataMessage message, out TInstance instance, [CallerMemberName] string callerMemberName = "")
        {
            message.ThrowIfArgIsNull(nameof(message));

            instance = default(TInstance);

            try
            {
                // Passes its own name as the caller, so any exception built inside names this
                // method, while the warning below names the original caller.
                var result = message.DeserializeInstanceDataMessage<TInstance>("TryDeserializeMessageInstanceData");

                // A JSON literal null deserializes to null and is reported as failure, and
                // instance keeps its default value.
                if (result == null)
                {
                    return false;
                }

                instance = result;
                return true;
            }
            catch (Exception e)
            {
                Log.Warn($"{callerMemberName} was unable to deserialize message into expected type:{typeof(TInstance)} IInstanceDataMessage.InstanceAsJson:{message.InstanceAsJson} IInstanceDataMessage.TryPosType:{message.TriPosType} IInstanceDataMessage.RequestId:{message.RequestId}", e, message.RequestId);
                return false;
            }
        }
    }
}
