/*
 * Backs a modal prompt that confirms cancelling a publication, built on the shared error-message
 * view model. The constructor passes its stores, configuration and services into a submit command
 * and builds a cancel command from the modal store alone. It then applies the message type. The
 * view model keeps no state beyond these two commands and what the base class holds.
 */
using Zentato.Publisher.Application.Abstractions.Factory;
using Zentato.Publisher.Application.Abstractions.Services;
using Zentato.Publisher.Command;
using Zentato.Publisher.Model.Commom.Entities;
using Zentato.Publisher.Model.Commom.Enums;
using Zentato.Publisher.Stores;
using System.Threading;
using System.Windows.Input;

namespace Zentato.Publisher.ViewModels
{
    internal class CancelPublicationViewModel : ErrorMessageViewModel
    {
        public ICommand CancelPublicationCommand { get; }
        public ICommand SubmitCancelCommand { get; }

        /// <summary>
        /// The base class receives the message, application name, type and button texts, plus the
        /// fixed values "Hidden" and null for its last two parameters.
        /// </summary>
        public CancelPublicationViewModel(

            NavigationStore navigationStore,
            ModalNavigationStore modalNavigationStore,
            CancellationTokenSource cancellationTokenSource,
            PublisherConfig publisherConfig,
            IValidationService validationService,
            IComponentsService componentsService,
            ILogService logService,
            IIOService iOService,
            IBackupService backupService,
            IStorageService storageService,
            IPublicationProcessFactory publicationProcessFactory,
            string message,
            string applicationCurrentName,
            eMessageType type,
            string buttonValue = null,
            string btnCloseContent = null) :
            base(modalNavigationStore, message, applicationCurrentName, type, buttonValue, btnCloseContent, "Hidden", null)
        {
            // Only the submit command is given the CancellationTokenSource and the services.
            SubmitCancelCommand = new SubmitCancelPublicationCommand(navigationStore, modalNavigationStore, cancellationTokenSource, publisherConfig, validationService, componentsService, logService, iOService, backupService, storageService, publicationProcessFactory);
            // The cancel command receives just the modal store.
            CancelPublicationCommand = new Command.CancelPublicationCommand(modalNavigationStore);

            SetMessageType(type);
        }
    }
}
