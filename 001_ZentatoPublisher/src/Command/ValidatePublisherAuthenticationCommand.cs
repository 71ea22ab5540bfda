/*
 * Checks the serial number and component id from PublisherConfig with the validation service.
 * Success returns quietly. An unsuccessful result or any exception becomes a message that is shown
 * in a message window, after which the close flag is set and WPF shutdown is requested.
 */
namespace Zentato.Publisher.Command
{
    using System.Threading.Tasks;
    using Zentato.Publisher.Application.Abstractions.Services;
    using Zentato.Publisher.Model.Commom.Entities;
    using Zentato.Publisher.Views.UserControlViews;

    /// <summary>
    /// Asks the service whether this publisher may publish. A refusal is shown and the application
    /// closes, so nothing goes on behind it.
    /// </summary>
    public class ValidatePublisherAuthenticationCommand : AsyncCommandBase
    {
        private readonly IValidationService _validationService;
        private readonly PublisherConfig _publisherConfig;

        public ValidatePublisherAuthenticationCommand(IValidationService validationService, PublisherConfig publisherConfig)
        {
            _validationService = validationService;
            _publisherConfig = publisherConfig;
        }

        public override async Task ExecuteAsync(object parameter)
        {
            string message;
            try
            {
                // The null-conditional chain passes null when the configuration, its integration
                // settings or its component is missing, and the service decides what that means.
                var result = await _validationService.ValidatePublisherAuthenticationAsync(_publisherConfig?.PublicationIni?.SerialNumber, _publisherConfig?.Component?.ComponentId);

                if (result.Success)
                {
                    return;
                }

                message = result.StatusMessage;
            }
            catch (System.Exception e)
            {
                // The exception text is shown as it is and is not logged here.
                message = e.Message;
            }

            MessageWindow.Show(message, "Zentato Publisher", Model.Commom.Enums.eMessageType.Error);

            App.IsToClose = true;
            System.Windows.Application.Current.Shutdown();
        }
    }
}
