/*
 * Backs a standalone message window that shows a heading, icon, message, an optional OK button and
 * an optional details link. Unlike the modal error dialog, it uses no navigation store and exposes
 * visibilities as WPF Visibility values. The constructor picks the heading and icon from the
 * message type and optionally reads the details URL from an exception's HelpLink. Only then does
 * it build the details command from that URL.
 */
using Zentato.Publisher.Command;
using Zentato.Publisher.Model.Commom.Enums;
using Zentato.Publisher.Resources.PublisherResources;
using System;
using System.Windows;
using System.Windows.Input;

namespace Zentato.Publisher.ViewModels
{
    internal class MessageWindowViewModel : ViewModelBase
    {
        private readonly string _message;
        private readonly string _title;
        private readonly bool _showButtonOk;
        private readonly string _buttonValue;
        private string _messageType;
        private string _messageIcon;
        private bool _linkVisibility;
        private string _urlLink;
        private readonly Exception _exception;
        private string _btnCloseContent;
        private string _viewDetailsUri;
        private string _linkText;

        public ICommand ViewDetailsCommand { get; }

        public string Message => _message;

        public string Title => _title;

        public string MessageType => _messageType;

        public string MessageIcon => _messageIcon;

        public string ButtonValue => _buttonValue;

        /// <summary>
        /// Hidden rather than Collapsed, so the button's space in the layout is kept when it is not
        /// shown.
        /// </summary>
        public Visibility ShowButtonOk => _showButtonOk == false ? Visibility.Hidden : Visibility.Visible;

        public Visibility ViewDetailsVisibility => _linkVisibility == false ? Visibility.Hidden : Visibility.Visible;

        /// <summary>
        /// The setters compare with the current value and raise a notification only when it
        /// changes; the constructor writes the backing fields directly, so construction raises
        /// none.
        /// </summary>
        public string BtnCloseContent
        {
            get { return _btnCloseContent; }
            set
            {
                if (value != _btnCloseContent)
                {
                    _btnCloseContent = value;
                    RaisePropertyChanged(() => BtnCloseContent);
                }
            }
        }

        public string ViewDetailsUri
        {
            get { return _viewDetailsUri; }
            set
            {
                if (value != _viewDetailsUri)
                {
                    _viewDetailsUri = value;
                    RaisePropertyChanged(() => ViewDetailsUri);
                }
            }
        }

        public string LinkText
        {
            get { return _linkText; }
            set
            {
                if (value != _linkText)
                {
                    _linkText = value;
                    RaisePropertyChanged(() => LinkText);
                }
            }
        }

        public MessageWindowViewModel(string message,
            string applicationCurrentName,
            Model.Commom.Enums.eMessageType type,
            string buttonValue = null,
            string btnCloseContent = null,
            bool setLinkMessage = false,
            Exception ex = null,
            bool showButtonOk = false)
        {
            _message = message;
            _showButtonOk = showButtonOk;
            _buttonValue = buttonValue;
            _title = applicationCurrentName;
            _exception = ex;
            // A null caption falls back to the localised Close text; any other value, including an
            // empty string, is used as given.
            if (btnCloseContent == null)
            {
                _btnCloseContent = PublisherResources.Close;
            }
            else
            {
                _btnCloseContent = btnCloseContent;
            }
            SetMessageType(type);

            // When setLinkMessage is true an exception must be supplied, since SetLinkMessage
            // reads its HelpLink. Otherwise the link stays hidden and the URL stays null.
            if (setLinkMessage)
                SetLinkMessage(_exception);

            // Built last so it receives the URL set by SetLinkMessage; without the link it
            // receives null.
            ViewDetailsCommand = new ViewDetailsCommand(_urlLink);
        }

        /// <summary>
        /// Each of the three checks is independent, and another enum value leaves icon and heading
        /// null.
        /// </summary>
        private void SetMessageType(eMessageType type)
        {
            if (type == eMessageType.Alert)
            {
                _messageIcon = "/Images/Alert.png";
                _messageType = PublisherResources.Alert;
            }
            if (type == eMessageType.Error)
            {
                _messageIcon = "/Images/Error.png";
                _messageType = PublisherResources.AnErrorHasOcurred;
            }
            if (type == eMessageType.Success)
            {
                _messageIcon = "/Images/Apply.png";
                _messageType = PublisherResources.ExecutionWasSuccessful;
            }
        }

        private void SetLinkMessage(Exception ex)
        {
            _linkText = PublisherResources.ViewDetails;
            _urlLink = ex.HelpLink;
            _linkVisibility = true;
        }
    }
}
