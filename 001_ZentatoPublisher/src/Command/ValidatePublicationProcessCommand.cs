/*
 * Shows a loading modal and reads the product and component named by the integration settings in
 * PublisherConfig. It stores the component there and runs two permission checks before handing
 * over to the main window's save-copy screen. The first check reports a refusal by leaving an
 * ErrorMessageViewModel as the current modal, which this command tests. Only an exception stops
 * the flow after the second check. Any exception closes the loading modal and shows an error built
 * from the logged exception.
 */
namespace Zentato.Publisher.Command
{
    using System;
    using System.Threading.Tasks;
    using Zentato.Publisher.Application.Abstractions.Services;
    using Zentato.Publisher.Application.Exceptions;
    using Zentato.Publisher.Infraestructure.Helpers;
    using Zentato.Publisher.Model.Commom.Entities;
    using Zentato.Publisher.Stores;
    using Zentato.Publisher.ViewModels;

    /// <summary>
    /// Catalog start: finds the product and component that the integration file names, checks
    /// that they may be published, then opens the save-copy screen. A refusal is shown instead.
    /// </summary>
    public class ValidatePublicationProcessCommand : AsyncCommandBase
    {
        private readonly IValidationService _validationService;
        private readonly IProductsService _productsService;
        private readonly IComponentsService _componentsService;
        private readonly ILogService _logService;
        private readonly MainWindowViewModel _mainWindowViewModel;
        private readonly ModalNavigationStore _modalNavigationStore;
        private readonly PublisherConfig _publisherConfig;

        public ValidatePublicationProcessCommand(IValidationService validationService, IProductsService productsService, IComponentsService componentsService, ILogService logService, MainWindowViewModel mainWindowViewModel, ModalNavigationStore modalNavigationStore, PublisherConfig publisherConfig)
        {
            _validationService = validationService;
            _productsService = productsService;
            _componentsService = componentsService;
            _logService = logService;
            _mainWindowViewModel = mainWindowViewModel;
            _modalNavigationStore = modalNavigationStore;
            _publisherConfig = publisherConfig;
        }

        public override async Task ExecuteAsync(object parameter)
        {
            try
            {
                _modalNavigationStore.CurrentViewModel = new LoadingViewModel();

                var publicationIni = _publisherConfig.PublicationIni;
                // An empty ProductId is passed on as null. A value that is not a valid integer
                // makes Convert.ToInt32 throw, and the general catch handles it.
                int? productId = string.IsNullOrEmpty(publicationIni.ProductId) ? null : Convert.ToInt32(publicationIni.ProductId);

                var product = await _productsService.GetLicenseProductAsync(publicationIni.LibraryId, productId);
                // Uses the Id of the product just found. The component is stored in
                // PublisherConfig before the checks, so later screens find it there.
                var component = await _componentsService.GetComponentByProductIdAsync(publicationIni.SerialNumber, product.Id);
                _publisherConfig.SetComponent(component);

                // CanPublishSystemCommand shows its refusal itself, in place of the loading modal.
                await new CanPublishSystemCommand(_modalNavigationStore, _logService, _validationService, publicationIni.SerialNumber, publicationIni.LibraryId, productId).ExecuteAsync(null);
                // The type of the current modal is the only sign of a refusal. Anything else is
                // taken as a pass.
                if (_modalNavigationStore.CurrentViewModel is ErrorMessageViewModel)
                {
                    return;
                }

                // Its outcome is not checked here. Only an exception from it keeps the save-copy
                // screen from opening.
                await new CanGeneratePublicationCommand(_validationService, publicationIni.SerialNumber, publicationIni.LibraryId, productId).ExecuteAsync(null);

                // The loading modal is closed before navigating, so the save-copy screen appears
                // without it.
                _modalNavigationStore.Close();
                _mainWindowViewModel.LoadSaveCopyViewModelCommand();
            }
            catch (CustomException e)
            {
                _modalNavigationStore.Close();
                _modalNavigationStore.CurrentViewModel = new ErrorMessageViewModel(_modalNavigationStore, e.HandleException(_logService));
            }
            catch (Exception e)
            {
                _modalNavigationStore.Close();
                _modalNavigationStore.CurrentViewModel = new ErrorMessageViewModel(_modalNavigationStore, e.HandleException(_logService));
            }
        }
    }
}
