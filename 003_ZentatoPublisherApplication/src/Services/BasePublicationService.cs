/*
 * Runs the publishing workflow for one component, using the component identity taken from
 * PublisherConfig. It first loads file constraints, either from the server's XML or from a
 * resource embedded in the assembly. It then builds a control list by hashing every file in the
 * source folder, drops ignored items and marks files that must not be updated. Next it compacts
 * files into a temp folder where each file is named by its MD5, asks the storage service which
 * hashes are still missing, and saves and uploads those files. Finally it posts the publication,
 * marks it finished, and backs up or cleans the temp folders. All steps share _componentFilesList,
 * the loaded constraints, _publicationProgressInfo and one CancellationTokenSource, so
 * LoadConfigConstrainsAsync must run before the control-list and filtering steps.
 */
using Dasync.Collections;
using Symeza.DataAccess.Infrastructure;
using Zentato.Publisher.Application.Abstractions.Services;
using Zentato.Publisher.Application.Exceptions;
using Zentato.Publisher.Application.Exceptions.Errors;
using Zentato.Publisher.Application.Extensions;
using Zentato.Publisher.Application.Infraestructure.App;
using Zentato.Publisher.Application.Resources;
using Zentato.Publisher.Data.Abstractions.Repositories;
using Zentato.Publisher.Model.Commom.Entities;
using Zentato.Publisher.Model.Commom.Enums;
using Zentato.Publisher.Model.CompatibleComponents.DTOs.Requests;
using Zentato.Publisher.Model.Components.Entities;
using Zentato.Publisher.Model.Components.Enums;
using Zentato.Publisher.Model.Publications.DTOs.Requests;
using Zentato.Publisher.Model.Publications.DTOs.Responses;
using Zentato.Publisher.Model.Publications.Entities;
using Zentato.Publisher.Model.PublicationServers.DTOs.Requests;
using Serilog;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Serialization;

namespace Zentato.Publisher.Application.Services
{
    /// <summary>
    /// Subclasses supply the copy steps, the version and the Publication entity. This base class
    /// owns the shared state and the common flow that the UI or caller invokes step by step.
    /// </summary>
    public abstract class BasePublicationService : IBasePublicationService
    {
        /// <summary>
        /// Checked by every long loop (hashing, compacting, upload) and passed as-is to the backup
        /// service, so one Cancel stops all of them.
        /// </summary>
        public CancellationTokenSource _cancellationTokenSource;
        public Action<ePublicationSteps> ReportProgressAction { get; set; }
        /// <summary>
        /// Invoked without a null check in the compacting and hashing loops, so it must be set
        /// through SetReportProgressActionAsync before those run.
        /// </summary>
        public Action<PublicationProgressInfo, ePublicationSteps> ReportProgressActionAsync { get; set; }
        public Action<int, int> ViewModelValuesAction { get; set; }
        /// <summary>
        /// Both lists are created with the same name, id and type. _contentFilesList is only
        /// reloaded from disk for projects that qualify in ValidatePublisherConfigForContentFiles,
        /// but it is always handed to the storage upload.
        /// </summary>
        public ComponentFilesList _componentFilesList;
        public ComponentFilesList _contentFilesList;
        public FileInfo _encryptedFile;

        /// <summary>
        /// Accumulates across AddComponentFiles calls and becomes the ComponentFiles of
        /// _componentFilesList after filtering.
        /// </summary>
        public List<ComponentFile> _componentFiles;
        /// <summary>
        /// Static and therefore shared by every instance: the four-argument compacting overload
        /// reads any entry named pluginsControl.data from this file instead of from the source
        /// folder.
        /// </summary>
        public static FileInfo PLUGINFILE;

        /// <summary>
        /// LoadConfigConstrainsAsync sets both fields to the same object. _constrains is reattached
        /// whenever a control list is reloaded from disk, and _configFile is read by
        /// RemoveIncorrectFilesAsync.
        /// </summary>
        private PublisherFileConstrains _constrains;
        private PublisherFileConstrains _configFile;
        /// <summary>
        /// Holds what the storage service reported as not yet uploaded, or the cached list of files
        /// to upload when that list already exists on disk.
        /// </summary>
        private List<ComponentFile> _deltaFiles;
        private readonly PublisherConfig _publisherConfig;
        private readonly IPublicationHistoryService _publicationHistoryService;
        private readonly IIOService _ioService;
        private readonly IStorageService _storageService;
        private readonly IBackupService _backupService;
        private readonly IPublicationsRepository _publicationsRepository;

        /// <summary>
        /// Computed once from the component name, so these stay null when the instance is built
        /// without a PublisherConfig.
        /// </summary>
        private readonly string _controlListPath;
        private readonly string _contentControlListPath;

        /// <summary>
        /// Reused by compacting, hashing and upload; each phase resets the total and the current
        /// item before reporting.
        /// </summary>
        public PublicationProgressInfo _publicationProgressInfo = new PublicationProgressInfo(0, 0);

