/*
 * Drives NetworkClient through an in-memory HttpMessageHandler, so nothing goes over the network.
 * Handler gives its queued answers in order and records each request with its body text. Client
 * fixes the base URI, the retry rule and the breaker. Resource posts to one path. Each test queues
 * exactly the answers it expects to be used, so an extra request fails at Dequeue and a missing
 * one leaves a recorded count that does not match.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Xunit;
using Zentato.Network.Abstractions.Http.Enums;
using Zentato.Network.Abstractions.Http.Interfaces;
using Zentato.Network.Abstractions.Http.Interfaces.Policies;
using Zentato.Network.Abstractions.Http.Interfaces.Resources;
using Zentato.Network.Http;
using Zentato.Network.Http.Exceptions;
using Zentato.Network.Http.Policies;

namespace Zentato.Publisher.Tests.Network
{
    public class NetworkClientTests
    {
        private sealed class Handler : HttpMessageHandler
        {
            /// <summary>
            /// One answer is taken per request in queue order; a request beyond the queued answers
            /// makes Dequeue throw InvalidOperationException.
            /// </summary>
            private readonly Queue<Func<HttpRequestMessage, HttpResponseMessage>> _answers = new();
            public List<HttpRequestMessage> Requests { get; } = new();
            public List<string> Bodies { get; } = new();

            public Handler(params Func<HttpRequestMessage, HttpResponseMessage>[] answers)
            {
                foreach (var answer in answers) _answers.Enqueue(answer);
            }

            protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
            {
                Requests.Add(request);
                // The body text is read when each request arrives, so a test can check that a
                // retry sent the same content again.
                Bodies.Add(request.Content == null ? null : await request.Content.ReadAsStringAsync(cancellationToken));
                return _answers.Dequeue()(request);
            }
        }

        private sealed class Auth : IAuthProvider
        {
            public string Scheme => "Bearer";
            public string Parameter => "the-token";
        }

        // Subclassed as the data clients are: 429 retried without waiting, one failure opens the breaker.
        private sealed class Client : NetworkClient
        {
            protected override string BaseUri => "http://127.0.0.1:1/";
            protected override IRetryPolicy<HttpResponseMessage> RetryPolicy => new RetryPolicy<HttpResponseMessage>(r => r.StatusCode == (HttpStatusCode)429, 0, 3);
            protected override ICircuitBreakerPolicy CircuitBreakerPolicy => new CircuitBreakerPolicy(1, TimeSpan.FromMinutes(5));

            /// <summary>
            /// The handler is wrapped in a new HttpClient; with no auth provider the client sets no
            /// Authorization of its own.
            /// </summary>
            public Client(HttpMessageHandler handler, IAuthProvider authProvider = null) : base(new HttpClient(handler), authProvider) { }
        }

        private sealed class Resource : IRemoteResource
        {
            public string ResourceUri => "PublicationsService/Components";
            /// <summary>
            /// Both are init-only and stay null unless a test sets them, so the plain new
            /// Resource() sends no body and no custom headers.
            /// </summary>
            public IDictionary<string, string> CustomHeaders { get; init; }
            public HttpMethod HttpMethod => HttpMethod.Post;
            public HttpContent HttpContent { get; init; }
        }

        /// <summary>
        /// The answer's body is the status name, e.g. "OK" for 200.
        /// </summary>
        private static HttpResponseMessage Answer(HttpStatusCode code) => new HttpResponseMessage(code) { Content = new StringContent(code.ToString()) };

        [Fact]
        public async Task A429AnswerIsRetriedWithItsBodyAndTheLaterAnswerReturned()
        {
            // The first attempt gets 429 and the retry gets 200.
            var handler = new Handler(_ => Answer((HttpStatusCode)429), _ => Answer(HttpStatusCode.OK));

            var response = await new Client(handler).SendRequestAsync(new Resource { HttpContent = new StringContent("the body") });

            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            Assert.True(response.IsSuccessStatusCode);
            // Both attempts carried "the body", so the content is sent again on retry, not
            // consumed by the first send.
            Assert.Equal(new[] { "the body", "the body" }, handler.Bodies);
            Assert.Equal("http://127.0.0.1:1/PublicationsService/Components", handler.Requests[1].RequestUri.ToString());
        }

        [Fact]
        public async Task TransportFailureOpensTheBreakerUntilResetCircuit()
        {
            // The first send fails as a transport error, thrown instead of answered.
            var handler = new Handler(_ => throw new HttpRequestException("down"), _ => Answer(HttpStatusCode.OK));
            var client = new Client(handler);

            var serverFault = await Assert.ThrowsAsync<ConnectionFaultException>(() => client.SendRequestAsync(new Resource()));
            // A failure on the wire is reported as coming from the server.
            Assert.Equal(ConnectionFaultSource.Server, serverFault.ConnectionFaultSource);

            var localFault = await Assert.ThrowsAsync<ConnectionFaultException>(() => client.SendRequestAsync(new Resource()));
            // With the breaker open after one failure, the next call fails in the client, reported
            // as LocalClient.
            Assert.Equal(ConnectionFaultSource.LocalClient, localFault.ConnectionFaultSource);
            // Only the first call reached the handler; the open breaker stopped the second before
            // sending.
            Assert.Single(handler.Requests);

            // After the reset the request reaches the handler again and takes the second queued
            // answer, 200.
            client.ResetCircuit();
            var response = await client.SendRequestAsync(new Resource());
            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
        }

        [Fact]
        public async Task AuthorizationComesFromTheProviderUnlessACustomHeaderReplacesIt()
        {
            var handler = new Handler(_ => Answer(HttpStatusCode.OK), _ => Answer(HttpStatusCode.OK));
            var client = new Client(handler, new Auth());

            await client.SendRequestAsync(new Resource());
            await client.SendRequestAsync(new Resource { CustomHeaders = new Dictionary<string, string> { ["Authorization"] = "Basic other" } });

            // The header is the provider's Scheme and Parameter joined by a space.
            Assert.Equal("Bearer the-token", handler.Requests[0].Headers.Authorization.ToString());
            // A custom Authorization header replaces the provider's header rather than being added
            // beside it.
            Assert.Equal("Basic other", handler.Requests[1].Headers.Authorization.ToString());
        }

        [Fact]
        public async Task AStreamBodyIsRefused()
        {
            // No answers are queued, so any request that reached the handler would throw at
            // Dequeue.
            var handler = new Handler();

            await Assert.ThrowsAsync<NotSupportedException>(() => new Client(handler).SendRequestAsync(new Resource { HttpContent = new StreamContent(new MemoryStream()) }));
            // The stream body is refused before anything is sent.
            Assert.Empty(handler.Requests);
        }
    }
}
