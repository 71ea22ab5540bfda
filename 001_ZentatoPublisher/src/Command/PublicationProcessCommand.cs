/*
 * Runs one publication asynchronously. A factory creates the publication service, and the command
 * gives it, the IO service, the backup service and the storage service callbacks that update the
 * running-publication view model. It then awaits the steps in a fixed order. The shared token
 * source is checked between the long steps; once a cancel is seen, the run cleans up its old
 * publication and returns without a message. Any other exit ends by putting an
 * ErrorMessageViewModel in place of the open modal, carrying either the success text or the error.
 */
namespace Zentato.Publisher.Command
{
    using System;
    using System.Threading;
    using System.Threading.Tasks;
    using Zentato.Publisher.Application.Abstractions.Factory;
    using Zentato.Publisher.Application.Abstractions.Services;
    using Zentato.Publisher.Application.Exceptions;
    using Zentato.Publisher.Infraestructure.Helpers;
    using Zentato.Publisher.Model.Commom.Entities;
    using Zentato.Publisher.Model.Commom.Enums;
    using Zentato.Publisher.Resources.PublisherResources;
    using Zentato.Publisher.Stores;
    using Zentato.Publisher.ViewModels;

    /// <summary>
    /// The publication run: the service for the component's type does each step in turn and
    /// reports to the running-publication screen. A cancelled run drops what it left; a failure
    /// shows the error, whose close ends the application.
    /// </summary>
    public class PublicationProcessCommand : AsyncCommandBase
    {
        private readonly RunningPublicationViewModel _runningPublicationViewModel;
        private readonly ModalNavigationStore _modalNavigationStore;
        private readonly PublisherConfig _publisherConfig;
        private readonly ILogService _logService;
        private readonly IIOService _iOService;
        private readonly IBackupService _backupService;
        private readonly IStorageService _storageService;
        private readonly IPublicationProcessFactory _publicationProcessFactory;
        /// <summary>
        /// The token source whose cancellation this command checks between steps and in its first
        /// catch filter. It is also handed to the publication service that the factory creates.
        /// </summary>
        private readonly CancellationTokenSource _cancellationTokenSource;

        public PublicationProcessCommand(RunningPublicationViewModel runningPublicationViewModel, ModalNavigationStore modalNavigationStore, PublisherConfig publisherConfig, ILogService logService, IIOService iOService, IBackupService backupService, IStorageService storageService, IPublicationProcessFactory publicationProcessFactory, CancellationTokenSource cancellationTokenSource)
        {
            _runningPublicationViewModel = runningPublicationViewModel;
            _modalNavigationStore = modalNavigationStore;
            _publisherConfig = publisherConfig;
            _logService = logService;
            _iOService = iOService;
            _backupService = backupService;
            _storageService = storageService;
            _publicationProcessFactory = publicationProcessFactory;
            _cancellationTokenSource = cancellationTokenSource;
        }

