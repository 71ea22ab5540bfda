/*
 * Gives the NetworkClient base its endpoint and resilience settings: a base URI taken from the
 * environment with a built-in fallback, a retry rule limited to 429 responses, and a
 * circuit-breaker policy.
 */
using System;
using System.Net;
using System.Net.Http;

using Zentato.Network.Abstractions.Http.Interfaces;
using Zentato.Network.Abstractions.Http.Interfaces.Policies;
using Zentato.Network.Http;
using Zentato.Network.Http.Policies;
using Zentato.Publisher.Data.Abstractions.Clients;

namespace Zentato.Publisher.Data.Clients
{
    internal sealed class ZentatoNetworkClient : NetworkClient, IZentatoNetworkClient
    {
        protected override string BaseUri { get; }

        protected override IRetryPolicy<HttpResponseMessage> RetryPolicy => new RetryPolicy<HttpResponseMessage>(r => r.StatusCode == (HttpStatusCode)429, 3, 3);

        /// <summary>
        /// Like the retry policy, this getter returns a new instance on each access.
        /// </summary>
        protected override ICircuitBreakerPolicy CircuitBreakerPolicy => new CircuitBreakerPolicy(1, TimeSpan.FromSeconds(30));

        public ZentatoNetworkClient(
            HttpClient client, 
            IAuthProvider authProvider) : base(client, authProvider)
        {
            // GetEnvironmentVariable returns null when the variable is missing, and that null
            // triggers the fallback URI.
            BaseUri = Environment.GetEnvironmentVariable("ZENTATO_SERVICE_URI") ?? "https://api.vendor-service.example";
        }
    }
}
