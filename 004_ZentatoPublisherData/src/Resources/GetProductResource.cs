/*
 * Describes a body-less GET, with no custom headers, for one product. Its integer id is the last
 * segment of the relative URI.
 */
using System.Collections.Generic;
using System.Net.Http;
using Zentato.Network.Abstractions.Http.Interfaces.Resources;

namespace Zentato.Publisher.Data.Resources
{
	internal sealed class GetProductResource : IRemoteResource
	{
		public string ResourceUri { get; }

		public IDictionary<string, string> CustomHeaders => null;

		public HttpMethod HttpMethod => HttpMethod.Get;

		public HttpContent HttpContent => null;

		public GetProductResource(int productId)
		{
			ResourceUri = $"v1/Products/{productId}";
		}
	}
}
