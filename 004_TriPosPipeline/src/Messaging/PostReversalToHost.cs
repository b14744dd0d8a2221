/*
 * Handles reversal requests queued on the PostReversalToHost channel: each message is deserialized
 * into a ReversalRequestDto and sent through the injected reversal process. On success the request
 * is logged with its card data masked and the message is deleted from the channel message
 * repository. On failure the message is saved with a higher retry count and a later auto-publish
 * time, so PublishAutoChannelMessages can send it back to this channel. Messages that cannot be
 * deserialized or have reached the retry limit are logged as errors and deleted.
 */
using System;
using System.Globalization;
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
    [SubscribeHandlerToChannels(Channel.PostReversalToHost)]
    public class PostReversalToHost : ChannelSubscriber
    {
        /// <summary>
        /// A message with 21 or more recorded attempts is dropped instead of retried.
        /// </summary>
        private const int MaxReversalRetryAttempts = 21;

        private readonly IProcessRequest<ReversalRequestDto, ReversalResponseDto> reversalProcess;
        private readonly IChannelMessageRepository channelMessageRepository;

        public PostReversalToHost(IProcessRequest<ReversalRequestDto, ReversalResponseDto> reversalProcess, IChannelMessageRepository channelMessageRepository)
        {
            reversalProcess.ThrowIfArgIsNull(nameof(reversalProcess));
            channelMessageRepository.ThrowIfArgIsNull(nameof(channelMessageRepository));
            this.reversalProcess = reversalProcess;
            this.channelMessageRepository = channelMessageRepository;
        }

        /// <summary>
        /// Blocks on the async reversal call, so this handler returns only after the message has
        /// been deleted or rescheduled.
        /// </summary>
        public override void HandleMessage(ChannelMessage message)
        {
            message.ThrowIfArgIsNull(nameof(message));
            // The limit is checked before deserializing, so even a valid request is dropped once
            // its attempts reach the maximum.
            if (MaxRetriesReached(message.RetryAttempts))
            {
                MarkMessageAsDead(message);
                return;
            }
            if (!message.TryDeserializeMessageInstanceData<ReversalRequestDto>(out var reversalRequestDto))
            {
                MarkMessageAsDead(message);
                return;
            }
            var reversalResult = TryReversalProcessAsync(reversalRequestDto).GetAwaiter().GetResult();
            var trySucceeded = reversalResult.Item1;
            var response = reversalResult.Item2;
            if (!trySucceeded)
            {
                RepublishMessageToThisChannel(message);
                return;
            }
            //Delete the Card data to avoid logging SAF transactions for Api Transactions.
            var reversalRequest = message.DeserializeInstanceDataMessage<ReversalRequestDto>();
            reversalRequest.CardData = null;
            reversalRequest.AccountToken = "****";
            Log.Info($"{nameof(PostReversalToHost)}: successfully posted this reversal to the host. Message:"
                + $"{reversalRequest.ToJson()}");
            // Deletion here happens only after a successful reversal; the other paths either
            // delete through MarkMessageAsDead or save the rescheduled message.
            channelMessageRepository.Delete(message.Id);
        }

        /// <summary>
        /// Logs an error with the request id and, when the payload deserializes, the amount, then
        /// deletes the message, so this log entry is what remains of the reversal.
        /// </summary>
        private void MarkMessageAsDead(ChannelMessage message)
        {
            message.IncrementRetryAndTouch();
            var transactionId = "unavailable";
            var transactionAmount = "unavailable";
            var requestId = message.RequestId.ToString();
            if (message.TryDeserializeMessageInstanceData<ReversalRequestDto>(out var reversalRequestDto))
            {
                // Invariant culture keeps the decimal separator in the logged amount the same
                // whatever the machine locale.
                transactionAmount = reversalRequestDto.TransactionAmount.ToString(CultureInfo.InvariantCulture);
            }

            Log.Error("triPOS was unable to successfully reverse this transaction. Please contact customer care or the cardholder may be charged.\n " +
                     $"Details of transaction that needs to be reversed: transactionId: {transactionId}, transactionAmount: {transactionAmount}, requestId: {requestId}",
                request: reversalRequestDto);
            channelMessageRepository.Delete(message.Id);
        }

        private void RepublishMessageToThisChannel(ChannelMessage message)
        {
            Log.Info($"{nameof(PostReversalToHost)}: Could not post this reversal to the host. Message:"
                     + $"{message.ToJsonString()}");
            // The attempt count is incremented before the next time is computed, so the delay uses
            // the new count.
            message.IncrementRetryAndTouch();
            message.AutoPublishToChannelAfter = CalculateNextAttemptDate(message.RetryAttempts, message.LastTouchedOnUtc);
            message.AutoPublishToChannel = Channel.PostReversalToHost.ToString();
            Log.Info($"{nameof(PostReversalToHost)}: Queue this message up to try again. Message:"
                     + $"{message.ToJsonString()}");
            channelMessageRepository.Save(message);
        }

        /// <summary>
        /// The delay in minutes is the cube of the attempt count: count 2 waits 8 minutes, count 5
        /// waits 125, and count 20 waits 8000 minutes (about five and a half days) after the last
        /// touch.
        /// </summary>
        private DateTime CalculateNextAttemptDate(int attempts, DateTime lastTouchedOnUtc)
        {
            return lastTouchedOnUtc.AddMinutes(Math.Pow(attempts, 3));
        }

        private bool MaxRetriesReached(int retryAttempts)
        {
            return retryAttempts >= MaxReversalRetryAttempts;
        }

        /// <summary>
        /// Catches every exception from the process so a failed host call becomes a false flag that
        /// leads to a retry; the response is null in that case.
        /// </summary>
        private async Task<Tuple<bool, ReversalResponseDto>> TryReversalProcessAsync(ReversalRequestDto reversalRequestDto)
        {
            try
            {
                var result = await reversalProcess.ProcessRequestAsync(reversalRequestDto);
                return new Tuple<bool, ReversalResponseDto>(true, result);
            }
            catch (Exception x)
            {
                if (reversalRequestDto != null)
                {
                    // Card data and token are blanked on the request object before it is
                    // serialized into the error log.
                    reversalRequestDto.CardData = null;
                    reversalRequestDto.AccountToken = "****";
                }
                Log.Error($"{nameof(PostReversalToHost)}: Attempted to reverse a message and failed. reversalRequestDto:{reversalRequestDto.ToJson()}",
                    x,
                    reversalRequestDto);
                return new Tuple<bool, ReversalResponseDto>(false, null);
            }
        }
    }
}
