/*
 * Component lookups that return DTO responses: all components, one component by product id or by
 * component id with a serial number, and the compatible components for a request.
 * IComponentsService returns entities instead.
 */
using System.Threading.Tasks;
using Zentato.Publisher.Model.CompatibleComponents.DTOs.Requests;
using Zentato.Publisher.Model.CompatibleComponents.DTOs.Responses;
using Zentato.Publisher.Model.Components.DTOs.Responses;

namespace Zentato.Publisher.Data.Abstractions.Repositories
{
    public interface IComponentsRepository
    {
        Task<ComponentsGetResponse> GetComponentsAsync();
        Task<ComponentGetResponse> GetComponentByProductIdAsync(string serialNumber, int productId);
        Task<ComponentGetResponse> GetComponentByComponentIdAsync(string serialNumber, int componentId);
        Task<CompatibleComponentsGetResponse> GetCompatibleComponentsAsync(CompatibleComponentsGetRequest request, string serialNumber, int componentId);
    }
}
