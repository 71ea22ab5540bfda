/*
 * Sends HTTP requests through a per-call retry policy wrapped around one circuit breaker that the
 * instance keeps for its lifetime. SendRequestAsync checks its arguments, builds the retry policy
 * from the caller's settings and hands an attempt delegate to ExecuteRequestAsync.
 * ExecuteRequestAsync runs that delegate under Policy.WrapAsync and turns transport errors and an
 * open circuit into ConnectionFaultException. Each attempt builds a new request message with the
 * auth header and custom headers. The breaker's break and reset callbacks write the optional
 * connectivity checker, so its state follows the circuit across all calls.
 */
using Polly;
using Polly.CircuitBreaker;
using Polly.Timeout;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using Zentato.Network.Abstractions.Http.Enums;
using Zentato.Network.Abstractions.Http.Interfaces;
using Zentato.Network.Abstractions.Http.Interfaces.Connectivity;
using Zentato.Network.Abstractions.Http.Interfaces.Policies;
using Zentato.Network.Http.Exceptions;
using ICircuitBreakerPolicy = Zentato.Network.Abstractions.Http.Interfaces.Policies.ICircuitBreakerPolicy;

namespace Zentato.Network.Http
{
    internal class HttpRequester : IHttpRequester
    {
        private readonly HttpClient _httpClient;
        private readonly IConnectivityChecker _connectivityChecker;
        private readonly IAuthProvider _authProvider;
        /// <summary>
        /// Created once per instance and shared by every call, so handled failures from different
        /// endpoints add to the same count, and an open circuit blocks them all.
        /// </summary>
        private readonly AsyncCircuitBreakerPolicy<HttpResponseMessage> _circuitBreakerPolicy;

        internal HttpRequester(HttpClient httpClient,
            ICircuitBreakerPolicy circuitBreakerPolicy,
            IAuthProvider authProvider,
            IConnectivityChecker connectivityChecker = null)
        {
            // Only the client is required; authProvider and connectivityChecker may be null and
            // are checked where used, while circuitBreakerPolicy must not be null because its
            // properties are read at once.
            _httpClient = httpClient ?? throw new ArgumentNullException(nameof(httpClient));
            _circuitBreakerPolicy = CreateCircuitBreakerPolicy(circuitBreakerPolicy);
            _authProvider = authProvider;
            _connectivityChecker = connectivityChecker;
        }

        public async Task<HttpResponseMessage> SendRequestAsync(
            string endpoint,
            HttpMethod httpMethod,
            IRetryPolicy<HttpResponseMessage> policy,
            IDictionary<string, string> headers = null,
            HttpContent content = null,
            CancellationToken token = default)
        {

            // An empty endpoint is rejected with the same ArgumentNullException as a null one.
            if (string.IsNullOrEmpty(endpoint)) throw new ArgumentNullException(nameof(endpoint));
            if (httpMethod == null) throw new ArgumentNullException(nameof(httpMethod));
            if (policy == null) throw new ArgumentNullException(nameof(policy));
            if (content != null && content is StreamContent) throw new NotSupportedException("Streams are not supported at the moment");

            // Built fresh on each call from the caller's settings, unlike the breaker, so retry
            // counts never carry over between calls.
            var retryPolicy = CreateRetryPolicy(policy);

            return await ExecuteRequestAsync(async () =>
            {
                // A fresh request message is built on each attempt, because an HttpRequestMessage
                // cannot be sent twice. The same content object is reused across retries, so it is
                // taken off the message before the message is disposed.
                using (var requestMessage = CreateRequestMessage(httpMethod, endpoint, content, headers))
                {
                    try
                    {
                        return await _httpClient.SendAsync(requestMessage, token)
                            .ConfigureAwait(false);
                    }
                    finally
                    {
                        requestMessage.Content = null;
                    }
                }

            }, endpoint, retryPolicy).ConfigureAwait(false);
        }

        /// <summary>
        /// Polly's manual reset closes the circuit and runs the reset callback, so a connectivity
        /// checker goes back to Available.
        /// </summary>
        public void ResetCircuit()
        {
            _circuitBreakerPolicy.Reset();
        }

