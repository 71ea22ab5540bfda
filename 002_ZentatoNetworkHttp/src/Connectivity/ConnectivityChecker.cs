/*
 * Holds a connection state that starts as Available; IsOnline is true only while it stays
 * Available, and a requester holding this checker sets it as its circuit breaker opens or resets.
 */
using Zentato.Network.Abstractions.Http.Enums;
using Zentato.Network.Abstractions.Http.Interfaces.Connectivity;

namespace Zentato.Network.Http.Connectivity
{
    public sealed class ConnectivityChecker : IConnectivityChecker
    {
        private InternetConnectionState _state;

        public bool IsOnline => _state == InternetConnectionState.Available;

        public ConnectivityChecker()
        {
            _state = InternetConnectionState.Available;
        }

        public void SetState(InternetConnectionState state)
        {
            _state = state;
        }
    }
}
