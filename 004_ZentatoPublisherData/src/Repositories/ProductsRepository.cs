/*
 * Retrieves license products through the Zentato network client in three shapes: one by id, a
 * filtered set by library id, and a list by product ids. Each call builds a resource, sends it,
 * checks the status, and maps the deserialized DTOs into LicenseProduct entities.
 */
using Zentato.Publisher.Data.Abstractions.Clients;
using Zentato.Publisher.Data.Abstractions.Repositories;
using Zentato.Publisher.Data.Abstractions.Serializers;
using Zentato.Publisher.Data.Resources;
using Zentato.Publisher.Model.Products.DTOs;
using Zentato.Publisher.Model.Products.Entities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;

namespace Zentato.Publisher.Data.Repositories
{
    /// <summary>
    /// Loads licensed products from the Zentato service. Not found means null; other failures
    /// throw.
    /// </summary>
    internal sealed class ProductsRepository : IProductsRepository
    {
        private readonly IZentatoNetworkClient _zentatoNetworkClient;
        private readonly IJsonSerializer _jsonSerialzier;

        public ProductsRepository(IZentatoNetworkClient zentatoNetworkClient, IJsonSerializer jsonSerialzier)
        {
            _zentatoNetworkClient = zentatoNetworkClient;
            _jsonSerialzier = jsonSerialzier;
        }       

        /// <summary>
        /// productId is not range-checked; zero or negative values are sent to the service as
        /// given.
        /// </summary>
        public async Task<LicenseProduct> GetLicenseProductAsync(int productId)
        {
            var resource = new GetProductResource(productId);

            var result = await _zentatoNetworkClient.SendRequestAsync(resource);

            if (result.StatusCode == HttpStatusCode.NotFound)
                return null;

            // A plain Exception is thrown and carries no status code, unlike the
            // RemoteRequestException used by the other repositories.
            if (!result.IsSuccessStatusCode)
                throw new Exception("response");

            return new LicenseProduct(_jsonSerialzier.Deserialize<ProductGetResponse>(await result.Content.ReadAsStringAsync()));
        }

        /// <summary>
        /// Only products whose ProductGroupId is 1 are kept. A response with groups 1, 2 and 1
        /// yields two entities.
        /// </summary>
        public async Task<IEnumerable<LicenseProduct>> GetLicenseProductsAsync(string libraryId)
        {
            var resource = new GetProductsResource(libraryId);

            var result = await _zentatoNetworkClient.SendRequestAsync(resource);

            if (result.StatusCode == HttpStatusCode.NotFound)
                return null;

            if (!result.IsSuccessStatusCode)
                throw new Exception("response");

            // The result is a deferred LINQ query, so the filter and the LicenseProduct
            // construction run when the caller enumerates it, and again on every enumeration.
            return _jsonSerialzier.Deserialize<ProductsGetResponse>(await result.Content.ReadAsStringAsync())
                .Products.Where(
                    p =>
                        p.ProductGroupId == 1)
                .Select(p =>
                    new LicenseProduct(p));
        }

        /// <summary>
        /// Unlike the library overload, no group filter is applied, and ToList builds every entity
        /// once, up front. An empty id list is sent to the service as given.
        /// </summary>
        public async Task<List<LicenseProduct>> GetLicenseProductsAsync(IEnumerable<int> productIds)
        {
            var resource = new GetProductsResource(productIds);

            var result = await _zentatoNetworkClient.SendRequestAsync(resource);

            // Only 404 is turned into null here. Any other failure throws.
            if (result.StatusCode == HttpStatusCode.NotFound)
                return null;

            // Same rule as the other lookups: any non-success status other than 404 throws a
            // generic Exception.
            if (!result.IsSuccessStatusCode)
                throw new Exception("response");

            return
                _jsonSerialzier.Deserialize<ProductsGetResponse>(await result.Content.ReadAsStringAsync())
                    .Products
                    .Select(p =>
                        new LicenseProduct(p))
                    .ToList();
        }
    }
}
