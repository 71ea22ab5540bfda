namespace Zentato.Publisher.Command
{
    using System.Diagnostics;

    /// <summary>
    /// Opens the error's details (a link or a log file) with the program the system gives it.
    /// </summary>
    public class ViewDetailsCommand : CommandBase
    {
        private readonly string _urlLink;

        public ViewDetailsCommand(string urlLink)
        {
            _urlLink = urlLink;
        }

        public override void Execute(object parameter)
        {
            if (string.IsNullOrEmpty(_urlLink))
            {
                return;
            }

            Process.Start(new ProcessStartInfo(_urlLink) { UseShellExecute = true });
        }
    }
}
