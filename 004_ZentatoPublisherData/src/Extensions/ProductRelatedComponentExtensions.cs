/*
 * Maps a product-related component DTO to a ProductRelatedComponent entity, or returns null when
 * the response is null.
 */
using Zentato.Publisher.Model.Components.Entities;
using Zentato.Publisher.Model.Products.DTOs;

namespace Zentato.Publisher.Data.Extensions
{
	internal static class ProductRelatedComponentExtensions
	{
		internal static ProductRelatedComponent MapToEntity(this ProductRelatedComponentGetResponse productRelatedComponentGetResponse)
		{
			// ComponentType is passed on exactly as the DTO holds it and is not run through the
			// ComponentType mapper; it travels next to its separate ComponentTypeId.
			return productRelatedComponentGetResponse == null
				? null
				: new ProductRelatedComponent(
						productRelatedComponentGetResponse.Name,
						productRelatedComponentGetResponse.FriendlyName,
						productRelatedComponentGetResponse.ComponentId,
						productRelatedComponentGetResponse.ComponentType,
						productRelatedComponentGetResponse.ComponentTypeId);
		}
	}
}
