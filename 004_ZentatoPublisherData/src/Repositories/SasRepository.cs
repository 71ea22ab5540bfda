/*
 * Requests write-container, read-container and queue-add signatures from the update service, each
 * keyed by a container or queue name, a serial number and a component id. All three follow one
 * path: build the request resource, send it through the update-function client, check the status,
 * read the body as text, deserialize it and map it to the entity. The methods share only the
 * injected client and serializer, and they can be called in any order.
 */
using System.Net;
using System.Threading.Tasks;
using Zentato.Network.Abstractions.Http.Interfaces.Responses;
using Zentato.Publisher.Data.Abstractions.Clients;
using Zentato.Publisher.Data.Abstractions.Repositories;
using Zentato.Publisher.Data.Abstractions.Serializers;
using Zentato.Publisher.Data.Exceptions;
using Zentato.Publisher.Data.Extensions;
using Zentato.Publisher.Data.Resources;
using Zentato.Publisher.Model.SharedAccessSignature.DTOs;
using Zentato.Publisher.Model.SharedAccessSignature.Entities;

namespace Zentato.Publisher.Data.Repositories
{
    /// <summary>
    /// Fetches shared access signatures from the update service. Each method returns null when the
    /// service answers 404 Not Found; any other error status throws RemoteRequestException.
    /// </summary>
    internal sealed class SasRepository : ISasRepository
    {
        private readonly IUpdateFunctionNetworkClient _updateFunctionNetworkClient;

        private readonly IJsonSerializer _jsonSerializer;

        public SasRepository(IUpdateFunctionNetworkClient updateFunctionNetworkClient, IJsonSerializer jsonSerializer)
        {
            _updateFunctionNetworkClient = updateFunctionNetworkClient;
            _jsonSerializer = jsonSerializer;
        }

        public async Task<SharedAccessSignature> GetPublisherWriteContainerSasTokenAsync(string containerName, string serialNumber, int componentId)
        {
            // The resource type alone selects which kind of signature the service issues; the
            // arguments pass through unchanged.
            var resource = new GetWriteContainerSasTokenResource(containerName, serialNumber, componentId);

            var remoteReponse = await _updateFunctionNetworkClient.SendRequestAsync(resource);

            // Not Found is checked before the success test, so that it yields null instead of an
            // exception.
            if (remoteReponse.StatusCode == HttpStatusCode.NotFound)
                return null;

            // The thrown exception carries only the status code; the response body is not read, so
            // MessageErro stays empty.
            if (!remoteReponse.IsSuccessStatusCode)
                throw new RemoteRequestException(remoteReponse.StatusCode);

            var sasTokenResponseString = await remoteReponse.Content.ReadAsStringAsync();

            // Deserialization errors propagate to the caller unwrapped.
            var sharedAccessSignatureResponse = _jsonSerializer.Deserialize<SharedAccessSignatureResponse>(sasTokenResponseString);

            return sharedAccessSignatureResponse.MapToEntity();
        }

        public async Task<SharedAccessSignature> GetAddQueueTokenAsync(string queue, string serialNumber, int componentId)
        {
            // Same flow as the write-container request, with the queue name in the container's
            // place.
            var resource = new GetAddQueueSasTokenResource(queue, serialNumber, componentId);

            var remoteReponse = await _updateFunctionNetworkClient.SendRequestAsync(resource);

            if (remoteReponse.StatusCode == HttpStatusCode.NotFound)
                return null;

            if (!remoteReponse.IsSuccessStatusCode)
                throw new RemoteRequestException(remoteReponse.StatusCode);

            var sasTokenResponseString = await remoteReponse.Content.ReadAsStringAsync();

            var sharedAccessSignatureResponse = _jsonSerializer.Deserialize<SharedAccessSignatureResponse>(sasTokenResponseString);

            // ExpiresIn comes straight from the reply; no expiry check is made here.
            return sharedAccessSignatureResponse.MapToEntity();
        }

        public async Task<SharedAccessSignature> GetReadContainerTokenAsync(string containerName, string serialNumber, int componentId)
        {
            // Read access is requested with the same arguments; a caller that needs both read and
            // write access makes two separate requests.
            var resource = new GetReadContainerSasTokenResource(containerName, serialNumber, componentId);

            var remoteReponse = await _updateFunctionNetworkClient.SendRequestAsync(resource);

            if (remoteReponse.StatusCode == HttpStatusCode.NotFound)
                return null;

            if (!remoteReponse.IsSuccessStatusCode)
                throw new RemoteRequestException(remoteReponse.StatusCode);

            var sasTokenResponseString = await remoteReponse.Content.ReadAsStringAsync();

            var sharedAccessSignatureResponse = _jsonSerializer.Deserialize<SharedAccessSignatureResponse>(sasTokenResponseString);

            return sharedAccessSignatureResponse.MapToEntity();
        }
    }
}