        public override async Task ExecuteAsync(object parameter)
        {
            // Declared outside the try so that the cancellation filter can test it. It stays null
            // if the factory call fails, and such a failure goes to the error catches even when a
            // cancel is pending.
            IBasePublicationService publicationService = null;
            try
            {
                publicationService = _publicationProcessFactory.CreatePublicationService(_cancellationTokenSource);
                // The callbacks are registered before any step runs, so every step can report.
                // Step names go to ReportStep, and detailed progress goes to ReportProgress.
                publicationService.SetReportProgressAction(ReportStep);
                publicationService.SetReportProgressActionAsync(ReportProgress);
                publicationService.SetViewModelValuesAction(SetValues);
                _iOService.SetReportProgressAction(ReportStep);
                _backupService.SetReportProgressAction(ReportProgress);
                _storageService.SetReportProgressAction(ReportProgress);

                // A resumed run takes the control list left in the temp folder instead of building
                // and copying a new one.
                if (_publisherConfig.ContinuePublication)
                {
                    await publicationService.PreUploadAsync();
                }
                else
                {
                    var sourceFolder = _publisherConfig.SourceFolder;
                    await publicationService.PreCopyAsync(sourceFolder);
                    if (await CancelledAsync(publicationService)) return;

                    // Copy is synchronous, so it runs on a thread-pool task to keep the UI thread
                    // free while files are copied.
                    await Task.Run(() => publicationService.Copy(sourceFolder));
                }
                // This check comes after both branches, so a cancel during the copy or the
                // pre-upload stops the run before uploading.
                if (await CancelledAsync(publicationService)) return;

                await publicationService.UploadAsync();
                if (await CancelledAsync(publicationService)) return;

                // No cancellation check follows the upload. From here the remaining steps run to
                // the end unless one of them throws.
                await publicationService.CreatePublicationAsync();
                await publicationService.SetFinishedPublicationAsync();
                await publicationService.FinishAsync();
                await publicationService.BackupFilesAsync();
                // The temp folder is cleaned only here, after the backup, on the path that ends in
                // success.
                publicationService.CleanTempFolder();

                // The success text is carried by ErrorMessageViewModel with eMessageType.Success.
                ShowMessage(new ErrorMessageViewModel(_modalNavigationStore, PublisherResources.PublicationCompleted, "Zentato Publisher", eMessageType.Success));
            }
            catch (Exception) when (_cancellationTokenSource.IsCancellationRequested && publicationService != null)
            {
                await CancelledAsync(publicationService);
            }
            catch (InvalidFilesException e)
            {
                // The names found go to a log file, which the error's details link opens.
                _logService.Log(e);
                // The message is shown as it stands, without HandleException. The log call above
                // is the only logging of this exception.
                ShowMessage(new ErrorMessageViewModel(_modalNavigationStore, e.Message, "Zentato Publisher", eMessageType.Error, null, null, "Visible", e.FilePath));
            }
            catch (CustomException e)
            {
                ShowMessage(new ErrorMessageViewModel(_modalNavigationStore, e.HandleException(_logService)));
            }
            catch (Exception e)
            {
                ShowMessage(new ErrorMessageViewModel(_modalNavigationStore, e.HandleException(_logService)));
            }
        }

        /// <summary>
        /// When the run was cancelled, the delta request is cancelled and the control lists are
        /// dropped, so the run is not offered for resuming.
        /// </summary>
        private async Task<bool> CancelledAsync(IBasePublicationService publicationService)
        {
            // Returns false with no side effects when no cancel is pending, so callers can test it
            // after each step.
            if (!_cancellationTokenSource.IsCancellationRequested)
            {
                return false;
            }

            try
            {
                await publicationService.CleanOldPublicationAsync();
            }
            catch (Exception e)
            {
                e.HandleException(_logService);
            }

            return true;
        }

        private void ShowMessage(ErrorMessageViewModel errorMessageViewModel)
        {
            // ErrorSource tags the message with this command's name. The open modal is closed
            // first so that the message replaces it.
            errorMessageViewModel.ErrorSource = "PublicationProcessCommand";
            _modalNavigationStore.Close();
            _modalNavigationStore.CurrentViewModel = errorMessageViewModel;
        }

        private void ReportStep(ePublicationSteps publicationStep)
        {
            // The step's enum name is looked up as a resource key in the current resource culture.
            // A missing key shows the raw enum name instead.
            _runningPublicationViewModel.CurrentAction = PublisherResources.ResourceManager.GetString(publicationStep.ToString(), PublisherResources.Culture) ?? publicationStep.ToString();
        }

        private void ReportProgress(PublicationProgressInfo publicationProgressInfo, ePublicationSteps publicationStep)
        {
            // A new progress view model is built for each report instead of updating the old one,
            // so the screen's binding receives a new object every time.
            var reportProgress = new ReportProgressViewModel(publicationProgressInfo.CurrentItem, publicationStep);
            reportProgress.SetProperties(publicationProgressInfo);

            // The step text is updated together with the progress, so the two stay in step.
            ReportStep(publicationStep);
            _runningPublicationViewModel.ReportProgress = reportProgress;
        }

        private void SetValues(int total, int current)
        {
            // Changes the object last set by ReportProgress instead of replacing it.
            _runningPublicationViewModel.ReportProgress.Total = total;
            _runningPublicationViewModel.ReportProgress.Current = current;
        }
    }
}
