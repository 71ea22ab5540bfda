/*
 * Describes a DELETE request for one publication of a component, with no body and no extra
 * headers.
 */
using System.Collections.Generic;
using System.Net.Http;
using Zentato.Network.Abstractions.Http.Interfaces.Resources;

namespace Zentato.Publisher.Data.Resources
{
	internal sealed class DeleteInvalidPublicationResource : IRemoteResource
	{
		public string ResourceUri { get; }

		public IDictionary<string, string> CustomHeaders => null;

		public HttpMethod HttpMethod => HttpMethod.Delete;

		public HttpContent HttpContent => null;

		public DeleteInvalidPublicationResource(string serialNumber, int componentId, int publicationId)
		{
			// For serial number S1, component 7 and publication 42 this gives
			// PublicationsService/Components/7/Publications/42?serialNumber=S1, with the serial
			// number inserted as is.
			ResourceUri = $"PublicationsService/Components/{componentId}/Publications/{publicationId}?serialNumber={serialNumber}";
		}
	}
}
