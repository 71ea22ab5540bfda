namespace Zentato.Publisher.Infraestructure.App
{
    using System.IO;
    using System.Linq;
    using System.Xml.Linq;

    internal sealed class DataProvider
    {
        /// <summary>
        /// Reads the nearest zentato.version file and joins the Version, Revision and Build
        /// attributes of its ReleaseInfo element. Throws FileNotFoundException when no such file is
        /// found.
        /// </summary>
        public static string GetProgramVersionByZentatoVersionFile()
        {
            var result = string.Empty;

            var path = GetZentatoVersionFile();
            if (!File.Exists(path))
            {
                throw new FileNotFoundException("Zentato.Version not found");
            }

            var documents = from version in XElement.Load(path).Descendants("ReleaseInfo")
                            select version;
            
            // Each match overwrites result, so only the last ReleaseInfo counts. With no match the
            // result stays empty.
            foreach (var document in documents)
            {
                result = $"{document.Attribute("Version").Value}.{document.Attribute("Revision").Value}.{document.Attribute("Build").Value}";
            }

            return result;
        }
          
        /// <summary>
        /// Walks up from the current directory. The first ancestor holding
        /// Program\bin\zentato.version wins; otherwise this returns string.Empty.
        /// </summary>
        private static string GetZentatoVersionFile()
        {
            var tempDirectory = new DirectoryInfo(System.Environment.CurrentDirectory);
            var file = string.Empty;
            while (tempDirectory != null)
            {
                var path = Path.Combine(tempDirectory.FullName, @"Program\bin\zentato.version");
                if (File.Exists(path))
                {
                    file = path;
                    break;
                }
                else
                {
                    tempDirectory = tempDirectory.Parent;
                }
            }
            return file;
        }
    }
}
