/*
 * Checks program rules through services resolved from Program.Services(), which builds a new
 * provider on each call, so no singleton state passes between tests. Tests that touch files work
 * in a new folder from Program.TempFolder(). Two tests write to places that outlive the test: the
 * upload-log test under ApplicationInfo.BASETEMPFOLDER and the error test in a fixed Log.json in
 * the temp path. They use Guid-based names or messages so earlier runs cannot match.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using Microsoft.Extensions.DependencyInjection;
using Xunit;
using Zentato.Publisher.Application.Abstractions.Services;
using Zentato.Publisher.Application.Exceptions;
using Zentato.Publisher.Application.Exceptions.Errors;
using Zentato.Publisher.Application.Extensions;
using Zentato.Publisher.Application.Infraestructure.App;
using Zentato.Publisher.Model.Commom.Enums;
using Zentato.Publisher.Model.Components.Entities;

namespace Zentato.Publisher.Tests.Application
{
    public class RuleTests
    {
        [Fact]
        public async Task BlankSerialNumberOrLibraryIdThrowsItsError()
        {
            var validationService = Program.Services().GetRequiredService<IValidationService>();

            // A serial of a single space must count as blank, so the check is expected to trim,
            // not only to test for empty; each call has the other argument valid so only one error
            // can apply.
            var noSerial = await Assert.ThrowsAsync<CustomException<CommomErrors>>(() => validationService.CanPublishSystemAsync(" ", "library", 1));
            var noLibrary = await Assert.ThrowsAsync<CustomException<CommomErrors>>(() => validationService.CanPublishSystemAsync("serial", "", 1));

            Assert.Equal(CommomErrors.InvalidSerialNumber, noSerial.ErrorCode);
            Assert.Equal(CommomErrors.InvalidLibraryId, noLibrary.ErrorCode);
        }

        [Fact]
        public void CompareVersionOrdersNumericPartsFromTheLeft()
        {
            // Parts are compared as numbers, not as text: 10 > 9 gives 1, where string order would
            // put "1.10" first.
            Assert.Equal(1, "1.10".CompareVersion("1.9"));
            // With equal leading parts, the version with fewer parts is the smaller, so "1.2" and
            // "1.2.0" are not equal.
            Assert.Equal(-1, "1.2".CompareVersion("1.2.0"));
            Assert.Equal(1, "1.2.0".CompareVersion("1.2"));
            Assert.Equal(0, "5.60.16.99".CompareVersion("5.60.16.99"));
            // A part that is not a number is expected to give 0 rather than an exception, even
            // against a version with fewer parts.
            Assert.Equal(0, "x.1".CompareVersion("0"));
        }

        [Fact]
        public void BackupCopiesTheTreeReportingEachFileAndStopsWhenCancelled()
        {
            // Two files at different depths, with an empty-of-files folder between them, so the
            // report count shows whether folders are reported too.
            var source = Program.TempFolder();
            File.WriteAllText(Path.Combine(source.FullName, "root.txt"), "root");
            Directory.CreateDirectory(Path.Combine(source.FullName, "sub", "deeper"));
            File.WriteAllText(Path.Combine(source.FullName, "sub", "deeper", "leaf.txt"), "leaf");
            var backupService = Program.Services().GetRequiredService<IBackupService>();
            var reported = new List<(string, ePublicationSteps)>();
            backupService.SetReportProgressAction((info, step) => reported.Add((info.Description, step)));

            var dest = Path.Combine(Program.TempFolder().FullName, "copy");
            backupService.BackupCopyFiles(source.FullName, dest, new CancellationTokenSource());

            Assert.Equal("leaf", File.ReadAllText(Path.Combine(dest, "sub", "deeper", "leaf.txt")));
            Assert.Equal("root", File.ReadAllText(Path.Combine(dest, "root.txt")));
            // Two reports for two files: one report per file copied and none per folder.
            Assert.Equal(2, reported.Count);
            Assert.All(reported, r => Assert.Equal(ePublicationSteps.PerformingBackup, r.Item2));

            var cancelled = new CancellationTokenSource();
            cancelled.Cancel();
            // A new temp folder, so this run cannot find the files of the first copy.
            var stopped = Path.Combine(Program.TempFolder().FullName, "copy");
            backupService.BackupCopyFiles(source.FullName, stopped, cancelled);

            // GetFileSystemEntries throws on a missing folder, so the cancelled copy is expected
            // to create the destination and then copy nothing.
            Assert.Empty(Directory.GetFileSystemEntries(stopped));
        }

        [Fact]
        public void InvalidFilesInDirectoryFindsFilesAndFoldersOfTheWholeTree()
        {
            var source = Program.TempFolder();
            File.WriteAllText(Path.Combine(source.FullName, "good.txt"), "");
            File.WriteAllText(Path.Combine(source.FullName, "a#b.txt"), "");
            // This name holds '#' yet is absent from the expected result, so the search is
            // expected to leave it out.
            File.WriteAllText(Path.Combine(source.FullName, ".hidden#"), "");
            Directory.CreateDirectory(Path.Combine(source.FullName, "bad%folder"));
            Directory.CreateDirectory(Path.Combine(source.FullName, "sub"));
            File.WriteAllText(Path.Combine(source.FullName, "sub", "c&d.txt"), "");

            // Paths are made relative and sorted so the assertion does not depend on enumeration
            // order or on the temp root.
            var invalid = source.GetInvalidFilesInDirectory("#%&").Select(p => Path.GetRelativePath(source.FullName, p)).OrderBy(p => p).ToList();

            // A folder name counts as well as file names, and files in subfolders are found with
            // their relative path.
            Assert.Equal(new[] { "a#b.txt", "bad%folder", Path.Combine("sub", "c&d.txt") }, invalid);
        }

        [Fact]
        public void SaveCopyFolderIsCreatedAndCheckedForWriting()
        {
            var ioService = Program.Services().GetRequiredService<IIOService>();
            var folder = Path.Combine(Program.TempFolder().FullName, "backup", "copy");
            var underAFile = Path.Combine(Program.TempFolder().FullName, "file.txt");
            File.WriteAllText(underAFile, "");

            // The folder two levels down does not exist yet: null means no error, and the folder
            // is then expected to exist and be empty, so anything written to test it is removed.
            Assert.Null(ioService.DirectoryChosenIsValid(folder));
            Assert.Empty(Directory.GetFileSystemEntries(folder));
            // A folder cannot be created under an existing file, so the check is expected to throw
            // an IOException or a subtype rather than return an error.
            Assert.ThrowsAny<IOException>(() => ioService.DirectoryChosenIsValid(Path.Combine(underAFile, "copy")));
        }

        [Fact]
        public async Task UploadLogHoldsOneFileCountAndTheSizeBeyondTwoGigabytes()
        {
            var history = Program.Services().GetRequiredService<IPublicationHistoryService>();
            var name = Guid.NewGuid().ToString("N");
            var logPath = Path.Combine(ApplicationInfo.BASETEMPFOLDER, name, "publication.log");
            history.SetFilePath(name);
            history.LoadPublisherLogFile(logPath);
            // Each size is 2,000,000,000, and only the first is marked uploaded.
            var files = new List<ComponentFile> { new() { Lenght = "2000000000", Uploaded = true }, new() { Lenght = "2000000000" } };

            await history.RegisterUploadLogsAsync(files);
            // A second registration of the same list must not add up: the expected values stay 2,
            // 1 and 4000000000, not doubled.
            await history.RegisterUploadLogsAsync(files);

            // Reads the log anew on each call; Single fails if a log type was written twice, so
            // repeated registrations must replace their entries.
            string Value(eLogDataType type) => XDocument.Load(logPath).Descendants("Log").Single(l => (string)l.Attribute("LogType") == type.ToString()).Attribute("Value").Value;
            // 2,000,000,000 + 2,000,000,000 = 4,000,000,000, above int.MaxValue (2,147,483,647),
            // so the size must be summed without overflowing an int.
            Assert.Equal(("2", "1", "4000000000"), (Value(eLogDataType.ComponentFileCount), Value(eLogDataType.ComponentFileCountUploaded), Value(eLogDataType.ComponentFilesSize)));
        }

        [Fact]
        public void ErrorsAreWrittenToTheLogFile()
        {
            // A new Guid message, so a match cannot come from an older entry in the shared log
            // file.
            var message = Guid.NewGuid().ToString();

            Program.Services().GetRequiredService<ILogService>().Log(new InvalidOperationException(message, new Exception("inner cause")));

            var log = File.ReadAllText(Path.Combine(Path.GetTempPath(), "ZentatoPublisher", "Log.json"));
            Assert.Contains(message, log);
            // The inner exception's message is expected in the file too, not only the outer one.
            Assert.Contains("inner cause", log);
        }
    }
}
