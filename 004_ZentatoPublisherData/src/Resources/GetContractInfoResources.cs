/*
 * Describes a GET request for the license data of one serial number, sent without a body or custom
 * headers.
 */
using System.Collections.Generic;
using System.Net.Http;
using Zentato.Network.Abstractions.Http.Interfaces.Resources;

namespace Zentato.Publisher.Data.Resources
{
	public sealed class GetContractInfoResources : IRemoteResource
	{
		public string ResourceUri { get; }

		public IDictionary<string, string> CustomHeaders => null;

		public HttpMethod HttpMethod => HttpMethod.Get;

		public HttpContent HttpContent => null;

		public GetContractInfoResources(string serialNumber)
		{
			// The serial number becomes the last path segment as given, so a null value leaves
			// "v1/Licenses/".
			ResourceUri = $"v1/Licenses/{serialNumber}";
		}
	}
}
