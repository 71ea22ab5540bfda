/*
 * Declares the asynchronous data operations a publication run needs against the service's
 * publication records, plus its servers, logs, system plugins, config content and compatible
 * components. Every member takes a serial number and a component id, and callers await a typed
 * response, a list or a string.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Zentato.Publisher.Model.Products.Entities;
using Zentato.Publisher.Model.Publications.DTOs.Requests;
using Zentato.Publisher.Model.Publications.DTOs.Responses;
using Zentato.Publisher.Model.PublicationServers.DTOs.Requests;
using Zentato.Publisher.Model.PublicationServers.DTOs.Responses;
using Zentato.Publisher.Model.Logs.DTOs.Requests;
using Zentato.Publisher.Model.PublicationLogs.DTOs.Responses;
using Zentato.Publisher.Model.CompatibleComponents.DTOs.Requests;
using Zentato.Publisher.Model.CompatibleComponents.DTOs.Responses;

namespace Zentato.Publisher.Data.Abstractions.Repositories
{
    public interface IPublicationsRepository
    {
        /// <summary>
        /// publicationId comes first here but after componentId in PutPublicationAsync and
        /// DeleteInvalidPublicationAsync. Because all of these ids are int, a swapped argument
        /// still compiles.
        /// </summary>
        Task<PublicationGetResponse> GetPublicationAsync(int publicationId, string serialNumber, int componentId);
        Task<PublicationCountGetResponse> GetNotDeletedPublicationsByComponentsCountAsync(string serialNumber, int componentId);
        Task<PublicationsGetResponse> GetActivePublicationsAsync(string serialNumber, int componentId);
        Task<PublicationActiveForAllResponse> IsPublicationActiveForAllAsync(int publicationId, string serialNumber, int componentId);
        /// <summary>
        /// productId narrows the lookup beyond the serial number and component pair. The answer is
        /// a plain list of entities rather than a response record.
        /// </summary>
        Task<List<ProductUseRight>> GetSystemPluginsAsync(string serialNumber, int componentId, int productId);
        Task<string> GetConfigContentAsync(string serialNumber, int componentId);
        Task<PublicationPutResponse> PutPublicationAsync(string serialNumber, int componentId, int publicationId, PublicationPutRequest request);
        /// <summary>
        /// Unlike every other member, serialNumber comes last here and is optional, so it is null
        /// when the caller omits it.
        /// </summary>
        Task<PublicationPostResponse> PostPublicationAsync(int componentId, PublicationPostRequest request, string serialNumber = null);
        Task<PublicationsServersPostResponse> PostPublicationServerAsync(string serialNumber, int componentId, PublicationServersPostRequest request);
        /// <summary>
        /// The request comes first here and the serial number and component id follow, the reverse
        /// of the other Post methods.
        /// </summary>
        Task<PublicationLogsPostResponse> PostPublicationLogsAsync(PublicationLogsPostRequest request, string serialNumber, int componentId);
        Task<PublicationDeleteResponse> DeleteInvalidPublicationAsync(string serialNumber, int componentId, int publicationId);
        Task<CompatibleComponentsPostResponse> PostCompatibleComponentsAsync(string serialNumber, int componentId, CompatibleComponentsPostRequest request);
    }
}
