using System;
using System.Threading.Tasks;
using TriPos.Pipeline.Common;
using TriPos.Pipeline.Processes.Transactions.Processes;
using TriPos.Shared;
using TriPos.Shared.Extensions;
using TriPos.Shared.LocalStorage.Models;
using TriPos.Shared.LocalStorage.Repositories;
using TriPos.Shared.Logging;
using TriPos.Shared.Messaging;
using TriPos.Shared.Models;
using TriPos.Shared.Requests;

namespace TriPos.Pipeline.Messaging
{
    /// <summary>
    /// parts of triPOS will publish the CardForceOfflineRequestDto once a transaction has been successfully 
    /// taken offline. This class will bubble in the channel subscribing agents that are subscribed to this 
    /// Channel: CardForceOfflineRequestChannel. Once the message is bubbled to this class, this class will
    /// try to force this transaction to the host.
    /// </summary>
    [SubscribeHandlerToChannels(Channel.PostForceToHost)]
    public class PostForceToHost : ChannelSubscriber
    {
        
        private readonly IChannelMessageRepository _channelMessageRepository;
        private readonly IProcessRequest<CardForceOfflineRequestDto, CardForceOfflineResponseDto> _cardForceOfflineProcess;
        private readonly IVerificationAgent<ExpressHostConnectivityVerificationResult> _hostConnectionVerificationAgent;

        /// <summary>
        /// Argument names passed to ThrowIfArgIsNull in the messages it raises.
        /// </summary>
        private const string ChannelMessageRepository = "channelMessageRepository";
        private const string CardForceOfflineProcess = "cardForceOfflineProcess";
        private const string ArgumentName = "message";

        public int MaxForceRetryAttempts { get; private set; }
        public double MinutesBetweenRetries { get; private set; }

        public PostForceToHost(IProcessRequest<CardForceOfflineRequestDto, CardForceOfflineResponseDto> cardForceOfflineProcess,
                               IChannelMessageRepository channelMessageRepository,
                               IVerificationAgent<ExpressHostConnectivityVerificationResult> hostConnectionVerificationAgent)
        {
            channelMessageRepository.ThrowIfArgIsNull(ChannelMessageRepository);
            cardForceOfflineProcess.ThrowIfArgIsNull(CardForceOfflineProcess);
            _hostConnectionVerificationAgent = hostConnectionVerificationAgent;
            _channelMessageRepository = channelMessageRepository;
            _cardForceOfflineProcess = cardForceOfflineProcess;

            // 288 attempts at 5 minutes apart covers 24 hours, because 24 × 60 / 5 = 288. Changing
            // either value changes how long a stored sale is retried.
            MaxForceRetryAttempts = 288;  //Default this value to 24 hr.s worth of attempts 24hr. * 60 min. /5 min. = 288 rows
            MinutesBetweenRetries = 5.0;  //Default this to 5 min.
        }

