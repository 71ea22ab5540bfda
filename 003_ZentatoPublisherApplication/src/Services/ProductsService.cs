/*
 * Chooses the license product for a library, preferring the one named by productId when it
 * qualifies.
 */
using Zentato.Publisher.Application.Abstractions.Services;
using Zentato.Publisher.Application.Extensions;
using Zentato.Publisher.Data.Abstractions.Repositories;
using Zentato.Publisher.Model.Products.Entities;
using System.Linq;
using System.Threading.Tasks;

namespace Zentato.Publisher.Application.Services
{
    internal sealed class ProductsService : IProductsService
    {
        private readonly IProductsRepository _productsRepository;

        public ProductsService(IProductsRepository productsRepository)
        {
            _productsRepository = productsRepository;
        }

        public async Task<LicenseProduct> GetLicenseProductAsync(string libraryId, int? productId)
        {
            // A given product that is inactive or belongs to another library ends with null. An
            // active one from this library is returned only when PublicationLinkedToLibrary is
            // false; otherwise, or when none is found, the search falls through to the list.
            if (productId.HasValue)
            {
                var product = await _productsRepository.GetLicenseProductAsync(productId.Value);

                if (product != null)
                {
                    if (!product.Active)
                        return null;

                    if (product.Library != libraryId)
                        return null;

                    if (!product.PublicationLinkedToLibrary)
                        return product;
                }
            }

            // The fallback lists products by the fixed library id and takes the first active one
            // not linked to the library, while the direct check above compares the raw id.
            var productLicenses = await _productsRepository.GetLicenseProductsAsync(libraryId.FixLibraryId());

            return productLicenses?.Where(p => p.Active && !p.PublicationLinkedToLibrary).FirstOrDefault() ?? null;
        }
    }
}
