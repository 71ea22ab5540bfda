/*
 * Closes the current modal through the shared ModalNavigationStore and does nothing else. No
 * cancellation token or publication state is touched.
 */
namespace Zentato.Publisher.Command
{
    using Zentato.Publisher.Stores;
    
    public class CancelPublicationCommand : CommandBase
    {       
        private readonly ModalNavigationStore _modalNavigationStore;
        
        public CancelPublicationCommand(ModalNavigationStore modalNavigationStore)
        {           
            _modalNavigationStore = modalNavigationStore;
        }
        
        public override void Execute(object parameter)
        {
            _modalNavigationStore.Close();
        }
    }
}
