namespace Zentato.Publisher.Stores
{
    using System;
    using Zentato.Publisher.ViewModels;

    /// <summary>
    /// Holds the view model of the main area; the one it replaces is disposed.
    /// </summary>
    public class NavigationStore
    {
        private ViewModelBase _currentViewModel;

        public event Action CurrentViewModelChanged;

        public ViewModelBase CurrentViewModel
        {
            get => _currentViewModel;
            set
            {
                (_currentViewModel as IDisposable)?.Dispose();
                _currentViewModel = value;
                CurrentViewModelChanged?.Invoke();
            }
        }

        public bool IsOpen => CurrentViewModel != null;
    }
}
