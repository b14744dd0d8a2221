using System;
using TriPos.Shared.Messaging;
using Newtonsoft.Json;


namespace TriPos.Shared.LocalStorage.Models
{
    /// <summary>
    /// A Message
    /// </summary>
    public class ChannelMessage : LocalInstanceStorageEntity
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ChannelMessage"/> class.
        /// </summary>
        public ChannelMessage()
        {
            // Empty strings instead of null let callers test fields without null checks;
            // TransactionId is set twice.
            AutoPublishToChannel = string.Empty;
            TransactionId = string.Empty;
            SentToChannel = string.Empty;
            TransactionId = string.Empty;
            // MaxValue means no due time has been set; ChannelMessagePublisher replaces it with
            // the current time when a target channel is present.
            AutoPublishToChannelAfter = DateTime.MaxValue;
        }

        /// <summary>
        /// Gets or sets the retry attempts.
        /// </summary>
        /// <value>The retry attempts.</value>
        public int RetryAttempts { get; set; }

        /// <summary>
        /// Gets or sets the channel.
        /// </summary>
        /// <value>The channel.</value>
        public string SentToChannel { get; set; }


        /// <summary>
        /// Gets or sets the channel to automatically publish to.
        /// </summary>
        /// <value>The channel to automatically publish to.</value>
        public string AutoPublishToChannel { get; set; }

        /// <summary>
        /// Gets or sets to publish to channel after.
        /// </summary>
        /// <value>To publish to channel after.</value>
        public DateTime AutoPublishToChannelAfter { get; set; }

        /// <summary>
        /// Gets or sets the transaction identifier.
        /// </summary>
        /// <value>The transaction identifier.</value>
        public string TransactionId { get; set; }

        /// <summary>
        /// Increments the retry and touch.
        /// </summary>
        public void IncrementRetryAndTouch()
        {
            // Each retry also refreshes LastTouchedOnUtc, so the touch time shows the last
            // attempt.
            RetryAttempts++;
            LastTouchedOnUtc = DateTime.UtcNow;
        }

        /// <summary>
        /// Creates the channel message.
        /// </summary>
        /// <typeparam name="TInstance">The type of the instance.</typeparam>
        /// <param name="requestId">The request identifier.</param>
        /// <param name="instance">The instance.</param>
        /// <param name="nextChannelToAutoPublishTo">The next channel to automatic publish to.</param>
        /// <returns>ChannelMessage.</returns>
        public static ChannelMessage CreateChannelMessage<TInstance>(TInstance instance, Guid requestId, 
            Channel nextChannelToAutoPublishTo)
        {
            return CreateChannelMessage(instance, requestId, nextChannelToAutoPublishTo.ToString());
        }

        /// <summary>
        /// Creates the channel message.
        /// </summary>
        /// <typeparam name="TInstance">The type of the instance.</typeparam>
        /// <param name="requestId">The request identifier.</param>
        /// <param name="instance">The instance.</param>
        /// <param name="nextChannelToAutoPublishTo">The next channel to automatic publish to.</param>
        /// <returns>ChannelMessage.</returns>
        public static ChannelMessage CreateChannelMessage<TInstance>(TInstance instance, Guid requestId, 
            string nextChannelToAutoPublishTo = "")
        {
            // Uses the default serializer settings, with no type names, unlike the publisher;
            // passing a string here wraps it as a quoted JSON string.
            return CreateChannelMessage<TInstance>(JsonConvert.SerializeObject(instance), requestId, nextChannelToAutoPublishTo);
        }

        /// <summary>
        /// Creates the channel message.
        /// </summary>
        /// <typeparam name="TInstanceAsJson">The type of the instance as json.</typeparam>
        /// <param name="requestId">The request identifier.</param>
        /// <param name="instanceAsJson">The instance as json.</param>
        /// <param name="nextChannelToAutoPublishTo">The channel postion for this message.</param>
        /// <returns>ChannelMessage.</returns>
        public static ChannelMessage CreateChannelMessage<TInstanceAsJson>(string instanceAsJson, Guid requestId, 
            Channel nextChannelToAutoPublishTo)
        {
            return CreateChannelMessage<TInstanceAsJson>(instanceAsJson, requestId, nextChannelToAutoPublishTo.ToString());
        }

        /// <summary>
        /// Creates the channel message.
        /// </summary>
        /// <typeparam name="TInstanceAsJson">The type of the instance as json.</typeparam>
        /// <param name="requestId">The request identifier.</param>
        /// <param name="instanceAsJson">The instance as json.</param>
        /// <param name="nextChannelToAutoPublishTo">The channel postion for this message.</param>
        /// <returns>ChannelMessage.</returns>
        public static ChannelMessage CreateChannelMessage<TInstanceAsJson>(string instanceAsJson, Guid requestId, 
            string nextChannelToAutoPublishTo = "")
        {
            var channelMessage = new ChannelMessage
            {
                RequestId = requestId,
                InstanceAsJson = instanceAsJson,
                TriPosType = typeof(TInstanceAsJson).AssemblyQualifiedName,
                AutoPublishToChannel = nextChannelToAutoPublishTo
            };
            // AutoPublishToChannelAfter keeps its MaxValue default here.
            return channelMessage;
        }

        /// <summary>
        /// To the json string.
        /// </summary>
        /// <returns>System.String.</returns>
        public string ToJsonString()
        {
            return JsonConvert.SerializeObject(this);
        }

        /// <summary>
        /// Clones the shallow.
        /// </summary>
        /// <returns>ChannelMessage.</returns>
        public virtual ChannelMessage CloneShallow()
        {
            // MemberwiseClone copies field values, so the clone shares the same string instances.
            return (ChannelMessage)this.MemberwiseClone();
        }
    }
}
