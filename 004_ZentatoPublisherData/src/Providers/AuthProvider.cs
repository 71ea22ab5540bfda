using Zentato.Network.Abstractions.Http.Interfaces;
using Zentato.Publisher.Security.Configurations;
using Zentato.Publisher.Security.Providers;

namespace Zentato.Publisher.Data.Providers
{
    /// <summary>
    /// Bearer token of the signed-in identity; a catalog start that skips sign-in uses the token it passed.
    /// </summary>
    internal sealed class AuthProvider : IAuthProvider
    {
        public string Scheme => "Bearer";

        public string Parameter => IdentityProvider.GetIdentityControl()?.IdentityStatus?.AccessToken ?? SecurityInternalDefaults.Jwt;
    }
}
