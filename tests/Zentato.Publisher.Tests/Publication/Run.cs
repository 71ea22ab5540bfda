using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using Azure.Storage.Blobs;
using Microsoft.Extensions.DependencyInjection;
using Xunit;
using Zentato.Publisher.Application.Abstractions.Factory;
using Zentato.Publisher.Application.Abstractions.Services;
using Zentato.Publisher.Application.Services;
using Zentato.Publisher.Data.Abstractions.Repositories;
using Zentato.Publisher.Model.Commom.Entities;
using Zentato.Publisher.Model.Commom.Enums;
using Zentato.Publisher.Model.Components.Entities;

namespace Zentato.Publisher.Tests.Publication
{
    /// <summary>
    /// Tests that reach the stand-ins (stubs/standins.sh start, ZENTATO_SERVICE_URI exported) and share the publication
    /// services' temp folder run one at a time.
    /// </summary>
    [CollectionDefinition("stand-ins", DisableParallelization = true)]
    public class StandInsCollection { }

    /// <summary>
    /// A publication run in the order of the running-publication screen, on services joined as the program joins them.
    /// </summary>
    internal static class Run
    {
        public static readonly BlobServiceClient Storage = new BlobServiceClient("UseDevelopmentStorage=true");
        private static readonly HttpClient Stub = new HttpClient { BaseAddress = new Uri(Environment.GetEnvironmentVariable("ZENTATO_SERVICE_URI") ?? "http://127.0.0.1:5080") };

        /// <summary>A config for the seeded component, as picked from the components list, with a new source folder and backup folder.</summary>
        public static async Task<PublisherConfig> ConfigAsync(int componentId)
        {
            var component = new Component(await Program.Services().GetRequiredService<IComponentsRepository>().GetComponentByComponentIdAsync(null, componentId));
            return new PublisherConfig
            {
                Component = component, SourceFolder = Program.TempFolder().FullName, SaveCopyFolder = Program.TempFolder().FullName,
                ComponentVersion = "1.0.0", ZentatoVersion = "5.2"
            };
        }

        /// <summary>Writes a file under the source folder with content of its own, so its MD5 is new to storage.</summary>
        public static string File(PublisherConfig config, string relativePath, string content = null)
        {
            var path = Path.Combine(config.SourceFolder, relativePath);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            System.IO.File.WriteAllText(path, content ?? Guid.NewGuid().ToString());
            return path;
        }

        /// <summary>The publication service for the config's component, wired to progress actions as the running-publication screen wires it.</summary>
        public static IBasePublicationService Service(PublisherConfig config, CancellationTokenSource cts, Action<PublicationProgressInfo, ePublicationSteps> progress = null)
        {
            var services = Program.Services(config);
            var service = services.GetRequiredService<IPublicationProcessFactory>().CreatePublicationService(cts);
            service.SetReportProgressAction(_ => { });
            service.SetReportProgressActionAsync(progress ?? ((_, _) => { }));
            service.SetViewModelValuesAction((_, _) => { });
            services.GetRequiredService<IIOService>().SetReportProgressAction(_ => { });
            services.GetRequiredService<IBackupService>().SetReportProgressAction((_, _) => { });
            services.GetRequiredService<IStorageService>().SetReportProgressAction(progress ?? ((_, _) => { }));
            return service;
        }

        /// <summary>The steps PublicationProcessCommand calls; a cancelled run drops what it left, as the command does.</summary>
        public static async Task<BasePublicationService> RunAsync(PublisherConfig config, CancellationTokenSource cts = null, bool toTheEnd = true,
                                                                  Action<PublicationProgressInfo, ePublicationSteps> progress = null)
        {
            cts ??= new CancellationTokenSource();
            var service = Service(config, cts, progress);

            if (config.ContinuePublication)
            {
                await service.PreUploadAsync();
            }
            else
            {
                await service.PreCopyAsync(config.SourceFolder);
                if (!cts.IsCancellationRequested)
                    service.Copy(config.SourceFolder);
            }

            if (cts.IsCancellationRequested)
            {
                await service.CleanOldPublicationAsync();
                return (BasePublicationService)service;
            }

            if (toTheEnd)
            {
                await service.UploadAsync();
                await service.CreatePublicationAsync();
                await service.SetFinishedPublicationAsync();
                await service.FinishAsync();
                await service.BackupFilesAsync();
                service.CleanTempFolder();
            }

            return (BasePublicationService)service;
        }

        /// <summary>The MD5 the publication services name files by (hex digits without leading zeros).</summary>
        public static string Md5(string path) => string.Concat(MD5.HashData(System.IO.File.ReadAllBytes(path)).Select(b => b.ToString("X")));

        public static BlobClient Blob(string container, string name) => Storage.GetBlobContainerClient(container).GetBlobClient(name);

        public static string TempFolder(PublisherConfig config) => Path.Combine(Zentato.Publisher.Application.Infraestructure.App.ApplicationInfo.BASETEMPFOLDER, config.Component.Name);

        /// <summary>The publication as the stub service holds it (stub/publications/{id}).</summary>
        public static async Task<JsonElement> PublicationAsync(int publicationId) =>
            JsonDocument.Parse(await Stub.GetStringAsync($"stub/publications/{publicationId}")).RootElement;

        /// <summary>Waits until the delta worker holds the request in the given state (stub/requests/{id}).</summary>
        public static async Task WaitForRequestAsync(string requestId, string state)
        {
            string seen = null;
            for (var i = 0; i < 100 && seen != state; i++)
            {
                var response = await Stub.GetAsync($"stub/requests/{requestId}");
                seen = response.IsSuccessStatusCode ? JsonDocument.Parse(await response.Content.ReadAsStringAsync()).RootElement.GetProperty("State").GetString() : null;
                if (seen != state)
                    await Task.Delay(100);
            }
            Assert.Equal(state, seen);
        }

        /// <summary>Asserts that the run left a finished publication with its logs, and the files under their MD5 in storage.</summary>
        public static async Task<JsonElement> AssertPublishedAsync(BasePublicationService run, params string[] files)
        {
            foreach (var file in files)
            {
                // Each file is stored zipped under its MD5.
                using var zip = new ZipArchive((await Blob("files", Md5(file)).DownloadContentAsync()).Value.Content.ToStream());
                using var entry = new StreamReader(zip.Entries.Single().Open());
                Assert.Equal(System.IO.File.ReadAllText(file), entry.ReadToEnd());
            }

            var publication = await PublicationAsync(run._componentFilesList.PublicationId);
            Assert.True(publication.GetProperty("PublicationFinished").GetBoolean());
            Assert.Equal(run._componentFilesList.ComponentId, publication.GetProperty("ComponentId").GetInt32());
            Assert.Contains(publication.GetProperty("Logs").EnumerateArray(), l => l.GetProperty("Type").GetString() == nameof(ePublicationLogTypes.FinishedPublicationProccess));
            await WaitForRequestAsync(run._componentFilesList.RequestId, "Finished");
            return publication;
        }
    }
}
