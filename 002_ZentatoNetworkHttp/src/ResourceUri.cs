/*
 * Joins a base URI and a resource path into one endpoint with exactly one slash between them.
 */
using System;

namespace Zentato.Network.Http
{
    internal sealed class ResourceUri
    {
        public string Endpoint { get; }

        public ResourceUri(string baseUri, string resourceUri)
        {
            if (string.IsNullOrEmpty(baseUri)) throw new ArgumentNullException(nameof(baseUri));
            if (string.IsNullOrEmpty(resourceUri)) throw
                    new ArgumentNullException(nameof(resourceUri));

            Endpoint = baseUri.TrimEnd('/') + "/" + resourceUri.TrimStart('/');
        }
    }
}