        public BasePublicationService(CancellationTokenSource cancellationTokenSource, PublisherConfig publisherConfig, IPublicationsRepository publicationsRepository, IPublicationHistoryService publicationHistoryService, IIOService iOService, IStorageService storageService, IBackupService backupService)
        {
            _publisherConfig = publisherConfig;
            _publicationsRepository = publicationsRepository;
            _publicationHistoryService = publicationHistoryService;
            _ioService = iOService;
            _storageService = storageService;
            _backupService = backupService;
            _cancellationTokenSource = cancellationTokenSource;

            // With a null config the file lists are never created, and most methods dereference
            // them, so only construction itself tolerates a missing config.
            if (_publisherConfig != null)
            {
                _componentFilesList = new ComponentFilesList(_publisherConfig.Component.Name, _publisherConfig.Component.ComponentId, _publisherConfig.Component.ComponentType.Name);
                _contentFilesList = new ComponentFilesList(_publisherConfig.Component.Name, _publisherConfig.Component.ComponentId, _publisherConfig.Component.ComponentType.Name);
                _publicationHistoryService.SetFilePath(_publisherConfig.Component.Name);

                // Left unchanged when the config has no source folder, keeping whatever default
                // ComponentFilesList gives.
                if (!string.IsNullOrEmpty(_publisherConfig?.SourceFolder))
                {
                    _componentFilesList.SourceFolder = _publisherConfig.SourceFolder;
                }

                // For a component named Alpha this resolves to
                // BASETEMPFOLDER/Alpha/ControlList.xml; the content list sits beside it as
                // ContentControlList.xml.
                _controlListPath = Path.Combine(ApplicationInfo.BASETEMPFOLDER, _componentFilesList.Name, "ControlList.xml");
                _contentControlListPath = Path.Combine(ApplicationInfo.BASETEMPFOLDER, _contentFilesList.Name, "ContentControlList.xml");
            }
        }

        #region [Abstract Methods]
        public abstract Task PreCopyAsync(string sourceFolder);

        public abstract void Copy(string sourceFolder);

        public abstract Task<Publication> BuildPublicationAsync(ComponentFilesList componentFilesList);

        public abstract Task<string> GetVersionAsync();
        #endregion

        #region [Public Methods]
        public void SetReportProgressAction(Action<ePublicationSteps> action)
        {
            ReportProgressAction = action;
        }

        public void SetReportProgressActionAsync(Action<PublicationProgressInfo, ePublicationSteps> action)
        {
            ReportProgressActionAsync = action;
        }

        public void SetViewModelValuesAction(Action<int, int> action)
        {
            ViewModelValuesAction = action;
        }

        /// <summary>
        /// Must finish before CreateControlListAsync, which reads Constrains.InvalidCharacters, and
        /// before any ignore filtering, which reads the same constraints.
        /// </summary>
        public async Task LoadConfigConstrainsAsync()
        {
            // PublicationIni is null-conditional here but Component is not, so a config with no
            // Component fails at this call.
            var configFile = await _publicationsRepository.GetConfigContentAsync(_publisherConfig?.PublicationIni?.SerialNumber, _publisherConfig.Component.ComponentId);

            // When the server returns no config, the constraints embedded in this assembly are
            // used instead.
            if (configFile == null || string.IsNullOrEmpty(configFile))
            {
                _configFile = OpenConfigFile();
                _constrains = _configFile;
                _componentFilesList.Constrains = _configFile;
                return;
            }

            // The reader is closed in both branches. Any deserialization error is replaced by
            // ErrorLoadingConfigFile with no inner exception, so the XML error detail does not
            // reach the caller.
            StringReader stringReader = new StringReader(configFile);
            XmlSerializer xmlSerializer = new XmlSerializer(typeof(PublisherFileConstrains));
            XmlTextReader reader = new XmlTextReader(stringReader);

            try
            {
                _configFile = (PublisherFileConstrains)xmlSerializer.Deserialize(reader);
                _constrains = _configFile;
                _componentFilesList.Constrains = _configFile;
                reader.Close();
            }
            catch (Exception)
            {
                reader.Close();
                throw new CustomException<IOErrors>(IOErrors.ErrorLoadingConfigFile, null);
            }
        }

        public void LoadPublisherLog(string filePath)
        {
            _publicationHistoryService.LoadPublisherLogFile(filePath);
        }

        /// <summary>
        /// Replaces the in-memory control list with the one saved on disk, then fetches the delta.
        /// It throws FileNotFound when no control list was saved for this component name.
        /// </summary>
        public async Task PreUploadAsync()
        {
            LoadControllist();

            // The content control list is required only for projects that have ignored items and a
            // content key; otherwise the list created in the constructor is kept.
            if (ValidatePublisherConfigForContentFiles())
            {
                LoadContentControlList();
            }

            await RequestFilesToUploadAsync();
        }

        public async Task UploadAsync()
        {
            // Reads the files-to-upload list stored under the component folder with the request id
            // as its file name, the same path RequestFilesToUploadAsync checks for a cached list.
            var filesFolder = Path.Combine(ApplicationInfo.BASETEMPFOLDER, _componentFilesList.Name, _componentFilesList.RequestId.ToString());
            var componentFilesList = _ioService.Load<ComponentFilesList>(filesFolder);

            await RunUploadAsync(componentFilesList);
        }

