/*
 * Moves publication data to and from Azure blob and queue storage. It uploads XML control lists
 * and file blobs, queues, finishes or cancels delta requests, and polls for the delta reply. Each
 * operation first gets a SAS token from ISasRepository for one container or queue, scoped to
 * serial number and component, then hands that token to IAzureManager. The request methods share
 * one RequestId: InsertRequestIdAsync sets it on the list, and the delta, finish and cancel calls
 * need that same id. Upload progress goes to ReportProgressAction, which the caller sets.
 */
using Azure;
using Zentato.Publisher.Application.Abstractions.Services;
using Zentato.Publisher.Data.Abstractions.Managers;
using Zentato.Publisher.Data.Abstractions.Repositories;
using Zentato.Publisher.Application.Extensions;
using Zentato.Publisher.Model.Commom.Entities;
using Zentato.Publisher.Model.Commom.Enums;
using Zentato.Publisher.Model.Components.Entities;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Serialization;

namespace Zentato.Publisher.Application.Services
{
    /// <summary>
    /// Blob and queue work of a publication. A new request stores its control list as blob &lt;requestId&gt; in
    /// REQUESTSCONTAINER and sends &lt;requestId&gt; on DELTAQUEUE; the delta worker answers with blob &lt;requestId&gt;
    /// in DELTASCONTAINER (a control list of the files the files container lacks). "&lt;requestId&gt;;1" finishes a
    /// request and "&lt;requestId&gt;;0" cancels it.
    /// </summary>
    public class StorageService : IStorageService
    {
        public const string REQUESTSCONTAINER = "requests";
        public const string DELTASCONTAINER = "deltas";
        public const string DELTAQUEUE = "delta";

        private readonly ISasRepository _sasRepository;
        private readonly IAzureManager _azureManager;
        private readonly PublisherConfig _publisherConfig;

        public StorageService(ISasRepository sasRepository, IAzureManager azureManager, PublisherConfig publisherConfig)
        {
            _sasRepository = sasRepository;
            _azureManager = azureManager;
            _publisherConfig = publisherConfig;
        }

        /// <summary>
        /// Null until set. Every report uses ?.Invoke, so uploads run without a listener.
        /// </summary>
        public Action<PublicationProgressInfo, ePublicationSteps> ReportProgressAction { get; set; }

        public void SetReportProgressAction(Action<PublicationProgressInfo, ePublicationSteps> action)
        {
            ReportProgressAction = action;
        }

        /// <summary>
        /// Null when the config or its PublicationIni is missing, and in that case null is passed
        /// on to each token request.
        /// </summary>
        private string SerialNumber => _publisherConfig?.PublicationIni?.SerialNumber;

        public async Task InsertRequestIdAsync(ComponentFilesList componentFilesList)
        {
            // A new GUID is made on each call and written onto the list before serializing, so the
            // blob content and the queue message carry the same id. Calling again replaces the
            // earlier id.
            componentFilesList.RequestId = Guid.NewGuid().ToString();

            var containerSas = await _sasRepository.GetPublisherWriteContainerSasTokenAsync(REQUESTSCONTAINER, SerialNumber, componentFilesList.ComponentId);
            // The blob is uploaded before the message is queued, so the control list already
            // exists when the message naming it is sent.
            await UploadXmlAsync(componentFilesList, componentFilesList.RequestId, containerSas);

            var queueSas = await _sasRepository.GetAddQueueTokenAsync(DELTAQUEUE, SerialNumber, componentFilesList.ComponentId);
            await _azureManager.AddMessageAsync(queueSas, DELTAQUEUE, componentFilesList.RequestId);
        }

