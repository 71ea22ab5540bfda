/*
 * Describes a GET request for a component's type, with no body and no extra headers.
 */
using System.Collections.Generic;
using System.Net.Http;
using Zentato.Network.Abstractions.Http.Interfaces.Resources;

namespace Zentato.Publisher.Data.Resources
{
	internal sealed class GetComponentTypeResource : IRemoteResource
	{
		public string ResourceUri { get; }

		public IDictionary<string, string> CustomHeaders => null;

		public HttpMethod HttpMethod => HttpMethod.Get;

		public HttpContent HttpContent => null;

		public GetComponentTypeResource(int componentId, string serialNumber)
		{
			// This constructor takes componentId before serialNumber, unlike the other resources.
			// Component 7 and serial number S1 give
			// PublicationsService/Components/7/ComponentType?serialNumber=S1.
			ResourceUri = $"PublicationsService/Components/{componentId}/ComponentType?serialNumber={serialNumber}";
		}
	}
}
