/*
 * Opens the cancel confirmation dialog by putting a CancelPublicationViewModel into the modal
 * store. The dialog is built with the attention message type, the WantCancel text, the fixed title
 * "Zentato Publisher" and the Yes and No button texts. All stores, services, the config and the
 * CancellationTokenSource are passed on unchanged.
 */
namespace Zentato.Publisher.Command
{
    using System.Threading;
    using Zentato.Publisher.Application.Abstractions.Factory;
    using Zentato.Publisher.Application.Abstractions.Services;
    using Zentato.Publisher.Stores;
    using Zentato.Publisher.ViewModels;
    using Zentato.Publisher.Resources.PublisherResources;
    using Zentato.Publisher.Model.Commom.Entities;
    using Zentato.Publisher.Infraestructure.Helpers;

    /// <summary>
    /// The class is internal, so only code in this assembly can create it.
    /// </summary>
    internal class LoadCancelPublicationCommand : CommandBase
    {
        private readonly NavigationStore _navigationStore;
        private readonly ModalNavigationStore _modalNavigationStore;
        /// <summary>
        /// The token source is only stored and forwarded to the dialog; this command never cancels
        /// it itself.
        /// </summary>
        private readonly CancellationTokenSource _cancellationTokenSource;
        private readonly PublisherConfig _publisherConfig;
        private readonly IValidationService _validationService;
        private readonly IComponentsService _componentsService;
        private readonly ILogService _logService;
        private readonly IIOService _iOService;
        private readonly IBackupService _backupService;
        private readonly IStorageService _storageService;
        private readonly IPublicationProcessFactory _publicationProcessFactory;

        /// <summary>
        /// No argument is checked; each one is stored as given for Execute.
        /// </summary>
        public LoadCancelPublicationCommand(NavigationStore navigationStore, ModalNavigationStore modalNavigationStore, CancellationTokenSource cancellationTokenSource, PublisherConfig publisherConfig, IValidationService validationService, IComponentsService componentsService, ILogService logService, IIOService iOService, IBackupService backupService, IStorageService storageService, IPublicationProcessFactory publicationProcessFactory)
        {            
            _navigationStore = navigationStore;
            _modalNavigationStore = modalNavigationStore;
            _cancellationTokenSource = cancellationTokenSource;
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
            try
            {
                // This replaces whatever the modal store shows without calling Close first, unlike
                // the error path below.
                _modalNavigationStore.CurrentViewModel = new CancelPublicationViewModel(_navigationStore,
                    _modalNavigationStore, _cancellationTokenSource, _publisherConfig, _validationService,
                    _componentsService, _logService, _iOService, _backupService, _storageService, _publicationProcessFactory,
                    PublisherResources.WantCancel, "Zentato Publisher", Model.Commom.Enums.eMessageType.Attention,
                    PublisherResources.Yes, PublisherResources.No);
            }            
            catch (System.Exception e)
            {
                // A failure while building the dialog closes the modal and shows the error from
                // HandleException, which is given the log service.
                _modalNavigationStore.Close();
                _modalNavigationStore.CurrentViewModel = new ErrorMessageViewModel(_modalNavigationStore, e.HandleException(_logService));
            }
        }
    }
}
