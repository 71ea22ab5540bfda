/*
 * Fetches the component list from IComponentsService and fills the Components and
 * FilteredComponents collections of the given ComponentsViewModel. A LoadingViewModel covers the
 * modal store during the fetch and is closed afterwards. Any failure instead closes the modal and
 * shows an ErrorMessageViewModel. Because the class derives from AsyncCommandBase, bound controls
 * see CanExecute as false while a load is running.
 */
namespace Zentato.Publisher.Command
{
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Threading.Tasks;
    using Zentato.Publisher.Application.Abstractions.Factory;
    using Zentato.Publisher.Application.Abstractions.Services;
    using Zentato.Publisher.Application.Exceptions;
    using Zentato.Publisher.Stores;
    using Zentato.Publisher.ViewModels;    
    using Zentato.Publisher.Model.Commom.Entities;
    using Zentato.Publisher.Infraestructure.Helpers;

    public class LoadComponentsCommand : AsyncCommandBase
    {
        private readonly ComponentsViewModel _componentsViewModel;
        /// <summary>
        /// The navigation store, config, validation, IO, backup and storage services and the
        /// factory are not used by this command itself. They are only forwarded to each
        /// ComponentViewModel.
        /// </summary>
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
        
        public LoadComponentsCommand(ComponentsViewModel componentsViewModel, NavigationStore navigationStore, ModalNavigationStore modalNavigationStore, PublisherConfig publisherConfig, IValidationService validationService, IComponentsService componentsService, ILogService logService, IIOService iOService, IBackupService backupService, IStorageService storageService, IPublicationProcessFactory publicationProcessFactory)
        {
            _componentsViewModel = componentsViewModel;
            _navigationStore = navigationStore;
            _modalNavigationStore = modalNavigationStore;
            _publisherConfig = publisherConfig;
            _validationService = validationService;
            _componentsService = componentsService;
            _logService = logService;
            _ioService = iOService;
            _backupService = backupService;
            _storageService = storageService;
            _publicationProcessFactory = publicationProcessFactory;
        }
        
        /// <summary>
        /// Any exception lands here, whether it comes from the service call or from building the
        /// view models. Closing the modal also removes a LoadingViewModel that the failure left
        /// open.
        /// </summary>
        public override async Task ExecuteAsync(object parameter)
        {
            try
            {
                await LoadComponents();
            }
            catch (System.Exception e)
            {
                _modalNavigationStore.Close();
                _modalNavigationStore.CurrentViewModel = new ErrorMessageViewModel(_modalNavigationStore, e.HandleException(_logService));
            }
        }

        private async Task LoadComponents()
        {
            if (_componentsViewModel != null)
            {
                // The loading view occupies the modal store while GetComponentsAsync runs.
                // HideLoading closes it once both collections are set.
                _modalNavigationStore.CurrentViewModel = new LoadingViewModel();
                var components = await _componentsService.GetComponentsAsync();
                // One ComponentViewModel is built per returned component, carrying the entity, its
                // id, names and type fields, and all the shared stores, config and services.
                _componentsViewModel.Components = new ObservableCollection<ComponentViewModel>(
                    components?.Select(c => new ComponentViewModel(c,
                        c.ComponentId,
                        c.Name,
                        c.FriendlyName,
                        c.ComponentType,
                        c.ComponentTypeId,
                        _navigationStore,
                        _modalNavigationStore,
                        _publisherConfig,
                        _validationService,
                        _componentsService,
                        _logService,
                        _ioService,
                        _backupService,
                        _storageService,
                        _publicationProcessFactory)));

                // A second, separate set of ComponentViewModel objects is built for
                // FilteredComponents, so the two collections share no item instances. For example,
                // three components give six view model instances, three in each collection.
                _componentsViewModel.FilteredComponents = new ObservableCollection<ComponentViewModel>(
                    components?.Select(c => new ComponentViewModel(c,
                        c.ComponentId,
                        c.Name,
                        c.FriendlyName,
                        c.ComponentType,
                        c.ComponentTypeId,
                        _navigationStore,
                        _modalNavigationStore,
                        _publisherConfig,
                        _validationService,
                        _componentsService,
                        _logService,
                        _ioService,
                        _backupService,
                        _storageService,
                        _publicationProcessFactory)));

                HideLoading();
            }
            else
            {
                _componentsViewModel.Components = new ObservableCollection<ComponentViewModel>();
                _componentsViewModel.FilteredComponents = new ObservableCollection<ComponentViewModel>();   
            }
        }

        /// <summary>
        /// Closing the modal store here is what removes the LoadingViewModel set before the service
        /// call.
        /// </summary>
        private void HideLoading()
        {
            _modalNavigationStore.Close();
        }
    }
}
