/*
 * Runs the publication steps for a plugin on top of BasePublicationService and its shared
 * _componentFilesList. PreCopyAsync scans each immediate subfolder of the source folder into the
 * control list. It then replaces the hash of every plugin.data entry with the hash of its
 * encrypted form before the list gets a request id and is saved. Copy copies each subfolder and
 * then writes the encrypted, zipped plugin.data under that hash. CreatePublicationAsync,
 * BuildPublicationAsync and GetVersionAsync read the plain XML plugin.data below Program\Plugins
 * to get host compatibilities, the version and an annotation.
 */
using ProCAD;
using Zentato.Publisher.Application.Abstractions.Services;
using Zentato.Publisher.Application.Exceptions;
using Zentato.Publisher.Application.Exceptions.Errors;
using Zentato.Publisher.Application.Extensions;
using Zentato.Publisher.Application.Infraestructure.App;
using Zentato.Publisher.Data.Abstractions.Repositories;
using Zentato.Publisher.Model.Components.Entities;
using Zentato.Publisher.Model.Plugin.Entities;
using Zentato.Publisher.Model.Publications.Entities;
using Zentato.Publisher.Model.Commom.Entities;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace Zentato.Publisher.Application.Services
{
    public class PluginPublicationService : BasePublicationService, IPluginPublicationService
    {
        private readonly PublisherConfig _publisherConfig;
        private readonly IStorageService _storageService;
        private readonly IIOService _ioService;

        public PluginPublicationService(CancellationTokenSource cancellationTokenSource,
            PublisherConfig publisherConfig,
            IPublicationsRepository publicationsRepository,
            IPublicationHistoryService publicationHistoryService,
            IIOService iOService,
            IStorageService storageService,
            IBackupService backupService) : base(cancellationTokenSource,
                publisherConfig,
                publicationsRepository,
                publicationHistoryService,
                iOService,
                storageService,
                backupService)
        {
            (_publisherConfig, _storageService, _ioService) = (publisherConfig, storageService, iOService);
        }

        public override async Task PreCopyAsync(string sourceFolder)
        {
            LoadPublisherLog(Path.Combine(ApplicationInfo.BASETEMPFOLDER, _componentFilesList.Name, "publication.log"));
            await LoadConfigConstrainsAsync();

            var startinfoDirectoryInfo = new DirectoryInfo(sourceFolder);
            // Only subfolders are scanned; files lying directly in sourceFolder are not added to
            // the list.
            foreach (var dir in startinfoDirectoryInfo.GetDirectories())
            {
                await CreateControlListAsync(dir.FullName);
            }

            // Must run before InsertRequestIdAsync and SaveControlList, so the registered and
            // saved list already carries the encrypted-file hashes.
            await EncryptPluginDataAsync(_componentFilesList);

            await _storageService.InsertRequestIdAsync(_componentFilesList);

            _ioService.SaveControlList(ApplicationInfo.BASETEMPFOLDER, "ControlList.xml", _componentFilesList);

            await RequestFilesToUploadAsync();
        }

        public override void Copy(string sourceFolder)
        {
            var fileName = Path.Combine(ApplicationInfo.BASETEMPFOLDER, _componentFilesList.Name, _componentFilesList.RequestId.ToString());
            var componentFilesList = _ioService.Load<ComponentFilesList>(fileName);

            var startinfoDirectoryInfo = new DirectoryInfo(sourceFolder);
            foreach (var dir in startinfoDirectoryInfo.GetDirectories())
            {
                // Each subfolder is copied with the list reloaded from the file named by the
                // request id.
                RunTempCopy(componentFilesList, dir.FullName);
            }

            // Runs after the plain copy and uses the in-memory list, whose plugin.data hashes were
            // set in PreCopyAsync.
            FixPluginFiles(_componentFilesList); 
        }

        public override async Task CreatePublicationAsync()
        {
            await base.CreatePublicationAsync();
            var pluginFolder = new DirectoryInfo(Path.Combine(_componentFilesList.SourceFolder, "Program", "Plugins"));

            if (!pluginFolder.Exists)
            {
                throw new System.Exception($"The plugin folder: {pluginFolder.FullName} does not exist");
            }

            // Uses the first file named exactly plugin.data anywhere below the plugins folder. A
            // missing folder throws a plain Exception, and a missing file throws an
            // ErrorCreatingPublication.
            var pluginData = pluginFolder.GetFiles("*.*", SearchOption.AllDirectories).FirstOrDefault(f => f.Name.Equals("plugin.data"));
            if (pluginData == null)
            {
                throw new CustomException<PublicationErrors>(PublicationErrors.ErrorCreatingPublication);
            }

            var plugin = XElement.Load(pluginData.FullName);
            if (plugin == null)
            {
                throw new CustomException<PublicationErrors>(PublicationErrors.ErrorCreatingPublication);
            }

            // Descendants returns elements at every depth under HostApplications, and each one
            // must carry numeric ComponentId and MinVersion attributes or the loop throws.
            var hostApplications = plugin.Element("HostApplications").Descendants();

            foreach (var component in hostApplications)
            {
                var publicationComponentCompatibility = new PublicationsComponentsCompatibilities(
                                                                    System.Convert.ToInt32(component.Attribute("ComponentId").Value),
                                                                    component.Attribute("MinVersion").Value,
                                                                    _componentFilesList.PublicationId);
                // Posts one compatibility per host element, each tied to the current publication
                // id and to the configured serial number, which may be null.
                await PostCompatibleComponentsAsync(_publisherConfig?.PublicationIni?.SerialNumber
                    , _componentFilesList.ComponentId
                    , publicationComponentCompatibility);
            }
        }

        public override async Task<Publication> BuildPublicationAsync(ComponentFilesList componentFilesList)
        {
            var pluginData = GetPluginData();
            // The annotation argument receives the MinVersion chosen by GetPluginData. The version
            // is empty when plugin.data or its folder is missing, and null when the Version
            // attribute is absent.
            return new Publication(false, componentFilesList.ComponentId, string.Empty,
                GetTotalLength(componentFilesList), "files", "http://files.cdn.example",
                pluginData.Version, pluginData.ReleaseAnnotation);
        }

        public override async Task<string> GetVersionAsync()
        {
            var pluginsFolder = Path.Combine(_componentFilesList.SourceFolder, "Program\\Plugins");

            if (!Directory.Exists(pluginsFolder))
                return string.Empty;

            var pluginFolder = new DirectoryInfo(pluginsFolder);

            var pluginData = pluginFolder.GetFiles("*", SearchOption.AllDirectories).FirstOrDefault(f => f.Name.Equals("plugin.data"));

            if (pluginData == null)
                return string.Empty;

            var plugin = XElement.Load(pluginData.FullName);
            // A missing folder or file yields an empty string, but unlike GetPluginData, a
            // plugin.data without a Version attribute makes this line throw.
            return plugin.Attributes("Version").FirstOrDefault().Value;
        }

        public override async Task FinishAsync()
        {
            // Does not call the base FinishAsync; it only reports the finishing step and updates
            // the delta status.
            ReportProgressAction?.Invoke(Model.Commom.Enums.ePublicationSteps.Finishing);
            await _storageService.UpdateDeltaStatusAsync(_componentFilesList);
        }

        #region Private Methods

        private void FixPluginFiles(ComponentFilesList componentInfo)
        {
            foreach (var component in componentInfo.ComponentFiles)
            {
                if (component.Name.Equals("plugin.data"))
                {
                    var pluginRetroCompat = new Procad.Cryptography.Cryptographer("<plugin-data-key>");
                    var pluginDataFilePath = Path.Combine(componentInfo.SourceFolder, component.RelativePath,
                                                          component.Name);
                    // The encrypted copy is zipped straight into BasePath under the hash set by
                    // EncryptPluginDataAsync, so the output name matches the list entry.
                    var destPath = Path.Combine(componentInfo.BasePath, component.MD5);

                    var pluginFile = new FileInfo(pluginDataFilePath);
                    // The scratch file in a PD subfolder of the temp folder is removed after
                    // zipping. The source path here comes from the list, while
                    // EncryptPluginDataAsync builds it from the config's source folder.
                    var fileTemp = new FileInfo(Path.Combine(Path.GetTempPath(), "PD", "plugin_zip.data"));

                    using var reader = pluginFile.OpenText();
                    pluginRetroCompat.WriteEncryptedFile(reader.ReadToEnd(), fileTemp.FullName);

                    Zip.Compactar(fileTemp.FullName, destPath);

                    reader.Close();
                    File.Delete(fileTemp.FullName);
                }
            }
        }

        private async Task EncryptPluginDataAsync(ComponentFilesList componentInfo)
        {
            foreach (var component in componentInfo.ComponentFiles)
            {
                if (component.Name.Equals("plugin.data"))
                {
                    var pluginRetroCompat = new Procad.Cryptography.Cryptographer("<plugin-data-key>");
                    var pluginDataFilePath = Path.Combine(_publisherConfig.SourceFolder, component.RelativePath,
                                                          component.Name);
                    var pluginFile = new FileInfo(pluginDataFilePath);
                    var fileTemp = new FileInfo(Path.Combine(Path.GetTempPath(), "PD", "plugin_md5.data"));

                    using var reader = pluginFile.OpenText();
                    pluginRetroCompat.WriteEncryptedFile(reader.ReadToEnd(), fileTemp.FullName);

                    // The hash is taken over the encrypted scratch file rather than the plain
                    // source, which matches what FixPluginFiles later writes.
                    var md5 = await fileTemp.CalcularStringMD5Async();

                    reader.Close();
                    File.Delete(fileTemp.FullName);

                    component.MD5 = md5;
                }
            }
        }

        private PluginData GetPluginData()
        {
            var pluginsFolder = Path.Combine(_componentFilesList.SourceFolder, "Program\\Plugins");
            // Returns an empty version and a null annotation when the folder or plugin.data is
            // missing, and a null annotation when no BuilderReleaseAnnotation element exists.
            if (!Directory.Exists(pluginsFolder))
                return new PluginData("", null);

            var pluginFolder = new DirectoryInfo(pluginsFolder);

            var pluginData = pluginFolder.GetFiles("*.*", SearchOption.AllDirectories).FirstOrDefault(f => f.Name.Equals("plugin.data"));
            if (pluginData == null)
                return new PluginData("", null);

            var plugin = XElement.Load(pluginData.FullName);
            var version = plugin.Attributes("Version").FirstOrDefault()?.Value;
            var builderAnnotations = plugin.Elements("BuilderReleaseAnnotation");

            if (builderAnnotations == null || !builderAnnotations.Any())
                return new PluginData(version, null);

            // Picks the first annotation for one fixed ComponentId. If none matches, the
            // annotation is an empty string, and a match without MinVersion throws.
            var builderAnnotation = builderAnnotations.FirstOrDefault(r => r.Attribute("ComponentId")?.Value == "55");
            string minVersionAnnotation = builderAnnotation != null ? builderAnnotation.Attribute("MinVersion").Value : string.Empty;

            return new PluginData(version, minVersionAnnotation);
        }

        #endregion
    }
}
