/*
 * Describes a GET request for the list of components, sent without a body or custom headers.
 */
using System.Collections.Generic;
using System.Net.Http;
using Zentato.Network.Abstractions.Http.Interfaces.Resources;

namespace Zentato.Publisher.Data.Resources
{
	internal sealed class GetComponentsResource : IRemoteResource
	{
		public string ResourceUri { get; }

		public IDictionary<string, string> CustomHeaders => null;

		public HttpMethod HttpMethod => HttpMethod.Get;

		public HttpContent HttpContent => null;

		public GetComponentsResource()
		{
			// The OData filter keeps components whose ComponentTypeId is not 2, and the plus signs
			// stand for spaces, giving "$filter=ComponentTypeId+ne+2".
			var oDataQueryString = $"$filter=ComponentTypeId+ne+{2}";
			ResourceUri = $"PublicationsService/Components?{oDataQueryString}";
		}
	}
}
