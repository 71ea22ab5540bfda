/*
 * Drives the main window: it keeps the page and modal navigation stores, exposes their current
 * view models and open flags, and turns each store change into property-change notifications for
 * the view. Every page change also advances the progress phase bar before the view is notified.
 * LoadViewModel is the entry point: it builds the instance, whose constructor subscribes to both
 * stores. It then runs the publication validation command when the configuration's source is a
 * catalog, or the component loading command otherwise. The service fields are used only to be
 * passed on to the commands each method creates.
 */
using Zentato.Publisher.Application.Abstractions.Factory;
using Zentato.Publisher.Application.Abstractions.Services;
using Zentato.Publisher.Command;
using Zentato.Publisher.Model.Commom.Entities;
using Zentato.Publisher.Resources.PublisherResources;
using Zentato.Publisher.Stores;
using System;
using System.Reflection;
using System.Windows.Input;

namespace Zentato.Publisher.ViewModels
{
    public class MainWindowViewModel : ViewModelBase
    {
        #region Actions

        /// <summary>
        /// A delegate rather than an ICommand: the constructor attaches LoadSaveCopyViewModel to
        /// it, so invoking it builds and runs a fresh save-copy loading command. Being readonly, it
        /// cannot be reassigned outside the constructor.
        /// </summary>
        public readonly Action LoadSaveCopyViewModelCommand;

        #endregion

        #region Private Dependency Injection

        private readonly NavigationStore _navigationStore;
        private readonly ModalNavigationStore _modalNavigationStore;
        private readonly IValidationService _validationService;
        private readonly IComponentsService _componentsService;
        private readonly IProductsService _productsService;
        private readonly ILogService _logsService;
        private readonly IIOService _iOService;
        private readonly IBackupService _backupService;
        private readonly IStorageService _storageService;
        private readonly IPublicationProcessFactory _publicationProcessFactory;
        private readonly Model.Commom.Entities.PublisherConfig _publisherConfig;

        #endregion

        #region Public Dependency Injection

        public ProgressPhaseBarViewModel ProgressPhaseBarViewModel { get; }

        public ICommand LoadComponentsViewModelCommand { get; }

        public ICommand LoadSaveCopyCommand { get; }

        public ICommand CloseCommand { get; }

        /// <summary>
        /// Read from the navigation store on every access and not cached here, so the view only
        /// sees a change after the CurrentViewModel notification raised by the store handler.
        /// </summary>
        public ViewModelBase CurrentViewModel
        {
            get
            {
                return _navigationStore.CurrentViewModel;
            }
        }

        public ViewModelBase CurrentModalViewModel
        {
            get
            {
                return _modalNavigationStore.CurrentViewModel;
            }
        }

        public bool IsOpen
        {
            get
            {
                return _navigationStore.IsOpen;
            }
        }

        public bool IsModalOpen
        {
            get
            {
                return _modalNavigationStore.IsOpen;
            }
        }

        #endregion

        #region Properties

        private string _version;
        public string Version
        {
            get
            {
                return _version;
            }
            set
            {
                _version = value;
                OnPropertyChanged("Version");
            }
        }

        private string _close;

        public string Close
        {
            get { return _close; }
            set
            {
                _close = value;
                OnPropertyChanged("Close");
            }
        }
        #endregion

        #region Methods

