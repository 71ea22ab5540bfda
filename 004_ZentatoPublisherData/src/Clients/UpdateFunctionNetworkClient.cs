/*
 * Sets up a NetworkClient for the update-function interface by overriding the base URI, retry
 * policy and circuit-breaker policy, and forwards the HttpClient and auth provider to the base
 * constructor.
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
    internal sealed class UpdateFunctionNetworkClient : NetworkClient, IUpdateFunctionNetworkClient
    {
        protected override string BaseUri { get; }

        /// <summary>
        /// The predicate selects only status 429 responses for retry, and a new policy is created
        /// on every property read.
        /// </summary>
        protected override IRetryPolicy<HttpResponseMessage> RetryPolicy => new RetryPolicy<HttpResponseMessage>(r => r.StatusCode == (HttpStatusCode)429, 3, 3);

        protected override ICircuitBreakerPolicy CircuitBreakerPolicy => new CircuitBreakerPolicy(1, TimeSpan.FromSeconds(30));

        public UpdateFunctionNetworkClient(
            HttpClient client,
            IAuthProvider authProvider) : base(client, authProvider)
        {
            // The URI is read once at construction, so later changes to the environment do not
            // affect this instance.
            BaseUri = Environment.GetEnvironmentVariable("ZENTATO_SERVICE_URI") ?? "https://api.vendor-service.example";
        }
    }
}
