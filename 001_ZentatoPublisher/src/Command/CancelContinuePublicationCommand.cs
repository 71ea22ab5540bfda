/*
 * Abandons a publication that was left unfinished. It cancels the delta message for the request in
 * the stored control list, removes the local control list files, clears the continue flag on
 * PublisherConfig and moves on to the running publication screen. The content list paths may be
 * empty or may name files that do not exist. There is no catch here, so a failure in any step
 * skips the remaining steps, and AsyncCommandBase.Execute drops the exception.
 */
namespace Zentato.Publisher.Command
{
    using System.IO;
    using System.Threading.Tasks;
    using Zentato.Publisher.Application.Abstractions.Factory;
    using Zentato.Publisher.Application.Abstractions.Services;
    using Zentato.Publisher.Model.Commom.Entities;
    using Zentato.Publisher.Model.Components.Entities;
    using Zentato.Publisher.Stores;
    using Zentato.Publisher.ViewModels;

    public class CancelContinuePublicationCommand : AsyncCommandBase
    {
        private readonly NavigationStore _navigationStore;
        private readonly ModalNavigationStore _modalNavigationStore;
        private readonly PublisherConfig _publisherConfig;
        private readonly IValidationService _validationService;
        private readonly IComponentsService _componentsService;
        private readonly ILogService _logService;
        private readonly IIOService _ioService;
        private readonly IBackupService _backupService;
        private readonly IStorageService _storageService;
        private readonly IPublicationProcessFactory _publicationProcessFactory;
        private readonly ComponentFilesList _componentFilesList;
        private readonly string _controlListPath;
        private readonly string _controlListToUploadPath;
        private readonly string _contentControlListPath;
        private readonly string _contentControlListToUploadPath;

        public CancelContinuePublicationCommand(NavigationStore navigationStore, ModalNavigationStore modalNavigationStore, PublisherConfig publisherConfig, IValidationService validationService, IComponentsService componentsService, ILogService logService, IIOService iOService, IBackupService backupService, IStorageService storageService, IPublicationProcessFactory publicationProcessFactory, ComponentFilesList componentFilesList, string controlListPath, string controlListToUploadPath, string contentControlListPath, string contentControlListToUploadPath)
        {
            _navigationStore = navigationStore;
            _modalNavigationStore = modalNavigationStore;
            _validationService = validationService;
            _componentsService = componentsService;
            _publisherConfig = publisherConfig;
            _logService = logService;
            _ioService = iOService;
            _backupService = backupService;
            _storageService = storageService;
            _publicationProcessFactory = publicationProcessFactory;
            _componentFilesList = componentFilesList;
            _controlListPath = controlListPath;
            _controlListToUploadPath = controlListToUploadPath;
            _contentControlListPath = contentControlListPath;
            _contentControlListToUploadPath = contentControlListToUploadPath;
        }

        public override async Task ExecuteAsync(object parameter)
        {
            // The request id comes from the control list loaded earlier. The serial number is read
            // with null-conditional access, so it reaches the service as null when PublicationIni
            // is missing.
            await _storageService.CancelDeltaMessageAsync(
                _componentFilesList.RequestId,
                _publisherConfig?.PublicationIni?.SerialNumber,
                _publisherConfig.Component.ComponentId);

            // File.Delete does nothing when the file is absent, so these two deletes need no
            // existence check.
            File.Delete(_controlListPath);
            File.Delete(_controlListToUploadPath);
            // The content list files are checked first. Besides skipping files that are absent,
            // this avoids calling File.Delete with an empty path, which throws ArgumentException.
            if (File.Exists(_contentControlListPath))
            {
                File.Delete(_contentControlListPath);
            }

            if (File.Exists(_contentControlListToUploadPath))
            {
                File.Delete(_contentControlListToUploadPath);
            }

            // SetContinuePublication(false) runs before the modal closes and before the next
            // screen loads.
            _publisherConfig.SetContinuePublication(false);
            _modalNavigationStore.Close();
            // A new LoadRunningPublicationViewModelCommand is built from the same stores, services
            // and config, and it runs at once with a null parameter.
            new LoadRunningPublicationViewModelCommand(
                _navigationStore,
                _modalNavigationStore,
                _validationService,
                _componentsService,
                _logService,
                _backupService,
                _ioService,
                _storageService,
                _publicationProcessFactory,
                _publisherConfig).Execute(null);
        }
    }
}
