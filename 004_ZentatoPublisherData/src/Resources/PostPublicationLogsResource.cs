/*
 * Describes a POST of a batch of publication logs, turned into JSON by the injected serializer, to
 * a component's PublicationLogs path, with the serial number as the query.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using Zentato.Network.Abstractions.Http.Interfaces.Resources;
using Zentato.Publisher.Data.Abstractions.Serializers;
using Zentato.Publisher.Model.Logs.DTOs.Requests;

namespace Zentato.Publisher.Data.Resources
{
	internal sealed class PostPublicationLogsResource : IRemoteResource
	{
		public string ResourceUri { get; }

		public IDictionary<string, string> CustomHeaders => null;

		public HttpMethod HttpMethod => HttpMethod.Post;

		public HttpContent HttpContent { get; }

		public PostPublicationLogsResource(PublicationLogsPostRequest request, string serialNumber, int componentId, IJsonSerializer jsonSerializer)
		{
			ResourceUri = $"PublicationsService/Components/{componentId}/PublicationLogs?serialNumber={serialNumber}";
			// Serializing in the constructor fixes the body at this moment, as UTF-8 text typed
			// application/json.
			HttpContent = new StringContent(jsonSerializer.Serialize(request), Encoding.UTF8, "application/json");
		}
	}
}
