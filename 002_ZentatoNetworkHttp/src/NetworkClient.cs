/*
 * Base class for remote clients: a subclass supplies the base URI, the retry policy and the
 * circuit-breaker settings, and every request goes through one requester created in the
 * constructor. SendRequestAsync joins the base URI with the resource path and sends through the
 * requester's retry and breaker policies. It then wraps the response status, content and headers
 * in a RemoteResponse.
 */
using Zentato.Network.Abstractions.Http.Interfaces;
using Zentato.Network.Http;
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Zentato.Network.Http.Responses;
using Zentato.Network.Abstractions.Http.Interfaces.Policies;
using Zentato.Network.Abstractions.Http.Interfaces.Resources;
using Zentato.Network.Abstractions.Http.Interfaces.Connectivity;
using Zentato.Network.Abstractions.Http.Interfaces.Responses;

namespace Zentato.Network.Http
{
    public abstract class NetworkClient : INetworkClient
    {
        private readonly IHttpRequester _httpRequester;

        protected abstract string BaseUri { get; }
        protected abstract IRetryPolicy<HttpResponseMessage> RetryPolicy { get; }
        protected abstract ICircuitBreakerPolicy CircuitBreakerPolicy { get; }

        protected NetworkClient(HttpClient client, IAuthProvider authProvider, IConnectivityChecker connectivityChecker = null)
        {
            // CircuitBreakerPolicy is an abstract member read from the base constructor, so the
            // override runs before the derived constructor body and must not depend on fields that
            // body sets.
            _httpRequester = new HttpRequester(client, CircuitBreakerPolicy, authProvider, connectivityChecker);
        }

        public async virtual Task<IRemoteResponse> SendRequestAsync(IRemoteResource remoteResource, CancellationToken token = default)
        {
            if (remoteResource == null) throw new ArgumentNullException(nameof(remoteResource));

            // RetryPolicy and BaseUri are read again on every call, while the breaker settings
            // were fixed at construction.
            var resourceUri = new ResourceUri(BaseUri, remoteResource.ResourceUri);
            var responseMessage = await _httpRequester.SendRequestAsync(resourceUri.Endpoint,
                remoteResource.HttpMethod,
                RetryPolicy,
                remoteResource.CustomHeaders,
                remoteResource.HttpContent,
                token).ConfigureAwait(false);

            // The response message is not disposed here; its Content and Headers objects are
            // handed on, so reading and disposing the content falls to whoever uses the returned
            // response.
            return new RemoteResponse(responseMessage.StatusCode,
                responseMessage.Content,
                responseMessage.Headers,
                responseMessage.IsSuccessStatusCode);
        }

        public void ResetCircuit()
        {
            _httpRequester.ResetCircuit();
        }
    }
}
