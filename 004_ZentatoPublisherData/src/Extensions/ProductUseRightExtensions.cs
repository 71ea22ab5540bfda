/*
 * Maps remote product use-right replies into ProductUseRight entities, either one at a time or as
 * a whole list built by repeated single mapping.
 */
using Zentato.Publisher.Model.Products.DTOs;
using System.Collections.Generic;
using Zentato.Publisher.Model.Products.Entities;

namespace Zentato.Publisher.Data.Extensions
{
    internal static class ProductUseRightExtensions
    {
        internal static ProductUseRight MapToEntity(this ProductUseRightGetResponse productUseRightGetResponse)
        {
            if (productUseRightGetResponse is null) return null;

            return new ProductUseRight(productUseRightGetResponse.Id, productUseRightGetResponse.UseRightProductId, productUseRightGetResponse.ProductId);
        }


        /// <summary>
        /// Returns a concrete List, unlike the license-product mapper; a null input gives null, and
        /// null items stay null in the list.
        /// </summary>
        internal static List<ProductUseRight> MapToEntities(this IEnumerable<ProductUseRightGetResponse> productUseRightsGetResponse)
        {
            if (productUseRightsGetResponse is null) return null;

            var entities = new List<ProductUseRight>();

            foreach (var productUseRightdResponse in productUseRightsGetResponse)
            {
                entities.Add(productUseRightdResponse.MapToEntity());
            }

            return entities;
        }
    }
}