        /// <summary>
        /// Order matters. The publication is built and posted first, so its id can be stored on the
        /// control list before that list is saved and uploaded. Only the steps inside the try block
        /// trigger deletion of the posted publication.
        /// </summary>
        public virtual async Task CreatePublicationAsync()
        {
            ReportProgressActionAsync?.Invoke(_publicationProgressInfo, ePublicationSteps.Finishing);
            var publication = await BuildPublicationAsync(_componentFilesList);
            var publicationPost = new PublicationPostRequest(publication);
            var response = await _publicationsRepository.PostPublicationAsync(_componentFilesList.ComponentId, publicationPost, _publisherConfig?.PublicationIni?.SerialNumber);
            // The id and version stored here are what SetFinishedPublicationAsync and the rollback
            // calls use later.
            _componentFilesList.PublicationId = response.PublicationId.Value;
            _componentFilesList.PublicationVersion = publication.Version;
            _ioService.SaveControlList(ApplicationInfo.BASETEMPFOLDER, "ControlList.xml", _componentFilesList);

            try
            {
                await _storageService.UploadControlListAsync(_componentFilesList, "publicationslist", _componentFilesList.ComponentId);
                _publicationHistoryService.RegisterPublisherLog(eLogDataType.PublishCreated);
                await _publicationHistoryService.FinalizePublicationLogsAsync(response.PublicationId.Value);
                await _publicationHistoryService.PostPublicationLogsAsync();
            }
            catch (Exception e)
            {
                await _publicationsRepository.DeleteInvalidPublicationAsync(_publisherConfig.PublicationIni.SerialNumber, _componentFilesList.ComponentId,
                                                                _componentFilesList.PublicationId);
                throw new CustomException<PublicationErrors>(PublicationErrors.ErrorPostingPublication, e);
            }
        }

        /// <summary>
        /// Needs PublicationId from CreatePublicationAsync. It fetches the publication, sets its
        /// finished flag, registers the publication server, then PUTs the updated entity; any
        /// failure deletes the publication.
        /// </summary>
        public async Task SetFinishedPublicationAsync()
        {
            try
            {
                var publicationId = _componentFilesList.PublicationId;
                var publicationResponse = await _publicationsRepository.GetPublicationAsync(publicationId, _publisherConfig?.PublicationIni?.SerialNumber, _publisherConfig.Component.ComponentId);
                var publication = new Publication(publicationResponse);
                publication.SetPublicationFinished(true);
                var publicationServerPost = new PublicationServersPostRequest(publicationId);
                await _publicationsRepository.PostPublicationServerAsync(_publisherConfig?.PublicationIni?.SerialNumber, _componentFilesList.ComponentId, publicationServerPost);
                var publicationPut = new PublicationPutRequest(publication);
                await _publicationsRepository.PutPublicationAsync(_publisherConfig?.PublicationIni?.SerialNumber, _componentFilesList.ComponentId, publicationId, publicationPut);
            }
            catch (Exception e)
            {
                await _publicationsRepository.DeleteInvalidPublicationAsync(_publisherConfig.PublicationIni.SerialNumber, _componentFilesList.ComponentId, _componentFilesList.PublicationId);
                throw new CustomException<PublicationErrors>(PublicationErrors.ErrorPostingPublication, e);
            }
        }

        /// <summary>
        /// Asks storage to update the delta status for the current control list, which closes the
        /// request opened by the delta step.
        /// </summary>
        public virtual async Task FinishAsync()
        {
            ReportProgressAction?.Invoke(ePublicationSteps.Finishing);
            await _storageService.UpdateDeltaStatusAsync(_componentFilesList);
        }

        public void DeleteAllControlLists()
        {
            _ioService.DeleteAllControlList(_componentFilesList.Name);
        }

        /// <summary>
        /// Does nothing unless SaveCopyFolder is set. The copy lands in
        /// SaveCopyFolder/&lt;component name&gt;, and the synchronous backup runs on the thread
        /// pool so the caller's thread stays free.
        /// </summary>
        public virtual async Task BackupFilesAsync()
        {
            if (!string.IsNullOrEmpty(_publisherConfig.SaveCopyFolder))
            {
                var destBackupPath = Path.Combine(_publisherConfig.SaveCopyFolder, _componentFilesList.Name);
                ReportProgressAction?.Invoke(ePublicationSteps.BackingupTempFiles);
                await Task.Run(async () =>
                {
                    _backupService.BackupCopyFiles(_componentFilesList.SourceFolder, destBackupPath, _cancellationTokenSource);
                });
            }
        }

        public virtual void CleanTempFolder()
        {
            _ioService.CleanTempFolder(_componentFilesList.BasePath, _componentFilesList.Name);
        }

        /// <summary>
        /// Cancels the server-side delta request only when a RequestId exists, then always deletes
        /// the local control lists for the component name.
        /// </summary>
        public async Task CleanOldPublicationAsync()
        {
            if (!string.IsNullOrEmpty(_componentFilesList.RequestId))
            {
                await _storageService.CancelDeltaMessageAsync(_componentFilesList.RequestId, _publisherConfig?.PublicationIni?.SerialNumber, _componentFilesList.ComponentId);
            }

            _ioService.DeleteAllControlList(_componentFilesList.Name);
        }

