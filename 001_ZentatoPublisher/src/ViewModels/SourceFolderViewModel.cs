/*
 * Lets the user pick the folder that holds the component's files. Each new choice is written
 * straight into the shared PublisherConfig as the source folder. The title comes from the config's
 * component, and the phase bar sits at Informations. Changing FolderChosen also notifies
 * IsFolderChosen, because that value is derived from it and has no setter of its own.
 */
using Zentato.Publisher.Application.Abstractions.Factory;
using Zentato.Publisher.Application.Abstractions.Services;
using Zentato.Publisher.Command;
using Zentato.Publisher.Model.Commom.Entities;
using Zentato.Publisher.Resources.PublisherResources;
using Zentato.Publisher.Stores;
using System.Windows.Input;

namespace Zentato.Publisher.ViewModels
{
    /// <summary>
    /// Screen where the folder holding the chosen component's files is picked.
    /// </summary>
    public class SourceFolderViewModel : ViewModelBase
    {
        private readonly PublisherConfig _publisherConfig;
        private string _folderChosen;

        public string Title { get; }
        public string Description { get; }
        public string Choose => PublisherResources.Choose;
        public string Next => PublisherResources.Next;
        public string Cancel => PublisherResources.Cancel;

        /// <summary>
        /// The chosen folder is the source folder of the publication; an empty one stops going on.
        /// </summary>
        public string FolderChosen
        {
            get => _folderChosen;
            set
            {
                if (value != _folderChosen)
                {
                    // The config is set before the change is raised, so anything that reacts reads
                    // the new source folder. A null or empty value is passed on as it is.
                    _folderChosen = value;
                    _publisherConfig.SetSourceFolder(value);
                    this.RaisePropertyChanged(() => FolderChosen);
                    // IsFolderChosen has no backing field, so without this raise the view would
                    // not see it change. For example, going from "" to a path flips it from false
                    // to true.
                    this.RaisePropertyChanged(() => IsFolderChosen);
                }
            }
        }

        public bool IsFolderChosen => !string.IsNullOrEmpty(FolderChosen);

        public ICommand ChooseComponentFolderCommand { get; }
        public ICommand LoadSaveCopyViewModelCommand { get; }
        public ICommand CancelCommand { get; }

        public SourceFolderViewModel(NavigationStore navigationStore, ModalNavigationStore modalNavigationStore, PublisherConfig publisherConfig, IValidationService validationService, IComponentsService componentsService, ILogService logService, IIOService iOService, IBackupService backupService, IStorageService storageService, IPublicationProcessFactory publicationProcessFactory)
        {
            _publisherConfig = publisherConfig;
            // With no component set, the title is null instead of throwing.
            Title = publisherConfig.Component?.FriendlyName;
            Description = PublisherResources.ChooseComponentFolder;
            ProgressPhaseBarPhase = (int)ProcessPhase.Informations;

            // The command receives this view model, so it can set FolderChosen.
            ChooseComponentFolderCommand = new ChooseComponentFolderCommand(modalNavigationStore, this, logService);
            LoadSaveCopyViewModelCommand = new LoadSaveCopyViewModelCommand(navigationStore, modalNavigationStore, publisherConfig, validationService, componentsService, logService, iOService, backupService, storageService, publicationProcessFactory);
            CancelCommand = new LoadComponentsViewModelCommand(navigationStore, modalNavigationStore, validationService, componentsService, logService, iOService, backupService, storageService, publicationProcessFactory, publisherConfig);
        }
    }
}
