/*
 * Gives the general publication flow a separate type behind ISystemPublicationService, with
 * nothing overridden.
 */
using Zentato.Publisher.Application.Abstractions.Services;
using Zentato.Publisher.Model.Commom.Entities;
using Zentato.Publisher.Data.Abstractions.Repositories;
using System.Threading;

namespace Zentato.Publisher.Application.Services
{
    /// <summary>
    /// Published as a General component is.
    /// </summary>
    internal class SystemPublicationService : GeneralPublicationService, ISystemPublicationService
    {
        /// <summary>
        /// Forwards all seven dependencies to GeneralPublicationService in the same order and adds
        /// no state of its own.
        /// </summary>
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
        }
    }
}
