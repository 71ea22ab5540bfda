/*
 * Lets the user pick a folder through a Windows Forms folder dialog and stores the choice on the
 * save-copy view model. The IO service checks the chosen path and returns an exception object
 * instead of throwing it. The command throws that object itself, so the shared catch blocks below
 * close the open modal and show an error view model built from the logged exception.
 */
namespace Zentato.Publisher.Command
{
    using System;
    using System.Windows.Forms;
    using Zentato.Publisher.Application.Abstractions.Services;
    using Zentato.Publisher.Application.Exceptions;
    using Zentato.Publisher.Infraestructure.Helpers;
    using Zentato.Publisher.Resources.PublisherResources;
    using Zentato.Publisher.Stores;
    using Zentato.Publisher.ViewModels;

    /// <summary>
    /// Picks the backup folder; a folder that cannot be written is refused with an error.
    /// </summary>
    public class ChooseSaveCopyFolderCommand : CommandBase
    {
        private readonly ModalNavigationStore _modalNavigationStore;
        private readonly SaveCopyViewModel _saveCopyViewModel;
        private readonly IIOService _iOService;
        private readonly ILogService _logService;

        public ChooseSaveCopyFolderCommand(ModalNavigationStore modalNavigationStore, SaveCopyViewModel saveCopyViewModel, IIOService iOService, ILogService logService)
        {
            _modalNavigationStore = modalNavigationStore;
            _saveCopyViewModel = saveCopyViewModel;
            _iOService = iOService;
            _logService = logService;
        }

        public override void Execute(object parameter)
        {
            try
            {
                using var dialog = new FolderBrowserDialog();
                dialog.Description = PublisherResources.ChooseSaveCopyFolder;
                dialog.RootFolder = Environment.SpecialFolder.Desktop;
                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    // DirectoryChosenIsValid returns null when the path passes. Any other value is
                    // an exception, and the next step throws it so that it reaches the catch
                    // blocks.
                    var error = _iOService.DirectoryChosenIsValid(dialog.SelectedPath);
                    if (error != null)
                    {
                        throw error;
                    }
                    _saveCopyViewModel.DirectoryChosen = dialog.SelectedPath;
                }
                else
                {
                    // Cancelling the dialog clears any earlier choice instead of keeping it, so
                    // DirectoryChosen is empty after a cancel.
                    _saveCopyViewModel.DirectoryChosen = string.Empty;
                }
            }
            catch (CustomException e)
            {
                // The modal store is closed before the error view model is set, so the error takes
                // the place of whatever modal was open.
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
