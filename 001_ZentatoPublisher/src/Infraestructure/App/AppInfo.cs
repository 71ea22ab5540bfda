namespace Zentato.Publisher.Infraestructure.App
{
    using Zentato.Publisher.Application.Infraestructure.App;

    internal static class AppInfo
    {
        /// <summary>
        /// The services' temp folder, where the control lists of each component are kept.
        /// </summary>
        public static readonly string TEMPPUBLISHERFOLDER = ApplicationInfo.BASETEMPFOLDER;
    }
}
