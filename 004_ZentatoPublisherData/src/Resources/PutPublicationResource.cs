/*
 * Describes a PUT that replaces a publication at the same path the publication GET uses. The
 * request is sent as UTF-8 JSON built by the injected serializer.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using Zentato.Network.Abstractions.Http.Interfaces.Resources;
using Zentato.Publisher.Data.Abstractions.Serializers;
using Zentato.Publisher.Model.Publications.DTOs.Requests;

namespace Zentato.Publisher.Data.Resources
{
	internal sealed class PutPublicationResource : IRemoteResource
	{
		public string ResourceUri { get; }

		public IDictionary<string, string> CustomHeaders => null;

		public HttpMethod HttpMethod => HttpMethod.Put;

		public HttpContent HttpContent { get; }

		public PutPublicationResource(string serialNumber, int componentId, int publicationId, PublicationPutRequest request, IJsonSerializer jsonSerializer)
		{
			ResourceUri = $"PublicationsService/Components/{componentId}/Publications/{publicationId}?serialNumber={serialNumber}";
			// As in the POST resources, serializing in the constructor fixes the body at this
			// point.
			HttpContent = new StringContent(jsonSerializer.Serialize(request), Encoding.UTF8, "application/json");
		}
	}
}
