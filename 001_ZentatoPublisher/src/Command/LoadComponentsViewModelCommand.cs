/*
 * Navigates the main NavigationStore to a new ComponentsViewModel, passing it the shared modal
 * store, services, factory and PublisherConfig. Each Execute creates a fresh instance, so the old
 * view model in the store is simply replaced.
 */
namespace Zentato.Publisher.Command
{    
    using Zentato.Publisher.Application.Abstractions.Factory;
    using Zentato.Publisher.Application.Abstractions.Services;
    using Zentato.Publisher.Stores;
    using Zentato.Publisher.ViewModels;
    using Zentato.Publisher.Model.Commom.Entities;

    public class LoadComponentsViewModelCommand : CommandBase
    {
        private readonly NavigationStore _navigationStore;
        private readonly ModalNavigationStore _modalNavigationStore;
        private readonly IValidationService _validationService;
        private readonly IComponentsService _componentsService;
        private readonly ILogService _logService;
        private readonly IIOService _ioService;
        private readonly IBackupService _backupService;
        private readonly IStorageService _storageService;
        private readonly IPublicationProcessFactory _publicationProcessFactory;
        private readonly PublisherConfig _publisherConfig;

        /// <summary>
        /// The arguments are stored unchecked and reused for every ComponentsViewModel this command
        /// creates.
        /// </summary>
        public LoadComponentsViewModelCommand(NavigationStore navigationStore, ModalNavigationStore modalNavigationStore, IValidationService validationService, IComponentsService componentsService, ILogService logService, IIOService ioService, IBackupService backupService, IStorageService storageService, IPublicationProcessFactory publicationProcessFactory, PublisherConfig publisherConfig)
        {           
            _navigationStore = navigationStore;
            _modalNavigationStore = modalNavigationStore;
            _validationService = validationService;
            _componentsService = componentsService;
            _logService = logService;
            _ioService = ioService;
            _backupService = backupService;
            _storageService = storageService;
            _publicationProcessFactory = publicationProcessFactory;
            _publisherConfig = publisherConfig;
        }
        
        /// <summary>
        /// The parameter is ignored and CanExecute is always true, so this can run at any time,
        /// including from another command's Execute.
        /// </summary>
        public override void Execute(object parameter)
        {
            // Setting CurrentViewModel is the only side effect; the modal store is left as it is.
            _navigationStore.CurrentViewModel = new ComponentsViewModel(_navigationStore, _modalNavigationStore, _validationService, _componentsService, _logService, _ioService, _backupService, _storageService, _publicationProcessFactory, _publisherConfig);
        }
    }
}
