/*
 * Publication log contract. A log file is loaded or its path is set, and entries are registered by
 * eLogDataType with an optional value and file path. Logs are posted, or finalized against a
 * publication id. Upload logs take a component file list that defaults to null.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Zentato.Publisher.Model.Commom.Enums;
using Zentato.Publisher.Model.Components.Entities;

namespace Zentato.Publisher.Application.Abstractions.Services
{
    public interface IPublicationHistoryService
    {
        void LoadPublisherLogFile(string filePath);
        void RegisterPublisherLog(eLogDataType logDataType);
        void RegisterPublisherLog(eLogDataType logDataType, string filePath);
        void RegisterPublisherLog(eLogDataType code, long value, string filePath);
        Task RegisterUploadLogsAsync(List<ComponentFile> componentFiles = null);
        Task PostPublicationLogsAsync();
        Task FinalizePublicationLogsAsync(int publicationId);
        Task InsertPublicationLogAsync(ePublicationLogTypes type, string description = null);
        void SetFilePath(string componentFilesListName);
    }
}
