/*
 * Declares how to obtain shared access signatures: write or read access to a named container and
 * add access to a named queue. Each is scoped by serial number and component id.
 */
using System.Threading.Tasks;
using Zentato.Publisher.Model.SharedAccessSignature.Entities;

namespace Zentato.Publisher.Data.Abstractions.Repositories
{
    public interface ISasRepository
    {
        Task<SharedAccessSignature> GetPublisherWriteContainerSasTokenAsync(string containerName, string serialNumber, int componentId);
        Task<SharedAccessSignature> GetAddQueueTokenAsync(string queue, string serialNumber, int componentId);
        Task<SharedAccessSignature> GetReadContainerTokenAsync(string containerName, string serialNumber, int componentId);
    }
}
