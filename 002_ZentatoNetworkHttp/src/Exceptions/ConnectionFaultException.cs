/*
 * Thrown by the requester in place of transport errors or an open circuit; its message names the
 * endpoint, and ConnectionFaultSource tells server faults apart from local circuit blocks.
 */
using Zentato.Network.Abstractions.Http.Enums;

namespace Zentato.Network.Http.Exceptions
{
    public sealed class ConnectionFaultException : System.Exception
    {
        public ConnectionFaultSource ConnectionFaultSource { get; }

        public ConnectionFaultException(string resourceEndpoint, ConnectionFaultSource source)
            : base("Could not connect to server. Endpoint: " + resourceEndpoint)
        {
            ConnectionFaultSource = source;
        }
    }
}
