/*
 * Describes a body-less GET, with no custom headers, for the count of a component's publications
 * that are not deleted. The component id goes into the path and the serial number into the query.
 */
using System.Collections.Generic;
using System.Net.Http;
using Zentato.Network.Abstractions.Http.Interfaces.Resources;

namespace Zentato.Publisher.Data.Resources
{
	internal sealed class GetNotDeletedPublicationsByComponentCountResource : IRemoteResource
	{
		public string ResourceUri { get; }

		public IDictionary<string, string> CustomHeaders => null;

		public HttpMethod HttpMethod => HttpMethod.Get;

		public HttpContent HttpContent => null;

		public GetNotDeletedPublicationsByComponentCountResource(string serialNumber, int componentId)
		{
			ResourceUri = $"PublicationsService/Components/{componentId}/NotDeletedPublicationsCount?serialNumber={serialNumber}";
		}
	}
}
