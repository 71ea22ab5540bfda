/*
 * Describes a body-less GET of one day's calendar entry; the custom format keeps only year, month
 * and day, so any time of day is dropped.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using Zentato.Network.Abstractions.Http.Interfaces.Resources;

namespace Zentato.Publisher.Data.Resources
{
	internal sealed class GetDateInfoResource : IRemoteResource
	{
		public string ResourceUri { get; }

		public IDictionary<string, string> CustomHeaders => null;

		public HttpMethod HttpMethod => HttpMethod.Get;

		public HttpContent HttpContent => null;

		public GetDateInfoResource(DateTime date)
		{
			ResourceUri = $"v1/Calendar/{date:yyyy-MM-dd}";
		}
	}
}
