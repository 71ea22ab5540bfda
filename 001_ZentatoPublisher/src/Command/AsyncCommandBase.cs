/*
 * Adapts an awaitable ExecuteAsync to the synchronous ICommand contract. Execute marks the command
 * busy, awaits ExecuteAsync and then clears the flag, and while the command is busy CanExecute
 * returns false.
 */
namespace Zentato.Publisher.Command
{
    using System;
    using System.Threading.Tasks;

    public abstract class AsyncCommandBase : CommandBase
    {
        private bool _isExecuting;
        public abstract Task ExecuteAsync(object parameter);
        public bool IsExecuting
        {
            get => _isExecuting;
            set
            {
                _isExecuting = value;
                OnCanExecuteChanged();
            }
        }
        public override bool CanExecute(object parameter)
        {
            return !IsExecuting && base.CanExecute(parameter);
        }
        /// <summary>
        /// This method is async void, so callers cannot await it. An exception from ExecuteAsync is
        /// caught and not rethrown, and finally always resets IsExecuting.
        /// </summary>
        public override async void Execute(object parameter)
        {
            IsExecuting = true;
            try
            {
                await ExecuteAsync(parameter);
            }
            catch (Exception)
            {
            }
            finally
            {
                IsExecuting = false;
            }
        }
    }
}
