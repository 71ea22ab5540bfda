/*
 * Immutable carrier for the status code, content, headers and success flag taken from an HTTP
 * response; Content and Headers are the same objects the response held.
 */
using Zentato.Network.Abstractions.Http.Interfaces.Responses;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;

namespace Zentato.Network.Http.Responses
{
    public sealed class RemoteResponse : IRemoteResponse
    {
        public HttpStatusCode StatusCode { get; }
        public HttpContent Content { get; }
        /// <summary>
        /// Stored as given rather than derived from StatusCode, so the caller must pass a matching
        /// value.
        /// </summary>
        public bool IsSuccessStatusCode { get; }
        public HttpResponseHeaders Headers { get; }

        public RemoteResponse(HttpStatusCode statusCode,
            HttpContent content,
            HttpResponseHeaders headers,
            bool isSuccessStatusCode)
        {
            Content = content;
            StatusCode = statusCode;
            Headers = headers;
            IsSuccessStatusCode = isSuccessStatusCode;
        }
    }
}
