namespace Zentato.Publisher.Infraestructure.Managers
{
    using System.Diagnostics;
    using Zentato.Publisher.Model.ApplicationVersionsReleases.DTOs;

    public static class AutoUpdateManager
    {
        /// <summary>
        /// True to go on. The update service answers only when a newer version exists; then the
        /// update it names is started and false is returned, so this instance closes.
        /// </summary>
        public static bool UpdateZentatoPublisher(string[] args, ApplicationVersionGetResponse applicationVersion)
        {
            if (applicationVersion == null)
            {
                return true;
            }

            Process.Start(new ProcessStartInfo(applicationVersion.DownloadUrl) { UseShellExecute = true });

            return false;
        }
    }
}