        public override void HandleMessage(ChannelMessage message)
        {
            message.ThrowIfArgIsNull(ArgumentName);

            //Ensure we have the neccessary data we need to perform a force to host.
            CardForceOfflineRequestDto forceRequestDto;
            // A payload that cannot be read will never succeed, so it is deleted at once rather
            // than retried.
            if (!message.TryDeserializeMessageInstanceData(out forceRequestDto))
            {
                MarkMessageAsDead(message);
                return;
            }

            //These messages should expire after the MaxForceRetryAttempts has been reached.
            if (MaxRetriesReached(message.RetryAttempts))
            {
                MarkMessageAsDead(message, forceRequestDto.ToJson());
                return;
            }

            // When the host cannot be reached, the retry count stays the same. Offline time
            // therefore does not use up attempts, and a message may be retried for longer than 24
            // hours.
            if (!(bool) _hostConnectionVerificationAgent.Verify())
            {
                //Dont increment the attempt counter here because we havent a chance to actually force the
                //transaction yet. This is just that we need to hold the message off.
                Log.Debug(
                    $"PostForceToHost: Could not connect to host, requeue message without incrementing retry and attempt again later.", forceRequestDto);
                RepublishMessageToThisChannel(message);
                return;

            }

            //We need to mark the retry counter before actually attempting this force. Timestamp will be updated
            //in this method.
            message.IncrementRetryAndTouch();

            // The handler is synchronous, so it blocks on the async force. ConfigureAwait(false)
            // inside TryForceProcessAsync keeps this from deadlocking on a captured context.
            var result =  TryForceProcessAsync(forceRequestDto).GetAwaiter().GetResult();
            var responseDto = result.Item2;
            // An exception and a host failure both give false here. In that case responseDto may
            // be null, so it is read only on success.
            if (result.Item1)
            {
                //The response coming back indicates that the force succeeded
                Log.Debug(
                     $"PostForceToHost: Successfully posted an offline force to host. TransactionId:{responseDto.TransactionId} RequestId:{message.RequestId}, transactionDateTime:{responseDto.TransactionDateTime} Amount:{forceRequestDto.TotalAmount}",
                    forceRequestDto);
                // The message is deleted only after a confirmed host success. Every other path
                // keeps it or requeues it.
                _channelMessageRepository.Delete(message.Id);
                return;
            }

            //This means we had some unexpected response come back. Secure this transaction for a future attempt to force.
            Log.Error(
                $"PostForceToHost: FAILED TO post an offline force to host this transaction will be attempted again. Attempt:{message.RetryAttempts} RequestId:{message.RequestId}, Amount:{forceRequestDto.TotalAmount}", forceRequestDto);
            RepublishMessageToThisChannel(message);
        }

        /// <summary>
        /// Logs the transaction details for manual follow-up and then deletes the message, so no
        /// further retries happen. The payload is empty when it could not be deserialized.
        /// </summary>
        private void MarkMessageAsDead(ChannelMessage message, string instanceDataAsJson = "")
        {
            message.IncrementRetryAndTouch();

            Log.Error("triPOS was unable to successfully post this transaction to the host. Please contact customer care or you may not recive funds for this transaction.\n" +
                      " Data for customer care, Transaction Details:" + instanceDataAsJson);

            _channelMessageRepository.Delete(message.Id);
        }

        private void RepublishMessageToThisChannel(ChannelMessage message)
        {
            // The next run is five minutes after the last touch. For example, a message touched at
            // 10:00 UTC is published again at 10:05 UTC.
            message.AutoPublishToChannelAfter = CalculateNextAttemptDate(message.LastTouchedOnUtc);

            //Force this request through another cycle
            ChannelMessagePublisher.CreateAndSaveAutoPublishingMessage(message, Channel.PostForceToHost);
        }
        
        private DateTime CalculateNextAttemptDate(DateTime lastTouchedOnUtc)
        {
            return lastTouchedOnUtc.AddMinutes(MinutesBetweenRetries);
        }

        private bool MaxRetriesReached(int retryAttempts)
        {
            return retryAttempts >= MaxForceRetryAttempts;

        }

        private async Task<Tuple<bool, CardForceOfflineResponseDto>> TryForceProcessAsync(CardForceOfflineRequestDto forceRequestDto)
        {
            try
            {
                //ConfigureAwait(false), the continuation does not need to resume on the calling context.
                var forceResponseDto = await _cardForceOfflineProcess.ProcessRequestAsync(forceRequestDto).ConfigureAwait(false);
                // Success means the process returned without reporting a host failure.
                return new Tuple<bool, CardForceOfflineResponseDto>( !forceResponseDto.EncounteredHostFailure, forceResponseDto);
            }
            catch (Exception x)
            {
                Log.Error($"PostForceToHost: Attempted to send a force message and failed. forceRequestDto:{forceRequestDto.ToJson()}", x, forceRequestDto);
                return new Tuple<bool, CardForceOfflineResponseDto>(false,null);
            }
        }
    }
}
