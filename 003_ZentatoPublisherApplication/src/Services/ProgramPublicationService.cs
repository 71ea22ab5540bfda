/*
 * Runs the general publication flow unchanged except for GetVersionAsync. That method computes the
 * published version from the configured component type and component version through the
 * GetProgramVersion extension.
 */
using Zentato.Publisher.Application.Abstractions.Services;
using Zentato.Publisher.Application.Extensions;
using Zentato.Publisher.Model.Commom.Entities;
using Zentato.Publisher.Data.Abstractions.Repositories;
using System.Threading;
using System.Threading.Tasks;

namespace Zentato.Publisher.Application.Services
{
    /// <summary>
    /// Published as a General component is; its version comes from GetProgramVersion.
    /// </summary>
    internal class ProgramPublicationService : GeneralPublicationService, IProgramPublicationService
    {
        /// <summary>
        /// Kept in this class because the version override reads it after construction. The same
        /// instance is also passed to the base.
        /// </summary>
        private readonly PublisherConfig _publisherConfig;

        public ProgramPublicationService(CancellationTokenSource cancellationTokenSource,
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
            // Computed synchronously and wrapped in a completed task. If the config's Component or
            // ComponentType is null, this line throws NullReferenceException.
            return Task.FromResult(_publisherConfig.Component.ComponentType.EComponentType.GetProgramVersion(_publisherConfig.ComponentVersion));
        }
    }
}
