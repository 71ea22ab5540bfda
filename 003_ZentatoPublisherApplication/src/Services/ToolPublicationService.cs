/*
 * Runs the tool variant of a publication on top of BasePublicationService. PreCopyAsync loads the
 * configured constraints and any earlier publication log, then builds a control list from each
 * subfolder of the source. It then stores a request id, saves ControlList.xml to the temp folder
 * and asks which files to upload. Copy reloads the list from a temp folder keyed by the list name
 * and request id, and copies each subfolder into place. CreatePublicationAsync adds a
 * compatibility record once the base publication exists. The inherited _componentFilesList carries
 * the name, request id and publication id between these steps, so PreCopyAsync has to run before
 * Copy and CreatePublicationAsync.
 */
using System.IO;
using System.Threading.Tasks;
using Zentato.Publisher.Application.Abstractions.Services;
using Zentato.Publisher.Data.Abstractions.Repositories;
using Zentato.Publisher.Model.Commom.Entities;
using Zentato.Publisher.Model.Components.Entities;
using Zentato.Publisher.Model.Publications.Entities;

namespace Zentato.Publisher.Application.Services
{
    public class ToolPublicationService : BasePublicationService, IToolPublicationService
    {
        private readonly PublisherConfig _publisherConfig;
        private readonly IStorageService _storageService;
        private readonly IIOService _ioService;

        public ToolPublicationService(System.Threading.CancellationTokenSource cancellationTokenSource,
                                      PublisherConfig publisherConfig,
                                      IPublicationsRepository publicationsRepository,
                                      IPublicationHistoryService publicationHistoryService,
                                      IIOService iOService,
                                      IStorageService storageService,
                                      IBackupService backupService)
            : base(cancellationTokenSource, publisherConfig, publicationsRepository, publicationHistoryService, iOService, storageService, backupService)
        {
            this._storageService = storageService;
            this._publisherConfig = publisherConfig;
            this._ioService = iOService;
        }

        public override async Task PreCopyAsync(string sourceFolder)
        {
            // Constraints are loaded before the control lists are built, so that those lists can
            // use them.
            await this.LoadConfigConstrainsAsync();

            var di = new DirectoryInfo(sourceFolder);
            var directorys = di.GetDirectories();

            // The log path is BASETEMPFOLDER/<list name>/publication.log, so
            // _componentFilesList.Name must already be set here, because Path.Combine throws on
            // null.
            this.LoadPublisherLog(Path.Combine(Infraestructure.App.ApplicationInfo.BASETEMPFOLDER, this._componentFilesList.Name, "publication.log"));

            // Only the top-level subfolders of sourceFolder are walked here; files that sit
            // directly in sourceFolder are not passed to CreateControlListAsync.
            foreach (var dir in directorys)
            {
                await this.CreateControlListAsync(dir.FullName);
            }

            // The steps run in a fixed order: store the request id, write ControlList.xml, then
            // request the upload list.
            await this._storageService.InsertRequestIdAsync(this._componentFilesList);

            this._ioService.SaveControlList(Infraestructure.App.ApplicationInfo.BASETEMPFOLDER, "ControlList.xml", this._componentFilesList);

            await this.RequestFilesToUploadAsync();
        }

        public override void Copy(string sourceFolder)
        {
            // For example, a list named Tool with request id g is read back from
            // BASETEMPFOLDER/Tool/g, the folder tied to the request stored during PreCopyAsync.
            var componentGuidDirectory = Path.Combine(Infraestructure.App.ApplicationInfo.BASETEMPFOLDER, this._componentFilesList.Name, this._componentFilesList.RequestId.ToString());
            var componentFilesList = this._ioService.Load<ComponentFilesList>(componentGuidDirectory);

            var di = new DirectoryInfo(sourceFolder);
            var directorys = di.GetDirectories();

            foreach (var dir in directorys)
            {
                // Every subfolder is copied against the same reloaded list, not against the
                // in-memory _componentFilesList.
                this.RunTempCopy(componentFilesList, dir.FullName);
            }
        }

        public override async Task CreatePublicationAsync()
        {
            await base.CreatePublicationAsync();

            // PublicationId is read only after base.CreatePublicationAsync has finished. The
            // compatibility is tied to the ZentatoVersion taken from the config.
            var publicationsComponentsCompatibilities = new PublicationsComponentsCompatibilities(1, this._publisherConfig.ZentatoVersion, this._componentFilesList.PublicationId);

            // If PublicationIni is absent, the serial number is passed as null.
            await this.PostCompatibleComponentsAsync(this._publisherConfig?.PublicationIni?.SerialNumber, this._componentFilesList.ComponentId, publicationsComponentsCompatibilities);
        }

        public override async Task<Publication> BuildPublicationAsync(ComponentFilesList componentFilesList)
        {
            var componentId = componentFilesList.ComponentId;
            // The publication size is the total length that GetTotalLength computes over the files
            // in the list.
            var sizeInBytes = this.GetTotalLength(componentFilesList);
            var version = await this.GetVersionAsync();

            // The container name and base URL are fixed, and the version comes from
            // GetVersionAsync, so every tool publication points at the same location.
            return await Task.FromResult(new Publication(false, componentId, string.Empty, sizeInBytes, "files", "http://cdn-files.example", version, string.Empty));
        }

        public override Task<string> GetVersionAsync()
        {
            // The version is the configured ComponentVersion. It is not read from the published
            // files.
            return Task.FromResult(this._publisherConfig.ComponentVersion);
        }
    }
}
