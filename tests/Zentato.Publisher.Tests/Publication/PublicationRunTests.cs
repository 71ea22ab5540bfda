/*
 * Integration tests that drive whole publication runs through the Run helper against blob storage
 * and the stub service. Each test builds a config for a seeded component, writes source files with
 * Run.File and runs the steps with Run.RunAsync. It then checks the zipped blobs stored under each
 * file's MD5, the stub's publication and request state, and what is left in the temp and backup
 * folders. The cases cover each component kind, a repeated run, a cancelled run, a resumed or
 * dropped run and a file name the run rejects.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using Xunit;
using Zentato.Publisher.Application.Exceptions;
using Zentato.Publisher.Model.Commom.Entities;
using Zentato.Publisher.Model.Commom.Enums;

namespace Zentato.Publisher.Tests.Publication
{
    [Collection("stand-ins")]
    public class PublicationRunTests
    {
        /// <summary>
        /// Seeded component ids passed to Run.ConfigAsync; Program (1) and Catalog (20) also appear
        /// as compatible component ids in expected results.
        /// </summary>
        private const int Program = 1, General = 10, Tools = 11, Plugins = 12, Catalog = 20;

        /// <summary>
        /// Sorting the (id, version) tuples compares by id, then by version, so the assertions do
        /// not depend on the order the stub returns them in.
        /// </summary>
        private static (int, string)[] Compatibilities(JsonElement publication) =>
            publication.GetProperty("Compatibilities").EnumerateArray()
                .Select(c => (c.GetProperty("CompatibleComponentId").GetInt32(), c.GetProperty("CompatibilityVersion").GetString())).OrderBy(c => c).ToArray();

        [Fact]
        public async Task GeneralRunStoresItsFilesFinishesThePublicationBacksUpAndCleans()
        {
            var config = await Run.ConfigAsync(General);
            var readme = Run.File(config, "readme.txt");
            var data = Run.File(config, Path.Combine("sub", "data.bin"));
            var uploads = new System.Collections.Generic.List<string>();
            // A source folder chosen with a trailing separator.
            var folderName = Path.GetFileName(config.SourceFolder);
            // The trailing separator must not reach the listed paths, which start with the
            // folder's own name, as in "folder" and "folder/sub".
            config.SourceFolder += Path.DirectorySeparatorChar;

            // Each Uploading report's description is collected; the test expects these to be
            // exactly the MD5s of the uploaded files.
            var run = await Run.RunAsync(config, progress: (info, step) => { if (step == ePublicationSteps.Uploading) uploads.Add(info.Description); });

            await Run.AssertPublishedAsync(run, readme, data);
            // Both sides are sorted because upload order is not fixed.
            Assert.Equal(new[] { Run.Md5(readme), Run.Md5(data) }.OrderBy(m => m), uploads.OrderBy(m => m));
            Assert.Equal(new[] { folderName, folderName + "/sub" }, run._componentFilesList.ComponentFiles.Select(f => f.RelativePath).OrderBy(p => p));
            // The backup lands under SaveCopyFolder/component name and keeps the "sub" layout.
            Assert.Equal(File.ReadAllText(data), File.ReadAllText(Path.Combine(config.SaveCopyFolder, config.Component.Name, "sub", "data.bin")));
            // After CleanTempFolder, neither the working copy folder nor the control list may
            // remain.
            Assert.False(Directory.Exists(run._componentFilesList.BasePath));
            Assert.False(File.Exists(Path.Combine(Run.TempFolder(config), "ControlList.xml")));
        }

        [Fact]
        public async Task ToolsRunIsCompatibleWithTheProgramVersion()
        {
            var config = await Run.ConfigAsync(Tools);
            var tool = Run.File(config, Path.Combine("Tools", "tool.exe"));

            var publication = await Run.AssertPublishedAsync(await Run.RunAsync(config), tool);

            // "1.0.0" is the default ComponentVersion set by Run.ConfigAsync.
            Assert.Equal("1.0.0", publication.GetProperty("Version").GetString());
            // A tools run is made compatible with the program (1) at the config's ZentatoVersion,
            // "5.2".
            Assert.Equal(new[] { (1, "5.2") }, Compatibilities(publication));
        }

        [Fact]
        public async Task ProgramRunCarriesTheVersionItWasGiven()
        {
            var config = await Run.ConfigAsync(Program);
            // Replaces the "1.0.0" default, so the assertion below proves the given version is
            // used.
            config.ComponentVersion = "7.3.1";
            var binary = Run.File(config, Path.Combine("bin", "program.exe"));

            var publication = await Run.AssertPublishedAsync(await Run.RunAsync(config), binary);

            Assert.Equal("7.3.1", publication.GetProperty("Version").GetString());
        }

        [Fact]
        public async Task PluginsRunStoresPluginDataEncryptedAndTakesItsHostApplicationsAsCompatibilities()
        {
            var config = await Run.ConfigAsync(Plugins);
            var library = Run.File(config, Path.Combine("Program", "Plugins", "Sample", "sample.dll"));
            // The fresh Guid makes the content new to storage; the two Host entries should become
            // the publication's compatibilities.
            var pluginData = Run.File(config, Path.Combine("Program", "Plugins", "Sample", "plugin.data"),
                $"<Plugin Version=\"2.1.0\" Build=\"{Guid.NewGuid()}\"><HostApplications><Host ComponentId=\"1\" MinVersion=\"5.1\" /><Host ComponentId=\"20\" MinVersion=\"3.0\" /></HostApplications></Plugin>");

            var run = await Run.RunAsync(config);

            var publication = await Run.AssertPublishedAsync(run, library);
            var listed = run._componentFilesList.ComponentFiles.Single(f => f.Name == "plugin.data");
            // The listed MD5 differs from the plain file's, so what is stored is not the source
            // bytes.
            Assert.NotEqual(Run.Md5(pluginData), listed.MD5);
            Assert.True((await Run.Blob("files", listed.MD5).ExistsAsync()).Value);
            // Taken from the hosts' ComponentId and MinVersion, sorted by id.
            Assert.Equal(new[] { (1, "5.1"), (20, "3.0") }, Compatibilities(publication));
        }

        [Fact]
        public async Task CatalogRunAddsTheSystemPluginControlFileAndIsCompatibleWithItsPluginAndTheProgram()
        {
            var config = await Run.ConfigAsync(Catalog);
            config.PublicationIni = new PublicationIni { SerialNumber = "SN-TEST", LibraryId = "LIB100", ProductId = "100" };
            var parts = Run.File(config, Path.Combine("Catalog", "parts.xml"));

            var run = await Run.RunAsync(config);

            var publication = await Run.AssertPublishedAsync(run, parts);
            var control = run._componentFilesList.ComponentFiles.Single(f => f.Name == "pluginsControl.data");
            // The added control file is listed under Program/Plugins, not under the source folder.
            Assert.Equal("Program/Plugins", control.RelativePath);
            Assert.True((await Run.Blob("files", control.MD5).ExistsAsync()).Value);
            // The publication list blob is named by the publication id and must reference the
            // control file's MD5.
            var storedList = (await Run.Blob("publicationslist", run._componentFilesList.PublicationId.ToString()).DownloadContentAsync()).Value.Content.ToString();
            Assert.Contains(control.MD5, storedList);
            // The seeded system plugin (component 21, publication 1.0.0) and the program (component 1).
            Assert.Equal(new[] { (1, "5.2"), (21, "1.0.0") }, Compatibilities(publication));
        }

        [Fact]
        public async Task SecondRunOfTheSameFilesUploadsNothing()
        {
            var config = await Run.ConfigAsync(General);
            var file = Run.File(config, "same.txt");
            var first = await Run.RunAsync(config);
            // The ETag changes if the blob is rewritten, so comparing it after the second run
            // proves nothing was uploaded again.
            var stored = (await Run.Blob("files", Run.Md5(file)).GetPropertiesAsync()).Value.ETag;

            var second = await Run.RunAsync(config);

            await Run.AssertPublishedAsync(second, file);
            // Even with no changed files, the second run still creates its own publication.
            Assert.NotEqual(first._componentFilesList.PublicationId, second._componentFilesList.PublicationId);
            // The second request's delta lists no ComponentFile, since every file was already
            // stored.
            var delta = XDocument.Parse((await Run.Blob("deltas", second._componentFilesList.RequestId).DownloadContentAsync()).Value.Content.ToString());
            Assert.Empty(delta.Descendants("ComponentFile"));
            Assert.Equal(stored, (await Run.Blob("files", Run.Md5(file)).GetPropertiesAsync()).Value.ETag);
        }

        [Fact]
        public async Task CancelledRunStopsAndItsCancelMessageReachesTheWorker()
        {
            var config = await Run.ConfigAsync(General);
            var files = Enumerable.Range(0, 3).Select(i => Run.File(config, $"file{i}.txt")).ToArray();
            var cts = new CancellationTokenSource();

            // Cancelled while copying the first file, as the cancel button does.
            var run = await Run.RunAsync(config, cts, progress: (_, step) => { if (step == ePublicationSteps.BackingupTempFiles) cts.Cancel(); });

            // Only the first file reached the working folder before the cancel took effect.
            Assert.Single(Directory.GetFiles(run._componentFilesList.BasePath));
            // Zero means no publication was ever created.
            Assert.Equal(0, run._componentFilesList.PublicationId);
            await Run.WaitForRequestAsync(run._componentFilesList.RequestId, "Cancelled");
            // Once the worker has the Cancelled state, the request blob itself is removed.
            Assert.False((await Run.Blob("requests", run._componentFilesList.RequestId).ExistsAsync()).Value);
            Assert.False(File.Exists(Path.Combine(Run.TempFolder(config), "ControlList.xml")));
            // A file that was never copied is never uploaded.
            Assert.False((await Run.Blob("files", Run.Md5(files[1])).ExistsAsync()).Value);
        }

        [Fact]
        public async Task LeftRunIsResumedFromItsControlListOrDropped()
        {
            var config = await Run.ConfigAsync(General);
            var file = Run.File(config, "left.txt");
            // With toTheEnd false the run stops after copying, leaving its control list and
            // working files behind.
            var left = await Run.RunAsync(config, toTheEnd: false);

            // ContinuePublication makes RunAsync start at PreUploadAsync, resuming from the
            // control list instead of copying again.
            config.ContinuePublication = true;
            var resumed = await Run.RunAsync(config);

            await Run.AssertPublishedAsync(resumed, file);
            // The resumed run keeps the left run's request id rather than opening a new request.
            Assert.Equal(left._componentFilesList.RequestId, resumed._componentFilesList.RequestId);

            var dropConfig = await Run.ConfigAsync(General);
            var dropped = Run.File(dropConfig, "dropped.txt");
            var requestId = (await Run.RunAsync(dropConfig, toTheEnd: false))._componentFilesList.RequestId;
            // A run that finds a left publication and then cleans it, as a cancelled resume does.
            var service = Run.Service(dropConfig, new CancellationTokenSource());

            await service.PreUploadAsync();
            await service.CleanOldPublicationAsync();

            await Run.WaitForRequestAsync(requestId, "Cancelled");
            // Only the log is left in the temp folder once the old publication is dropped.
            Assert.Equal(new[] { "publication.log" }, Directory.GetFiles(Run.TempFolder(dropConfig)).Select(Path.GetFileName));
            Assert.False((await Run.Blob("files", Run.Md5(dropped)).ExistsAsync()).Value);
        }

        [Fact]
        public async Task InvalidFileNameStopsTheRunWithALogListingIt()
        {
            var config = await Run.ConfigAsync(General);
            Run.File(config, "good.txt");
            // This name is the one the run rejects; good.txt must not be listed.
            var bad = Run.File(config, Path.Combine("sub", "bad#name.txt"));

            var e = await Assert.ThrowsAsync<InvalidFilesException>(() => Run.RunAsync(config));

            // The exception's FilePath is a log holding one full path per rejected file.
            Assert.Equal(new[] { bad }, File.ReadAllLines(e.FilePath));
            // A rejected run leaves no control list behind to resume from.
            Assert.False(File.Exists(Path.Combine(Run.TempFolder(config), "ControlList.xml")));
        }
    }
}
