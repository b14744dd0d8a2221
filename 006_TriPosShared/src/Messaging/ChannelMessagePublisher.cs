/*
 * Turns instances or ready-made JSON into ChannelMessage objects and passes them to the channel
 * message service for delivery. Every overload funnels into PublishMessage(string, ...), which
 * stamps the target channel on the message; Channel enum values are turned into strings with
 * ToString first. The CreateAndSave variants send to the PersistChannelMessage channel together
 * with an auto-publish target. A message that has such a target but no set time gets the current
 * local time.
 */
using System;
using Newtonsoft.Json;
using TriPos.Shared.Extensions;
using TriPos.Shared.LocalStorage.Models;

namespace TriPos.Shared.Messaging
{
    public class ChannelMessagePublisher : IChannelMessagePublisher
    {
        private readonly IChannelMessageService channelMessageService;
        private readonly JsonSerializerSettings jsonSerializerSettings;

        public ChannelMessagePublisher(IChannelMessageService channelMessageService)
        {
            Extensions.Extensions.ThrowIfArgIsNull(channelMessageService, nameof(channelMessageService));    

            this.channelMessageService = channelMessageService;
            // TypeNameHandling.All writes .NET type names into the JSON, so the receiving side can
            // rebuild the concrete types of the instance and of nested objects.
            jsonSerializerSettings = new JsonSerializerSettings
                {
                    TypeNameHandling = TypeNameHandling.All
                };
        }

        public void PublishMessage(Channel toChannel, ChannelMessage channelMessage)
        {
            PublishMessage(toChannel.ToString(), channelMessage);
        }

        public void PublishMessage(string toChannel, ChannelMessage channelMessage)
        {
            Extensions.Extensions.ThrowIfArgIsNullOrWhiteSpace(toChannel, nameof(toChannel));
            
            // This changes the caller's own message object. The service then gives each subscriber
            // a copy of it.
            channelMessage.SentToChannel = toChannel;
            channelMessageService.Publish(toChannel, channelMessage);
        }

        public void CreateAndSaveAutoPublishingMessage(ChannelMessage channelMessage, Channel nextChannelToAutoPublishTo)
        {
            CreateAndSaveAutoPublishingMessage(channelMessage, nextChannelToAutoPublishTo.ToString());
        }

        public void CreateAndSaveAutoPublishingMessage(ChannelMessage channelMessage, string nextChannelToAutoPublishTo)
        {            
            Extensions.Extensions.ThrowIfArgIsNull(channelMessage, nameof(channelMessage));
            Extensions.Extensions.ThrowIfArgIsNullOrWhiteSpace(nextChannelToAutoPublishTo, nameof(nextChannelToAutoPublishTo));

            // The target must be set before the time is defaulted, because
            // DefaultAutoPublishToChannelAfter acts only when AutoPublishToChannel is non-blank.
            channelMessage.AutoPublishToChannel = nextChannelToAutoPublishTo;
            DefaultAutoPublishToChannelAfter(channelMessage);

            PublishMessage(Channel.PersistChannelMessage, channelMessage);
        }

        public void CreateAndSaveAutoPublishingMessage<TInstance>(TInstance instance, Guid requestId, Channel nextChannelToAutoPublishTo)
        {
            // Resolves to the Channel/TInstance overload, which serializes the instance before it
            // is published to the persist channel.
            CreateAndPublishChannelMessage(Channel.PersistChannelMessage, instance, requestId, nextChannelToAutoPublishTo);
        }

        public void CreateAndSaveAutoPublishingMessage(string instanceAsJson, Guid requestId, Channel nextChannelToAutoPublishTo)
        {
            // The non-generic Channel/string overload wins over the generic one here. The JSON
            // therefore passes through unchanged and is not serialized again as a string.
            CreateAndPublishChannelMessage(Channel.PersistChannelMessage, instanceAsJson, requestId, nextChannelToAutoPublishTo);
        }