        public MainWindowViewModel(NavigationStore navigationStore, ModalNavigationStore modalNavigationStore,
            IValidationService validationService,
            IComponentsService componentsService,
            IProductsService productsService,
            ILogService logsService,
            IIOService ioService,
            IBackupService backupService,
            IStorageService storageService,
            IPublicationProcessFactory publicationProcessFactory,
            PublisherConfig publisherConfig)
        {
            _navigationStore = navigationStore;
            _modalNavigationStore = modalNavigationStore;
            _validationService = validationService;
            _componentsService = componentsService;
            _productsService = productsService;
            _logsService = logsService;
            _iOService = ioService;
            _backupService = backupService;
            _storageService = storageService;
            _publicationProcessFactory = publicationProcessFactory;
            _publisherConfig = publisherConfig;

            // ToString(4) renders all four version parts of the assembly that contains this class,
            // for example 1.2.0.0.
            _version = Assembly.GetExecutingAssembly().GetName().Version.ToString(4);
            _close = PublisherResources.Close;
            // Created once per main window; page changes drive it through ChangePhaseBarPhase.
            ProgressPhaseBarViewModel = new ProgressPhaseBarViewModel();

            CloseCommand = new CloseCommand();
            // The command receives the constructor's stores and services directly, so the
            // component page shares this window's navigation stores.
            LoadComponentsViewModelCommand =
               new LoadComponentsViewModelCommand(navigationStore, modalNavigationStore, validationService, componentsService,
               logsService, _iOService, _backupService, _storageService, _publicationProcessFactory, _publisherConfig);

            // += on the still-null delegate field yields a delegate holding just this method.
            LoadSaveCopyViewModelCommand += LoadSaveCopyViewModel;

            // Subscribed before LoadViewModel executes any command, so navigation those commands
            // perform is already forwarded to the view as property changes.
            _navigationStore.CurrentViewModelChanged += NavigationStore_CurrentViewModelChanged;
            _modalNavigationStore.CurrentViewModelChanged += ModalNavigationStore_CurrentViewModelChanged;

        }

        public static MainWindowViewModel LoadViewModel(NavigationStore navigationStore,
            ModalNavigationStore modalNavigationStore,
            IValidationService validationService,
            IComponentsService componentsService,
            IProductsService productsService,
            ILogService logsService,
            IIOService iOService,
            IBackupService backupService,
            IStorageService storageService,
            IPublicationProcessFactory publicationProcessFactory,
            PublisherConfig publisherConfig)
        {
            var viewModel = new MainWindowViewModel(navigationStore,
                modalNavigationStore,
                validationService,
                componentsService,
                productsService,
                logsService,
                iOService,
                backupService,
                storageService,
                publicationProcessFactory,
                publisherConfig);

            // For a catalog source only the validation command runs, and the component loading
            // command is not executed.
            if (publisherConfig.SourceIsCatalog)
            {
                viewModel.ValidatePublicationCommand();
                return viewModel;
            }

            viewModel.LoadComponentsViewModelCommand.Execute(null);

            return viewModel;
        }

        private void ValidatePublicationCommand()
        {
            // The command gets this window view model along with the modal store and config and
            // runs immediately; a new instance is built on each call.
            var loadComponentsViewModelCommand = new ValidatePublicationProcessCommand(_validationService, _productsService,
                _componentsService, _logsService, this, _modalNavigationStore, _publisherConfig);

            loadComponentsViewModelCommand.Execute(null);
        }

        private void NavigationStore_CurrentViewModelChanged()
        {
            // The phase bar is updated before the notifications, so it already reflects the new
            // page when the view rebinds.
            ChangePhaseBarPhase();

            OnPropertyChanged("CurrentViewModel");
            OnPropertyChanged("IsOpen");
        }

        private void ChangePhaseBarPhase()
        {
            ProgressPhaseBarViewModel.ProgresPhaseBarNextPhaseCommand(_navigationStore.CurrentViewModel);
        }

        /// <summary>
        /// Detaches the modal-store handler before the base disposal runs.
        /// </summary>
        protected override void Dispose()
        {
            _modalNavigationStore.CurrentViewModelChanged -= ModalNavigationStore_CurrentViewModelChanged;
            base.Dispose();
        }

        private void LoadSaveCopyViewModel()
        {
            // A new command is created for every invocation of the action and executed at once,
            // using the same stores and services as the window.
            var loadSavecopyViewModelCommand = new LoadSaveCopyViewModelCommand(_navigationStore, _modalNavigationStore,
                _publisherConfig, _validationService, _componentsService, _logsService, _iOService, _backupService, _storageService,
                _publicationProcessFactory
                );

            loadSavecopyViewModelCommand.Execute(null);
        }

        /// <summary>
        /// Both names are raised because the view's modal content and its open state both come from
        /// the modal store.
        /// </summary>
        private void ModalNavigationStore_CurrentViewModelChanged()
        {
            OnPropertyChanged("CurrentModalViewModel");
            OnPropertyChanged("IsModalOpen");
        }

        #endregion
    }
}