        private async Task<HttpResponseMessage> ExecuteRequestAsync(Func<Task<HttpResponseMessage>> action,
            string endpoint,
            IAsyncPolicy<HttpResponseMessage> retryPolicy)
        {
            try
            {
                // Retry is the outer policy and the breaker the inner one, so the breaker counts
                // every attempt, retries included; with RetryCount 2 a call can make 3 attempts
                // and add 3 failures. Once the circuit opens, the breaker throws
                // BrokenCircuitException, which the result-only retry policy does not retry.
                return await Policy
                    .WrapAsync(retryPolicy, _circuitBreakerPolicy)
                    .ExecuteAsync(action)
                    .ConfigureAwait(false);
            }
            catch (HttpRequestException)
            {
                // Reached only when the exception escapes both policies; other exceptions, such as
                // the TaskCanceledException from a cancellation or client timeout, pass through
                // unchanged.
                throw new ConnectionFaultException(endpoint, ConnectionFaultSource.Server);
            }
            catch (WebException)
            {
                throw new ConnectionFaultException(endpoint, ConnectionFaultSource.Server);
            }
            catch (Polly.CircuitBreaker.BrokenCircuitException)
            {
                // The open circuit refused the call without sending it, so the fault is marked as
                // local rather than server.
                throw new ConnectionFaultException(endpoint, ConnectionFaultSource.LocalClient);
            }
        }

        private AuthenticationHeaderValue CreateAuthorizationHeader()
        {
            // Scheme and Parameter are read again for each attempt, because every attempt builds
            // its own request message.
            return new AuthenticationHeaderValue(_authProvider.Scheme, _authProvider.Parameter);
        }

        /// <summary>
        /// The failed result and the break duration are ignored; only the connectivity state
        /// changes.
        /// </summary>
        private void OnBreakAction(DelegateResult<HttpResponseMessage> delegateResult, TimeSpan timeSpan)
        {
            _connectivityChecker?.SetState(InternetConnectionState.Unavailable);
        }

        private void OnResetAction()
        {
            _connectivityChecker?.SetState(InternetConnectionState.Available);
        }

        private AsyncCircuitBreakerPolicy<HttpResponseMessage> CreateCircuitBreakerPolicy(ICircuitBreakerPolicy circuitBreakerPolicy)
        {
            // Handled outcomes are an HttpRequestException, a WebException thrown directly or
            // nested as an inner exception, and any response the rule matches. Each consecutive
            // handled outcome counts; with 3 allowed, the third in a row opens the circuit for
            // DurationOfBreak, while a success in between resets the count.
            return Policy.Handle<HttpRequestException>()
                .OrInner<WebException>()
                .OrResult<HttpResponseMessage>(r => circuitBreakerPolicy.HttpResponseCircuitBreakRule.Invoke(r))
                .CircuitBreakerAsync(
                    circuitBreakerPolicy.ExceptionsBeforeBreakCircuit,
                    circuitBreakerPolicy.DurationOfBreak,
                    OnBreakAction,
                    OnResetAction);
        }

        /// <summary>
        /// A header already on the message, such as the Authorization set from the provider, is
        /// removed first so the caller's value replaces it. Request headers refuse content headers
        /// such as Content-Type, so Add throws for them.
        /// </summary>
        private void SetHeaders(IDictionary<string, string> headers, HttpRequestMessage requestMessage)
        {
            foreach (var header in headers)
            {
                if (requestMessage.Headers.Contains(header.Key))
                    requestMessage.Headers.Remove(header.Key);

                requestMessage.Headers.Add(header.Key, header.Value);
            }
        }

        /// <summary>
        /// RetryCount 0 gives a single attempt; the attempt number passed to the wait function is
        /// ignored.
        /// </summary>
        private IAsyncPolicy<HttpResponseMessage> CreateRetryPolicy(IRetryPolicy<HttpResponseMessage> policy)
        {
            // Only results matching the predicate are retried. Thrown exceptions pass straight
            // through. The wait is the same before every retry, for example 3 retries at 2 seconds
            // add up to 6 seconds of waiting. Each discarded response is disposed.
            return Policy
                .HandleResult(policy.Predicate)
                .WaitAndRetryAsync(policy.RetryCount,
                t => TimeSpan.FromSeconds(policy.WaitingSeconds),
                (result, wait) => result.Result?.Dispose());
        }

        private HttpRequestMessage CreateRequestMessage(HttpMethod method, string endpoint, HttpContent content = null,
            IDictionary<string, string> headers = null)
        {
            // The endpoint string is parsed as a URI here, so a malformed value throws
            // UriFormatException, which neither policy handles and no catch translates.
            var request = new HttpRequestMessage(method, endpoint);

            if (content != null) request.Content = content;

            if (_authProvider != null)
                request.Headers.Authorization = CreateAuthorizationHeader();

            // Custom headers are applied last, after the auth header, so a custom Authorization
            // entry wins.
            if (headers != null && headers.Any())
                SetHeaders(headers, request);

            return request;
        }
    }
}
