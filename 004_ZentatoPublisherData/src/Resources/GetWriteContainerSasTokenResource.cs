/*
 * Builds the same kind of body-less GET as the read SAS token request, but its path ends in Write,
 * so it asks for a write token for the named container.
 */
using System.Collections.Generic;
using System.Net.Http;
using Zentato.Network.Abstractions.Http.Interfaces.Resources;

namespace Zentato.Publisher.Data.Resources
{
	internal sealed class GetWriteContainerSasTokenResource : IRemoteResource
	{
		public string ResourceUri { get; }

		public IDictionary<string, string> CustomHeaders => null;

		public HttpMethod HttpMethod => HttpMethod.Get;

		public HttpContent HttpContent => null;

		public GetWriteContainerSasTokenResource(string containerName, string serialNumber, int componentId)
		{
			ResourceUri = $"PublicationsService/Components/{componentId}/SasTokens/Containers/{containerName}/Write?serialNumber={serialNumber}";
		}
	}
}
