/*
 * Delivers queued transaction updates from the PostTransactionUpdateToHost channel to the host,
 * with the same retry scheme as the reversal handler. Each message is deserialized into a
 * TransactionUpdateRequestDto and passed to the injected update process. Success deletes the
 * message. A caught failure saves it with a higher retry count and a future
 * AutoPublishToChannelAfter for PublishAutoChannelMessages to pick up. A message that cannot be
 * deserialized or has reached the limit is logged as an error and deleted.
 */
using System;
using System.Threading.Tasks;
using ServiceStack;
using TriPos.Pipeline.Processes.Transactions.Processes;
using TriPos.Shared.Extensions;
using TriPos.Shared.LocalStorage.Models;
using TriPos.Shared.LocalStorage.Repositories;
using TriPos.Shared.Logging;
using TriPos.Shared.Messaging;
using TriPos.Shared.Models;

namespace TriPos.Pipeline.Messaging
{
    [SubscribeHandlerToChannels(Channel.PostTransactionUpdateToHost)]
    public class PostTransactionUpdateToHost : ChannelSubscriber
    {
        /// <summary>
        /// Once a message records 21 attempts it is logged and deleted instead of retried.
        /// </summary>
        private const int MaxReversalRetryAttempts = 21;

        private readonly IProcessRequest<TransactionUpdateRequestDto, TransactionUpdateResponseDto> _transactionUpdateProcess;
        private readonly IChannelMessageRepository _channelMessageRepository;

        /// <summary>
        /// This is the exponent applied to the attempt count in CalculateNextAttemptDate.
        /// </summary>
        public const int AttemptsExponentialIncrease = 3;

        public PostTransactionUpdateToHost(
            IProcessRequest<TransactionUpdateRequestDto, TransactionUpdateResponseDto> transactionUpdateProcess,
            IChannelMessageRepository channelMessageRepository)
        {
            transactionUpdateProcess.ThrowIfArgIsNull(nameof(transactionUpdateProcess));
            channelMessageRepository.ThrowIfArgIsNull(nameof(channelMessageRepository));
            _transactionUpdateProcess = transactionUpdateProcess;
            _channelMessageRepository = channelMessageRepository;
        }

        /// <summary>
        /// Declared async void, so control returns to the publisher at the first await, and the
        /// delete or reschedule runs when the host call completes, on whatever thread
        /// ConfigureAwait(false) resumes on.
        /// </summary>
        public override async void HandleMessage(ChannelMessage message)
        {
            message.ThrowIfArgIsNull(nameof(message));
            if (MaxRetriesReached(message.RetryAttempts))
            {
                MarkMessageAsDead(message);
                return;
            }
            if (!message.TryDeserializeMessageInstanceData<TransactionUpdateRequestDto>(out var transactionUpdateRequestDto))
            {
                MarkMessageAsDead(message);
                return;
            }
            // Only the success flag decides the path: false leads to a scheduled retry, true to
            // deletion.
            var (success, response) = await TryTransactionUpdateProcessAsync(transactionUpdateRequestDto).ConfigureAwait(false);
            if (!success)
            {
                RepublishMessageToThisChannel(message);
                return;

            }
            Log.Info($"{nameof(PostTransactionUpdateToHost)}: successfully posted this transaction update to the host. Message:"
                + $"{message.ToJsonString()}",
                transactionUpdateRequestDto);
            _channelMessageRepository.Delete(message.Id);
        }

        /// <summary>
        /// The transaction id appears in the error log only when the payload deserializes; the
        /// message is then deleted and not retried.
        /// </summary>
        private void MarkMessageAsDead(ChannelMessage message)
        {
            message.IncrementRetryAndTouch();
            var requestId = message.RequestId.ToString();
            var transactionId = "not available";
            if (message.TryDeserializeMessageInstanceData<TransactionUpdateRequestDto>(out var transactionUpdateRequestDto))
            {
                transactionId = transactionUpdateRequestDto.TransactionId;
            }

            Log.Error("triPOS was unable to successfully post a transaction update for this transaction. \n "
                + $"Details of transaction update: transactionId: {transactionId}, requestId: {requestId}",
                request: transactionUpdateRequestDto);
            _channelMessageRepository.Delete(message.Id);
        }

        private void RepublishMessageToThisChannel(ChannelMessage message)
        {
            Log.Info($"{nameof(PostTransactionUpdateToHost)}: Could not post TransactionUpdate to the host. Message:"
                     + $"{message.ToJsonString()}");
            // Incrementing first means the delay below is computed from the updated attempt count.
            message.IncrementRetryAndTouch();
            message.AutoPublishToChannelAfter = CalculateNextAttemptDate(message.RetryAttempts, message.LastTouchedOnUtc);
            message.AutoPublishToChannel = Channel.PostTransactionUpdateToHost.ToString();
            Log.Info($"{nameof(PostTransactionUpdateToHost)}: Queue this message up to try again. Message:"
                     + $"{message.ToJsonString()}");
            _channelMessageRepository.Save(message);
        }

        private DateTime CalculateNextAttemptDate(int attempts, DateTime lastTouchedOnUtc)
        {
            // With exponent 3, a count of 3 schedules the next try 27 minutes after
            // LastTouchedOnUtc, and a count of 10 schedules it 1000 minutes later.
            return lastTouchedOnUtc.AddMinutes(Math.Pow(attempts, AttemptsExponentialIncrease));
        }

        private bool MaxRetriesReached(int retryAttempts)
        {
            return retryAttempts >= MaxReversalRetryAttempts;
        }

        /// <summary>
        /// Any exception from the update process is logged with the request and turned into a false
        /// result, so failures take the retry path instead of propagating.
        /// </summary>
        private async Task<Tuple<bool, TransactionUpdateResponseDto>> TryTransactionUpdateProcessAsync(
            TransactionUpdateRequestDto transactionUpdateRequestDto)
        {
            try
            {
                var result = await _transactionUpdateProcess.ProcessRequestAsync(transactionUpdateRequestDto).ConfigureAwait(false);
                return new Tuple<bool, TransactionUpdateResponseDto>(true, result);
            }
            catch (Exception x)
            {
                Log.Error($"{nameof(PostTransactionUpdateToHost)}: Attempted to post TransactionUpdate to Express and failed. transactionUpdateRequestDto:{transactionUpdateRequestDto.ToJson()}",
                    x,
                    transactionUpdateRequestDto);
                return new Tuple<bool, TransactionUpdateResponseDto>(false, null);
            }
        }
    }
}
