/*
 * Base ICommand for the publisher's commands. CanExecute defaults to true, and derived classes
 * call OnCanExecuteChanged so that bound WPF controls query it again.
 */
namespace Zentato.Publisher.Command
{
    using System;
    using System.Windows.Input;
    
    public abstract class CommandBase : ICommand
    {
        public event EventHandler CanExecuteChanged;

        public virtual bool CanExecute(object parameter)
        {
            return true;
        }
        
        protected virtual void OnCanExecuteChanged()
        {            
            this.CanExecuteChanged?.Invoke(this, new EventArgs());
        }
        
        public abstract void Execute(object parameter);
    }
}
