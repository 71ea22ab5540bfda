/*
 * Carries the circuit-breaker settings that the requester turns into a Polly breaker: how many
 * consecutive handled failures open it, how long it stays open, and which responses count as
 * failures.
 */
using Zentato.Network.Abstractions.Http.Interfaces.Policies;
using System;
using System.Net.Http;

namespace Zentato.Network.Http.Policies
{
    /// <summary>
    /// Polly Circuit Breaker Resiliency Policy.
    /// Http responses do not break the circuit by default.
    /// </summary>
    public sealed class CircuitBreakerPolicy : ICircuitBreakerPolicy
    {
        public int ExceptionsBeforeBreakCircuit { get; }
        public TimeSpan DurationOfBreak { get; }
        public Func<HttpResponseMessage, bool> HttpResponseCircuitBreakRule { get; }

        public CircuitBreakerPolicy(int exceptionsBeforeBreakCircuit,
            TimeSpan durationOfBreak,
            Func<HttpResponseMessage, bool> responseBreakCircuitRule = null)
        {
            // Zero passes this check, and DurationOfBreak is not checked here.
            if (exceptionsBeforeBreakCircuit < 0)
                throw new ArgumentOutOfRangeException(nameof(exceptionsBeforeBreakCircuit));

            ExceptionsBeforeBreakCircuit = exceptionsBeforeBreakCircuit;
            DurationOfBreak = durationOfBreak;
            // With the default rule no response counts, so only a thrown HttpRequestException or
            // WebException can open the circuit.
            HttpResponseCircuitBreakRule = responseBreakCircuitRule ?? HttpResponseDoesNotBreakCircuit;
        }

        private bool HttpResponseDoesNotBreakCircuit(HttpResponseMessage response)
        {
            return false;
        }
    }
}
