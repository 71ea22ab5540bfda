/*
 * License product lookups: one by product id, all products for a library id, or a list for several
 * product ids. The two GetLicenseProductsAsync overloads differ only in their parameter.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Zentato.Publisher.Model.Products.Entities;

namespace Zentato.Publisher.Data.Abstractions.Repositories
{
    public interface IProductsRepository
    {
        Task<LicenseProduct> GetLicenseProductAsync(int productId);
        Task<IEnumerable<LicenseProduct>> GetLicenseProductsAsync(string libraryId);
        Task<List<LicenseProduct>> GetLicenseProductsAsync(IEnumerable<int> productIds);
    }
}
