/*
 * Keeps the stores, services and publisher configuration that a running-publication view model
 * needs. On execute it builds a new view model and makes it the current view of the main
 * navigation store. Each execute creates a fresh view model, so an earlier one is replaced and not
 * reused. Other commands, such as the continue-publication command, create this command and call
 * Execute directly with a null parameter.
 */
namespace Zentato.Publisher.Command
{
    using Zentato.Publisher.Application.Abstractions.Factory;
    using Zentato.Publisher.Application.Abstractions.Services;
    using Zentato.Publisher.Model.Commom.Entities;
    using Zentato.Publisher.Stores;
    using Zentato.Publisher.ViewModels;

    /// <summary>
    /// Switches the main area to the running-publication screen, which starts the run.
    /// </summary>
    public class LoadRunningPublicationViewModelCommand : CommandBase
    {
        private readonly NavigationStore _navigationStore;
        private readonly ModalNavigationStore _modalNavigationStore;
        private readonly IValidationService _validationService;
        private readonly IComponentsService _componentsService;
        private readonly ILogService _logService;
        private readonly IBackupService _backupService;
        private readonly IIOService _iOService;
        private readonly IStorageService _storageService;
        private readonly IPublicationProcessFactory _publicationProcessFactory;
        private readonly PublisherConfig _publisherConfig;

        /// <summary>
        /// This constructor takes the backup service before the IO service and the configuration
        /// last. Callers must follow this order even though the view model below takes these
        /// services in a different order.
        /// </summary>
        public LoadRunningPublicationViewModelCommand(NavigationStore navigationStore, ModalNavigationStore modalNavigationStore, IValidationService validationService, IComponentsService componentsService, ILogService logService, IBackupService backupService, IIOService iOService, IStorageService storageService, IPublicationProcessFactory publicationProcessFactory, PublisherConfig publisherConfig)
        {
            _navigationStore = navigationStore;
            _modalNavigationStore = modalNavigationStore;
            _validationService = validationService;
            _componentsService = componentsService;
            _logService = logService;
            _backupService = backupService;
            _iOService = iOService;
            _storageService = storageService;
            _publicationProcessFactory = publicationProcessFactory;
            _publisherConfig = publisherConfig;
        }

        public override void Execute(object parameter)
        {
            // The parameter is ignored. All of the view model's inputs come from the fields set in
            // the constructor.
            _navigationStore.CurrentViewModel = new RunningPublicationViewModel(_navigationStore, _modalNavigationStore, _publisherConfig, _validationService, _componentsService, _logService, _iOService, _backupService, _storageService, _publicationProcessFactory);
        }
    }
}
