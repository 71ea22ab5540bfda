/*
 * Describes a body-less GET of the updates for an application named in the path, with the version
 * as the query. Neither string is checked here.
 */
using System.Collections.Generic;
using System.Net.Http;
using Zentato.Network.Abstractions.Http.Interfaces.Resources;

namespace Zentato.Publisher.Data.Resources
{
	internal sealed class GetUpdatesResource : IRemoteResource
	{
		public string ResourceUri { get; }

		public IDictionary<string, string> CustomHeaders => null;

		public HttpMethod HttpMethod => HttpMethod.Get;

		public HttpContent HttpContent => null;

		public GetUpdatesResource(string version, string applicationName)
		{
			ResourceUri = $"PublicationsService/Applications/{applicationName}/Updates?version={version}";
		}
	}
}
