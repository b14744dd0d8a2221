/*
 * Runs an async operation under a fresh Polly retry policy that retries on PinPadException or
 * TimeoutException up to 50 times. It reports the outcome instead of throwing: the generic
 * overload returns a one-element or empty sequence, and the other returns true or false.
 */
using Polly;
using Polly.Retry;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using TriPos.PinPads.Exceptions;

namespace TriPos.PinPads.Common
{
    public class IngenicoRestartRetryPolicy : IRetryPolicy
    {
        private const int retryIntervalInSeconds = 2;
        private const int retrySpikeIntervalInSeconds = 1;
        private const int retryBeginAttempt = 15;
        private const int retrySpikeAttempt = 35;
        private const int retryMaxAttempt = 50;

        public async Task<IEnumerable<T>> ExecuteAsync<T>(Func<Task<T>> retryHandler)
        {
            var retryPolicy = CreateRetryPolicy();

            // ExecuteAndCaptureAsync turns the last failure, or an exception type the policy does
            // not retry, into a Failure outcome, so an empty array is returned rather than an
            // exception.
            var policyResult = await retryPolicy.ExecuteAndCaptureAsync(retryHandler).ConfigureAwait(false);
            if (policyResult.Outcome == OutcomeType.Successful)
            {
                return new[] { policyResult.Result };
            }

            return new T[0];
        }

        public async Task<bool> ExecuteAsync(Func<Task> retryHandler)
        {
            var retryPolicy = CreateRetryPolicy();

            var policyResult = await retryPolicy.ExecuteAndCaptureAsync(retryHandler).ConfigureAwait(false);

            return policyResult.Outcome == OutcomeType.Successful;
        }

        private AsyncRetryPolicy CreateRetryPolicy()
        {
            return Policy.Handle<PinPadException>()
                .Or<TimeoutException>()
                .WaitAndRetryAsync(retryMaxAttempt, NextDeviceCheck);
        }

        /// <summary>
        /// Polly numbers retries from 1: retries 1–15 and 36–50 wait 2 s and retries 16–35 wait 1
        /// s, so all 50 retries together wait 15×2 + 20×1 + 15×2 = 80 s.
        /// </summary>
        private TimeSpan NextDeviceCheck(int retryAttempt)
        {
            var next = (retryAttempt > retryBeginAttempt && retryAttempt <= retrySpikeAttempt) ?
                TimeSpan.FromSeconds(retrySpikeIntervalInSeconds) :
                TimeSpan.FromSeconds(retryIntervalInSeconds);

            return next;
        }
    }
}
