/*
 * Describes a GET request for the number of publications of one component in one year, sent
 * without a body or custom headers.
 */
using System.Collections.Generic;
using System.Net.Http;
using Zentato.Network.Abstractions.Http.Interfaces.Resources;

namespace Zentato.Publisher.Data.Resources
{
	internal sealed class GetPublicationsResource : IRemoteResource
	{
		public string ResourceUri { get; }

		public IDictionary<string, string> CustomHeaders => null;

		public HttpMethod HttpMethod => HttpMethod.Get;

		public HttpContent HttpContent => null;

		public GetPublicationsResource(int componentId, int year)
		{
			// The component id goes into the path and the year into the query, so componentId 7
			// gives "PublicationsService/Components/7/PublicationsCount?year=" followed by the
			// year.
			ResourceUri = $"PublicationsService/Components/{componentId}/PublicationsCount?year={year}";
		}
	}
}
