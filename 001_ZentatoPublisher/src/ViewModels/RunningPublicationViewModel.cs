/*
 * Shows a running publication and starts it as soon as the view model is built. The constructor
 * sets the phase bar, creates one CancellationTokenSource and gives it to both the cancel command
 * and the publication command, then runs the publication command. The publication command also
 * receives this view model, so it can set CurrentAction and ReportProgress. Both setters raise a
 * change only when the new value differs.
 */
using Zentato.Publisher.Application.Abstractions.Factory;
using Zentato.Publisher.Application.Abstractions.Services;
using Zentato.Publisher.Command;
using Zentato.Publisher.Model.Commom.Entities;
using Zentato.Publisher.Model.Commom.Enums;
using Zentato.Publisher.Resources.PublisherResources;
using Zentato.Publisher.Stores;
using System.Threading;
using System.Windows.Input;

namespace Zentato.Publisher.ViewModels
{
    /// <summary>
    /// Screen of a running publication: it starts the run at once and shows its step and progress.
    /// </summary>
    public class RunningPublicationViewModel : ViewModelBase
    {
        private string _currentAction;
        /// <summary>
        /// Before the first report arrives, progress holds 0 and the CreatingControlList step.
        /// </summary>
        private ReportProgressViewModel _reportProgress = new ReportProgressViewModel(0, ePublicationSteps.CreatingControlList);

        public string Description { get; }
        public string Cancel => PublisherResources.Cancel;

        public string CurrentAction
        {
            get => _currentAction;
            set
            {
                if (value != _currentAction)
                {
                    _currentAction = value;
                    this.RaisePropertyChanged(() => CurrentAction);
                }
            }
        }

        /// <summary>
        /// Replaced on each report, so the view reads the new values.
        /// </summary>
        public ReportProgressViewModel ReportProgress
        {
            get => _reportProgress;
            set
            {
                // The != check compares references unless ReportProgressViewModel overloads it, so
                // a new instance with the same numbers still notifies the view.
                if (value != _reportProgress)
                {
                    _reportProgress = value;
                    this.RaisePropertyChanged(() => ReportProgress);
                }
            }
        }

        public ICommand CancelPublicationCommand { get; }
        public ICommand PublicationProcessCommand { get; }

        public RunningPublicationViewModel(NavigationStore navigationStore, ModalNavigationStore modalNavigationStore, PublisherConfig publisherConfig, IValidationService validationService, IComponentsService componentsService, ILogService logService, IIOService iOService, IBackupService backupService, IStorageService storageService, IPublicationProcessFactory publicationProcessFactory)
        {
            Description = $"{PublisherResources.Publishing} {publisherConfig.Component?.FriendlyName}";
            // Publish is the highest ProcessPhase value, so every phase on the bar shows as
            // active.
            ProgressPhaseBarPhase = (int)ProcessPhase.Publish;

            // The cancel dialog gets the run's token source, so confirming it stops this run.
            var cancellationTokenSource = new CancellationTokenSource();
            CancelPublicationCommand = new LoadCancelPublicationCommand(navigationStore, modalNavigationStore, cancellationTokenSource, publisherConfig, validationService, componentsService, logService, iOService, backupService, storageService, publicationProcessFactory);
            PublicationProcessCommand = new PublicationProcessCommand(this, modalNavigationStore, publisherConfig, logService, iOService, backupService, storageService, publicationProcessFactory, cancellationTokenSource);

            // The run starts inside the constructor, so it begins as soon as this screen is
            // created. Both commands and the token source must exist before this call.
            PublicationProcessCommand.Execute(null);
        }
    }
}
