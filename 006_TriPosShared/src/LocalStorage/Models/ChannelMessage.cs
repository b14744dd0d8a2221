/*
 * A stored message that carries a serialized instance and its type name, plus bookkeeping for
 * retries, the channel it was sent to, and optional automatic republishing to a named channel. The
 * CreateChannelMessage overloads all lead to one builder: Channel values become their ToString
 * names, and objects are serialized with Json.NET before the JSON-string form builds the message.
 * DeadChannelMessage adds obituary text to the same shape.
 */
using Newtonsoft.Json;
using System;
using TriPos.Shared.Messaging;

namespace TriPos.Shared.LocalStorage.Models
{
    public class ChannelMessage : LocalInstanceStorageEntity
    {
        public ChannelMessage()
        {
            AutoPublishToChannel = string.Empty;
            TransactionId = string.Empty;
            SentToChannel = string.Empty;
            TransactionId = string.Empty;
            AutoPublishToChannelAfter = DateTime.MaxValue;
        }
        public Int32 RetryAttempts { get; set; }

        /// <summary>
        /// Remember the channel this message was sent too.
        /// </summary>
        public String SentToChannel { get; set; }


        /// <summary>
        /// A null or empty string means not to auto publish, otherwise supply the name of the queue for autoPublish
        /// </summary>
        public String AutoPublishToChannel { get; set; }

        /// <summary>
        /// Defaults to DateTime.MaxValue which means to never try and AutoPublish via <seealso cref="AutoPublishToChannel"/>
        /// </summary>
        public DateTime AutoPublishToChannelAfter { get; set; }

        public String TransactionId { get; set; }

        /// <summary>
        /// Counts one more attempt and refreshes LastTouchedOnUtc, so the cleanup timestamp
        /// reflects the latest retry.
        /// </summary>
        public void IncrementRetryAndTouch()
        {
            RetryAttempts++;
            LastTouchedOnUtc = DateTime.UtcNow;
        }

        public static ChannelMessage CreateChannelMessage<TInstance>(TInstance instance, Guid requestId, Channel nextChannelToAutoPublishTo)
        {
            return CreateChannelMessage(instance, requestId, nextChannelToAutoPublishTo.ToString());
        }

        public static ChannelMessage CreateChannelMessage<TInstance>(TInstance instance, Guid requestId, String nextChannelToAutoPublishTo = "")
        {
            // TriPosType comes from typeof(TInstance), the static type argument, so a subclass
            // passed as its base type is recorded under the base type's name.
            return CreateChannelMessage<TInstance>(JsonConvert.SerializeObject(instance), requestId, nextChannelToAutoPublishTo);
        }

        public static ChannelMessage CreateChannelMessage<TInstanceAsJson>(String instanceAsJson, Guid requestId, Channel nextChannelToAutoPublishTo)
        {
            return CreateChannelMessage<TInstanceAsJson>(instanceAsJson, requestId, nextChannelToAutoPublishTo.ToString());
        }

        /// <summary>
        /// Every overload ends here. The default empty channel leaves auto publishing off,
        /// RetryAttempts starts at zero, and AutoPublishToChannelAfter keeps the constructor's
        /// MaxValue.
        /// </summary>
        public static ChannelMessage CreateChannelMessage<TInstanceAsJson>(String instanceAsJson, Guid requestId, String nextChannelToAutoPublishTo = "")
        {
            return new ChannelMessage
            {
                RequestId = requestId,
                InstanceAsJson = instanceAsJson,
                TriPosType = typeof(TInstanceAsJson).AssemblyQualifiedName,
                AutoPublishToChannel = nextChannelToAutoPublishTo
            };
        }

        public String ToJsonString()
        {
            return JsonConvert.SerializeObject(this);
        }

        /// <summary>
        /// MemberwiseClone creates an object of the runtime type, so cloning a DeadChannelMessage
        /// gives a DeadChannelMessage with its Obituary copied.
        /// </summary>
        public virtual ChannelMessage CloneShallow()
        {
            return (ChannelMessage)MemberwiseClone();
        }
    }

    public class DeadChannelMessage : ChannelMessage
    {
        public string Obituary { get; set; }
    }
}
