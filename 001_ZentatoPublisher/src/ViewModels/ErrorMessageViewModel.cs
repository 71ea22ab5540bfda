/*
 * Backs an error, alert or success dialog shown through the modal navigation store. The
 * constructor fixes the text, picks the icon and heading from the message type, and decides
 * whether a details link appears. The details command is built from the error-details URL. The
 * cancel command closes the modal through the store, and the close command closes the application.
 * CloseApplication chooses between those two commands from ErrorSource at the moment it is read.
 */
using Zentato.Publisher.Command;
using Zentato.Publisher.Model.Commom.Enums;
using Zentato.Publisher.Resources.PublisherResources;
using Zentato.Publisher.Stores;
using System.Windows.Input;

namespace Zentato.Publisher.ViewModels
{
    internal class ErrorMessageViewModel : ViewModelBase
    {
        private readonly string _title;
        private readonly string _message;
        private readonly string _buttonValue;
        private readonly string _btnCloseContent;
        private string _messageType;
        private string _messageIcon;
        private string _viewDetailsVisibility;
        private string _linkText;
        private string _urlLink;

        public string Title => _title;

        public string Message => _message;

        public string ButtonValue => _buttonValue;

        public string BtnCloseContent => _btnCloseContent;

        public string MessageType => _messageType;

        public string MessageIcon => _messageIcon;

        public string ViewDetailsVisibility => _viewDetailsVisibility;

        public string LinkText => _linkText;

        public ICommand CancelCommand { get; }

        public ICommand CloseCommand { get; }

        public string ErrorSource { get; set; }

        public ICommand ViewDetailsCommand { get; }

        public ErrorMessageViewModel(ModalNavigationStore modalNavigationStore,
          string message,
          string applicationCurrentName,
          eMessageType type,
          string buttonValue = null,
          string btnCloseContent = null,
          string viewDetailsVisibility = "Hidden",
          string errorDetails = null)
        {
            _message = message;
            _buttonValue = buttonValue;
            _title = applicationCurrentName;
            // Stored before the ViewDetailsCommand below, because that command takes the URL when
            // it is constructed; moving this assignment after the command's creation would hand it
            // null.
            _urlLink = errorDetails;
            // Only the exact, case-sensitive string "Visible" shows the link; any other value,
            // such as "visible" or "Collapsed", ends up as "Hidden". The argument must not be
            // null, since Equals is called on it.
            SetMessageDetails(viewDetailsVisibility, message);
            ViewDetailsCommand = new ViewDetailsCommand(_urlLink);
            CancelCommand = new CloseModalCommand(modalNavigationStore);
            CloseCommand = new CloseApplicationCommand();

            // A null caption falls back to the localised Close text; an empty string is kept as
            // given.
            if (btnCloseContent == null)
            {
                _btnCloseContent = PublisherResources.Close;
            }
            else
            {
                _btnCloseContent = btnCloseContent;
            }

            SetMessageType(type);
        }

        /// <summary>
        /// The error dialog of the commands: the message HandleException gives, as an error.
        /// </summary>
        public ErrorMessageViewModel(ModalNavigationStore modalNavigationStore, string message)
            : this(modalNavigationStore, message, "Zentato Publisher", eMessageType.Error)
        {
        }

        /// <summary>
        /// The three checks are independent, and any other enum value leaves icon and heading
        /// unchanged, which during construction means null. The fields are written directly,
        /// without raising a change notification.
        /// </summary>
        public void SetMessageType(eMessageType type)
        {
            if (type.Equals(eMessageType.Alert))
            {
                _messageIcon = "/Images/Alert.png";
                _messageType = PublisherResources.Alert;
            }
            if (type.Equals(eMessageType.Error))
            {
                _messageIcon = "/Images/Error.png";
                _messageType = PublisherResources.AnErrorHasOcurred;
            }
            if (type.Equals(eMessageType.Success))
            {
                _messageIcon = "/Images/Apply.png";
                _messageType = PublisherResources.ExecutionWasSuccessful;
            }
        }

        /// <summary>
        /// Compared exactly against "PublicationProcessCommand": that source gets the command that
        /// closes the whole application. Any other value, including null when ErrorSource was never
        /// set, gets the command that only closes the modal.
        /// </summary>
        public ICommand CloseApplication
        {
            get
            {
                if (ErrorSource == "PublicationProcessCommand")
                    return CloseCommand;

                return CancelCommand;
            }
        }

        private void SetMessageDetails(string visibility, string message)
        {
            if (visibility.Equals("Visible"))
            {
                _viewDetailsVisibility = visibility;
                _linkText = PublisherResources.ViewDetails;
                return;
            }

            _viewDetailsVisibility = "Hidden";
        }
    }
}