        /// <summary>
        /// Builds the control list for sourceFolder: it rejects bad names, fixes the run folder,
        /// starts the publication log, hashes all files and merges them into the list.
        /// </summary>
        public async Task CreateControlListAsync(string sourceFolder)
        {
            ReportProgressAction?.Invoke(ePublicationSteps.CreatingControlList);

            // A single invalid name aborts the whole run. The offending names are written to
            // InvalidNamesErrorLog.txt in the system temp folder, and that path travels with the
            // exception.
            var invalidFilesNames = new DirectoryInfo(sourceFolder).GetInvalidFilesInDirectory(_componentFilesList.Constrains.InvalidCharacters);
            if (invalidFilesNames != null && invalidFilesNames.Count() > 0)
            {
                string message = $"{PublicationResources.HasFound} {invalidFilesNames.Count()} {PublicationResources.FilesWithInvalideCaracteres}. \n{PublicationResources.CheckYourNamesAndRestartProcess}";
                await _ioService.SaveInvalidFilesLogAsync(invalidFilesNames, Path.Combine(Path.GetTempPath(), "InvalidNamesErrorLog.txt"));
                throw new InvalidFilesException(message, Path.Combine(Path.GetTempPath(), "InvalidNamesErrorLog.txt"));
            }

            // Date and time are joined with an underscore and use dashes instead of colons, so the
            // value is usable as a folder name.
            var runDate = DateTime.Now.ToString("yyy-MM-dd") + "_" + DateTime.Now.ToString("HH-mm-ss");

            var basePath = Path.Combine(ApplicationInfo.BASETEMPFOLDER, _componentFilesList.Name, $"{runDate}");

            // Only the first call on an instance sets BasePath; later calls keep compacting into
            // the first run's folder.
            if (string.IsNullOrEmpty(_componentFilesList.BasePath))
            {
                _componentFilesList.BasePath = basePath;
            }

            _publicationHistoryService.RegisterPublisherLog(eLogDataType.PublicationLogFile, Path.Combine(ApplicationInfo.BASETEMPFOLDER, _componentFilesList.Name, "publication.log"));
            await _publicationHistoryService.InsertPublicationLogAsync(ePublicationLogTypes.InitializePublication, null);

            // The base implementation returns every file in every subfolder; overrides can narrow
            // the set.
            var fileInfos = GetAllFilesForControlList(new DirectoryInfo(sourceFolder))?.ToList();
            var componentFiles = await CreateComponentFilesAsync(fileInfos, sourceFolder);

            // A cancelled run returns before merging, so partially hashed results never reach the
            // control list.
            if (_cancellationTokenSource.IsCancellationRequested) return;

            AddComponentFiles(componentFiles);
        }

        /// <summary>
        /// Determines which files still need uploading, preferring a cached list on disk over
        /// asking the storage service again.
        /// </summary>
        public async Task RequestFilesToUploadAsync()
        {
            ReportProgressAction?.Invoke(ePublicationSteps.RequestingFilesList);
            var filesFolderPath = Path.Combine(ApplicationInfo.BASETEMPFOLDER, _componentFilesList.Name, _componentFilesList.RequestId.ToString());

            // A cached list from an earlier attempt is reused as is, and SetItemsToUpload is not
            // called again.
            if (File.Exists(filesFolderPath))
            {
                var filesToUpload = XmlObjectSerializer<ComponentFilesList>.Load(filesFolderPath);
                _deltaFiles = filesToUpload.ComponentFiles;
            }
            else
            {
                // The storage service returns the entries it does not yet hold for this request;
                // cancellation is passed through the token.
                var componentFilesNotUploaded = await _storageService.GetDeltaAsync(_componentFilesList.RequestId, _publisherConfig.PublicationIni?.SerialNumber, _componentFilesList.ComponentId, _cancellationTokenSource.Token);

                if (_cancellationTokenSource.IsCancellationRequested) return;

                _deltaFiles = componentFilesNotUploaded;

                Log.Information("Delta files received: {0}", _deltaFiles.Count);

                SetItemsToUpload(_deltaFiles);
            }
        }

        /// <summary>
        /// Compacts the listed files into BasePath, then logs the file count and total bytes to
        /// publication.log. With three arguments, C# picks the virtual three-parameter overload
        /// over the one with the optional bdataDir.
        /// </summary>
        public void RunTempCopy(ComponentFilesList componentFileslist, string sourceFolder)
        {
            ReportProgressAction?.Invoke(ePublicationSteps.BackingupTempFiles);

            ZipPublicationCopyFiles(componentFileslist.ComponentFiles, sourceFolder, _componentFilesList.BasePath);

            // GetTotalLength returns a string that is parsed back to a number; for lengths "100"
            // and "250" this yields 350.
            var totalLength = long.Parse(GetTotalLength(componentFileslist));
            _publicationHistoryService.RegisterPublisherLog(eLogDataType.FilesReadyForPublication, componentFileslist.ComponentFiles.Count, Path.Combine(ApplicationInfo.BASETEMPFOLDER, _componentFilesList.Name, "publication.log"));
            _publicationHistoryService.RegisterPublisherLog(eLogDataType.TotalLengthFiles, totalLength, Path.Combine(ApplicationInfo.BASETEMPFOLDER, _componentFilesList.Name, "publication.log"));
        }

        public async Task PostCompatibleComponentsAsync(string serialNumber, int componentId, PublicationsComponentsCompatibilities publicationsComponentsCompatibilities)
        {
            var compatibleComponentsPost = new CompatibleComponentsPostRequest(publicationsComponentsCompatibilities);
            await _publicationsRepository.PostCompatibleComponentsAsync(serialNumber, componentId, compatibleComponentsPost);
        }
        #endregion

