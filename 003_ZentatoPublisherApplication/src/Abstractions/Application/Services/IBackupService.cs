/*
 * BackupCopyFiles takes a source folder, a destination folder and a CancellationTokenSource.
 * Progress reports, each with a step, go to the action set by SetReportProgressAction.
 */
using System;
using System.Threading;
using Zentato.Publisher.Model.Commom.Entities;
using Zentato.Publisher.Model.Commom.Enums;

namespace Zentato.Publisher.Application.Abstractions.Services
{
    public interface IBackupService
    {
        void SetReportProgressAction(Action<PublicationProgressInfo, ePublicationSteps> action);
        void BackupCopyFiles(string sourceFolder, string destFolder, CancellationTokenSource cancellationTokenSource);
    }
}
