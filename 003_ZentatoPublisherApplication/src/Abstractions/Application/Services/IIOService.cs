/*
 * File operations for a publication: two kinds of progress action, saving the control list and the
 * upload list under a base path, cleaning temp folders, compacting a file, and generic Save and
 * Load by file name.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Zentato.Publisher.Model.Commom.Entities;
using Zentato.Publisher.Model.Commom.Enums;
using Zentato.Publisher.Model.Components.Entities;

namespace Zentato.Publisher.Application.Abstractions.Services
{
    public interface IIOService
    {
        void SetReportProgressAction(Action<ePublicationSteps> action);
        void SetReportProgressAction(Action<PublicationProgressInfo, ePublicationSteps> action);
        void DeleteAllControlList(string componentFilesListName);
        void CleanTempFolder(string basePath, string name);
        Task SaveInvalidFilesLogAsync(IEnumerable<string> invalidFiles, string path);
        void CompactFile(string source, string dest);
        void SaveControlList(string basePath, string fileName, ComponentFilesList componentFilesList);
        void SaveFilesToUploadList(string basePath, string fileName, ComponentFilesList componentFilesList);
        void Save<T>(T obj, string fileName);
        T Load<T>(string fileName);
        /// <summary>
        /// Returns the problem as an Exception value instead of throwing it, so the caller decides
        /// whether to show or rethrow it.
        /// </summary>
        Exception DirectoryChosenIsValid(string directoryChosen);
    }
}