        #region [Common methods]
        /// <summary>
        /// Filters raw FileInfo entries before hashing, using _configFile, and mutates the list
        /// passed in. Three rule sets apply: extensions with an allow-list of component ids, file
        /// names scoped by component type, and directory prefixes scoped by component type.
        /// </summary>
        public void RemoveIncorrectFilesAsync(IList<FileInfo> files, string sourceFolder, int componentId, string componentType)
        {
            var removeList = new List<FileInfo>();

            foreach (var item in _configFile.IgnoredItems.Extensions)
            {
                List<string> allowedComponents = new List<string>();
                if (item.AllowedComponents != null)
                {
                    // AllowedComponents is a semicolon list of ids. For "12;40", component 40
                    // keeps files with that extension and all other ids lose them; null means
                    // every component loses them.
                    allowedComponents = item.AllowedComponents.Split(';').ToList();
                }
                // Matching is a case-insensitive suffix test, so an item ".log" also removes
                // "app.LOG".
                var filesToRemove = files.Where(f => !allowedComponents.Contains(componentId.ToString()) && f.Name.EndsWith(item.Name, StringComparison.OrdinalIgnoreCase));
                removeList.AddRange(filesToRemove);
            }

            foreach (var item in _configFile.IgnoredItems.Files)
            {
                var filesToRemove = files.Where(f => ((item.ComponentType == null || item.ComponentType.Equals(componentType)) && f.Name.EndsWith(item.Name, StringComparison.OrdinalIgnoreCase)));
                removeList.AddRange(filesToRemove);
            }

            foreach (var item in _configFile.IgnoredItems.Directories)
            {
                // The prefix is tested both as written and with forward slashes turned into
                // backslashes, so an item "bin/debug" also matches a path starting "bin\debug".
                var filesToRemove = files.Where(f => (item.ComponentType == null || item.ComponentType.Equals(componentType)) && (sourceFolder.GetRelativePath(f).StartsWith(item.Name, StringComparison.OrdinalIgnoreCase) || sourceFolder.GetRelativePath(f).StartsWith(item.Name.Replace("/", "\\"), StringComparison.OrdinalIgnoreCase)));
                removeList.AddRange(filesToRemove);
            }

            // A file hit by several rules appears several times in removeList; removing it again
            // when it is already gone has no effect.
            removeList.ForEach(c => files.Remove(c));
        }

        /// <summary>
        /// Compacts each file into destFolder under its MD5 name. Files with a BData extension are
        /// read from bdataDir, pluginsControl.data is read from PLUGINFILE, and all others are read
        /// from the source tree. Paths longer than 260 characters are rejected up front.
        /// </summary>
        public void ZipPublicationCopyFiles(List<ComponentFile> componentFiles, string sourceFolder, string destFolder, string bdataDir = null) //Compact Files
        {
            if (sourceFolder.Length > 260)
                throw new CustomException<IOErrors>(IOErrors.PathTooLong, new PathTooLongException(sourceFolder ?? ""));

            if (destFolder.Length > 260)
                throw new CustomException<IOErrors>(IOErrors.PathTooLong, new PathTooLongException(destFolder ?? ""));

            if (!Directory.Exists(destFolder))
            {
                Directory.CreateDirectory(destFolder);
            }

            _publicationProgressInfo.SetTotalItems(componentFiles.Count);
            _publicationProgressInfo.SetCurrentItem(0);

            foreach (var file in componentFiles)
            {
                var filePath = string.Empty;
                var zipPath = string.Empty;
                FileInfo fileInfo = null;
                try
                {
                    // Path resolution is wrapped so that a bad path surfaces as ErrorCreatingZip
                    // rather than as a raw IO exception.
                    if (Path.GetExtension(file.Name).IsBDataExtension())
                    {
                        filePath = Path.Combine(bdataDir, file.RelativePath, file.Name);
                    }
                    else if (file.Name.Equals("pluginsControl.data"))
                    {
                        filePath = PLUGINFILE.FullName;
                    }
                    else
                    {
                        // The source folder is cut at the last occurrence of its GetLastPath()
                        // segment. GetControlFilesAsync starts RelativePath with that same
                        // segment, so joining the two rebuilds the file's full path.
                        filePath = Path.Combine(sourceFolder.Remove(sourceFolder.LastIndexOf(sourceFolder.GetLastPath())), file.RelativePath, file.Name);
                    }

                    fileInfo = new FileInfo(filePath);
                }
                catch (Exception e)
                {
                    throw new CustomException<IOErrors>(IOErrors.ErrorCreatingZip, e);
                }

                // Cancelling stops the loop on the spot; files already compacted stay in
                // destFolder.
                if (_cancellationTokenSource.IsCancellationRequested)
                {
                    _cancellationTokenSource.Cancel();
                    return;
                }

                _publicationProgressInfo.Progress(fileInfo);
                ReportProgressActionAsync(_publicationProgressInfo, ePublicationSteps.BackingupTempFiles);

                try
                {
                    // Naming by MD5 deduplicates content: a second file with identical bytes finds
                    // the zip already present and is skipped.
                    zipPath = Path.Combine(destFolder, file.MD5);
                    if (!File.Exists(zipPath))
                    {
                        _ioService.CompactFile(fileInfo.FullName, zipPath);
                    }
                }
                catch (Exception e)
                {
                    throw new CustomException<IOErrors>(IOErrors.ErrorCreatingZip, e);
                }
            }
        }

