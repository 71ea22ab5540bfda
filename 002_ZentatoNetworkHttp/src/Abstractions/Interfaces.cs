/*
 * Contracts for an HTTP layer. INetworkClient sends an IRemoteResource and returns an
 * IRemoteResponse, while IHttpRequester sends by endpoint and method under an IRetryPolicy; both
 * can reset a circuit. The policies hold retry settings or circuit-break settings.
 * IConnectivityChecker holds the online state, and IAuthProvider holds a scheme and a parameter.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using Zentato.Network.Abstractions.Http.Enums;
using Zentato.Network.Abstractions.Http.Interfaces.Policies;
using Zentato.Network.Abstractions.Http.Interfaces.Resources;
using Zentato.Network.Abstractions.Http.Interfaces.Responses;

namespace Zentato.Network.Abstractions.Http.Interfaces
{
    public interface IAuthProvider
    {
        string Scheme { get; }
        string Parameter { get; }
    }

    public interface IHttpRequester
    {
        /// <summary>
        /// Only headers, content and token have defaults; the endpoint, method and policy must be
        /// given.
        /// </summary>
        Task<HttpResponseMessage> SendRequestAsync(string endpoint, HttpMethod httpMethod, IRetryPolicy<HttpResponseMessage> policy,
            IDictionary<string, string> headers = null, HttpContent content = null, CancellationToken token = default);

        void ResetCircuit();
    }

    public interface INetworkClient
    {
        Task<IRemoteResponse> SendRequestAsync(IRemoteResource remoteResource, CancellationToken token = default);

        void ResetCircuit();
    }
}

namespace Zentato.Network.Abstractions.Http.Interfaces.Connectivity
{
    public interface IConnectivityChecker
    {
        bool IsOnline { get; }

        /// <summary>
        /// Callers set the state from outside; IsOnline can only be read here.
        /// </summary>
        void SetState(InternetConnectionState state);
    }
}

namespace Zentato.Network.Abstractions.Http.Interfaces.Policies
{
    public interface IRetryPolicy<T> where T : class
    {
        Func<T, bool> Predicate { get; }
        int RetryCount { get; }
        int WaitingSeconds { get; }
    }

    public interface ICircuitBreakerPolicy
    {
        /// <summary>
        /// A break can be decided in two ways: a count of exceptions, or a predicate over an
        /// HttpResponseMessage.
        /// </summary>
        int ExceptionsBeforeBreakCircuit { get; }
        TimeSpan DurationOfBreak { get; }
        Func<HttpResponseMessage, bool> HttpResponseCircuitBreakRule { get; }
    }
}

namespace Zentato.Network.Abstractions.Http.Interfaces.Resources
{
    public interface IRemoteResource
    {
        string ResourceUri { get; }
        IDictionary<string, string> CustomHeaders { get; }
        HttpMethod HttpMethod { get; }
        HttpContent HttpContent { get; }
    }
}

namespace Zentato.Network.Abstractions.Http.Interfaces.Responses
{
    public interface IRemoteResponse
    {
        /// <summary>
        /// These members have the same names and types as on HttpResponseMessage.
        /// </summary>
        HttpStatusCode StatusCode { get; }
        HttpContent Content { get; }
        bool IsSuccessStatusCode { get; }
        HttpResponseHeaders Headers { get; }
    }
}
