/*
 * Gives each caller a new service provider, so singletons are never shared between calls, and a
 * new folder with a unique name under the temp path.
 */
using System;
using System.IO;
using Microsoft.Extensions.DependencyInjection;
using Zentato.Publisher.Bootstrap.Extensions;
using Zentato.Publisher.Model.Commom.Entities;

namespace Zentato.Publisher.Tests
{
    /// <summary>
    /// Joins the services as the program does: ConfigureDependencies plus the PublisherConfig the starter registers.
    /// </summary>
    internal static class Program
    {
        public static IServiceProvider Services(PublisherConfig publisherConfig = null)
        {
            // The config is registered before ConfigureDependencies; with null, an empty
            // PublisherConfig is used.
            return new ServiceCollection()
                .AddSingleton(publisherConfig ?? new PublisherConfig())
                .ConfigureDependencies()
                .BuildServiceProvider();
        }

        public static DirectoryInfo TempFolder()
        {
            // CreateDirectory also creates the missing zp-tests parent, and "N" gives 32 hex
            // digits without hyphens.
            return Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "zp-tests", Guid.NewGuid().ToString("N")));
        }
    }
}