        /// <summary>
        /// Overridable variant used by RunTempCopy. It has no length checks and no special BData or
        /// plugin sources, and it reports the total with zero processed once before the loop.
        /// </summary>
        public virtual void ZipPublicationCopyFiles(List<ComponentFile> componentFiles, string sourceFolder, string destFolder) //Compact Files
        {
            if (!Directory.Exists(destFolder))
            {
                Directory.CreateDirectory(destFolder);
            }

            var totalFilesCount = componentFiles.Count;
            var processedFilesCount = 0;

            ViewModelValuesAction?.Invoke(totalFilesCount, processedFilesCount);

            foreach (var file in componentFiles)
            {
                var fileInfo = new FileInfo(Path.Combine(sourceFolder.Remove(sourceFolder.LastIndexOf(sourceFolder.GetLastPath())), file.RelativePath, file.Name));

                if (_cancellationTokenSource.IsCancellationRequested)
                {
                    _cancellationTokenSource.Cancel();
                    return;
                }

                _publicationProgressInfo.Progress(fileInfo);
                ReportProgressActionAsync(_publicationProgressInfo, ePublicationSteps.BackingupTempFiles);

                var zipPath = Path.Combine(destFolder, file.MD5);

                try
                {
                    if (!File.Exists(zipPath))
                    {
                        _ioService.CompactFile(fileInfo.FullName, zipPath);
                    }
                }
                catch (Exception e)
                {
                    throw new CustomException<IOErrors>(IOErrors.ErrorCreatingZip, e);
                }
            }
        }

        public virtual IEnumerable<FileInfo> GetAllFilesForControlList(DirectoryInfo directoryInfo) //Get Files
        {
            var fileInfos = directoryInfo.GetFiles("*", SearchOption.AllDirectories);
            return fileInfos;
        }

        /// <summary>
        /// The first call adopts the caller's list itself rather than a copy; later calls append to
        /// it. Ignore and not-update rules are then reapplied to the whole accumulated list.
        /// </summary>
        public void AddComponentFiles(List<ComponentFile> componentFiles)
        {
            if (_componentFiles == null)
            {
                _componentFiles = componentFiles;
            }
            else
            {
                _componentFiles.AddRange(componentFiles);
            }

            RemoveItemsToIgnore();
            FixItemsForUpdate();

            _componentFilesList.ComponentFiles = _componentFiles;
        }

        /// <summary>
        /// Matches are collected first and removed afterwards. Each AddRange enumerates the query
        /// fully before anything is removed, so _componentFiles is never modified during
        /// enumeration.
        /// </summary>
        public void RemoveItemsToIgnore()
        {
            var componentFilesInfoToRemove = new List<ComponentFile>();

            RemoveExtensionsToIgnore(componentFilesInfoToRemove);
            RemoveFilesToIgnore(componentFilesInfoToRemove);
            RemoveDirectoriesToIgnore(componentFilesInfoToRemove);

            componentFilesInfoToRemove.ForEach(c => _componentFiles.Remove(c));
        }

        /// <summary>
        /// Only ever sets FileIsToUpdate to false. Files start as true in GetControlFilesAsync, so
        /// an entry not matched by any rule stays updatable.
        /// </summary>
        public void FixItemsForUpdate()
        {
            foreach (var notUpdateItem in _componentFilesList.Constrains.NotUpdateList)
            {
                _componentFiles.ForEach(f => UpdateFileIsToUpdate(f, notUpdateItem));
            }
        }

        /// <summary>
        /// The count reported here goes to the view model before hashing begins; the hashing and
        /// its progress happen in GetControlFilesAsync.
        /// </summary>
        public virtual async Task<List<ComponentFile>> CreateComponentFilesAsync(IList<FileInfo> files, string sourceFolder) //Calcule MD5
        {
            var componentFiles = new List<ComponentFile>();

            var fileInfosCount = files.Count;
            var processedFilesCount = 0;

            ViewModelValuesAction?.Invoke(fileInfosCount, processedFilesCount);

            componentFiles.AddRange(await GetControlFilesAsync(files, sourceFolder));
            return componentFiles;
        }
        #endregion

        #region [Private methods]
        /// <summary>
        /// Reads the config.xml embedded in this assembly and deserializes it into the same
        /// constraint type the server supplies.
        /// </summary>
        private PublisherFileConstrains OpenConfigFile()
        {
            PublisherFileConstrains configFile = new PublisherFileConstrains();
            var assembly = Assembly.GetExecutingAssembly();
            var resourceName = "Zentato.Publisher.Application.config.xml";

            using (var stream = assembly.GetManifestResourceStream(resourceName))
            {
                XmlSerializer xmlSerializer = new XmlSerializer(typeof(PublisherFileConstrains));
                configFile = (PublisherFileConstrains)xmlSerializer.Deserialize(stream);
            }

            return configFile;
        }

        /// <summary>
        /// Reloading replaces every field of _componentFilesList, including files and ids.
        /// Constraints are not part of the saved list, so they are reattached from memory.
        /// </summary>
        private void LoadControllist()
        {
            if (!File.Exists(_controlListPath))
            {
                throw new CustomException<IOErrors>(IOErrors.FileNotFound, new Exception());
            }

            _componentFilesList = _ioService.Load<ComponentFilesList>(_controlListPath);
            _componentFilesList.Constrains = _constrains;
        }

        private void LoadContentControlList()
        {
            if (!File.Exists(_contentControlListPath))
            {
                throw new CustomException<IOErrors>(IOErrors.FileNotFound, new Exception());
            }

            _contentFilesList = _ioService.Load<ComponentFilesList>(_contentControlListPath);
            _contentFilesList.Constrains = _constrains;
        }

