/*
 * Handles the confirming answer to the cancel dialog. It signals the token source, clears the
 * continue-publication flag on the shared configuration and closes the modal. It then reuses the
 * components-loading command to rebuild the main view, passing along the services it was given.
 */
namespace Zentato.Publisher.Command
{
    using System.Threading;
    using Zentato.Publisher.Application.Abstractions.Factory;
    using Zentato.Publisher.Application.Abstractions.Services;
    using Zentato.Publisher.Model.Commom.Entities;
    using Zentato.Publisher.Stores;

    /// <summary>
    /// Confirms the cancel: the running publication's token is cancelled, so the run stops and
    /// drops what it left, and the components screen is shown again; the next publish is a new run.
    /// </summary>
    public class SubmitCancelPublicationCommand : CommandBase
    {
        private readonly NavigationStore _navigationStore;
        private readonly ModalNavigationStore _modalNavigationStore;
        private readonly CancellationTokenSource _cancellationTokenSource;
        private readonly PublisherConfig _publisherConfig;
        private readonly IValidationService _validationService;
        private readonly IComponentsService _componentsService;
        private readonly ILogService _logService;
        private readonly IIOService _iOService;
        private readonly IBackupService _backupService;
        private readonly IStorageService _storageService;
        private readonly IPublicationProcessFactory _publicationProcessFactory;

        public SubmitCancelPublicationCommand(NavigationStore navigationStore, ModalNavigationStore modalNavigationStore, CancellationTokenSource cancellationTokenSource, PublisherConfig publisherConfig, IValidationService validationService, IComponentsService componentsService, ILogService logService, IIOService iOService, IBackupService backupService, IStorageService storageService, IPublicationProcessFactory publicationProcessFactory)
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
            // Cancel only sets the token and does not wait for the running command. That command
            // acts on the token at its next check, or when a step throws.
            _cancellationTokenSource.Cancel();
            // Cleared so that a later run built from this configuration starts a fresh publication
            // instead of resuming.
            _publisherConfig.SetContinuePublication(false);
            _modalNavigationStore.Close();

            // LoadComponentsViewModelCommand takes the publisher configuration last. The command
            // is created, run once with a null parameter and then dropped.
            new LoadComponentsViewModelCommand(_navigationStore, _modalNavigationStore, _validationService, _componentsService, _logService, _iOService, _backupService, _storageService, _publicationProcessFactory, _publisherConfig).Execute(null);
        }
    }
}
