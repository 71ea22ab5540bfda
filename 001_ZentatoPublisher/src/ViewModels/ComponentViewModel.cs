/*
 * Wraps one publishable component for display and selection in the component list. Name and
 * friendly name are read from and written to the wrapped Component entity, with change
 * notifications raised only when the value differs. The id passes through without notification.
 * The constructor builds a GeneralComponent when none is supplied and keeps the stores,
 * configuration and services. It hands all of them, plus itself, to the command that loads the
 * source-folder step.
 */
using Zentato.Publisher.Application.Abstractions.Factory;
using Zentato.Publisher.Application.Abstractions.Services;
using Zentato.Publisher.Command;
using Zentato.Publisher.Model.Commom.Entities;
using Zentato.Publisher.Model.Components.Entities;
using Zentato.Publisher.Stores;
using System.Windows.Input;

namespace Zentato.Publisher.ViewModels
{
    public class ComponentViewModel : ViewModelBase
    {
        private Component _component;
        private int _componentId;
        private string _componentName;
        private string _componentFriendlyName;

        private readonly NavigationStore _navigationStore;
        private readonly ModalNavigationStore _modalNavigationStore;
        private readonly PublisherConfig _publisherConfig;
        private readonly IValidationService _validationService;
        private readonly IComponentsService _componentsService;
        private readonly ILogService _logService;
        private readonly IIOService _iOService;
        private readonly IBackupService _backupService;
        private readonly IStorageService _storageService;
        private readonly IPublicationProcessFactory _publicationProcessFactory;

        /// <summary>
        /// Replacing Component raises no notification, so bindings to ComponentId, ComponentName
        /// and ComponentFriendlyName are not refreshed by this setter.
        /// </summary>
        public Component Component
        {
            get { return _component; }
            set { _component = value; }
        }

        /// <summary>
        /// Reads and writes go straight to the Component entity through its getter and
        /// SetComponentId, and the setter raises no change notification.
        /// </summary>
        public int ComponentId
        {
            get => Component.ComponentId;

            set => Component.SetComponentId(value);
        }

        public string ComponentName
        {
            get => Component.Name;
            set
            {
                // Strings compare by value here, so assigning an equal name skips both the entity
                // update and the notification.
                if (value != Component.Name)
                {
                    Component.SetComponentName(value);
                    this.RaisePropertyChanged(() => ComponentName);
                }
            }
        }

        public string ComponentFriendlyName
        {
            get => Component.FriendlyName;
            set
            {
                if (value != Component.FriendlyName)
                {
                    Component.SetComponentFriendlyName(value);
                    this.RaisePropertyChanged(() => ComponentFriendlyName);
                }
            }
        }

        public ICommand LoadSourceFolderViewModelCommand { get; set; }

        public ComponentViewModel(
            Component component,
            int componentId,
            string name,
            string friendlyName,
            ComponentType componentType,
            int componentTypeId,
             NavigationStore navigationStore,
             ModalNavigationStore modalNavigationStore,
             PublisherConfig publisherConfig,
             IValidationService validationService,
             IComponentsService componentsService,
             ILogService logService,
             IIOService ioService,
             IBackupService backupService,
             IStorageService storageService,
            IPublicationProcessFactory publicationProcessFactory)
        {

            // A null component means the caller supplied only the raw fields, so a
            // GeneralComponent is built from name, friendly name, id, type and type id. Component
            // is therefore non-null when construction ends.
            if (component == null)
            {
                component = new GeneralComponent(name, friendlyName, componentId, componentType, componentTypeId);
            }

            _component = component;
            _componentId = componentId;
            _componentName = name;
            _componentFriendlyName = friendlyName;
            _navigationStore = navigationStore;
            _modalNavigationStore = modalNavigationStore;
            _publisherConfig = publisherConfig;
            _validationService = validationService;
            _componentsService = componentsService;
            _logService = logService;
            _iOService = ioService;
            _backupService = backupService;
            _storageService = storageService;
            _publicationProcessFactory = publicationProcessFactory;

            // The command is given this instance together with the same stores and services, which
            // ties each row's command to its own component.
            LoadSourceFolderViewModelCommand = new LoadSourceFolderViewModelCommand(this, _navigationStore, _modalNavigationStore, _publisherConfig, _validationService, _componentsService, _logService, _iOService, _backupService, _storageService, _publicationProcessFactory);
        }
    }

}
