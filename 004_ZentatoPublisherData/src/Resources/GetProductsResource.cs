/*
 * Describes a body-less GET on the product list. One constructor filters by library id and the
 * other by a list of product ids.
 */
using System.Collections.Generic;
using System.Net.Http;
using Zentato.Network.Abstractions.Http.Interfaces.Resources;

namespace Zentato.Publisher.Data.Resources
{
	internal sealed class GetProductsResource : IRemoteResource
	{
		public string ResourceUri { get; }

		public IDictionary<string, string> CustomHeaders => null;

		public HttpMethod HttpMethod => HttpMethod.Get;

		public HttpContent HttpContent => null;

		public GetProductsResource(string libraryId)
		{
			ResourceUri = $"v1/Products?libraryId={libraryId}";
		}

		public GetProductsResource(IEnumerable<int> productIds)
		{
			// Ids 3, 7 and 12 give "productIds=3,7,12"; an empty sequence leaves the parameter
			// empty.
			ResourceUri = $"v1/Products?productIds={string.Join(",", productIds)}";
		}
	}
}
