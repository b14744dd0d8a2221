using System;
using TriPos.Shared.Extensions;
using TriPos.Shared.LocalStorage.Models;
using TriPos.Shared.Logging;
using Newtonsoft.Json;

namespace TriPos.Shared.Messaging
{
    /// <seealso cref="TriPos.Shared.Messaging.IChannelMessagePublisher" />
    public class ChannelMessagePublisher : IChannelMessagePublisher
    {
        /// <summary>
        /// The local message service
        /// </summary>
        private readonly IChannelMessageService channelMessageService;
        /// <summary>
        /// TypeNameHandling.All writes .NET type names into the JSON so that the payload can be
        /// read back as its concrete type.
        /// </summary>
        private readonly JsonSerializerSettings jsonSerializerSettings;


        /// <summary>
        /// Initializes a new instance of the <see cref="ChannelMessagePublisher"/> class.
        /// </summary>
        /// <param name="channelMessageService">The local message service.</param>
        /// <exception cref="System.ArgumentNullException">localMessageService</exception>
        public ChannelMessagePublisher(IChannelMessageService channelMessageService)
        {
            // The parameter name reported here is "localMessageService", not
            // "channelMessageService".
            channelMessageService.ThrowIfArgIsNull<IChannelMessageService>("localMessageService");
            this.channelMessageService = channelMessageService;
            this.jsonSerializerSettings = new JsonSerializerSettings {TypeNameHandling = TypeNameHandling.All};
        }

        /// <summary>
        /// Publishes the message.
        /// </summary>
        /// <param name="toChannel">To channel.</param>
        /// <param name="channelMessage">The channel message.</param>
        public void PublishMessage(Channel toChannel, ChannelMessage channelMessage)
        {
            // Simply post to the Service.
            PublishMessage(toChannel.ToString(), channelMessage);
        }

        /// <summary>
        /// Publishes the message.
        /// </summary>
        /// <param name="toChannel">To channel.</param>
        /// <param name="channelMessage">The channel message.</param>
        public void PublishMessage(string toChannel, ChannelMessage channelMessage)
        {
            toChannel.ThrowIfArgIsNullOrWhiteSpace("toChannel");
            // Sets SentToChannel on the caller's object before publishing, so the caller's message
            // is changed as well.
            channelMessage.SentToChannel = toChannel;
            channelMessageService.Publish(toChannel, channelMessage);
        }

        /// <summary>
        /// Creates the and publish channel message that will be auto published after the configured timer expires.
        /// </summary>
        /// <param name="channelMessage">The channel message.</param>
        /// <param name="nextChannelToAutoPublishTo">The next channel to automatic publish to.</param>
        /// <exception cref="ArgumentNullException">channelMessage
        /// or
        /// nextChannelToAutoPublishTo</exception>
        public void CreateAndSaveAutoPublishingMessage(ChannelMessage channelMessage, Channel nextChannelToAutoPublishTo)
        {
            // Runs the same checks and defaulting as the string overload, then publishes to
            // PersistChannelMessage.
            CreateAndSaveAutoPublishingMessage(channelMessage, nextChannelToAutoPublishTo.ToString());
        }

        /// <summary>
        /// Creates the and publish channel message that will be auto published after the configured timer expires.
        /// </summary>
        /// <param name="channelMessage">The channel message.</param>
        /// <param name="nextChannelToAutoPublishTo">The next channel to automatic publish to.</param>
        /// <exception cref="ArgumentNullException">channelMessage
        /// or
        /// nextChannelToAutoPublishTo</exception>
        public void CreateAndSaveAutoPublishingMessage(ChannelMessage channelMessage, string nextChannelToAutoPublishTo)
        {
            channelMessage.ThrowIfArgIsNull<ChannelMessage>("channelMessage");
            nextChannelToAutoPublishTo.ThrowIfArgIsNullOrWhiteSpace("nextChannelToAutoPublishTo");
            // Update the Channel Message for Auto Publishing
            channelMessage.AutoPublishToChannel = nextChannelToAutoPublishTo;
            // If the Message is not configured for Transport Remotely we
            // need to default the publishing since it will not be dispatched
            // by another local host.

            DefaultAutoPublishToChannelAfter(channelMessage);
            // Let the universe know of our intentions
            PublishMessage(Channel.PersistChannelMessage, channelMessage);
        }


