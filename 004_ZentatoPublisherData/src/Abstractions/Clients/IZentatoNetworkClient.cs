/*
 * Marker interface that gives this network client its own injectable type.
 */
using Zentato.Network.Abstractions.Http.Interfaces;

namespace Zentato.Publisher.Data.Abstractions.Clients
{
    public interface IZentatoNetworkClient : INetworkClient
    {
    }
}
