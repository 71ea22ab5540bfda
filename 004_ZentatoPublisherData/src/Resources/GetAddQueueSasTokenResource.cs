/*
 * Describes a GET request for a SAS token that lets the caller add messages to a named queue.
 */
using System.Collections.Generic;
using System.Net.Http;
using Zentato.Network.Abstractions.Http.Interfaces.Resources;

namespace Zentato.Publisher.Data.Resources
{
	internal sealed class GetAddQueueSasTokenResource : IRemoteResource
	{
		public string ResourceUri { get; }

		public IDictionary<string, string> CustomHeaders => null;

		public HttpMethod HttpMethod => HttpMethod.Get;

		public HttpContent HttpContent => null;

		public GetAddQueueSasTokenResource(string queue, string serialNumber, int componentId)
		{
			// For queue delta, serial number S1 and component 7 this gives
			// PublicationsService/Components/7/SasTokens/Queues/delta/Add?serialNumber=S1.
			ResourceUri = $"PublicationsService/Components/{componentId}/SasTokens/Queues/{queue}/Add?serialNumber={serialNumber}";
		}
	}
}
