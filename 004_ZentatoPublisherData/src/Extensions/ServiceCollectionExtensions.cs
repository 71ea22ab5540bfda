/*
 * Registers the data layer's services with the dependency-injection container, each as a
 * singleton, so every type is built once and then shared. The four methods are separate, and a
 * host must call all of them before resolving anything. The repositories and AzureManager take the
 * network clients and the JSON serializer in their constructors, so those registrations are needed
 * as well.
 */
using Microsoft.Extensions.DependencyInjection;
using Zentato.Publisher.Data.Abstractions.Serializers;
using Zentato.Publisher.Data.Serializers;
using Zentato.Publisher.Data.Abstractions.Repositories;
using Zentato.Publisher.Data.Repositories;
using Zentato.Publisher.Data.Abstractions.Clients;
using Zentato.Publisher.Data.Clients;
using Zentato.Publisher.Data.Managers;
using Zentato.Publisher.Data.Abstractions.Managers;
using System.Net.Http;

namespace Zentato.Publisher.Data.Extensions
{
    public static class ServiceCollectionExtensions
    {
        public static IServiceCollection ResolveClientsDependencies(this IServiceCollection services)
        {
            // A single HttpClient instance is shared by everything that resolves HttpClient, for
            // the whole lifetime of the container.
            services.AddSingleton<HttpClient>();

            return services;
        }

        public static IServiceCollection ResolveCustomClientsDependencies(this IServiceCollection services)
        {
            services.AddSingleton<IZentatoNetworkClient, ZentatoNetworkClient>();

            services.AddSingleton<IUpdateFunctionNetworkClient, UpdateFunctionNetworkClient>();

            services.AddSingleton<ICalendarNetworkClient, CalendarNetworkClient>();

            return services;
        }

        public static IServiceCollection ResolveSerializerDependencies(this IServiceCollection services)
        {
            services.AddSingleton<IJsonSerializer, JsonSerializer>();

            return services;
        }

        /// <summary>
        /// This only records the types; their dependencies are checked when first resolved, so a
        /// missing client or serializer registration shows up then, not here.
        /// </summary>
        public static IServiceCollection ResolveDataDependencies(this IServiceCollection services)
        {
            services.AddSingleton<IContractsRepository, ContractsRepository>();

            services.AddSingleton<IProductsRepository, ProductsRepository>();

            services.AddSingleton<IValidationRepository, ValidationRepository>();

            services.AddSingleton<IComponentsRepository, ComponentsRepository>();
            services.AddSingleton<IComponentTypesRepository, ComponentTypesRepository>();
            services.AddSingleton<IPublicationsRepository, PublicationsRepository>();

            services.AddSingleton<ICalendarRepository, CalendarRepository>();

            services.AddSingleton<ISasRepository, SasRepository>();

            // AzureManager sets up its blob transport in a static constructor, so this
            // registration only shares the instance that holds the serializer.
            services.AddSingleton<IAzureManager, AzureManager>();

            services.AddSingleton<IUpdatesRepository, UpdatesRepository>();

            return services;
        }
    }
}
