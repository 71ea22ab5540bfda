/*
 * Closes whatever modal the shared ModalNavigationStore currently shows. The command parameter is
 * ignored, and CanExecute stays true as inherited from CommandBase.
 */
namespace Zentato.Publisher.Command
{
    using Zentato.Publisher.Stores;
    
    public class CloseModalCommand : CommandBase
    {
        private readonly ModalNavigationStore _modalNavigationStore;
        
        public CloseModalCommand(ModalNavigationStore modalNavigationStore)
        {
            _modalNavigationStore = modalNavigationStore;                        
        }
        
        public override void Execute(object parameter)
        {
            _modalNavigationStore.Close();
        }
    }
}
