/*
 * Gets one license product by library id and an optional, nullable product id.
 */
using System.Threading.Tasks;
using Zentato.Publisher.Model.Products.Entities;

namespace Zentato.Publisher.Application.Abstractions.Services
{
    public interface IProductsService
    {
        Task<LicenseProduct> GetLicenseProductAsync(string libraryId, int? productId);
    }
}
