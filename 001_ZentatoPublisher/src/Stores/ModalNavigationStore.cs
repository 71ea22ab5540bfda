namespace Zentato.Publisher.Stores
{
    using System;
    using Zentato.Publisher.ViewModels;

    /// <summary>
    /// Holds the view model shown over the main area; open while it holds one.
    /// </summary>
    public class ModalNavigationStore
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

        public void Close()
        {
            CurrentViewModel = null;
        }
    }
}
