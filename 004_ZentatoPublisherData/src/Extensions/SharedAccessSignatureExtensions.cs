/*
 * Converts the remote shared-access-signature reply into the entity the storage calls use, copying
 * the token, the container address and the expiry.
 */
using Zentato.Publisher.Model.SharedAccessSignature.DTOs;
using Zentato.Publisher.Model.SharedAccessSignature.Entities;

namespace Zentato.Publisher.Data.Extensions
{
    internal static class SharedAccessSignatureExtensions
    {
        internal static SharedAccessSignature MapToEntity(this SharedAccessSignatureResponse sharedAccessSignatureResponse)
        {
            // A null reply maps to null, and the repositories return that value unchanged.
            if (sharedAccessSignatureResponse is null) return null;

            return new SharedAccessSignature(sharedAccessSignatureResponse.SasToken, sharedAccessSignatureResponse.ContainerUri, sharedAccessSignatureResponse.ExpiresIn);
        }
    }
}
