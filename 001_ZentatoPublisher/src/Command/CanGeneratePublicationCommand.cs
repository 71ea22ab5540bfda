/*
 * Asks IValidationService whether a publication may be generated for the serial number, library id
 * and product id fixed at construction, and signals a refusal by throwing a
 * CustomException<ValidationErrors> with CouldNotGeneratePublication.
 */
namespace Zentato.Publisher.Command
{
    using System.Threading.Tasks;
    using Zentato.Publisher.Application.Abstractions.Services;
    
    using Zentato.Publisher.Application.Exceptions;
    using Zentato.Publisher.Application.Exceptions.Errors;
    public class CanGeneratePublicationCommand : AsyncCommandBase
    {
        private readonly IValidationService _validationService;
        private readonly string _serialNumber;
        private readonly string _libraryId;
        /// <summary>
        /// This value may be null and is passed to the service as it is.
        /// </summary>
        private readonly int? _productId;

        public CanGeneratePublicationCommand(IValidationService validationService, string serialNumber, string library, int? productId)
        {
            _validationService = validationService;
            _serialNumber = serialNumber;
            _libraryId = library;
            _productId = productId;
        }

        public override async Task ExecuteAsync(object parameter)
        {
            var canPublish = await _validationService.CanGeneratePublicationAsync(_serialNumber, _libraryId, _productId); 
            if (canPublish)
            {
                return;
            }
            else
            {
                // The exception has no inner exception. Code that awaits ExecuteAsync sees it, but
                // when the command runs through Execute, AsyncCommandBase catches it.
                throw new CustomException<ValidationErrors>(ValidationErrors.CouldNotGeneratePublication, null);
            }
        }
    }
}
