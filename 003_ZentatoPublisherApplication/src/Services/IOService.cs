/*
 * Does the file-system work of publishing: XML save and load of control lists, removal of
 * per-component temp folders, invalid-file logs, zipping, scratch files, and a write check on a
 * chosen folder. Control lists live under the temp base folder, then the list's Name, then the
 * given file name; CleanTempFolder and DeleteAllControlList remove what is left there. Progress
 * goes through two callbacks that callers install with the SetReportProgressAction overloads. Only
 * the single-step callback is invoked here, and only when it is set.
 */
using Zentato.Publisher.Application.Abstractions.Services;
using Zentato.Publisher.Application.Exceptions;
using Zentato.Publisher.Application.Exceptions.Errors;
using Zentato.Publisher.Application.Infraestructure.App;
using Zentato.Publisher.Model.Commom.Entities;
using Zentato.Publisher.Model.Commom.Enums;
using Zentato.Publisher.Model.Components.Entities;
using ProCAD;
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Threading.Tasks;
using System.Xml.Serialization;
using Serilog;

namespace Zentato.Publisher.Application.Services
{
    public class IOService : IIOService
    {
        public Action<ePublicationSteps> ReportProgressAction { get; set; }
        public Action<PublicationProgressInfo, ePublicationSteps> ReportProgressActionAsync { get; set; }

        public void SetReportProgressAction(Action<ePublicationSteps> action)
        {
            ReportProgressAction = action;
        }

        public void SetReportProgressAction(Action<PublicationProgressInfo, ePublicationSteps> action)
        {
            ReportProgressActionAsync = action;
        }

        public void DeleteAllControlList(string componentFilesListName)
        {
            var directory = new DirectoryInfo(Path.Combine(ApplicationInfo.BASETEMPFOLDER, componentFilesListName));
            // GetFiles runs outside the try, so a missing folder still throws.
            FileInfo[] Files = directory.GetFiles();
            try
            {
                // Deletes every file directly in the component's temp folder except
                // publication.log and leaves subfolders alone. The first failing delete ends the
                // loop silently, so later files may remain.
                foreach (var file in Files)
                    if(!file.Name.Equals("publication.log"))
                        file.Delete();

            }
            catch { }
        }
        public virtual void CleanTempFolder(string basePath, string name)
        {
            ReportProgressAction?.Invoke(ePublicationSteps.DeletingTempFiles);

            // ControlList.xml is removed first. File.Delete ignores a missing file but throws if
            // its folder is missing.
            var index = Path.Combine(ApplicationInfo.BASETEMPFOLDER, name, "ControlList.xml");
            File.Delete(index);

            var directory = new DirectoryInfo(basePath);
            if (!directory.Exists)
                return;

            try
            {
                directory.Delete(true);
                // Also removes the parent of basePath with everything in it. Any failure here is
                // swallowed, so the method ends quietly.
                directory.Parent.Delete(true);
            }
            catch { }
        }

        public void CleanBDataTempFolder(string bDataDir)
        {
            if (Directory.Exists(bDataDir))
            {
                var dir = new DirectoryInfo(bDataDir);
                dir.Delete(true);
            }
        }

        public async Task SaveInvalidFilesLogAsync(List<FileInfo> invalidFiles, string path)
        {
            try
            {
                // The file is opened with append false, so each call replaces the previous log.
                // Any failure, including a bad path, is rethrown as an ErrorSavingLog
                // CustomException.
                using (var writer = new StreamWriter(path, false))
                {
                    foreach (var invalidFile in invalidFiles)
                        await writer.WriteLineAsync(invalidFile.FullName);
                }
            }
            catch (Exception ex)
            {
                throw new CustomException<IOErrors>(IOErrors.ErrorSavingLog, ex);
            }
        }

        public async Task SaveInvalidFilesLogAsync(IEnumerable<string> invalidFiles, string path)
        {
            try
            {
                using (var writer = new StreamWriter(path, false))
                {
                    foreach (var invalidFile in invalidFiles)
                        await writer.WriteLineAsync(invalidFile);
                }
            }
            catch (Exception ex)
            {
                throw new CustomException<IOErrors>(IOErrors.ErrorSavingLog, ex);
            }
        }

