/*
 * Runs component lookups against the update-function service. Each method builds a request
 * resource, sends it through the update-function network client, and deserializes the JSON body
 * into a response DTO. The listing call throws RemoteRequestException on a non-success status. The
 * single-item and compatibility lookups check their ids first and report bad input or a failed
 * request as an error response instead of throwing. Serial numbers are handed to the resources
 * without any check.
 */
using Zentato.Publisher.Data.Abstractions.Clients;
using Zentato.Publisher.Data.Abstractions.Repositories;
using Zentato.Publisher.Data.Abstractions.Serializers;
using Zentato.Publisher.Data.Exceptions;
using Zentato.Publisher.Data.Resources;
using Zentato.Publisher.Model.Components.DTOs.Responses;
using Zentato.Publisher.Model.CompatibleComponents.DTOs.Requests;
using Zentato.Publisher.Model.CompatibleComponents.DTOs.Responses;
using Zentato.Publisher.Model.Exceptions;
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace Zentato.Publisher.Data.Repositories
{
    internal sealed class ComponentsRepository : IComponentsRepository
    {
        private readonly IZentatoNetworkClient _zentatoNetworkClient;
        private readonly IUpdateFunctionNetworkClient _updateFunctionNetworkClient;
        private readonly IJsonSerializer _jsonSerializer;

        public ComponentsRepository(IZentatoNetworkClient zentatoNetworkClient, IUpdateFunctionNetworkClient updateFunctionNetworkClient, IJsonSerializer serializer)
        {
            _zentatoNetworkClient = zentatoNetworkClient;
            _updateFunctionNetworkClient = updateFunctionNetworkClient;
            _jsonSerializer = serializer;
        }

        /// <summary>
        /// With no parameters there is nothing to validate, so the only failure path is the HTTP
        /// status, which is thrown with its status code attached.
        /// </summary>
        public async Task<ComponentsGetResponse> GetComponentsAsync()
        {
            var resource = new GetComponentsResource();

            var result = await _updateFunctionNetworkClient.SendRequestAsync(resource);

            if (!result.IsSuccessStatusCode)
                throw new RemoteRequestException(result.StatusCode);

            return _jsonSerializer.Deserialize<ComponentsGetResponse>(await result.Content.ReadAsStringAsync());
        }

        /// <summary>
        /// For example, productId 0 returns InvalidParameters without touching the network;
        /// serialNumber is not checked and may be null.
        /// </summary>
        public async Task<ComponentGetResponse> GetComponentByProductIdAsync(string serialNumber, int productId)
        {
            if (productId <= 0)
                return new ComponentGetResponse(ComponentsErrors.InvalidParameters);

            var resource = new GetProductRelatedComponentResource(serialNumber, productId);

            var result = await _updateFunctionNetworkClient.SendRequestAsync(resource);

            // Product and component lookups share the GetComponentsFailed code, so a caller cannot
            // tell from the code alone which lookup failed.
            if (!result.IsSuccessStatusCode)
                return new ComponentGetResponse(ComponentsErrors.GetComponentsFailed);

            return _jsonSerializer.Deserialize<ComponentGetResponse>(await result.Content.ReadAsStringAsync());
        }

        /// <summary>
        /// Same pattern as the product lookup, keyed by component id instead.
        /// </summary>
        public async Task<ComponentGetResponse> GetComponentByComponentIdAsync(string serialNumber, int componentId)
        {
            if (componentId <= 0)
                return new ComponentGetResponse(ComponentsErrors.InvalidParameters);

            var resource = new GetComponentResource(serialNumber, componentId);

            var result = await _updateFunctionNetworkClient.SendRequestAsync(resource);

            if (!result.IsSuccessStatusCode)
                return new ComponentGetResponse(ComponentsErrors.GetComponentsFailed);

            return _jsonSerializer.Deserialize<ComponentGetResponse>(await result.Content.ReadAsStringAsync());
        }

        /// <summary>
        /// Checks run in order and the first failure wins. A request whose PublicationId and
        /// CompatibleComponentId are both 0 gets PublicationIdMustBeGreaterThanZero. The
        /// componentId argument is not range-checked here.
        /// </summary>
        public async Task<CompatibleComponentsGetResponse> GetCompatibleComponentsAsync(CompatibleComponentsGetRequest request, string serialNumber, int componentId)
        {
            if (request == null)
                return new CompatibleComponentsGetResponse(ComponentsErrors.InvalidParameters);

            if (request.PublicationId <= 0)
                return new CompatibleComponentsGetResponse(ComponentsErrors.PublicationIdMustBeGreaterThanZero);

            if (request.CompatibleComponentId <= 0)
                return new CompatibleComponentsGetResponse(ComponentsErrors.CompatibleComponentIdMustBeGreaterThanZero);

            // Both request ids, the serial number and the component id all travel in the one
            // resource, so the remote call is scoped to this component.
            var resource = new GetCompatibleComponentsResource(request.PublicationId, request.CompatibleComponentId, serialNumber, componentId);

            var result = await _updateFunctionNetworkClient.SendRequestAsync(resource);

            // Reaching here means every local check passed, so this code reflects only the remote
            // call's status.
            if (!result.IsSuccessStatusCode)
                return new CompatibleComponentsGetResponse(ComponentsErrors.GetCompatibleComponentsFailed);

            return _jsonSerializer.Deserialize<CompatibleComponentsGetResponse>(await result.Content.ReadAsStringAsync());
        }
    }
}
