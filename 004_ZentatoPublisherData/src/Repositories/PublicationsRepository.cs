/*
 * Wraps calls to a remote update service for publications, their counts, system plugins,
 * configuration content, publication servers, logs, compatible components and libraries. Most
 * methods follow one path: check the arguments locally and, on a bad value, return an
 * error-carrying response without touching the network; otherwise build a resource object for the
 * request, send it through the injected client, turn a non-success status into one fixed error and
 * deserialize the body on success. GetSystemPluginsAsync and GetConfigContentAsync skip the local
 * checks and handle the status differently. The repository keeps no mutable state beyond its two
 * injected dependencies, so its methods can be called in any order.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Zentato.Network.Abstractions.Http.Interfaces;
using Zentato.Publisher.Data.Abstractions.Clients;
using Zentato.Publisher.Data.Abstractions.Repositories;
using Zentato.Publisher.Data.Abstractions.Serializers;
using Zentato.Publisher.Data.Resources;
using Zentato.Publisher.Data.Extensions;
using Zentato.Publisher.Model.Exceptions;
using Zentato.Publisher.Model.Products.DTOs;
using Zentato.Publisher.Model.Products.Entities;
using Zentato.Publisher.Model.Publications.DTOs.Requests;
using Zentato.Publisher.Model.Publications.DTOs.Responses;
using Zentato.Publisher.Model.PublicationServers.DTOs.Requests;
using Zentato.Publisher.Model.PublicationServers.DTOs.Responses;
using Zentato.Publisher.Model.Logs.DTOs.Requests;
using Zentato.Publisher.Model.PublicationLogs.DTOs.Responses;
using System.Net;
using Zentato.Publisher.Model.CompatibleComponents.DTOs.Requests;
using Zentato.Publisher.Model.CompatibleComponents.DTOs.Responses;
using Zentato.Publisher.Model.PublicationLibraries.DTOs.Responses;

namespace Zentato.Publisher.Data.Repositories
{
    /// <summary>
    /// Callers never see an exception for a rejected argument or a failed status; both come back as
    /// a response object built with an error value, so callers must check that response rather than
    /// catch.
    /// </summary>
    internal sealed class PublicationsRepository : IPublicationsRepository
    {
        /// <summary>
        /// Every method in the class sends its request through this client.
        /// </summary>
        private readonly IUpdateFunctionNetworkClient _updateFunctionNetworkClient;
        /// <summary>
        /// Reads the response bodies and is passed into the resources that carry a request body;
        /// GetConfigContentAsync is the only method that never uses it.
        /// </summary>
        private readonly IJsonSerializer _jsonSerializer;

        public PublicationsRepository(
            IUpdateFunctionNetworkClient updateFunctionNetworkClient,
            IJsonSerializer jsonSerializer
        )
        {
            _updateFunctionNetworkClient = updateFunctionNetworkClient;
            _jsonSerializer = jsonSerializer;
        }

        /// <summary>
        /// Only the publication id is checked; the serial number and component id go to the
        /// resource unchecked.
        /// </summary>
        public async Task<PublicationGetResponse> GetPublicationAsync(int publicationId, string serialNumber, int componentId)
        {
            if (publicationId <= 0)
            {
                return new PublicationGetResponse(PublicationErrors.InvalidPublicationId);
            }

            var resource = new GetPublicationResource(publicationId, serialNumber, componentId);

            var remoteResponse = await _updateFunctionNetworkClient.SendRequestAsync(resource);

            // Any non-success status maps to the same connection error, and the remote body is not
            // read, so any detail the server sent is lost.
            if (!remoteResponse.IsSuccessStatusCode)
            {
                return new PublicationGetResponse(PublicationErrors.PublicationDatabaseConnectionError);
            }

            // The body is read fully as a string before it is deserialized.
            return _jsonSerializer.Deserialize<PublicationGetResponse>(await remoteResponse.Content.ReadAsStringAsync());
        }

        /// <summary>
        /// A year of 0 (the default) passes the check and is sent as is, so only negative years are
        /// rejected before the call.
        /// </summary>
        public async Task<PublicationCountGetResponse> GetPublicationsCountByYearAsync(string serialNumber, int componentId, int year = 0)
        {
            // The component id is checked before the year, so componentId 0 with year -1 reports
            // InvalidComponentId.
            if (componentId <= 0)
            {
                return new PublicationCountGetResponse(PublicationErrors.InvalidComponentId);
            }

            if (year < 0)
            {
                return new PublicationCountGetResponse(PublicationErrors.InvalidYear);
            }

            var resource = new GetPublicationsResource(componentId, year);

            var remoteResponse = await _updateFunctionNetworkClient.SendRequestAsync(resource);

            if (!remoteResponse.IsSuccessStatusCode)
            {
                // This count call shares its connection error with
                // GetNotDeletedPublicationsByComponentsCountAsync, so that error alone does not
                // say which call failed.
                return new PublicationCountGetResponse(PublicationErrors.PublicationCountDatabaseConnectionError);
            }

            return _jsonSerializer.Deserialize<PublicationCountGetResponse>(await remoteResponse.Content.ReadAsStringAsync());
        }

        /// <summary>
        /// Same path as the year-based count but without a year, and the serial number is passed on
        /// to the resource.
        /// </summary>
        public async Task<PublicationCountGetResponse> GetNotDeletedPublicationsByComponentsCountAsync(string serialNumber, int componentId)
        {
            if (componentId <= 0)
            {
                return new PublicationCountGetResponse(PublicationErrors.InvalidComponentId);
            }

            var resource = new GetNotDeletedPublicationsByComponentCountResource(serialNumber, componentId);

            var remoteResponse = await _updateFunctionNetworkClient.SendRequestAsync(resource);

            if (!remoteResponse.IsSuccessStatusCode)
            {
                return new PublicationCountGetResponse(PublicationErrors.PublicationCountDatabaseConnectionError);
            }

            return _jsonSerializer.Deserialize<PublicationCountGetResponse>(await remoteResponse.Content.ReadAsStringAsync());
        }

        /// <summary>
        /// Returns a collection-style response; a failed status gives the same connection error
        /// that GetPublicationAsync uses.
        /// </summary>
        public async Task<PublicationsGetResponse> GetActivePublicationsAsync(string serialNumber, int componentId)
        {
            if (componentId <= 0)
            {
                return new PublicationsGetResponse(PublicationErrors.InvalidComponentId);
            }

            var resource = new GetActivePublicationsResource(serialNumber, componentId);

            var remoteResponse = await _updateFunctionNetworkClient.SendRequestAsync(resource);

            if (!remoteResponse.IsSuccessStatusCode)
            {
                return new PublicationsGetResponse(PublicationErrors.PublicationDatabaseConnectionError);
            }

            return _jsonSerializer.Deserialize<PublicationsGetResponse>(await remoteResponse.Content.ReadAsStringAsync());
        }

        /// <summary>
        /// Like GetPublicationAsync, only the publication id is checked here before the request is
        /// sent.
        /// </summary>
        public async Task<PublicationActiveForAllResponse> IsPublicationActiveForAllAsync(int publicationId, string serialNumber, int componentId)
        {
            if (publicationId <= 0)
            {
                return new PublicationActiveForAllResponse(PublicationErrors.InvalidPublicationId);
            }

            var resource = new GetIsPublicationActiveForAllResource(publicationId, serialNumber, componentId);

            var remoteResponse = await _updateFunctionNetworkClient.SendRequestAsync(resource);

            if (!remoteResponse.IsSuccessStatusCode)
            {
                return new PublicationActiveForAllResponse(PublicationErrors.PublicationDatabaseConnectionError);
            }

            return _jsonSerializer.Deserialize<PublicationActiveForAllResponse>(await remoteResponse.Content.ReadAsStringAsync());
        }
        /// <summary>
        /// Unlike the other reads, this method does no local checks and returns a list of entities,
        /// not a response DTO.
        /// </summary>
        public async Task<List<ProductUseRight>> GetSystemPluginsAsync(string serialNumber, int componentId, int productId)
        {

            var resource = new GetSystemPluginsResource(serialNumber, componentId, productId);

            var remoteResponse = await _updateFunctionNetworkClient.SendRequestAsync(resource);

            // Only a 404 becomes null, so callers must handle null as the "nothing found" result;
            // every other status, including other failures, goes on to deserialization below.
            if (remoteResponse.StatusCode is HttpStatusCode.NotFound)
            {
                return null;
            }

            // The body is read as a list of ProductUseRightGetResponse DTOs, which MapToEntities
            // then turns into ProductUseRight entities.
            return _jsonSerializer.Deserialize<IEnumerable<ProductUseRightGetResponse>>(await remoteResponse.Content.ReadAsStringAsync()).MapToEntities();
        }

        /// <summary>
        /// Returns the raw body text with no status check and no deserialization, so a failed call
        /// returns whatever text the server sent.
        /// </summary>
        public async Task<string> GetConfigContentAsync(string serialNumber, int componentId)
        {
            var resource = new GetConfigContentResource(serialNumber, componentId);

            var remoteResponse = await _updateFunctionNetworkClient.SendRequestAsync(resource);

            return await remoteResponse.Content.ReadAsStringAsync();
        }

        /// <summary>
        /// The write responses take an array of errors, so each early exit wraps its single error
        /// in a one-element array.
        /// </summary>
        public async Task<PublicationPutResponse> PutPublicationAsync(string serialNumber, int componentId, int publicationId, PublicationPutRequest request)
        {
            // The checks run in a fixed order and stop at the first failure: componentId 0 with
            // publicationId 0 reports only InvalidComponentId.
            if (componentId <= 0)
            {
                return new PublicationPutResponse(new[] { PublicationErrors.InvalidComponentId });
            }

            if (publicationId <= 0)
            {
                return new PublicationPutResponse(new[] { PublicationErrors.InvalidPublicationId });
            }

            if (request == null)
            {
                return new PublicationPutResponse(new[] { PublicationErrors.InvalidBody });
            }

            // The resource is given the request together with the shared serializer.
            var resource = new PutPublicationResource(serialNumber, componentId, publicationId, request, _jsonSerializer);

            var remoteResponse = await _updateFunctionNetworkClient.SendRequestAsync(resource);

            if (!remoteResponse.IsSuccessStatusCode)
            {
                return new PublicationPutResponse(new[] { PublicationErrors.PublicationPutError });
            }

            return _jsonSerializer.Deserialize<PublicationPutResponse>(await remoteResponse.Content.ReadAsStringAsync());
        }

        /// <summary>
        /// The serial number is optional here and may reach the resource as null; only the
        /// component id and body are checked.
        /// </summary>
        public async Task<PublicationPostResponse> PostPublicationAsync(int componentId, PublicationPostRequest request, string serialNumber = null)
        {
            if (componentId <= 0)
            {
                return new PublicationPostResponse(new[] { PublicationErrors.InvalidComponentId });
            }

            if (request == null)
            {
                return new PublicationPostResponse(new[] { PublicationErrors.InvalidBody });
            }

            var resource = new PostPublicationResource(serialNumber, componentId, request, _jsonSerializer);

            var remoteResponse = await _updateFunctionNetworkClient.SendRequestAsync(resource);

            if (!remoteResponse.IsSuccessStatusCode)
            {
                return new PublicationPostResponse(new[] { PublicationErrors.PublicationPostError });
            }

            return _jsonSerializer.Deserialize<PublicationPostResponse>(await remoteResponse.Content.ReadAsStringAsync());
        }

        /// <summary>
        /// Server errors come from PublicationServersErrors, not PublicationErrors, and this
        /// response takes a single error, not an array.
        /// </summary>
        public async Task<PublicationsServersPostResponse> PostPublicationServerAsync(string serialNumber, int componentId, PublicationServersPostRequest request)
        {
            if (componentId <= 0)
            {
                return new PublicationsServersPostResponse(PublicationServersErrors.InvalidComponentId);
            }

            if (request == null)
            {
                return new PublicationsServersPostResponse(PublicationServersErrors.InvalidRequest);
            }

            var resource = new PostPublicationServerResource(serialNumber,
                                                             componentId,
                                                             request,
                                                             _jsonSerializer);

            var remoteResponse = await _updateFunctionNetworkClient.SendRequestAsync(resource);

            if (!remoteResponse.IsSuccessStatusCode)
            {
                return new PublicationsServersPostResponse(PublicationServersErrors.PublicationServersSaveError);
            }

            return _jsonSerializer.Deserialize<PublicationsServersPostResponse>(await remoteResponse.Content.ReadAsStringAsync());
        }

        /// <summary>
        /// Only a null request is rejected locally; the serial number and component id are sent
        /// unchecked.
        /// </summary>
        public async Task<PublicationLogsPostResponse> PostPublicationLogsAsync(PublicationLogsPostRequest request, string serialNumber, int componentId)
        {
            if (request == null)
            {
                return new PublicationLogsPostResponse(PublicationLogsErrors.InvalidRequest);
            }

            var resource = new PostPublicationLogsResource(request, serialNumber, componentId, _jsonSerializer);

            var remoteResponse = await _updateFunctionNetworkClient.SendRequestAsync(resource);

            if (!remoteResponse.IsSuccessStatusCode)
            {
                // Any non-success status, whatever its code, becomes PublicationLogsSaveFailed.
                return new PublicationLogsPostResponse(PublicationLogsErrors.PublicationLogsSaveFailed);
            }

            return _jsonSerializer.Deserialize<PublicationLogsPostResponse>(await remoteResponse.Content.ReadAsStringAsync());
        }

        /// <summary>
        /// This is the only method here that rejects a null or empty serial number before sending.
        /// </summary>
        public async Task<PublicationDeleteResponse> DeleteInvalidPublicationAsync(string serialNumber, int componentId, int publicationId)
        {
            // The checks run in a fixed order, serial number first: an empty serial with
            // componentId 0 reports InvalidSerialNumber.
            if (string.IsNullOrEmpty(serialNumber))
            {
                return new PublicationDeleteResponse(PublicationErrors.InvalidSerialNumber);
            }

            if (componentId <= 0)
            {
                return new PublicationDeleteResponse(PublicationErrors.InvalidComponentId);
            }

            if (publicationId <= 0)
            {
                return new PublicationDeleteResponse(PublicationErrors.InvalidPublicationId);
            }

            var resource = new DeleteInvalidPublicationResource(serialNumber, componentId, publicationId);

            var remoteResponse = await _updateFunctionNetworkClient.SendRequestAsync(resource);

            if (!remoteResponse.IsSuccessStatusCode)
            {
                return new PublicationDeleteResponse(PublicationErrors.PublicationDeleteError);
            }

            return _jsonSerializer.Deserialize<PublicationDeleteResponse>(await remoteResponse.Content.ReadAsStringAsync());
        }

        /// <summary>
        /// Errors come from ComponentsErrors: a bad component id reports IncorrectFormat and a null
        /// body reports InvalidParameters.
        /// </summary>
        public async Task<CompatibleComponentsPostResponse> PostCompatibleComponentsAsync(string serialNumber, int componentId, CompatibleComponentsPostRequest request)
        {
            if (componentId <= 0)
            {
                return new CompatibleComponentsPostResponse(ComponentsErrors.IncorrectFormat);
            }

            if (request == null)
            {
                return new CompatibleComponentsPostResponse(ComponentsErrors.InvalidParameters);
            }

            var resource = new PostCompatibleComponentsResource(request, serialNumber, componentId, _jsonSerializer);

            var remoteResponse = await _updateFunctionNetworkClient.SendRequestAsync(resource);

            if (!remoteResponse.IsSuccessStatusCode)
            {
                // Every non-success status, including client-side ones like 400, is reported as
                // InternalServerError.
                return new CompatibleComponentsPostResponse(ComponentsErrors.InternalServerError);
            }

            return _jsonSerializer.Deserialize<CompatibleComponentsPostResponse>(await remoteResponse.Content.ReadAsStringAsync());
        }

        /// <summary>
        /// Only a null request is checked; the component id is not validated before the call.
        /// </summary>
        public async Task<PublicationLibraryPostRsponse> PostPublicationsLibrariesAsync(PublicationLibraryPostRequest request, string serialNumber, int componentId)
        {
            if (request == null)
            {
                return new PublicationLibraryPostRsponse(PublicationLibraryErrors.InvalidRequest);
            }

            var resource = new PostPublicationsLibrariesResource(request, serialNumber, componentId, _jsonSerializer);

            var remoteResponse = await _updateFunctionNetworkClient.SendRequestAsync(resource);

            if (!remoteResponse.IsSuccessStatusCode)
            {
                // A failed status maps to PublicationLibrarySaveError, and the server's body is
                // not read.
                return new PublicationLibraryPostRsponse(PublicationLibraryErrors.PublicationLibrarySaveError);
            }

            // On success the body is deserialized into the same response type that the error path
            // builds directly.
            return _jsonSerializer.Deserialize<PublicationLibraryPostRsponse>(await remoteResponse.Content.ReadAsStringAsync());
        }
    }
}