        /// <summary>
        /// Creates the and block and save auto publishing message.
        /// </summary>
        /// <typeparam name="TInstance">The type of the instance.</typeparam>
        /// <param name="instance">The instance.</param>
        /// <param name="requestId">The request identifier.</param>
        /// <param name="nextChannelToAutoPublishTo">The next channel to automatic publish to.</param>
        public void CreateAndSaveAutoPublishingMessage<TInstance>(TInstance instance, Guid requestId,
             Channel nextChannelToAutoPublishTo)
        {
            CreateAndPublishChannelMessage<TInstance>(Channel.PersistChannelMessage, instance, requestId,
                nextChannelToAutoPublishTo);
        }

        /// <summary>
        /// Creates the and block and save auto publishing message.
        /// </summary>
        /// <param name="instanceAsJson">The instance.</param>
        /// <param name="requestId">The request identifier.</param>
        /// <param name="nextChannelToAutoPublishTo">The next channel to automatic publish to.</param>
        public void CreateAndSaveAutoPublishingMessage(string instanceAsJson, Guid requestId,
            Channel nextChannelToAutoPublishTo)
        {
            CreateAndPublishChannelMessage<string>(Channel.PersistChannelMessage.ToString(), instanceAsJson, requestId,
                nextChannelToAutoPublishTo.ToString());
        }


        /// <summary>
        /// Creates the and block and save auto publishing message.
        /// </summary>
        /// <typeparam name="TInstance">The type of the instance.</typeparam>
        /// <param name="instance">The instance.</param>
        /// <param name="requestId">The request identifier.</param>
        /// <param name="nextChannelToAutoPublishTo">The next channel to automatic publish to.</param>
        public void CreateAndSaveAutoPublishingMessage<TInstance>(TInstance instance, Guid requestId,
            string nextChannelToAutoPublishTo)
        {
            CreateAndPublishChannelMessage<TInstance>(Channel.PersistChannelMessage, instance, requestId,
                nextChannelToAutoPublishTo);
        }

        /// <summary>
        /// Creates the and block and save auto publishing message.
        /// </summary>
        /// <param name="instanceAsJson">The instance.</param>
        /// <param name="requestId">The request identifier.</param>
        /// <param name="nextChannelToAutoPublishTo">The next channel to automatic publish to.</param>
        public void CreateAndSaveAutoPublishingMessage(string instanceAsJson, Guid requestId,
            string nextChannelToAutoPublishTo)
        {
            // The payload is passed as JSON text and stored as given, and TriPosType becomes
            // System.String.
            CreateAndPublishChannelMessage<string>(Channel.PersistChannelMessage.ToString(), instanceAsJson, requestId,
                nextChannelToAutoPublishTo);
        }

        /// <summary>
        /// Creates the and block channel message.
        /// </summary>
        /// <typeparam name="TInstance">The type of the instance.</typeparam>
        /// <param name="publishToChannel">The publish to channel.</param>
        /// <param name="instance">The instance.</param>
        /// <param name="requestId">The request identifier.</param>
        /// <param name="nextChannelToAutoPublishTo">The next channel to automatic publish to.</param>
        public void CreateAndPublishChannelMessage<TInstance>(Channel publishToChannel, TInstance instance,
            Guid requestId, Channel nextChannelToAutoPublishTo)
        {
            // Every overload that takes an instance serializes it here, then calls the string
            // overload with the JSON.
            CreateAndPublishChannelMessage<TInstance>(publishToChannel.ToString(),
                JsonConvert.SerializeObject(instance,jsonSerializerSettings), requestId,
                nextChannelToAutoPublishTo.ToString());
        }

