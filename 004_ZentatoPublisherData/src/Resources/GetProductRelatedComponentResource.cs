/*
 * Describes a GET request that looks up the component related to a product for a given serial
 * number, sent without a body or custom headers.
 */
using System.Collections.Generic;
using System.Net.Http;
using Zentato.Network.Abstractions.Http.Interfaces.Resources;

namespace Zentato.Publisher.Data.Resources
{
	internal sealed class GetProductRelatedComponentResource : IRemoteResource
	{
		public string ResourceUri { get; }

		public IDictionary<string, string> CustomHeaders => null;

		public HttpMethod HttpMethod => HttpMethod.Get;

		public HttpContent HttpContent => null;

		public GetProductRelatedComponentResource(string serialNumber, int productId)
		{
			// Both values go into the query string, so serial "X1" with productId 5 gives
			// "...?serialNumber=X1&productId=5".
			ResourceUri = $"v1/ZentatoUpdate/GetProductRelatedComponent?serialNumber={serialNumber}&productId={productId}";
		}
	}
}
