/*
 * Sets up the HTTP client for the publications service on top of the shared NetworkClient base,
 * fixing its base address and its retry and circuit-breaker policies.
 */
using Zentato.Network.Abstractions.Http.Interfaces;
using System.Net;
using System.Net.Http;
using Zentato.Publisher.Data.Abstractions.Clients;
using Zentato.Network.Http.Policies;
using Zentato.Network.Abstractions.Http.Interfaces.Policies;

namespace Zentato.Publisher.Data.Clients
{
	internal sealed class PublicationsNetworkClient : Zentato.Network.Http.NetworkClient, IPublicationsNetworkClient
	{
		protected override string BaseUri { get; }

		/// <summary>
		/// Retries are decided only by responses with status 429 (Too Many Requests), and a new
		/// policy object is built each time this property is read.
		/// </summary>
		protected override IRetryPolicy<HttpResponseMessage> RetryPolicy => new RetryPolicy<HttpResponseMessage>(r => r.StatusCode == (HttpStatusCode)429, 3, 3);

		protected override ICircuitBreakerPolicy CircuitBreakerPolicy => new CircuitBreakerPolicy(1, System.TimeSpan.FromSeconds(30), null);

		public PublicationsNetworkClient(HttpClient client, IAuthProvider authProvider) : base(client, authProvider, null)
		{
			BaseUri = "https://api.publisher.example";
		}
	}
}
