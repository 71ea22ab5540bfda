using Zentato.Publisher.Application.Abstractions.Services;
using Zentato.Publisher.Application.Extensions;
using Zentato.Publisher.Application.Infraestructure.App;
using Zentato.Publisher.Model.Commom.Entities;
using Zentato.Publisher.Model.Components.Entities;
using Zentato.Publisher.Model.Publications.Entities;
using Zentato.Publisher.Data.Abstractions.Repositories;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace Zentato.Publisher.Application.Services
{
    internal class SystemPublicationService : BasePublicationService, ISystemPublicationService
    {
        private readonly PublisherConfig _publisherConfig;
        private readonly IStorageService _storageService;
        private readonly IIOService _ioService;

        public SystemPublicationService(CancellationTokenSource cancellationTokenSource,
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
            (_storageService, _publisherConfig, _ioService) = (storageService, publisherConfig, iOService);
        }

        /// <summary>
        /// The control list has to get its request id before it is saved, because Copy later loads
        /// a list named after that id.
        /// </summary>
        public override async Task PreCopyAsync(string sourceFolder)
        {
            LoadPublisherLog(Path.Combine(ApplicationInfo.BASETEMPFOLDER, _componentFilesList.Name, "publication.log"));
            await LoadConfigConstrainsAsync();
            await CreateControlListAsync(sourceFolder);
            await _storageService.InsertRequestIdAsync(_componentFilesList);

            _ioService.SaveControlList(ApplicationInfo.BASETEMPFOLDER, "ControlList.xml", _componentFilesList);

            await RequestFilesToUploadAsync();
        }

        public override void Copy(string sourceFolder)
        {
            // This path is built from the configured component name, while PreCopyAsync saves
            // under the list name, so both names must match.
            var fileName = Path.Combine(ApplicationInfo.BASETEMPFOLDER, _publisherConfig.Component.Name, _componentFilesList.RequestId.ToString());
            var componentFilesList = _ioService.Load<ComponentFilesList>(fileName);

            RunTempCopy(componentFilesList, sourceFolder);
        }

        public override async Task<Publication> BuildPublicationAsync(ComponentFilesList componentFilesList)
        {
            var componentId = componentFilesList.ComponentId;
            string totalLength = GetTotalLength(componentFilesList);
            string version = await GetVersionAsync();

            // System components send the configured ComponentVersion.
            return await Task.FromResult(new Publication(false, componentId, string.Empty, totalLength, "files", "http://files.cdn.example", version, string.Empty));
        }

        public override Task<string> GetVersionAsync()
        {
            return Task.FromResult(_publisherConfig.ComponentVersion);
        }
    }
}
