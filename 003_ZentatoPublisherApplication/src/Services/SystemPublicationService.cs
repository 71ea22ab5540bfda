using Zentato.Publisher.Application.Abstractions.Services;
using Zentato.Publisher.Model.Commom.Entities;
using Zentato.Publisher.Data.Abstractions.Repositories;
using System.Threading;
using System.Threading.Tasks;

namespace Zentato.Publisher.Application.Services
{
    /// <summary>
    /// Published as a General component is; its version is the configured ComponentVersion.
    /// </summary>
    internal class SystemPublicationService : GeneralPublicationService, ISystemPublicationService
    {
        private readonly PublisherConfig _publisherConfig;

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
            _publisherConfig = publisherConfig;
        }

        public override Task<string> GetVersionAsync()
        {
            return Task.FromResult(_publisherConfig.ComponentVersion);
        }
    }
}