        /// <summary>
        /// Creates the and block channel message.
        /// </summary>
        /// <typeparam name="TInstance">The type of the instance.</typeparam>
        /// <param name="publishToChannel">The publish to channel.</param>
        /// <param name="instance">The instance.</param>
        /// <param name="requestId">The request identifier.</param>
        /// <param name="nextChannelToAutoPublishTo">The next channel to automatic publish to.</param>
        public void CreateAndPublishChannelMessage<TInstance>(Channel publishToChannel, TInstance instance,
            Guid requestId, string nextChannelToAutoPublishTo)
        {
            CreateAndPublishChannelMessage<TInstance>(publishToChannel.ToString(),
                JsonConvert.SerializeObject(instance,jsonSerializerSettings), requestId,
                nextChannelToAutoPublishTo.ToString());
        }

        /// <summary>
        /// Creates the and block channel message.
        /// </summary>
        /// <typeparam name="TInstance">The type of the instance.</typeparam>
        /// <param name="publishToChannel">The publish to channel.</param>
        /// <param name="instance">The instance.</param>
        /// <param name="requestId">The request identifier.</param>
        /// <param name="nextChannelToAutoPublishTo">The next channel to automatic publish to.</param>
        public void CreateAndPublishChannelMessage<TInstance>(string publishToChannel, TInstance instance,
            Guid requestId, string nextChannelToAutoPublishTo = "")
        {
            // A string passed as instance is serialized again here, since this generic overload
            // takes priority over the non-generic string one.
            CreateAndPublishChannelMessage<TInstance>(publishToChannel, JsonConvert.SerializeObject(instance,jsonSerializerSettings),
                requestId, nextChannelToAutoPublishTo);
        }

        /// <summary>
        /// Creates the and block channel message.
        /// </summary>
        /// <typeparam name="TInstanceAsJson">The type of the instance as json.</typeparam>
        /// <param name="publishToChannel">The publish to channel.</param>
        /// <param name="instanceAsJson">The instance as json.</param>
        /// <param name="requestId">The request identifier.</param>
        /// <param name="nextChannelToAutoPublishTo">The next channel to automatic publish to.</param>
        /// <exception cref="System.ArgumentNullException">
        /// publishedToChannel
        /// or
        /// requestId
        /// </exception>
        public void CreateAndPublishChannelMessage<TInstanceAsJson>(string publishToChannel, string instanceAsJson,
            Guid requestId, string nextChannelToAutoPublishTo = "")
        {
            publishToChannel.ThrowIfArgIsNullOrWhiteSpace("publishToChannel");
            // An empty request id is rejected here, because the record would fail IsValidForSave
            // when it is saved.
            requestId.ThrowIfGuidArgIsEmpty("requestId");
            // TInstanceAsJson is used only to record the type name; instanceAsJson is stored as
            // given.
            var channelMessage = ChannelMessage.CreateChannelMessage<TInstanceAsJson>(instanceAsJson, requestId,
                nextChannelToAutoPublishTo);

            // If the Message is not configured for Transport Remotely we
            // need to default the publishing since it will not be dispatched
            // by another local host.

            DefaultAutoPublishToChannelAfter(channelMessage);

            // Let the universe know of our intentions
            PublishMessage(publishToChannel, channelMessage);
        }

        /// <summary>
        /// Defaults the of we cant transport remotely.
        /// </summary>
        /// <param name="channelMessage">The channel message.</param>
        private static void DefaultAutoPublishToChannelAfter(ChannelMessage channelMessage)
        {
            // IF we have something to publish remotely and 
            // we are told not to publish it remotely
            // default it for publishing.
            if (!String.IsNullOrWhiteSpace(channelMessage.AutoPublishToChannel)
                &&
                channelMessage.AutoPublishToChannelAfter == DateTime.MaxValue)
            {
                // Local time is used, unlike LastTouchedOnUtc, so anything that compares this
                // value must also use local time.
                channelMessage.AutoPublishToChannelAfter = DateTime.Now;
            }
        }
    }
}
