/*
 * Requests, by a body-less GET, a read SAS token for the named container. The component id and
 * container name go into the path and the serial number into the query.
 */
using System.Collections.Generic;
using System.Net.Http;
using Zentato.Network.Abstractions.Http.Interfaces.Resources;

namespace Zentato.Publisher.Data.Resources
{
	internal sealed class GetReadContainerSasTokenResource : IRemoteResource
	{
		public string ResourceUri { get; }

		public IDictionary<string, string> CustomHeaders => null;

		public HttpMethod HttpMethod => HttpMethod.Get;

		public HttpContent HttpContent => null;

		public GetReadContainerSasTokenResource(string containerName, string serialNumber, int componentId)
		{
			ResourceUri = $"PublicationsService/Components/{componentId}/SasTokens/Containers/{containerName}/Read?serialNumber={serialNumber}";
		}
	}
}
