/*
 * Decides whether an interrupted publication can be resumed. It looks for ControlList.xml in the
 * component's folder under AppInfo.TEMPPUBLISHERFOLDER. If the file is there, it loads it, also
 * loads ContentControlList.xml when that file exists, and opens a ContinuePublicationViewModel
 * with the four paths it derives. If there is no control list, it hands over to the
 * SaveCopyViewModel's LoadRunningPublicationProcessCommand instead. Any exception removes the
 * control list and shows an error modal.
 */
namespace Zentato.Publisher.Command
{
    using System.IO;
    using Zentato.Publisher.Application.Abstractions.Factory;
    using Zentato.Publisher.Application.Abstractions.Services;
    using Zentato.Publisher.Infraestructure.App;
    using Zentato.Publisher.Infraestructure.Helpers;
    using Zentato.Publisher.Model.Commom.Entities;
    using Zentato.Publisher.Model.Components.Entities;
    using Zentato.Publisher.Resources.PublisherResources;
    using Zentato.Publisher.Stores;
    using Zentato.Publisher.ViewModels;

    internal class LoadContinuePublicationCommand : CommandBase
    {
        private readonly NavigationStore _navigationStore;
        private readonly ModalNavigationStore _modalNavigationStore;
        private readonly PublisherConfig _publisherConfig;
        private readonly SaveCopyViewModel _saveCopyViewModel;
        private readonly IValidationService _validationService;
        private readonly IComponentsService _componentsService;
        private readonly ILogService _logService;
        private readonly IBackupService _backupService;
        private readonly IIOService _ioService;
        private readonly IStorageService _storageService;
        private readonly IPublicationProcessFactory _publicationProcessFactory;

        /// <summary>
        /// Besides the shared stores and services, this takes the SaveCopyViewModel whose
        /// LoadRunningPublicationProcessCommand runs when there is nothing to resume.
        /// </summary>
        public LoadContinuePublicationCommand(NavigationStore navigationStore, ModalNavigationStore modalNavigationStore, PublisherConfig publisherConfig, SaveCopyViewModel saveCopyViewModel, IValidationService validationService, IComponentsService componentsService, ILogService logService, IBackupService backupService, IIOService iOService, IStorageService storageService, IPublicationProcessFactory publicationProcessFactory)
        {
            _navigationStore = navigationStore;
            _modalNavigationStore = modalNavigationStore;
            _publisherConfig = publisherConfig;
            _saveCopyViewModel = saveCopyViewModel;
            _validationService = validationService;
            _componentsService = componentsService;
            _logService = logService;
            _backupService = backupService;
            _ioService = iOService;
            _storageService = storageService;
            _publicationProcessFactory = publicationProcessFactory;
        }

        public override void Execute(object parameter)
        {
            try
            {
                // Both lists sit in one folder per component. For a component named Sales, the
                // paths are TEMPPUBLISHERFOLDER\Sales\ContentControlList.xml and
                // TEMPPUBLISHERFOLDER\Sales\ControlList.xml.
                var contentControlListPath = Path.Combine(
                    AppInfo.TEMPPUBLISHERFOLDER,
                    _publisherConfig.Component.Name,
                    "ContentControlList.xml");

                var controlListPath = Path.Combine(
                    AppInfo.TEMPPUBLISHERFOLDER,
                    _publisherConfig.Component.Name,
                    "ControlList.xml");

                // Only the presence of ControlList.xml decides whether resuming is offered; a
                // content list on its own is not enough.
                if (File.Exists(controlListPath))
                {
                    var deserializedControlListInTempFolder = _ioService.Load<ComponentFilesList>(controlListPath);
                    // The upload file sits in the same folder and is named by the loaded list's
                    // RequestId as text, with no extension.
                    var controlListToUploadPath = Path.Combine(
                        AppInfo.TEMPPUBLISHERFOLDER,
                        _publisherConfig.Component.Name,
                        deserializedControlListInTempFolder.RequestId.ToString());

                    // This stays empty when there is no content list, and it is passed on as an
                    // empty string rather than null.
                    var contentControlListToUploadPath = string.Empty;
                    if (File.Exists(contentControlListPath))
                    {
                        var deserializedContentControlListInTempFolder = _ioService.Load<ComponentFilesList>(contentControlListPath);
                        contentControlListToUploadPath = Path.Combine(
                            AppInfo.TEMPPUBLISHERFOLDER,
                            _publisherConfig.Component.Name,
                            deserializedContentControlListInTempFolder.RequestId.ToString());
                    }

                    // The dialog receives the deserialized control list itself, all four paths, a
                    // null title, and the Continue and No button texts.
                    _modalNavigationStore.CurrentViewModel =
                        new ContinuePublicationViewModel(_navigationStore,
                            _modalNavigationStore,
                            _publisherConfig,
                            _validationService,
                            _componentsService,
                            _logService,
                            _ioService,
                            _backupService,
                            _storageService,
                            _publicationProcessFactory,
                            PublisherResources.ContinuePublication,
                            null,
                            Model.Commom.Enums.eMessageType.Attention,
                            deserializedControlListInTempFolder,
                            controlListPath,
                            controlListToUploadPath,
                            contentControlListPath,
                            contentControlListToUploadPath,
                            PublisherResources.Continue,
                            PublisherResources.No);
                    // Returning here means this command does not start the running publication
                    // process while offering the resume dialog.
                    return;
                }

                // With no control list and no SaveCopyViewModel, Execute ends without any visible
                // change.
                if (_saveCopyViewModel != null)
                {
                    _saveCopyViewModel.LoadRunningPublicationProcessCommand.Execute(null);
                }
            }           
            catch (System.Exception e)
            {
                // On any failure, such as an unreadable list, ControlList.xml is removed so the
                // next start does not offer the same resume again. The error is logged and shown.
                DeleteTempFiles();
                // The modal is closed and the error view set only after DeleteTempFiles returns.
                _modalNavigationStore.Close();
                _modalNavigationStore.CurrentViewModel = new ErrorMessageViewModel(_modalNavigationStore, e.HandleException(_logService));
            }
        }

        /// <summary>
        /// Rebuilds the same ControlList.xml path as Execute. The upload file and the content list
        /// files are left in place.
        /// </summary>
        private void DeleteTempFiles()
        {
            var controlListPath = Path.Combine(
                AppInfo.TEMPPUBLISHERFOLDER,
                _publisherConfig.Component.Name,
                "ControlList.xml");

            if (File.Exists(controlListPath))
            {
                File.Delete(controlListPath);
            }
        }
    }
}
