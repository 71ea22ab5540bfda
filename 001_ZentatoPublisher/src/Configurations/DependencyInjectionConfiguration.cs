/*
 * An extension method that registers the publisher's dependencies through ConfigureDependencies
 * and returns the same IServiceCollection, so calls can be chained.
 */
namespace Zentato.Publisher.Configurations
{
    using Microsoft.Extensions.DependencyInjection;
    using Zentato.Publisher.Bootstrap.Extensions;
    
    public static class DependencyInjectionConfiguration
    {
        public static IServiceCollection AddDependencyInjection(this IServiceCollection services)
        {
            services.ConfigureDependencies();
            return services;
        }
    }
}
