/*
 * Asks, by a body-less GET, for a component's system plugins for one product. The component id
 * goes into the path, and the product id and serial number form the query string.
 */
using System.Collections.Generic;
using System.Net.Http;
using Zentato.Network.Abstractions.Http.Interfaces.Resources;

namespace Zentato.Publisher.Data.Resources
{
	internal sealed class GetSystemPluginsResource : IRemoteResource
	{
		public string ResourceUri { get; }

		public IDictionary<string, string> CustomHeaders => null;

		public HttpMethod HttpMethod => HttpMethod.Get;

		public HttpContent HttpContent => null;

		public GetSystemPluginsResource(string serialNumber, int componentId, int productId)
		{
			ResourceUri = $"PublicationsService/Components/{componentId}/SystemPlugins?productId={productId}&serialNumber={serialNumber}";
		}
	}
}
