/*
 * Carries the retry settings from which the requester builds its per-call Polly policy: which
 * results to retry, how long to wait before each retry and how many retries to make.
 */
using Zentato.Network.Abstractions.Http.Interfaces.Policies;
using System;

namespace Zentato.Network.Http.Policies
{
    /// <summary>
    /// Polly retry resillency policy.
    /// Description available on http://www.thepollyproject.org/
    /// </summary>
    public sealed class RetryPolicy<T> : IRetryPolicy<T> where T : class
    {
        public Func<T, bool> Predicate { get; }
        public int RetryCount { get; }
        public int WaitingSeconds { get; }

        public RetryPolicy(Func<T, bool> predicate, int waitingSeconds, int retryCount)
        {
            if (predicate == null) throw new ArgumentNullException(nameof(predicate));
            // Zero is allowed and means retries follow immediately.
            if (waitingSeconds < 0) throw new ArgumentOutOfRangeException(nameof(waitingSeconds));
            // Zero is allowed and leaves a single attempt with no retries.
            if (retryCount < 0) throw new ArgumentOutOfRangeException(nameof(retryCount));

            Predicate = predicate;
            WaitingSeconds = waitingSeconds;
            RetryCount = retryCount;
        }
    }
}
