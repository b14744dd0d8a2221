/*
 * Sends channel messages in one of two ways: publishes them at once to a channel, or saves them so
 * they publish themselves later to a next channel. Each operation comes in a Channel-enum form and
 * a string-channel form. The instance-based forms take either a typed object or its JSON text.
 * They also take a request Guid that ties the message to its request.
 */
using System;
using TriPos.Shared.LocalStorage.Models;

namespace TriPos.Shared.Messaging
{
    public interface IChannelMessagePublisher
    {
        void PublishMessage(Channel toChannel, ChannelMessage channelMessage);

        void PublishMessage(string toChannel, ChannelMessage channelMessage);

        /// <summary>
        /// Saves an already built message rather than building one from an instance and request id.
        /// </summary>
        void CreateAndSaveAutoPublishingMessage(ChannelMessage channelMessage, Channel nextChannelToAutoPublishTo);

        void CreateAndSaveAutoPublishingMessage(ChannelMessage channelMessage, string nextChannelToAutoPublishTo);

        void CreateAndSaveAutoPublishingMessage<TInstance>(
            TInstance instance,
            Guid requestId,
            Channel nextChannelToAutoPublishTo);

        void CreateAndSaveAutoPublishingMessage(string instanceAsJson, Guid requestId, Channel nextChannelToAutoPublishTo);

        void CreateAndSaveAutoPublishingMessage<TInstance>(
            TInstance instance,
            Guid requestId,
            string nextChannelToAutoPublishTo);

        void CreateAndSaveAutoPublishingMessage(string instanceAsJson, Guid requestId, string nextChannelToAutoPublishTo);

        void CreateAndPublishChannelMessage<TInstance>(
            Channel publishToChannel,
            TInstance instance,
            Guid requestId,
            Channel nextChannelToAutoPublishTo);

        void CreateAndPublishChannelMessage<TInstance>(
            string publishToChannel,
            TInstance instance,
            Guid requestId,
            string nextChannelToAutoPublishTo = "");

        void CreateAndPublishChannelMessage(
            Channel publishToChannel,
            string instanceAsJson,
            Guid requestId,
            Channel nextChannelToAutoPublishTo);

        void CreateAndPublishChannelMessage<TInstanceAsJson>(
            string publishToChannel,
            string instanceAsJson,
            Guid requestId,
            string nextChannelToAutoPublishTo = "");
    }
}
