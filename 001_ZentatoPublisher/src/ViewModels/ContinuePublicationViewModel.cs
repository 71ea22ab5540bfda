/*
 * Backs a modal prompt offering to continue a publication, reusing the error-message view model
 * for its text and buttons. The constructor builds a submit command from the stores, configuration
 * and services. It also builds a cancel command that additionally receives the component file list
 * and the control-list paths. The message type is applied last.
 */
using Zentato.Publisher.Application.Abstractions.Factory;
using Zentato.Publisher.Application.Abstractions.Services;
using Zentato.Publisher.Command;
using Zentato.Publisher.Model.Commom.Entities;
using Zentato.Publisher.Model.Commom.Enums;
using Zentato.Publisher.Model.Components.Entities;
using Zentato.Publisher.Stores;
using System.Windows.Input;

namespace Zentato.Publisher.ViewModels
{
    internal class ContinuePublicationViewModel : ErrorMessageViewModel
    {
        public ICommand CancelContinuePublicationCommand { get; }
        public ICommand SubmitContinuePublicationCommand { get; }

        /// <summary>
        /// The two content control-list paths and both button texts default to null. The paths
        /// reach only the cancel command, and the button texts go to the base class along with the
        /// fixed "Hidden" and null values.
        /// </summary>
        public ContinuePublicationViewModel(
            NavigationStore navigationStore,
            ModalNavigationStore modalNavigationStore,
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
            ComponentFilesList componentFilesList,
            string controlListPath,
            string controlListToUploadPath,
            string contentControlListPath = null,
            string contentControlListToUploadPath = null,
            string buttonValue = null,
            string btnCloseContent = null):
            base(modalNavigationStore, message, applicationCurrentName, type, buttonValue, btnCloseContent, "Hidden", null)
        {
            // The submit command is given no file list or control-list paths, only the stores,
            // configuration and services.
            SubmitContinuePublicationCommand = new SubmitContinuePublicationCommand(navigationStore, modalNavigationStore, publisherConfig, validationService, componentsService, logService, iOService, backupService, storageService, publicationProcessFactory);
            CancelContinuePublicationCommand = new CancelContinuePublicationCommand(navigationStore, modalNavigationStore, publisherConfig, validationService, componentsService, logService, iOService, backupService, storageService, publicationProcessFactory, componentFilesList, controlListPath, controlListToUploadPath, contentControlListPath, contentControlListToUploadPath);

            SetMessageType(type);

        }
    }
}
