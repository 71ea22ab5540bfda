/*
 * Lets the user pick a component source folder with a WinForms FolderBrowserDialog and writes the
 * result into SourceFolderViewModel.FolderChosen. A path longer than MAXPATHLENGTH is rejected
 * with a CustomException, and Execute turns it into an error modal, as it does with any other
 * exception.
 */
namespace Zentato.Publisher.Command
{
    using System;
    using System.Windows.Forms;
    using System.IO;    
    using Zentato.Publisher.Application.Exceptions;
    using Zentato.Publisher.Application.Exceptions.Errors;
    using Zentato.Publisher.Application.Abstractions.Services;
    using Zentato.Publisher.Stores;
    using Zentato.Publisher.ViewModels;
    using Zentato.Publisher.Resources.PublisherResources;
    using Zentato.Publisher.Infraestructure.Helpers;

    public class ChooseComponentFolderCommand : CommandBase
    {
        /// <summary>
        /// This is the limit, in characters, on the chosen path. A path of 100 characters is
        /// accepted and one of 101 is rejected.
        /// </summary>
        private const int MAXPATHLENGTH = 100;        
        
        private readonly ModalNavigationStore _modalNavigationStore;
        private readonly SourceFolderViewModel _sourceFolderViewModel;
        private readonly ILogService _logService;

        public ChooseComponentFolderCommand(ModalNavigationStore modalNavigationStore, SourceFolderViewModel sourceFolderViewModel, ILogService logService)
        {
            _modalNavigationStore = modalNavigationStore;
            _sourceFolderViewModel = sourceFolderViewModel;
            _logService = logService;
        }

        public override void Execute(object parameter)
        {
            // Without a target view model, the dialog is never shown.
            if (_sourceFolderViewModel is null)
            {
                return;
            }

            try
            {
                ChooseFolder();
            }
            catch (CustomException e)
            {
                // Closes the open modal, then shows the error text from HandleException in an
                // ErrorMessageViewModel.
                _modalNavigationStore.Close();
                _modalNavigationStore.CurrentViewModel = new ErrorMessageViewModel(_modalNavigationStore, e.HandleException(_logService));
            }
            catch (Exception e)
            {
                _modalNavigationStore.Close();
                _modalNavigationStore.CurrentViewModel = new ErrorMessageViewModel(_modalNavigationStore, e.HandleException(_logService));
            }
        }

        private void ChooseFolder()
        {
            // The using declaration disposes the dialog when ChooseFolder returns, including after
            // the throw below.
            using var dialog = new FolderBrowserDialog();
            dialog.Description = PublisherResources.ChooseComponentFolder;
            dialog.RootFolder = Environment.SpecialFolder.Desktop;
            if (dialog.ShowDialog() == DialogResult.OK)
            {
                var path = dialog.SelectedPath;
                if (path.Length > MAXPATHLENGTH)
                {
                    // FolderChosen keeps its previous value in this case.
                    throw new CustomException<IOErrors>(IOErrors.TooLongFolder, new PathTooLongException());
                }
                _sourceFolderViewModel.FolderChosen = path;
            }
            else
            {
                // Cancelling the dialog clears any earlier choice to an empty string rather than
                // keeping it.
                _sourceFolderViewModel.FolderChosen = string.Empty;
            }
        }
    }
}
