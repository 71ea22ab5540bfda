/*
 * Copies a folder tree into a destination folder, recreating subfolders and overwriting same-named
 * files, and reports per-file progress through an optional callback. The folder overload of
 * BackupCopyFiles counts every file in the tree to set the progress total, copies the root's
 * files, then passes each subfolder to BackupCopyAllFiles, which recurses without touching that
 * total. All overloads share one progress object, and only the folder overload sets its total and
 * resets its current item. Cancellation is checked before each file and each subfolder, and a
 * cancelled run returns early, leaving the files copied so far in place.
 */
using Zentato.Publisher.Application.Abstractions;
using Zentato.Publisher.Application.Abstractions.Services;
using Zentato.Publisher.Application.Extensions;
using Zentato.Publisher.Model.Commom.Entities;
using Zentato.Publisher.Model.Commom.Enums;
using Symeza.Cryptography;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;

namespace Zentato.Publisher.Application.Services
{
    public class BackupService : IBackupService
    {
        PublicationProgressInfo _publicationProgressInfo = new PublicationProgressInfo(0, 0);
        /// <summary>
        /// May stay null, because it is invoked with ?. and progress is then simply not reported.
        /// </summary>
        public Action<PublicationProgressInfo, ePublicationSteps> ReportProgressAction { get; set; }


        public void SetReportProgressAction(Action<PublicationProgressInfo, ePublicationSteps> action)
        {
            ReportProgressAction = action;
        }

        

        public virtual void BackupCopyFiles(string sourceFolder, string destFolder, CancellationTokenSource cancellationTokenSource)
        {
            DirectoryInfo directoryOrigin = new DirectoryInfo(sourceFolder);
            if (!Directory.Exists(destFolder))
            {
                Directory.CreateDirectory(destFolder);
            }
            List<FileInfo> listFilesInRootFolder = directoryOrigin.GetFiles().ToList();

            // The total is a recursive count of the whole tree, so 3 root files plus 5 in
            // subfolders gives 8, and progress spans the later recursive calls and not just the
            // root.
            _publicationProgressInfo.SetTotalItems(directoryOrigin.GetFiles("*", SearchOption.AllDirectories).Count());
            _publicationProgressInfo.SetCurrentItem(0);

            BackupCopyFiles(listFilesInRootFolder, destFolder, cancellationTokenSource);

            foreach (DirectoryInfo folder in directoryOrigin.GetDirectories())
            {
                // Checked between subfolders so a cancel stops before descending any further.
                if (cancellationTokenSource.IsCancellationRequested)
                {
                    cancellationTokenSource.Cancel();
                    return;
                }

                BackupCopyAllFiles(folder.FullName, Path.Combine(destFolder, folder.Name), cancellationTokenSource);
            }
        }

        public virtual void BackupCopyFiles(List<FileInfo> files, string destFolder, CancellationTokenSource cancellationTokenSource)
        {
            foreach (FileInfo file in files)
            {
                if (cancellationTokenSource.IsCancellationRequested)
                {
                    cancellationTokenSource.Cancel();
                    return;
                }

                _publicationProgressInfo.Progress(file);
                // The report fires before the copy, so it reflects the file about to be copied
                // rather than one already finished.
                ReportProgressAction?.Invoke(_publicationProgressInfo, ePublicationSteps.PerformingBackup);

                string tempPath = Path.Combine(destFolder, file.Name);
                // The final true overwrites an existing file of the same name; only the file name
                // is kept, so the folder structure comes from the recursive callers.
                File.Copy(file.FullName, tempPath, true);
            }
        }

        /// <summary>
        /// Leaves the progress total and counter alone, so the reported figures depend on their
        /// having been set for the whole tree beforehand.
        /// </summary>
        public virtual void BackupCopyAllFiles(string sourceFolder, string destFolder, CancellationTokenSource cancellationTokenSource)
        {
            DirectoryInfo directoryOrigin = new DirectoryInfo(sourceFolder);
            if (!Directory.Exists(destFolder))
            {
                Directory.CreateDirectory(destFolder);
            }
            List<FileInfo> files = directoryOrigin.GetFiles().ToList();

            BackupCopyFiles(files, destFolder, cancellationTokenSource);

            foreach (DirectoryInfo folder in directoryOrigin.GetDirectories())
            {
                if (cancellationTokenSource.IsCancellationRequested)
                {
                    cancellationTokenSource.Cancel();
                    return;
                }

                // Each subfolder maps to a same-named folder under destFolder, which the recursive
                // call creates if it is absent.
                BackupCopyAllFiles(folder.FullName, Path.Combine(destFolder, folder.Name), cancellationTokenSource);
            }
        }



    }
}
