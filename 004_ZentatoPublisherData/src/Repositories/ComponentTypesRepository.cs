/*
 * Fetches one component type from the update-function service and turns the outcome into a
 * ComponentTypeGetResponse. Bad input and non-success HTTP statuses come back as an error response
 * rather than an exception, and only a successful body is deserialized.
 */
using Zentato.Publisher.Data.Abstractions.Clients;
using Zentato.Publisher.Data.Abstractions.Repositories;
using Zentato.Publisher.Data.Abstractions.Serializers;
using Zentato.Publisher.Data.Resources;
using Zentato.Publisher.Model.Components.DTOs.Responses;
using Zentato.Publisher.Model.Exceptions;
using System.Threading.Tasks;

namespace Zentato.Publisher.Data.Repositories
{
    public class ComponentTypesRepository : IComponentTypesRepository
    {
        private readonly IUpdateFunctionNetworkClient _updateFunctionNetworkClient;
        private readonly IJsonSerializer _jsonSerializer;

        public ComponentTypesRepository(IUpdateFunctionNetworkClient updateFunctionNetworkClient, IJsonSerializer jsonSerializer)
        {
            _updateFunctionNetworkClient = updateFunctionNetworkClient;
            _jsonSerializer = jsonSerializer;
        }       

        public async Task<ComponentTypeGetResponse> GetComponentTypeAsync(int componentId, string serialNumber = null)
        {
            // Zero or negative ids are rejected before any request is sent; the three trailing
            // fields of the error response are left at their defaults.
            if (componentId <= 0)
                return new ComponentTypeGetResponse(ComponentTypeErrors.InvalidParameters, default, default, default);

            var resource = new GetComponentTypeResource(componentId, serialNumber);

            var result = await _updateFunctionNetworkClient.SendRequestAsync(resource);

            // Any non-success status, including 404, maps to the same GetComponentTypeFailed code.
            if (!result.IsSuccessStatusCode)
                return new ComponentTypeGetResponse(ComponentTypeErrors.GetComponentTypeFailed, default, default, default);

            return _jsonSerializer.Deserialize<ComponentTypeGetResponse>(result.Content.ReadAsStringAsync().Result);
        }
    }
}
