/*
 * Returns the ComponentTypeGetResponse DTO for a component id. The serial number is optional and
 * defaults to null.
 */
using System.Threading.Tasks;
using Zentato.Publisher.Model.Components.DTOs.Responses;

namespace Zentato.Publisher.Data.Abstractions.Repositories
{
    public interface IComponentTypesRepository
    {
        Task<ComponentTypeGetResponse> GetComponentTypeAsync(int componentId, string serialNumber = null);
    }
}
