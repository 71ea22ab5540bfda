/*
 * Drives the component-selection screen. It holds the full list of component view models, a
 * filtered list, the search text, the current selection and the on-screen labels. Changing
 * TextSearch runs a filter command against this view model. The constructor runs an authentication
 * check and the component-loading command before it builds the source-folder command. Modal state
 * is exposed through read-only pass-through properties, which are refreshed whenever the modal
 * store reports a new view model, and Dispose detaches that handler.
 */
using Zentato.Publisher.Application.Abstractions.Factory;
using Zentato.Publisher.Application.Abstractions.Services;
using Zentato.Publisher.Command;
using Zentato.Publisher.Model.Commom.Entities;
using Zentato.Publisher.Model.Commom.Enums;
using Zentato.Publisher.Resources.PublisherResources;
using Zentato.Publisher.Stores;
using System;
using System.Collections.ObjectModel;
using System.Windows.Input;

namespace Zentato.Publisher.ViewModels
{
    public class ComponentsViewModel : ViewModelBase
    {
        private string _textSearch;
        private string _description;
        private string _title;
        private string _chooseComponent;
        private ComponentViewModel _selectedComponent;

        private readonly NavigationStore _navigationStore;
        private readonly ModalNavigationStore _modalNavigationStore;

        private readonly IValidationService _validationService;
        private readonly IComponentsService _componentsService;
        private readonly ILogService _logService;
        private readonly IIOService _iOService;
        private readonly IBackupService _backupService;
        private readonly IStorageService _storageService;
        private readonly IPublicationProcessFactory _publicationProcessFactory;
        private readonly PublisherConfig _publisherConfig;

        public readonly Action LoadComponentsCommand;

        /// <summary>
        /// Each distinct new search text, including an empty one, re-runs the filter right after
        /// the notification. Assigning the same text runs nothing.
        /// </summary>
        public string TextSearch
        {
            get => _textSearch;
            set
            {
                if (value != _textSearch)
                {
                    _textSearch = value;
                    this.RaisePropertyChanged(() => TextSearch);
                    FilterComponents();
                }
            }
        }

        public string Description
        {
            get => _description;
            set
            {
                if (value != _description)
                {
                    _description = value;
                    this.RaisePropertyChanged(() => Description);
                }
            }
        }

        public string Title
        {
            get => _title;
            set
            {
                if (value != _title)
                {
                    _title = value;
                    this.RaisePropertyChanged(() => Title);
                }
            }
        }

        public string ChooseComponent
        {
            get => _chooseComponent;
            set
            {
                if (value != _chooseComponent)
                {
                    _chooseComponent = value;
                    this.RaisePropertyChanged(() => ChooseComponent);
                }
            }
        }

        /// <summary>
        /// The comparison is by reference, so reselecting the same ComponentViewModel instance
        /// raises no notification.
        /// </summary>
        public ComponentViewModel SelectedComponent
        {
            get
            {
                return _selectedComponent;
            }
            set
            {
                if (value != _selectedComponent)
                {
                    _selectedComponent = value;
                    this.RaisePropertyChanged(() => SelectedComponent);
                }
            }
        }

        /// <summary>
        /// These two properties have no backing field. They read the modal store on each get and
        /// rely on ModalNavigationStore_CurrentViewModelChanged to make bindings re-read them.
        /// </summary>
        public ViewModelBase CurrentModalViewModel => _modalNavigationStore.CurrentViewModel;
        public bool IsModalOpen => _modalNavigationStore.IsOpen;

        public ICommand TextCommand { get; }

        private ObservableCollection<ComponentViewModel> _components;

        /// <summary>
        /// The comparison is by reference, so adding or removing items in the current collection
        /// never passes through this setter. The ObservableCollection raises its own
        /// collection-changed events instead.
        /// </summary>
        public ObservableCollection<ComponentViewModel> Components
        {
            get { return _components; }
            set
            {
                if (value != _components)
                {
                    _components = value;
                    this.RaisePropertyChanged(() => Components);
                }
             
            }
        }

        private ObservableCollection<ComponentViewModel> _filteredComponents;

