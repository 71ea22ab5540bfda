/*
 * Shuts down the running WPF application through Application.Current.Shutdown and ignores the
 * parameter.
 */
namespace Zentato.Publisher.Command
{
    public class CloseApplicationCommand : CommandBase
    {
        public override void Execute(object parameter)
        {
            System.Windows.Application.Current.Shutdown();
        }
    }
}
