/*
 * Looks up a component type by component id and optional serial number through the repository. It
 * returns a new ComponentType built from the result, or null when nothing was found or the result
 * reports errors.
 */
using Zentato.Publisher.Application.Abstractions.Services;
using Zentato.Publisher.Data.Abstractions.Repositories;
using Zentato.Publisher.Model.Components.Entities;
using System.Threading.Tasks;

namespace Zentato.Publisher.Application.Services
{
    public class ComponentTypesService : IComponentTypesService
    {
        private readonly IComponentTypesRepository _componentTypesRepository;

        public ComponentTypesService(IComponentTypesRepository componentTypesRepository)
        {
            _componentTypesRepository = componentTypesRepository;
        }

        public async Task<ComponentType> GetComponentTypeAsync(int componentId, string serialNumber = null)
        {
            var componentType = await _componentTypesRepository.GetComponentTypeAsync(componentId, serialNumber);

            // Any non-null ComponentTypeErrors counts as failure, even an empty one.
            return componentType == null || componentType.ComponentTypeErrors != null ? null : new ComponentType(componentType);
        }
    }
}
