using Microsoft.Extensions.DependencyInjection;
using Zentato.Network.Abstractions.Http.Interfaces;
using Zentato.Publisher.Application.Extensions;
using Zentato.Publisher.Data.Extensions;
using Zentato.Publisher.Data.Providers;

namespace Zentato.Publisher.Bootstrap.Extensions
{
    /// <summary>
    /// The one registration of every service of the program. PublisherConfig is registered by whoever starts the program.
    /// </summary>
    public static class DependencyInjectionExtensions
    {
        public static IServiceCollection ConfigureDependencies(this IServiceCollection services)
        {
            services.ResolveApplicationDependencies();

            services.ResolveClientsDependencies();
            services.ResolveCustomClientsDependencies();
            services.ResolveSerializerDependencies();
            services.ResolveDataDependencies();

            services.AddSingleton<IAuthProvider, AuthProvider>();

            return services;
        }
    }
}
