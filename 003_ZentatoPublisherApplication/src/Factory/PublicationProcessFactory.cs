/*
 * Chooses and builds the concrete publication service for the component held in the shared
 * PublisherConfig. The component type is read on each CreatePublicationService call, not when the
 * factory is built. So SetComponent must have run first; a null Component or ComponentType throws
 * NullReferenceException.
 */
using Microsoft.Extensions.DependencyInjection;
using Zentato.Publisher.Application.Abstractions.Factory;
using Zentato.Publisher.Application.Abstractions.Services;
using Zentato.Publisher.Application.Services;
using Zentato.Publisher.Model.Commom.Entities;
using Zentato.Publisher.Model.Components.Enums;
using System;
using System.Threading;

namespace Zentato.Publisher.Application.Factory
{
    /// <summary>
    /// Builds a new publication service for each run, for the type of the chosen component, with the run's
    /// CancellationTokenSource; its other dependencies come from the container.
    /// </summary>
    public class PublicationProcessFactory : IPublicationProcessFactory
    {
        private readonly IServiceProvider _serviceProvider;
        /// <summary>
        /// Shared config instance; because it is read on each call, a component changed between
        /// runs is picked up.
        /// </summary>
        private readonly PublisherConfig _publisherConfig;

        public PublicationProcessFactory(IServiceProvider serviceProvider, PublisherConfig publisherConfig)
        {
            _serviceProvider = serviceProvider;
            _publisherConfig = publisherConfig;
        }

        public IBasePublicationService CreatePublicationService(CancellationTokenSource cancellationTokenSource)
        {
            // ProgramZentato and ProgramProject2D share one service. General, Menus, Project and
            // any undefined numeric value fall through to GeneralPublicationService.
            Type serviceType = _publisherConfig.Component.ComponentType.EComponentType switch
            {
                eComponentType.Tools => typeof(ToolPublicationService),
                eComponentType.Plugins => typeof(PluginPublicationService),
                eComponentType.Catalog => typeof(CatalogPublicationService),
                eComponentType.System => typeof(SystemPublicationService),
                eComponentType.SystemCore => typeof(SystemCorePublicationService),
                eComponentType.ProgramZentato or eComponentType.ProgramProject2D => typeof(ProgramPublicationService),
                _ => typeof(GeneralPublicationService)
            };

            // ActivatorUtilities fills constructor parameters from the provider and uses the given
            // token source for the matching one. Each mapped type therefore needs a public
            // constructor that accepts a CancellationTokenSource. The explicit cast throws
            // InvalidCastException if the type does not implement IBasePublicationService.
            return (IBasePublicationService)ActivatorUtilities.CreateInstance(_serviceProvider, serviceType, cancellationTokenSource);
        }
    }
}
