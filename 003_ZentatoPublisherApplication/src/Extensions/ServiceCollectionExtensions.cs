/*
 * Registers the application's service and factory implementations against their interfaces in a
 * dependency-injection container, then returns the same collection so the call can be chained.
 * Every registration is a singleton, so one instance per container is shared by all consumers, and
 * any state a service holds lasts as long as the container.
 */
using Microsoft.Extensions.DependencyInjection;
using Zentato.Publisher.Application.Abstractions.Services;
using Zentato.Publisher.Application.Services;
using Zentato.Publisher.Application.Factory;
using Zentato.Publisher.Application.Abstractions.Factory;

namespace Zentato.Publisher.Application.Extensions
{
    public static class ServiceCollectionExtensions
    {
        public static IServiceCollection ResolveApplicationDependencies(this IServiceCollection services)
        {
            // Each interface is registered once here. A later AddSingleton for the same interface
            // would become the one GetService resolves, while GetServices would return both
            // registrations.
            services.AddSingleton<IValidationService, ValidationService>();
            services.AddSingleton<IComponentsService, ComponentsService>();
            services.AddSingleton<IComponentTypesService, ComponentTypesService>();
            services.AddSingleton<IProductsService, ProductsService>();
            services.AddSingleton<ILogService, LogService>();
            services.AddSingleton<IBackupService, BackupService>();
            services.AddSingleton<ICryptographyService, CryptographyService>();
            services.AddSingleton<IIOService, IOService>();
            services.AddSingleton<IStorageService, StorageService>();
            services.AddSingleton<ISystemPublicationService, SystemPublicationService>();
            services.AddSingleton<IToolPublicationService, ToolPublicationService>();
            services.AddSingleton<ISystemCorePublicationService, SystemCorePublicationService>();
            services.AddSingleton<IPublicationHistoryService, PublicationHistoryService>();
            services.AddSingleton<IProgramPublicationService, ProgramPublicationService>();
            services.AddSingleton<IPluginPublicationService, PluginPublicationService>();
            services.AddSingleton<IGeneralPublicationService, GeneralPublicationService>();
            services.AddSingleton<ICatalogPublicationService, CatalogPublicationService>();
            // The constructor dependencies of every registered type must also be resolvable from
            // this container, or resolution fails when that type is first requested.
            services.AddSingleton<IPublicationProcessFactory, PublicationProcessFactory>();

            return services;
        }
    }
}
