/*
 * Supplies the NetworkClient base with a base URI, a retry rule that matches HTTP 429 responses
 * and a circuit-breaker setting, and passes the HttpClient and auth provider to the base
 * constructor unchanged.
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
    internal sealed class CalendarNetworkClient : NetworkClient, ICalendarNetworkClient
    {
        protected override string BaseUri { get; }

        /// <summary>
        /// Because this property is expression-bodied, each read builds a fresh policy object
        /// instead of reusing one.
        /// </summary>
        protected override IRetryPolicy<HttpResponseMessage> RetryPolicy => new RetryPolicy<HttpResponseMessage>(r => r.StatusCode == (HttpStatusCode)429, 3, 3);

        protected override ICircuitBreakerPolicy CircuitBreakerPolicy => new CircuitBreakerPolicy(1, TimeSpan.FromSeconds(30));

        public CalendarNetworkClient(
            HttpClient client,
            IAuthProvider authProvider) : base(client, authProvider)
        {
            // The fallback URI is used only when the environment variable is unset.
            BaseUri = Environment.GetEnvironmentVariable("ZENTATO_SERVICE_URI") ?? "https://api.vendor-service.example";
        }
    }
}