        /// <summary>
        /// The same extension rule as RemoveIncorrectFilesAsync, but applied to hashed
        /// ComponentFile entries and to the constraints attached to the control list.
        /// </summary>
        private void RemoveExtensionsToIgnore(List<ComponentFile> componentFilesInfoToRemove)
        {
            foreach (var item in _componentFilesList.Constrains.IgnoredItems.Extensions)
            {
                List<string> allowedComponents = new List<string>();
                if (item.AllowedComponents != null)
                {
                    allowedComponents = item.AllowedComponents.Split(';').ToList();
                }
                var filesToRemove = _componentFiles.Where(f => !allowedComponents.Contains(_componentFilesList.ComponentId.ToString()) && f.Name.EndsWith(item.Name, StringComparison.OrdinalIgnoreCase));
                componentFilesInfoToRemove.AddRange(filesToRemove);
            }
        }

        /// <summary>
        /// A null ComponentType on an item applies it to every component type; otherwise it must
        /// equal the list's type exactly.
        /// </summary>
        private void RemoveFilesToIgnore(List<ComponentFile> componentFilesInfoToRemove)
        {
            foreach (var item in _componentFilesList.Constrains.IgnoredItems.Files)
            {
                var filesToRemove = _componentFiles.Where(f => ((item.ComponentType == null || item.ComponentType.Equals(_componentFilesList.ComponentType)) && f.Name.EndsWith(item.Name, StringComparison.OrdinalIgnoreCase)));
                componentFilesInfoToRemove.AddRange(filesToRemove);
            }
        }

        private void RemoveDirectoriesToIgnore(List<ComponentFile> componentFilesInfoToRemove)
        {
            foreach (var item in _componentFilesList.Constrains.IgnoredItems.Directories)
            {
                // The RelativePath tested here starts with the source folder's last segment, as
                // built in GetControlFilesAsync, so directory items match against that form.
                var filesToRemove = _componentFiles.Where(f => ((item.ComponentType == null || item.ComponentType.Equals(_componentFilesList.ComponentType)) && (f.RelativePath.StartsWith(item.Name, StringComparison.OrdinalIgnoreCase) || f.RelativePath.StartsWith(item.Name.Replace("/", "\\"), StringComparison.OrdinalIgnoreCase))));
                componentFilesInfoToRemove.AddRange(filesToRemove);
            }
        }

        /// <summary>
        /// The name must match case-insensitively or be "*", and the relative path must match
        /// exactly. An item "*" with path "App/config" freezes the files directly in that folder
        /// but not those in its subfolders.
        /// </summary>
        private static void UpdateFileIsToUpdate(ComponentFile componentFile, NotUpdateItem notUpdateItem)
        {
            if (componentFile.Name.Equals(notUpdateItem.Name, StringComparison.InvariantCultureIgnoreCase) || "*".Equals(notUpdateItem.Name))
            {
                if (componentFile.RelativePath.Equals(notUpdateItem.ReativePath, StringComparison.InvariantCultureIgnoreCase))
                {
                    componentFile.FileIsToUpdate = false;
                }
            }
        }

        /// <summary>
        /// When nothing is pending, only the upload log is written, and the list is not saved
        /// again.
        /// </summary>
        private async Task RunUploadAsync(ComponentFilesList componentFilesList)
        {
            ReportProgressAction?.Invoke(ePublicationSteps.Uploading);
            if (componentFilesList.ComponentFiles == null || !componentFilesList.ComponentFiles.Any(f => f.Uploaded == false)) //Nao precisa atualizar
            {
                await _publicationHistoryService.RegisterUploadLogsAsync(null);
                return;
            }

            // The snapshot is taken before uploading, because StartPublicationUploadAsync rewrites
            // the Uploaded flags and the log needs the files that were pending.
            var filesNotUploaded = componentFilesList.ComponentFiles.Where(f => f.Uploaded == false).ToList();

            _publicationHistoryService.RegisterPublisherLog(eLogDataType.UploadStarted);

            await StartPublicationUploadAsync(componentFilesList);
            await _publicationHistoryService.RegisterUploadLogsAsync(filesNotUploaded);

            // Persists the updated Uploaded flags under the request id, so a retry of UploadAsync
            // sees which files already went up.
            _ioService.SaveControlList(ApplicationInfo.BASETEMPFOLDER, componentFilesList.RequestId.ToString(), componentFilesList);
        }

        /// <summary>
        /// Maps the server's missing hashes back to local entries and saves them as the
        /// files-to-upload list.
        /// </summary>
        private void SetItemsToUpload(List<ComponentFile> componentFilesNotUploaded)
        {
            Log.Information($"componentFilesNotUploaded {componentFilesNotUploaded.Count()}");
            // The join keeps the local entry for each MD5 match. If two local files share one
            // missing hash, both join, and ComparerExtensions decides which of them count as
            // duplicates.
            var componentFiles = componentFilesNotUploaded.Join(_componentFilesList.ComponentFiles,
                                                                a => a.MD5,
                                                                f => f.MD5,
                                                                (a, f) => f)
                                                                .Distinct(new ComparerExtensions())
                                                                .ToList();
            Log.Information($"number of componentFiles that are going to be uploaded: {componentFiles.Count()}");

            // The new list copies the identity, paths and request id of the current control list
            // but holds only the files that are to be uploaded.
            var componentFilesList = new ComponentFilesList(_componentFilesList.RequestId,
                                                            _componentFilesList.PublicationId,
                                                            _componentFilesList.ComponentType,
                                                            _componentFilesList.ComponentId,
                                                            _componentFilesList.Name,
                                                            _componentFilesList.SourceFolder,
                                                            _componentFilesList.BasePath,
                                                            componentFiles);

            _ioService.SaveFilesToUploadList(ApplicationInfo.BASETEMPFOLDER, componentFilesList.RequestId.ToString(), componentFilesList);
        }

