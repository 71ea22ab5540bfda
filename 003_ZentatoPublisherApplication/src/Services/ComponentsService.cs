/*
 * Wraps the components repository, turning its responses into Component objects and reporting a
 * null response or set ComponentErrors as an empty result instead of an exception.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Zentato.Publisher.Application.Abstractions.Services;
using Zentato.Publisher.Data.Abstractions.Repositories;
using Zentato.Publisher.Model.Components.Entities;

namespace Zentato.Publisher.Application.Services
{
    internal sealed class ComponentsService : IComponentsService
    {
        private readonly IComponentsRepository _componentsRepository;

        public ComponentsService(IComponentsRepository componentsRepository)
        {
            _componentsRepository = componentsRepository;
        }

        /// <summary>
        /// Returns an empty list when the response, its item list or its error field signals
        /// failure; otherwise each item maps lazily to one Component.
        /// </summary>
        public async Task<IEnumerable<Component>> GetComponentsAsync()
        {
            var componentsGetResponse = await _componentsRepository.GetComponentsAsync();
            if (componentsGetResponse == null || componentsGetResponse.ComponentGetResponse == null || componentsGetResponse.ComponentErrors != null)            
                return new List<Component>();

            return componentsGetResponse.ComponentGetResponse.Select(s => new Component(s));
        }  
        
        /// <summary>
        /// A null response or any ComponentErrors value gives null rather than a Component.
        /// </summary>
        public async Task<Component> GetComponentByProductIdAsync(string serialNumber, int productId)
        {
            var componentGetResponse = await _componentsRepository.GetComponentByProductIdAsync(serialNumber, productId);
            if (componentGetResponse == null || componentGetResponse.ComponentErrors != null)
                return null;

            return new Component(componentGetResponse);
        }

        /// <summary>
        /// Same null-on-error rule as the lookup by product id, keyed by component id instead.
        /// </summary>
        public async Task<Component> GetComponentAsync(string serialNumber, int componentId)
        {
            var componentGetResponse = await _componentsRepository.GetComponentByComponentIdAsync(serialNumber, componentId);
            if (componentGetResponse == null || componentGetResponse.ComponentErrors != null)
                return null;

            return new Component(componentGetResponse);
        }
    }
}
