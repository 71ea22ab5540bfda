/*
 * Sends real requests through the program's repositories and services to the running stub service,
 * so the expected ids, names, versions and status codes are those the service answers from its
 * seed data. The last test builds its own provider and registers FailingClient after
 * ConfigureDependencies. Resolving an interface takes its last registration, so every request of
 * that provider meets a server error, and the test checks that the repositories refuse to read it
 * as data.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using Xunit;
using Zentato.Network.Abstractions.Http.Interfaces.Resources;
using Zentato.Network.Abstractions.Http.Interfaces.Responses;
using Zentato.Network.Http.Responses;
using Zentato.Publisher.Application.Abstractions.Services;
using Zentato.Publisher.Bootstrap.Extensions;
using Zentato.Publisher.Data.Abstractions.Clients;
using Zentato.Publisher.Data.Abstractions.Repositories;
using Zentato.Publisher.Data.Exceptions;
using Zentato.Publisher.Model.Commom.Entities;
using Zentato.Publisher.Model.Components.Enums;
using Zentato.Publisher.Model.Exceptions;

namespace Zentato.Publisher.Tests.Data
{
    /// <summary>
    /// Answers of the update service (the stub service of stubs/, seeded from stubs/stub-data.json) as the program reads them.
    /// </summary>
    public class ServiceAnswerTests
    {
        [Fact]
        public async Task ComponentsListHoldsTheServiceComponentsButCatalogsWithTheirTypes()
        {
            var components = (await Program.Services().GetRequiredService<IComponentsService>().GetComponentsAsync()).ToList();

            // Catalogs (component type 2) are published from a catalog start, not picked from the list.
            Assert.Equal(new[] { 1, 10, 11, 12, 13, 14, 21 }, components.Select(c => c.ComponentId).OrderBy(id => id));
            // Name, friendly name and type are checked as one tuple so a failure shows all three
            // values at once.
            var plugin = components.Single(c => c.ComponentId == 12);
            Assert.Equal(("PluginSample", "Sample plugin", eComponentType.Plugins), (plugin.Name, plugin.FriendlyName, plugin.ComponentType.EComponentType));
            Assert.Equal(eComponentType.Tools, components.Single(c => c.ComponentId == 11).ComponentType.EComponentType);
        }

        [Fact]
        public async Task UpdateCheckGivesNullWithoutANewerVersionAndTheNewerVersionsAnswer()
        {
            var updates = Program.Services().GetRequiredService<IUpdatesRepository>();

            // The program's own version (1.0.0.0, none is set) is the newest seeded one.
            Assert.Null(await updates.GetUpdateAsync("1.0.0.0", "ZentatoPublisher"));
            Assert.Equal("http://127.0.0.1:5080/downloads/ZentatoPublisher-1.0.0.0.zip", (await updates.GetUpdateAsync("0.9.3.0", "ZentatoPublisher")).DownloadUrl);
        }

        [Fact]
        public async Task LicenceLookUpsRefuse()
        {
            var validation = Program.Services().GetRequiredService<IValidationService>();

            // The contract look-up answers 403, which its repository throws.
            var contract = await Assert.ThrowsAsync<RemoteRequestException>(() => validation.CanPublishSystemAsync("SN-TEST", "LIB100", 100));
            // The thrown exception keeps the status code the service answered.
            Assert.Equal(HttpStatusCode.Forbidden, contract.HttpStatusCode);
            // Given the same arguments, this check gives false instead of throwing.
            Assert.False(await validation.CanGeneratePublicationAsync("SN-TEST", "LIB100", 100));
            // Authentication reports a refusal in its result, with success false, the 403 code and
            // a message, instead of throwing.
            var authentication = await validation.ValidatePublisherAuthenticationAsync("SN-TEST", 20);
            Assert.Equal((false, 403), (authentication.Success, authentication.StatusCode));
            Assert.False(string.IsNullOrEmpty(authentication.StatusMessage));
        }

        [Fact]
        public async Task ServiceErrorAnswerBecomesTheRepositorysErrorResponse()
        {
            // Publication 999999 is not seeded; the service's error answer is expected back as a
            // response with an error code and PublicationId 0, not as an exception.
            var response = await Program.Services().GetRequiredService<IPublicationsRepository>().GetPublicationAsync(999999, "SN-TEST", 10);

            Assert.Equal(PublicationErrors.PublicationDatabaseConnectionError, response.PublicationErrors);
            Assert.Equal(0, response.PublicationId);
            // Null compatibilities are expected to come back as an InvalidParameters error in the
            // response.
            var compatibilities = await Program.Services().GetRequiredService<IPublicationsRepository>().PostCompatibleComponentsAsync("SN-TEST", 10, null);
            Assert.Equal(ComponentsErrors.InvalidParameters, compatibilities.ComponentErrors);
        }

        /// <summary>Answers every request with a server error and its JSON body.</summary>
        private sealed class FailingClient : IUpdateFunctionNetworkClient, IZentatoNetworkClient
        {
            /// <summary>
            /// Every resource gets the same 500 answer with a JSON body holding a message, so a
            /// repository that reads the body as data would not fail on parsing alone.
            /// </summary>
            public Task<IRemoteResponse> SendRequestAsync(IRemoteResource remoteResource, CancellationToken token = default) =>
                Task.FromResult<IRemoteResponse>(new RemoteResponse(HttpStatusCode.InternalServerError, new StringContent("{\"Message\":\"failed\"}"), null, false));

            /// <summary>
            /// There is no breaker here, so resetting it has nothing to do.
            /// </summary>
            public void ResetCircuit() { }
        }

        [Fact]
        public async Task ServerErrorIsNotReadAsProductsOrSignatures()
        {
            var client = new FailingClient();
            // The one client instance serves both network interfaces, and registering it after
            // ConfigureDependencies makes it the one resolved.
            var services = new ServiceCollection().AddSingleton(new PublisherConfig()).ConfigureDependencies()
                .AddSingleton<IUpdateFunctionNetworkClient>(client).AddSingleton<IZentatoNetworkClient>(client).BuildServiceProvider();
            var sas = services.GetRequiredService<ISasRepository>();

            // ThrowsAsync matches the exact type, so the products repository is expected to throw
            // a plain Exception, not a subclass.
            await Assert.ThrowsAsync<Exception>(() => services.GetRequiredService<IProductsRepository>().GetLicenseProductsAsync(new[] { 21 }));
            // Each token request is expected to throw a RemoteRequestException carrying the 500,
            // rather than return a token built from the error body.
            foreach (var call in new Func<Task>[] { () => sas.GetPublisherWriteContainerSasTokenAsync("files", "SN-TEST", 10),
                                                    () => sas.GetAddQueueTokenAsync("delta", "SN-TEST", 10),
                                                    () => sas.GetReadContainerTokenAsync("deltas", "SN-TEST", 10) })
                Assert.Equal(HttpStatusCode.InternalServerError, (await Assert.ThrowsAsync<RemoteRequestException>(call)).HttpStatusCode);
        }
    }
}
