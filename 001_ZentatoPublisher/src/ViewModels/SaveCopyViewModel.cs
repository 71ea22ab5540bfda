/*
 * Holds the optional backup-copy choice and keeps PublisherConfig's save-copy folder matched to
 * it. The stored folder is DirectoryChosen while IsSaveCopy is true and empty otherwise. The
 * constructor clears that folder first, so a value left in the shared config from an earlier visit
 * does not carry over. Publish runs LoadContinuePublicationCommand, and cancel runs
 * LoadComponentsViewModelCommand.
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
    /// Screen for the optional backup copy and the start of the publication.
    /// </summary>
    public class SaveCopyViewModel : ViewModelBase
    {
        /// <summary>
        /// The same config object is passed to every command built here; this screen writes only
        /// its save-copy folder.
        /// </summary>
        private readonly PublisherConfig _publisherConfig;
        private bool _isSaveCopy;
        private string _directoryChosen;

        public string Description => PublisherResources.SaveCopyDescription;
        public string Description2 => PublisherResources.SaveCopyDescription2;
        public string SaveCopy => PublisherResources.SaveCopy;
        public string DestFolder => PublisherResources.DestinationFolder;
        public string Choose => PublisherResources.Choose;
        public string Publish => PublisherResources.Publish;
        public string Cancel => PublisherResources.Cancel;

        /// <summary>
        /// The backup folder counts only while the copy is wanted.
        /// </summary>
        public bool IsSaveCopy
        {
            get => _isSaveCopy;
            set
            {
                // Both setters update the config before raising the change, so anything that
                // reacts reads the new folder. For example, picking folder F while unchecked
                // stores empty, and checking the box afterwards stores F.
                if (value != _isSaveCopy)
                {
                    _isSaveCopy = value;
                    SetSaveCopyFolder();
                    this.RaisePropertyChanged(() => IsSaveCopy);
                }
            }
        }

        public string DirectoryChosen
        {
            get => _directoryChosen;
            set
            {
                if (value != _directoryChosen)
                {
                    _directoryChosen = value;
                    SetSaveCopyFolder();
                    this.RaisePropertyChanged(() => DirectoryChosen);
                }
            }
        }

        public ICommand ChooseFolderCommand { get; }
        public ICommand PublishCommand { get; }
        public ICommand LoadRunningPublicationProcessCommand { get; }
        public ICommand CancelCommand { get; }

        public SaveCopyViewModel(NavigationStore navigationStore, ModalNavigationStore modalNavigationStore, PublisherConfig publisherConfig, IValidationService validationService, IComponentsService componentsService, ILogService logService, IIOService iOService, IBackupService backupService, IStorageService storageService, IPublicationProcessFactory publicationProcessFactory)
        {
            _publisherConfig = publisherConfig;
            // Starts empty to match _isSaveCopy, which starts false.
            _publisherConfig.SetSaveCopyFolder(string.Empty);
            ProgressPhaseBarPhase = (int)ProcessPhase.SaveCopy;

            // The command receives this view model, so it can set DirectoryChosen and, through its
            // setter, the config.
            ChooseFolderCommand = new ChooseSaveCopyFolderCommand(modalNavigationStore, this, iOService, logService);
            LoadRunningPublicationProcessCommand = new LoadRunningPublicationViewModelCommand(navigationStore, modalNavigationStore, validationService, componentsService, logService, backupService, iOService, storageService, publicationProcessFactory, publisherConfig);
            // Publishing first offers an interrupted publication of the component, if one is left.
            PublishCommand = new LoadContinuePublicationCommand(navigationStore, modalNavigationStore, publisherConfig, this, validationService, componentsService, logService, backupService, iOService, storageService, publicationProcessFactory);
            CancelCommand = new LoadComponentsViewModelCommand(navigationStore, modalNavigationStore, validationService, componentsService, logService, iOService, backupService, storageService, publicationProcessFactory, publisherConfig);
        }

        /// <summary>
        /// This is the one place where the IsSaveCopy and DirectoryChosen pair becomes the config
        /// value. Because both setters call it, the two can't drift apart.
        /// </summary>
        private void SetSaveCopyFolder()
        {
            _publisherConfig.SetSaveCopyFolder(IsSaveCopy ? DirectoryChosen : string.Empty);
        }
    }
}
