/*
 * Describes a POST to a fixed authentication path. Unlike the component routes, it carries no
 * component id or serial number, only the serialized validation request.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using Zentato.Network.Abstractions.Http.Interfaces.Resources;
using Zentato.Publisher.Data.Abstractions.Serializers;
using Zentato.Publisher.Model.Results.DTOs;

namespace Zentato.Publisher.Data.Resources
{
	internal sealed class PostPublisherAuthenticateResource : IRemoteResource
	{
		public string ResourceUri { get; }

		public IDictionary<string, string> CustomHeaders => null;

		public HttpMethod HttpMethod => HttpMethod.Post;

		public HttpContent HttpContent { get; }

		public PostPublisherAuthenticateResource(PublisherValidationRequest request, IJsonSerializer jsonSerializer)
		{
			ResourceUri = "v1/Publishers/Authenticate";
			// Built once at construction, the body is UTF-8 JSON typed application/json.
			HttpContent = new StringContent(jsonSerializer.Serialize(request), Encoding.UTF8, "application/json");
		}
	}
}
