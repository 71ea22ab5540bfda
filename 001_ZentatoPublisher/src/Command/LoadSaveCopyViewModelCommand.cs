/*
 * Builds a fresh save-copy view model from the stores, services and shared publisher configuration
 * it was given, and makes it the main navigation store's current view. The same PublisherConfig
 * instance is passed on, so whatever earlier screens stored in it, such as the chosen component,
 * reaches the save-copy screen.
 */
namespace Zentato.Publisher.Command
{
    using Zentato.Publisher.Application.Abstractions.Factory;
    using Zentato.Publisher.Application.Abstractions.Services;
    using Zentato.Publisher.Model.Commom.Entities;
    using Zentato.Publisher.Stores;
    using Zentato.Publisher.ViewModels;

    /// <summary>
    /// Switches the main area to the save-copy screen.
    /// </summary>
    public class LoadSaveCopyViewModelCommand : CommandBase
    {
        private readonly NavigationStore _navigationStore;
        private readonly ModalNavigationStore _modalNavigationStore;
        private readonly PublisherConfig _publisherConfig;
        private readonly IValidationService _validationService;
        private readonly IComponentsService _componentsService;
        private readonly ILogService _logService;
        private readonly IIOService _iOService;
        private readonly IBackupService _backupService;
        private readonly IStorageService _storageService;
        private readonly IPublicationProcessFactory _publicationProcessFactory;

        /// <summary>
        /// Unlike the running-publication loading command, this constructor takes PublisherConfig
        /// third and the IO service before the backup service. That matches the order in which the
        /// save-copy view model takes them.
        /// </summary>
        public LoadSaveCopyViewModelCommand(NavigationStore navigationStore, ModalNavigationStore modalNavigationStore, PublisherConfig publisherConfig, IValidationService validationService, IComponentsService componentsService, ILogService logService, IIOService iOService, IBackupService backupService, IStorageService storageService, IPublicationProcessFactory publicationProcessFactory)
        {
            _navigationStore = navigationStore;
            _modalNavigationStore = modalNavigationStore;
            _publisherConfig = publisherConfig;
            _validationService = validationService;
            _componentsService = componentsService;
            _logService = logService;
            _iOService = iOService;
            _backupService = backupService;
            _storageService = storageService;
            _publicationProcessFactory = publicationProcessFactory;
        }

        public override void Execute(object parameter)
        {
            // The parameter is ignored, and each execute replaces the current main view with a new
            // view model.
            _navigationStore.CurrentViewModel = new SaveCopyViewModel(_navigationStore, _modalNavigationStore, _publisherConfig, _validationService, _componentsService, _logService, _iOService, _backupService, _storageService, _publicationProcessFactory);
        }
    }
}
