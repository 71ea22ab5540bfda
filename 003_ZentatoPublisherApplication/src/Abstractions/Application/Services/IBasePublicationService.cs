using System;
using System.Threading.Tasks;
using Zentato.Publisher.Model.Commom.Entities;
using Zentato.Publisher.Model.Commom.Enums;

namespace Zentato.Publisher.Application.Abstractions.Services
{
    /// <summary>
    /// One publication run: new run PreCopyAsync, Copy, UploadAsync, CreatePublicationAsync, SetFinishedPublicationAsync,
    /// FinishAsync, BackupFilesAsync, CleanTempFolder; a resumed run calls PreUploadAsync instead of the first two.
    /// </summary>
    public interface IBasePublicationService
    {
        void SetReportProgressAction(Action<ePublicationSteps> action);
        void SetReportProgressActionAsync(Action<PublicationProgressInfo, ePublicationSteps> action);
        void SetViewModelValuesAction(Action<int, int> action);
        Task PreCopyAsync(string sourceFolder);
        void Copy(string sourceFolder);
        Task PreUploadAsync();
        Task UploadAsync();
        Task CreatePublicationAsync();
        Task SetFinishedPublicationAsync();
        Task FinishAsync();
        Task BackupFilesAsync();
        void CleanTempFolder();
        Task CleanOldPublicationAsync();
    }
}