        public ObservableCollection<ComponentViewModel> FilteredComponents
        {
            get { return _filteredComponents; }
            set
            {
                if (value != _filteredComponents)
                {
                    _filteredComponents = value;
                    this.RaisePropertyChanged(() => FilteredComponents);
                }
                
            }
        }

        public ICommand LoadSourceFolderViewModelCommand { get; set; }

        public ComponentsViewModel(
             NavigationStore navigationStore,
             ModalNavigationStore modalNavigationStore,
             IValidationService validationService,
             IComponentsService componentsService,
             ILogService logService,
             IIOService iOService,
             IBackupService backupService,
             IStorageService storageService,
            IPublicationProcessFactory publicationProcessFactory,
            PublisherConfig publisherConfig)
        {
            // Labels and the search placeholder are written to the fields directly, bypassing the
            // setters. As a result, no notification fires and FilterComponents does not run for
            // the initial placeholder text.
            _description = PublisherResources.SelectComponent;
            _title = PublisherResources.Component;
            _chooseComponent = PublisherResources.ChooseComponent;
            _textSearch = PublisherResources.SearchComponent;
            _navigationStore = navigationStore;
            _modalNavigationStore = modalNavigationStore;
            _validationService = validationService;
            _componentsService = componentsService;
            _logService = logService;
            _iOService = iOService;
            _backupService = backupService;
            _storageService = storageService;
            _publicationProcessFactory = publicationProcessFactory;
            _publisherConfig = publisherConfig;

            TextCommand = new FilterComponentsCommand(this);

            // Sets the progress-bar phase inherited from ViewModelBase to ProcessPhase.Inative
            // before any command runs.
            ProgressPhaseBarPhase = (int)ProcessPhase.Inative;

            // The authentication check is started before the components are loaded.
            ValidadePublisherAuthentication();

            LoadComponents();

            LoadSourceFolderViewModelCommand = new LoadSourceFolderViewModelCommand(SelectedComponent, _navigationStore, _modalNavigationStore, _publisherConfig, _validationService, _componentsService, _logService, _iOService, _backupService, _storageService, _publicationProcessFactory);

            // From here on, the store's event holds a reference to this handler until Dispose
            // removes it.
            _modalNavigationStore.CurrentViewModelChanged += ModalNavigationStore_CurrentViewModelChanged;

        }
        /// <summary>
        /// Builds a fresh ValidatePublisherAuthenticationCommand from the validation service and
        /// configuration and executes it with a null parameter. Nothing is returned or stored.
        /// </summary>
        public void ValidadePublisherAuthentication()
        {
            var validadePublisherAuthenticationCommand = new ValidatePublisherAuthenticationCommand(_validationService, _publisherConfig);

            validadePublisherAuthenticationCommand.Execute(null);
        }
        /// <summary>
        /// The command is handed this view model plus every store and service. Each call builds and
        /// executes a new command instance.
        /// </summary>
        public void LoadComponents()
        {
            var loadComponentsCommand = new LoadComponentsCommand(this, _navigationStore, _modalNavigationStore, _publisherConfig, _validationService, _componentsService, _logService, _iOService, _backupService, _storageService, _publicationProcessFactory);

            loadComponentsCommand.Execute(null);
        }

        /// <summary>
        /// Each text change uses a new FilterComponentsCommand rather than the TextCommand
        /// instance, although both are constructed the same way from this view model.
        /// </summary>
        private void FilterComponents()
        {

            var filterComponentsCommand = new FilterComponentsCommand(this);

            filterComponentsCommand.Execute(null);
             
        }

        /// <summary>
        /// Both computed properties are announced because the store changes its current view model
        /// and open state without going through this view model's setters.
        /// </summary>
        private void ModalNavigationStore_CurrentViewModelChanged()
        {

            OnPropertyChanged(nameof(CurrentModalViewModel));
            OnPropertyChanged(nameof(IsModalOpen));
        }

        /// <summary>
        /// Unsubscribes before base.Dispose, so the modal store no longer invokes this handler
        /// afterwards.
        /// </summary>
        protected override void Dispose()
        {
            _modalNavigationStore.CurrentViewModelChanged -= ModalNavigationStore_CurrentViewModelChanged;

            base.Dispose();
        }
    }
}
