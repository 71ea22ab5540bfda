/*
 * Names where a connection fault arose and whether the internet is reachable.
 */
namespace Zentato.Network.Abstractions.Http.Enums
{
    public enum ConnectionFaultSource
    {
        Server,
        LocalClient
    }

    public enum InternetConnectionState
    {
        Available,
        Unavailable
    }
}
