/*
 * Azure Storage operations, each taking a SharedAccessSignature: getting a blob's content as a
 * string, getting a BlobContainerClient, adding a queue message, and cancelling or finishing a
 * delta by request id.
 */
using System.Threading.Tasks;
using Azure.Storage.Blobs;
using Zentato.Publisher.Model.SharedAccessSignature.Entities;

namespace Zentato.Publisher.Data.Abstractions.Managers
{
    public interface IAzureManager
    {
        Task<string> GetBlobAsync(string blob, SharedAccessSignature sharedAccessSignature);
        BlobContainerClient GetBlobClient(string blob, SharedAccessSignature sharedAccessSignature);
        Task AddMessageAsync(SharedAccessSignature sharedAccessSignature, string queue, string message);
        Task CancelDeltaAsync(SharedAccessSignature sharedAccessSignature, string requestId);
        Task FinishDeltaAsync(string requestId, string serialNumber, int componentId, SharedAccessSignature sharedAccessSignature);
    }
}
