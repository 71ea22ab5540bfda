/*
 * Describes a POST that creates a publication under a component. The request, serialized to JSON,
 * is the body and the serial number is the query.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using Zentato.Network.Abstractions.Http.Interfaces.Resources;
using Zentato.Publisher.Data.Abstractions.Serializers;
using Zentato.Publisher.Model.Publications.DTOs.Requests;

namespace Zentato.Publisher.Data.Resources
{
	internal sealed class PostPublicationResource : IRemoteResource
	{
		public string ResourceUri { get; }

		public IDictionary<string, string> CustomHeaders => null;

		public HttpMethod HttpMethod => HttpMethod.Post;

		public HttpContent HttpContent { get; }

		public PostPublicationResource(string serialNumber, int componentId, PublicationPostRequest request, IJsonSerializer jsonSerializer)
		{
			ResourceUri = $"PublicationsService/Components/{componentId}/Publications?serialNumber={serialNumber}";
			// Serialization happens here rather than at send time, so edits made to the request
			// afterwards do not reach the body.
			HttpContent = new StringContent(jsonSerializer.Serialize(request), Encoding.UTF8, "application/json");
		}
	}
}