        public virtual void CompactFile(string source, string dest)
        {
            // Returns without error when the source is missing. The destination folder is created
            // first so the zip can be written.
            if (!File.Exists(source))
                return;

            if (!Directory.Exists(Path.GetDirectoryName(dest)))
                Directory.CreateDirectory(Path.GetDirectoryName(dest));

            Zip.Compactar(source, dest);
        }

        public void SaveControlList(string basePath, string fileName, ComponentFilesList componentFilesList)
        {
            
            var targetFile = Path.Combine(basePath, componentFilesList.Name, fileName);


            if (!Directory.Exists(Path.GetDirectoryName(targetFile)))
                Directory.CreateDirectory(Path.GetDirectoryName(targetFile));

            this.Save(componentFilesList, targetFile);
        }

        public void SaveFilesToUploadList(string basePath, string fileName, ComponentFilesList componentFilesList)
        {
            var targetFile = Path.Combine(basePath, componentFilesList.Name, fileName);

            if (!Directory.Exists(Path.GetDirectoryName(targetFile)))
                Directory.CreateDirectory(Path.GetDirectoryName(targetFile));

            this.Save(componentFilesList, targetFile);
        }

        public void Save<T>(T obj, string fileName)
        {
            var serializer = new XmlSerializer(typeof(T));

            // FileMode.Create truncates an existing file, so the XML fully replaces the old
            // content.
            using var file = new FileStream(fileName, FileMode.Create, FileAccess.Write, FileShare.ReadWrite);
            serializer.Serialize(file, obj);
        }

        public T Load<T>(string fileName)
        {
            var serializer = new XmlSerializer(typeof(T));

            // The stream is opened outside the try, so a missing file surfaces as the raw IO
            // exception; only deserialization errors are wrapped.
            using var file = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read);
            try
            {
                return (T)serializer.Deserialize(file);
            }
            catch (Exception ex)
            {
                throw new CustomException("Error deserializing objects", ex);
            }
        }

        public FileInfo CreateFile(string data)
        {
            // Writes the data to a new GUID-named file in the temp folder; the caller is
            // responsible for deleting it.
            var fileInfo = new FileInfo(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString()));
            File.WriteAllText(fileInfo.FullName, data);
            return fileInfo;
        }

        public void DeleteFile(string filePath)
        {
            File.Delete(filePath);
        }

        /// <summary>
        /// Creates the folder when it is absent and proves it writable by writing and deleting a
        /// probe file. Failures are thrown, and the return is null on success.
        /// </summary>
        public Exception DirectoryChosenIsValid(string directoryChosen)
        {
            if (!Directory.Exists(directoryChosen))
                Directory.CreateDirectory(directoryChosen);

            CheckDirectoryHasPermissionToWrite(directoryChosen);

            return null;
        }

        public int CountInvalidFiles(string componentName)
        {
            var filePath = Path.Combine(ApplicationInfo.BASETEMPFOLDER, componentName, "Validator", "InvalidFiles.txt");
            if (File.Exists(filePath))
            {
                // Each line of InvalidFiles.txt counts as one invalid file; when there is no file,
                // the count is 0.
                return File.ReadLines(filePath).Count();
            }
            else
            {
                return 0;
            }            
        }

        public string GetInvalidFilesPath(string ComponentName)
        {
            // Null means validation left no InvalidFiles.txt for this component.
            var filePath = Path.Combine(ApplicationInfo.BASETEMPFOLDER, ComponentName, "Validator", "InvalidFiles.txt");
            if (File.Exists(filePath))
            {
                return filePath;
            }
            else
            {
                return null;
            }
        }

        private void CheckDirectoryHasPermissionToWrite(string folder)
        {
            File.WriteAllLines(Path.Combine(folder, "PermissionFileCheck.txt"), new string[] { "Permission OK" });
            File.Delete(Path.Combine(folder, "PermissionFileCheck.txt"));
        }
    }
}