        /// <summary>
        /// Every exception, including failures from the storage layer, is rethrown as
        /// ErrorUploadingFiles; cancellation returns quietly instead.
        /// </summary>
        private async Task StartPublicationUploadAsync(ComponentFilesList componentFilesList)
        {
            try
            {
                if (_cancellationTokenSource.IsCancellationRequested)
                {
                    return;
                }

                ReportProgressAction?.Invoke(ePublicationSteps.Uploading);
                _publicationProgressInfo.SetTotalItems(componentFilesList.ComponentFiles.Count);
                _publicationProgressInfo.SetCurrentItem(0);
                var itemsToUpload = BuildUploadPackage(componentFilesList).ToList();
                await _storageService.UploadFilesAsync(itemsToUpload, componentFilesList.ComponentId, componentFilesList, _contentFilesList, _cancellationTokenSource.Token);

                if (_cancellationTokenSource.Token.IsCancellationRequested)
                {
                    return;
                }

                // Upload results are copied back by MD5, so every local entry sharing a hash
                // receives the same Uploaded value.
                foreach (var componentFile in componentFilesList.ComponentFiles)
                {
                    foreach (var blob in itemsToUpload)
                    {
                        if (blob != null && componentFile.MD5.Equals(blob.MD5))
                        {
                            componentFile.Uploaded = blob.Uploaded;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                throw new CustomException<AzureErrors>(AzureErrors.ErrorUploadingFiles, e);
            }
        }

        private IEnumerable<UploaderItem> BuildUploadPackage(ComponentFilesList componentInfo)
        {
            // Each item is keyed by the file's MD5, which is also the compacted file's name in
            // BasePath. long.Parse throws if a stored length is not numeric.
            return componentInfo.ComponentFiles.Select(u => new UploaderItem(u.MD5, long.Parse(u.Lenght), u.MD5, u.Uploaded, componentInfo.BasePath, "files", string.Empty));
        }

        /// <summary>
        /// All four conditions must hold: the component is a project, PublicationIni exists,
        /// PublicationIni has ignored items and it has a non-empty content key.
        /// </summary>
        protected bool ValidatePublisherConfigForContentFiles()
        {
            if (_publisherConfig.Component.ComponentType.EComponentType.Equals(eComponentType.Project) && _publisherConfig.PublicationIni != null && _publisherConfig.PublicationIni.IgnoredItems.Any() && !string.IsNullOrEmpty(_publisherConfig.PublicationIni.PublicationContentKey))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Hashes up to 50 files at once. A ConcurrentBag collects the results safely across
        /// threads, so the returned order does not follow the input order.
        /// </summary>
        protected async Task<List<ComponentFile>> GetControlFilesAsync(IList<FileInfo> files, string sourceFolder)
        {
            var componentFiles = new ConcurrentBag<ComponentFile>();

            _publicationProgressInfo.SetTotalItems(files.Count);

            await files.ParallelForEachAsync(async file =>
            {
                // Checked inside each task as well as through the token, so queued tasks return
                // early once cancellation is requested.
                if (_cancellationTokenSource.IsCancellationRequested)
                {
                    _cancellationTokenSource.Cancel();
                    return;
                }

                _publicationProgressInfo.SetCurrentItem(files.IndexOf(file));
                _publicationProgressInfo.Progress(file);
                ReportProgressActionAsync(_publicationProgressInfo, ePublicationSteps.CreatingControlList);

                var zipFileName = file.Name + ".zip";
                // Built from the source folder's last segment plus the file's folder relative to
                // the source, which is the form ZipPublicationCopyFiles and
                // RemoveDirectoriesToIgnore expect.
                var relativePath = $"{sourceFolder.GetLastPath().CombineUrl(sourceFolder.GetRelativePath(Path.GetDirectoryName(file.FullName)))}";

                var md5File = await file.CalcularStringMD5Async();

                // Every entry starts with FileIsToUpdate set to true; FixItemsForUpdate later
                // clears it for protected files.
                componentFiles.Add(new ComponentFile() { Name = file.Name, ZippedName = zipFileName, Lenght = file.Length.ToString(), RelativePath = relativePath, MD5 = md5File, FileIsToUpdate = true });
            }, maxDegreeOfParallelism: 50, cancellationToken: _cancellationTokenSource.Token);

            return componentFiles.ToList();
        }

        /// <summary>
        /// Sums the string lengths of all entries; for "100" and "250" it returns "350". It throws
        /// if any length is not numeric.
        /// </summary>
        protected string GetTotalLength(ComponentFilesList componentFilesList)
        {
            long length = 0;
            foreach (var file in componentFilesList.ComponentFiles)
            {
                length += long.Parse(file.Lenght);
            }

            return length.ToString();
        }
        #endregion
    }
}
