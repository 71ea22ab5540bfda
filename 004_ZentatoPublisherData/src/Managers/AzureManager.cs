/*
 * Performs storage work against Azure Blob and Queue endpoints, reached through shared access
 * signatures the caller supplies. Each call builds its own client from the signature's container
 * address joined to its token; no signature is kept here. Blob downloads are read fully into a
 * string, and the rules variant then deserializes that text with the injected serializer. Queue
 * messages are sent Base64-encoded, and delta outcomes travel as the request id plus a status
 * flag.
 */
using System.Net;
using System.Net.Http;
using System;
using System.IO;
using System.Threading.Tasks;
using Azure;
using Azure.Core.Pipeline;
using Azure.Storage.Blobs;
using Azure.Storage.Blobs.Models;
using Azure.Storage.Queues;
using Zentato.Publisher.Data.Abstractions.Managers;
using Zentato.Publisher.Data.Abstractions.Serializers;
using Zentato.Publisher.Model.Commom.Entities;
using Zentato.Publisher.Model.SharedAccessSignature.Entities;

namespace Zentato.Publisher.Data.Managers
{
    public class AzureManager : IAzureManager
    {
        private readonly IJsonSerializer _jsonSerializer;

        // Configuração global para throughput otimizado
        private static readonly HttpClient _sharedHttpClient;
        /// <summary>
        /// Only GetBlobClient uses these options; the download methods pass null, so they do not
        /// get the shared transport or the retry policy.
        /// </summary>
        private static readonly BlobClientOptions _clientOptions;

        /// <summary>
        /// Runs once, before the type is first used, so the connection limit and the shared
        /// HttpClient apply across all instances; the connection limit is a process-wide setting.
        /// </summary>
        static AzureManager()
        {
            // Configurar ServicePointManager para permitir muitas conexões simultâneas
            ServicePointManager.DefaultConnectionLimit = 200;

            // HttpClient otimizado com timeouts adequados
            _sharedHttpClient = new HttpClient
            {
                Timeout = TimeSpan.FromMinutes(60)
            };

            // Configurações otimizadas para alta performance
            _clientOptions = new BlobClientOptions(BlobClientOptions.ServiceVersion.V2024_05_04)
            {
                Transport = new HttpClientTransport(_sharedHttpClient),
                Retry =
                {
                    NetworkTimeout = TimeSpan.FromMinutes(10),
                    MaxRetries = 5,
                    Mode = Azure.Core.RetryMode.Exponential
                }
            };
        }

        public AzureManager(IJsonSerializer jsonSerializer)
        {
            _jsonSerializer = jsonSerializer;
        }

        public async Task<string> GetBlobAsync(string blob, SharedAccessSignature sharedAccessSignature)
        {
            // The container address and the token are joined with no separator, so the token must
            // carry its own leading query delimiter.
            var blobObtained = await new BlobContainerClient(
                new Uri($"{sharedAccessSignature.ContainerUri}{sharedAccessSignature.SasToken}"), null)
                    .GetBlobClient(blob).DownloadAsync();

            return await GetBlobAsStringAsync(blobObtained);
        }

        /// <summary>
        /// Returns the container client itself, built with the shared transport and retry options;
        /// callers pick the blob from it.
        /// </summary>
        public BlobContainerClient GetBlobClient(string blob, SharedAccessSignature sharedAccessSignature)
        {
            // Criar BlobContainerClient para melhor performance
            return new BlobContainerClient(
                new Uri($"{sharedAccessSignature.ContainerUri}{sharedAccessSignature.SasToken}"), 
                _clientOptions
            );
        }

        public async Task AddMessageAsync(SharedAccessSignature sharedAccessSignature, string queue, string message)
        {
            var queueClientOptions = GetQueueClientOptions();

            // Builds a new client on each call; because of the Base64 encoding set in
            // GetQueueClientOptions, readers of this queue must decode each message.
            await new QueueClient(
                new Uri(
                    $"{sharedAccessSignature.ContainerUri}{sharedAccessSignature.SasToken}"
                ),
                queueClientOptions
            ).SendMessageAsync(message);
        }

        public async Task CancelDeltaAsync(SharedAccessSignature sharedAccessSignature, string requestId)
        {
            var queueClientOptions = GetQueueClientOptions();

            // Cancellation is the request id followed by ";0"; for example, request "r42" sends
            // "r42;0".
            await new QueueClient(
                new Uri(
                    $"{sharedAccessSignature.ContainerUri}{sharedAccessSignature.SasToken}"
                ),
                queueClientOptions
            ).SendMessageAsync($"{requestId};0");
        }

        public async Task FinishDeltaAsync(string requestId, string serialNumber, int componentId, SharedAccessSignature sharedAccessSignature)
        {
            var queueClientOptions = GetQueueClientOptions();

            // Completion uses the same format with flag 1, for example "r42;1", so readers tell
            // the two outcomes apart by the final digit.
            await new QueueClient(
                new Uri(
                    $"{sharedAccessSignature.ContainerUri}{sharedAccessSignature.SasToken}"
                ),
                queueClientOptions
            ).SendMessageAsync($"{requestId};1");
        }

        public async Task<Rules> DownloadRulesValidatorAsync(SharedAccessSignature sharedAccessSignature, string blob)
        {
            var blobObtained = await new BlobContainerClient(
                new Uri($"{sharedAccessSignature.ContainerUri}{sharedAccessSignature.SasToken}"), null)
                    .GetBlobClient(blob).DownloadAsync();

            var rulesAsString = await GetBlobAsStringAsync(blobObtained);

            // Malformed rule text surfaces as whatever the serializer throws; nothing is caught
            // here.
            return _jsonSerializer.Deserialize<Rules>(rulesAsString);
        }

        private async Task<string> GetBlobAsStringAsync(BlobDownloadInfo downloadInfo)
        {
            // Disposing the reader also disposes the download stream; the text is decoded as UTF-8
            // unless a byte-order mark says otherwise.
            using (var reader = new StreamReader(downloadInfo.Content))
            {
                return await reader.ReadToEndAsync();
            }
        }

        private QueueClientOptions GetQueueClientOptions()
        {
            // Versão mais moderna para compatibilidade completa
            return new QueueClientOptions(QueueClientOptions.ServiceVersion.V2024_05_04)
            {
                MessageEncoding = QueueMessageEncoding.Base64
            };
        }
    }
}
