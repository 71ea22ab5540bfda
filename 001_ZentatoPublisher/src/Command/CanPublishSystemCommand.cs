/*
 * Checks through IValidationService whether the system may be published for the serial number,
 * library and product given at construction. A false answer becomes a CustomException with
 * RequestSentForLowerVersion, which the same method catches at once. Every failure, whether from
 * the service or from the check, therefore ends with the modal store showing an
 * ErrorMessageViewModel, and nothing is thrown to the caller.
 */
namespace Zentato.Publisher.Command
{
    // References    
    using System.Net.NetworkInformation;
    using System.Threading.Tasks;
    using Zentato.Publisher.Application.Abstractions.Services;
    using Zentato.Publisher.Application.Exceptions;
    using Zentato.Publisher.Infraestructure.Helpers;
    using Zentato.Publisher.Stores;
    using Zentato.Publisher.ViewModels;
    using Zentato.Publisher.Application.Exceptions.Errors;

    public class CanPublishSystemCommand : AsyncCommandBase
    {
        private readonly ModalNavigationStore _modalNavigationStore;
        private readonly IValidationService _validationService;
        private readonly ILogService _logService;
        private readonly string _serialNumber;
        private readonly string _libraryId;
        private readonly int? _productId;

        public CanPublishSystemCommand(ModalNavigationStore modalNavigationStore, ILogService logService, IValidationService validationService, string serialNumber, string library, int? productId)
        {
            _modalNavigationStore = modalNavigationStore;
            _logService = logService;
            _validationService = validationService;
            _serialNumber = serialNumber;
            _libraryId = library;
            _productId = productId;
        }

        public override async Task ExecuteAsync(object parameter)
        {
            try
            {
                var canPublish = await _validationService.CanPublishSystemAsync(_serialNumber, _libraryId, _productId);

                // A true result returns without changing the modal store.
                if (!canPublish)
                {
                    throw new CustomException<ValidationErrors>(ValidationErrors.RequestSentForLowerVersion, null);
                }               
            }
            catch (CustomException e)
            {
                // The open modal is closed first and then replaced by an error view built from
                // HandleException, which receives the log service. CustomException is matched
                // before the general Exception branch, which does the same thing.
                _modalNavigationStore.Close();
                _modalNavigationStore.CurrentViewModel = new ErrorMessageViewModel(_modalNavigationStore, e.HandleException(_logService));
            }
            catch (System.Exception e)
            {
                _modalNavigationStore.Close();
                _modalNavigationStore.CurrentViewModel = new ErrorMessageViewModel(_modalNavigationStore, e.HandleException(_logService));
            }
        }
    }
}
