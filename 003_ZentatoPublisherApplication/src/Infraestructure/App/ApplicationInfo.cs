using System.IO;

namespace Zentato.Publisher.Application.Infraestructure.App
{
    public static class ApplicationInfo
    {
        /// <summary>
        /// Temp folder of the publications: one subfolder per component (control lists, logs, zipped files).
        /// </summary>
        public static readonly string BASETEMPFOLDER = Path.Combine(Path.GetTempPath(), "ZentatoPublisher");

        public static readonly string PLUGINCONTROLFILETEMPFOLDER = Path.Combine(BASETEMPFOLDER, "PluginControl");
    }
}
