/*
 * Remote storage calls for a publication: inserting a request id for a file list, fetching a delta
 * of ComponentFile items, uploading files and the control list, and updating or cancelling a
 * delta. Each call is keyed by a request id, a serial number and a component id, or by a file
 * list.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Zentato.Publisher.Model.Commom.Entities;
using Zentato.Publisher.Model.Commom.Enums;
using Zentato.Publisher.Model.Components.Entities;

namespace Zentato.Publisher.Application.Abstractions.Services
{
    public interface IStorageService
    {
        void SetReportProgressAction(Action<PublicationProgressInfo, ePublicationSteps> action);
        Task InsertRequestIdAsync(ComponentFilesList componentFilesList);
        Task<List<ComponentFile>> GetDeltaAsync(string requestId, string serialNumber, int componentId, CancellationToken cancellationToken = default);
        /// <summary>
        /// Unlike GetDeltaAsync, the token here has no default, so every caller must pass one.
        /// </summary>
        Task UploadFilesAsync(List<UploaderItem> uploaderItems, int componentId, ComponentFilesList componentFilesList, ComponentFilesList contentFilesList, CancellationToken cancellationToken);
        Task UploadControlListAsync(ComponentFilesList componentFilesList, string containerName, int componentId);
        Task UpdateDeltaStatusAsync(ComponentFilesList componentFilesList);
        Task CancelDeltaMessageAsync(string requestId, string serialNumber, int componentId);
    }
}