        public void CreateAndSaveAutoPublishingMessage<TInstance>(TInstance instance, Guid requestId, string nextChannelToAutoPublishTo)
        {
            CreateAndPublishChannelMessage(Channel.PersistChannelMessage, instance, requestId, nextChannelToAutoPublishTo);
        }

        public void CreateAndSaveAutoPublishingMessage(string instanceAsJson, Guid requestId, string nextChannelToAutoPublishTo)
        {
            // With the explicit string type argument, both generic string overloads match. C#
            // picks the one whose second parameter is declared as string, so the JSON is not
            // re-serialized.
            CreateAndPublishChannelMessage<string>(Channel.PersistChannelMessage.ToString(), instanceAsJson, requestId, nextChannelToAutoPublishTo);
        }

        public void CreateAndPublishChannelMessage<TInstance>(Channel publishToChannel, TInstance instance, Guid requestId, Channel nextChannelToAutoPublishTo)
        {
            // The serialized JSON is a string, so this call resolves to the JSON overload with
            // TInstance as its type argument. ChannelMessage.CreateChannelMessage thereby receives
            // the original instance type together with the text.
            CreateAndPublishChannelMessage<TInstance>(publishToChannel.ToString(), JsonConvert.SerializeObject(instance, jsonSerializerSettings), requestId, nextChannelToAutoPublishTo.ToString());
        }

        public void CreateAndPublishChannelMessage<TInstance>(Channel publishToChannel, TInstance instance, Guid requestId, string nextChannelToAutoPublishTo)
        {
            CreateAndPublishChannelMessage<TInstance>(publishToChannel.ToString(), JsonConvert.SerializeObject(instance, jsonSerializerSettings), requestId, nextChannelToAutoPublishTo.ToString());
        }

        public void CreateAndPublishChannelMessage(Channel publishToChannel, string instanceAsJson, Guid requestId, Channel nextChannelToAutoPublishTo)
        {
            CreateAndPublishChannelMessage<string>(publishToChannel.ToString(), instanceAsJson, requestId, nextChannelToAutoPublishTo.ToString());
        }

        public void CreateAndPublishChannelMessage<TInstance>(string publishToChannel, TInstance instance, Guid requestId, string nextChannelToAutoPublishTo = "")
        {
            CreateAndPublishChannelMessage<TInstance>(publishToChannel, JsonConvert.SerializeObject(instance, jsonSerializerSettings), requestId, nextChannelToAutoPublishTo);
        }

        /// <summary>
        /// Validates the input before building the message: a blank channel or a Guid.Empty request
        /// id throws.
        /// </summary>
        public void CreateAndPublishChannelMessage<TInstanceAsJson>(string publishToChannel,string instanceAsJson, Guid requestId, string nextChannelToAutoPublishTo = "")
        {
            Extensions.Extensions.ThrowIfArgIsNullOrWhiteSpace(publishToChannel, nameof(publishToChannel));
            Extensions.Extensions.ThrowIfGuidArgIsEmpty(requestId, nameof(requestId));

            var channelMessage = ChannelMessage.CreateChannelMessage<TInstanceAsJson>(instanceAsJson, requestId, nextChannelToAutoPublishTo);
            DefaultAutoPublishToChannelAfter(channelMessage);

            PublishMessage(publishToChannel, channelMessage);
        }

        private static void DefaultAutoPublishToChannelAfter(ChannelMessage channelMessage)
        {
            // DateTime.MaxValue stands for an unset time. For example, target "X" with MaxValue
            // gets DateTime.Now. A message with an explicit time, or with no target, is left
            // unchanged.
            if (!string.IsNullOrWhiteSpace(channelMessage.AutoPublishToChannel)
                && channelMessage.AutoPublishToChannelAfter == DateTime.MaxValue)
            {
                channelMessage.AutoPublishToChannelAfter = DateTime.Now;
            }
        }
    }
}