        /// <summary>
        /// Waits until the worker has written the delta of the request; returns null when cancelled first.
        /// </summary>
        public async Task<List<ComponentFile>> GetDeltaAsync(string requestId, string serialNumber, int componentId, CancellationToken cancellationToken = default)
        {
            // The serial number here comes from the argument, not from the config.
            var sas = await _sasRepository.GetReadContainerTokenAsync(DELTASCONTAINER, serialNumber, componentId);

            // Polls once a second. A 404 means the reply blob isn't written yet, and any other
            // storage failure propagates. Cancellation during the delay is swallowed, the loop
            // condition then ends the wait, and null is returned.
            while (!cancellationToken.IsCancellationRequested)
            {
                try
                {
                    var delta = await _azureManager.GetBlobAsync(requestId, sas);
                    var deltaList = (ComponentFilesList)new XmlSerializer(typeof(ComponentFilesList)).Deserialize(new StringReader(delta));
                    // A missing ComponentFiles becomes an empty list. A null result from this
                    // method therefore means only cancellation, while an empty list means nothing
                    // is missing.
                    return deltaList.ComponentFiles ?? new List<ComponentFile>();
                }
                catch (RequestFailedException e) when (e.Status == 404)
                {
                }

                try
                {
                    await Task.Delay(1000, cancellationToken);
                }
                catch (OperationCanceledException)
                {
                }
            }

            return null;
        }

        public async Task UploadFilesAsync(List<UploaderItem> uploaderItems, int componentId, ComponentFilesList componentFilesList, ComponentFilesList contentFilesList, CancellationToken cancellationToken)
        {
            // Total is the item count and done starts at 0. For example, three items give three
            // reports, each one after an item is handled.
            var publicationProgressInfo = new PublicationProgressInfo(uploaderItems.Count, 0);

            foreach (var item in uploaderItems)
            {
                // Cancellation returns quietly without throwing, and later items keep Uploaded
                // false.
                if (cancellationToken.IsCancellationRequested)
                    return;

                // Items already marked Uploaded are skipped but still reported, so calling again
                // with the same list resumes where a cancelled run stopped.
                if (!item.Uploaded)
                {
                    // The token is fetched per item because each item names its own container.
                    var sas = await _sasRepository.GetPublisherWriteContainerSasTokenAsync(item.ContainerName, SerialNumber, componentId);
                    // The blob is named by the item's MD5 and read from the local file of that
                    // name under BasePath, overwriting any existing blob.
                    await _azureManager.GetBlobClient(item.MD5, sas).GetBlobClient(item.MD5).UploadAsync(Path.Combine(item.BasePath, item.MD5), true, cancellationToken);
                    item.Uploaded = true;
                }

                ReportProgressAction?.Invoke(publicationProgressInfo.SetUploadProgress(item), ePublicationSteps.Uploading);
            }
        }

        public async Task UploadControlListAsync(ComponentFilesList componentFilesList, string containerName, int componentId)
        {
            var sas = await _sasRepository.GetPublisherWriteContainerSasTokenAsync(containerName, SerialNumber, componentId);
            // This blob is named by the publication id, while the request blob is named by the
            // request id.
            await UploadXmlAsync(componentFilesList, componentFilesList.PublicationId.ToString(), sas);
        }

        public async Task UpdateDeltaStatusAsync(ComponentFilesList componentFilesList)
        {
            // Finishing uses an add token for the same delta queue that InsertRequestIdAsync
            // writes to.
            var sas = await _sasRepository.GetAddQueueTokenAsync(DELTAQUEUE, SerialNumber, componentFilesList.ComponentId);
            await _azureManager.FinishDeltaAsync(componentFilesList.RequestId, SerialNumber, componentFilesList.ComponentId, sas);
        }

        public async Task CancelDeltaMessageAsync(string requestId, string serialNumber, int componentId)
        {
            var sas = await _sasRepository.GetAddQueueTokenAsync(DELTAQUEUE, serialNumber, componentId);
            await _azureManager.CancelDeltaAsync(sas, requestId);
        }

        private async Task UploadXmlAsync(ComponentFilesList componentFilesList, string blobName, Model.SharedAccessSignature.Entities.SharedAccessSignature sas)
        {
            using var stream = new MemoryStream();
            // Serialize leaves the stream at its end. Without rewinding, the upload would read
            // zero bytes.
            new XmlSerializer(typeof(ComponentFilesList)).Serialize(stream, componentFilesList);
            stream.Position = 0;
            await _azureManager.GetBlobClient(blobName, sas).GetBlobClient(blobName).UploadAsync(stream, true);
        }
    }
}
