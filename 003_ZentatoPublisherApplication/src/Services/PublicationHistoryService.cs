/*
 * Keeps two logs for a publishing run: a list of typed entries in a PublisherLogHelper, written to
 * disk through the IO service after each change, and an in-memory list of PublicationLog records
 * that is sent to the publications repository. SetFilePath must run before the members that save
 * without a path argument, since they write to the path it builds. RegisterUploadLogsAsync fills
 * the file count and size entries. FinalizePublicationLogsAsync adds machine, user and finish
 * records, stamps every record with the publication id and saves the disk entries.
 * PostPublicationLogsAsync sends the in-memory records.
 */
using Zentato.Publisher.Application.Abstractions.Services;
using Zentato.Publisher.Application.Exceptions;
using Zentato.Publisher.Application.Exceptions.Errors;
using Zentato.Publisher.Application.Helpers;
using Zentato.Publisher.Application.Infraestructure.App;
using Zentato.Publisher.Data.Abstractions.Repositories;
using Zentato.Publisher.Model.Commom.Entities;
using Zentato.Publisher.Model.Commom.Enums;
using Zentato.Publisher.Model.Components.Entities;
using Zentato.Publisher.Model.Logs.DTOs.Requests;
using Zentato.Publisher.Model.PublicationLogs.DTOs.Responses;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace Zentato.Publisher.Application.Services
{
    public class PublicationHistoryService : IPublicationHistoryService
    {
        private readonly PublisherConfig _publisherConfig;
        private readonly IIOService _ioService;
        private readonly IPublicationsRepository _publicationsRepository;

        /// <summary>
        /// Stays null until SetFilePath runs; LoadPublisherLogFile does not set it.
        /// </summary>
        private string _publicationLogFilePath;

        /// <summary>
        /// Starts empty and is replaced by LoadPublisherLogFile; its Logs list can be null, so
        /// every writer creates that list first.
        /// </summary>
        private PublisherLogHelper _publisherLogHelper = new PublisherLogHelper();
        /// <summary>
        /// Holds one record per log type, because InsertPublicationLogAsync removes an earlier
        /// record of the same type before adding.
        /// </summary>
        private readonly List<PublicationLog> _publicationLogs = new List<PublicationLog>();

        /// <summary>
        /// Dependencies are stored without null checks; _publisherConfig is dereferenced later when
        /// records are posted or finalized.
        /// </summary>
        public PublicationHistoryService(PublisherConfig publisherConfig, IIOService ioService, IPublicationsRepository publicationsRepository)
        {
            _publisherConfig = publisherConfig;
            _ioService = ioService;
            _publicationsRepository = publicationsRepository;
        }


        /// <summary>
        /// A missing file falls back to an empty helper, and the file's directory is then created
        /// so that a later save to that path has a folder to write into.
        /// </summary>
        public void LoadPublisherLogFile(string filePath)
        {
            if (File.Exists(filePath))
            {
                _publisherLogHelper = _ioService.Load<PublisherLogHelper>(filePath);
            }
            else
            {
                _publisherLogHelper = new PublisherLogHelper();
            }

            if (!Directory.Exists(Path.GetDirectoryName(filePath)))
            {
                Directory.CreateDirectory(Path.GetDirectoryName(filePath));
            }
        }


        /// <summary>
        /// register informations on current disk publication.log
        /// </summary>
        public void RegisterPublisherLog(eLogDataType logDataType)
        {

            if (_publisherLogHelper.Logs == null)
            {
                _publisherLogHelper.Logs = new List<PublisherLog>();
            }

            // The timestamp is local time, turned into text by ToString with the current culture.
            PublisherLog log = new PublisherLog(logDataType, DateTime.SpecifyKind(DateTime.Now, DateTimeKind.Unspecified).ToString());

            _publisherLogHelper.Logs.Add(log);

            _ioService.Save(_publisherLogHelper, _publicationLogFilePath);
        }


        public void RegisterPublisherLog(eLogDataType logDataType, string filePath)
        {

            if (_publisherLogHelper.Logs == null)
            {
                _publisherLogHelper.Logs = new List<PublisherLog>();
            }

            PublisherLog log = new PublisherLog(logDataType, DateTime.SpecifyKind(DateTime.Now, DateTimeKind.Unspecified).ToString());

            // Unlike the overload without a path, an earlier entry of the same type is removed
            // first, so the new timestamp replaces it rather than adding a second; only the first
            // match is removed.
            if (_publisherLogHelper.Logs.Any(l => l.LogType.Equals(logDataType)))
            {
                _publisherLogHelper.Logs.Remove(_publisherLogHelper.Logs.FirstOrDefault(l => l.LogType.Equals(logDataType)));
            }

            _publisherLogHelper.Logs.Add(log);

            _ioService.Save(_publisherLogHelper, filePath);
        }


        /// <summary>
        /// register informations on current disk publication.log
        /// </summary>
        public void RegisterPublisherLog(eLogDataType code, long value)
        {
            if (_publisherLogHelper.Logs == null)
            {
                _publisherLogHelper.Logs = new List<PublisherLog>();
            }

            // Appends without checking for an existing entry; UpdateLogFile calls this overload
            // only when no entry of the type exists yet.
            PublisherLog log = new PublisherLog(code, value.ToString());

            _publisherLogHelper.Logs.Add(log);

            _ioService.Save(_publisherLogHelper, _publicationLogFilePath);
        }

        /// <summary>
        /// register informations on the given publication.log
        /// </summary>
        public void RegisterPublisherLog(eLogDataType code, long value, string filePath)
        {
            if (_publisherLogHelper.Logs == null)
            {
                _publisherLogHelper.Logs = new List<PublisherLog>();
            }

            // Appends even when the type is already present, then saves the whole list to the
            // given path rather than the one set by SetFilePath.
            PublisherLog log = new PublisherLog(code, value.ToString());

            _publisherLogHelper.Logs.Add(log);

            _ioService.Save(_publisherLogHelper, filePath);
        }


        /// <summary>
        /// Insert publication log to publish
        /// </summary>
        public async Task RegisterUploadLogsAsync(List<ComponentFile> componentFiles = null)
        {
            // A null argument leaves this list empty, so all three entries are logged as 0 and the
            // upload record gets "0".
            var files = new List<ComponentFile>();
            if (componentFiles != null)
            {
                files = componentFiles.ToList();
            }

            long filesSize = 0;

            if (files != null && files.Count > 0)
            {
                // Lenght values are parsed as text, summed, and turned back into text at each
                // step, so the result is the total byte count as a long. For example
                // "100","250","50" gives "350" and then 350. Any value that is not an integer
                // makes long.Parse throw.
                filesSize = long.Parse(files.Select(e => e.Lenght).Aggregate((i, j) => (long.Parse(i) + long.Parse(j)).ToString()));
            }

            // Each UpdateLogFile call overwrites an existing entry for its type rather than adding
            // another one.
            UpdateLogFile(eLogDataType.ComponentFileCount, files.Count);
            UpdateLogFile(eLogDataType.ComponentFileCountUploaded, files.Where(c => c.Uploaded).Count());
            UpdateLogFile(eLogDataType.ComponentFilesSize, filesSize);

            // The upload record carries the count of uploaded files as text; for three files of
            // which two are uploaded it is "2".
            await InsertPublicationLogAsync(ePublicationLogTypes.UploadFiles, files.Where(f => f.Uploaded).Count().ToString());
        }


        public async Task PostPublicationLogsAsync()
        {
            try
            {
                // Posting requires at least one disk-backed entry; with none, this
                // ArgumentNullException is caught below and wrapped.
                if (_publisherLogHelper.Logs == null || !_publisherLogHelper.Logs.Any())
                {
                    throw new ArgumentNullException("Logs");
                }

                // Each in-memory record is mapped with its type name as text and a null last
                // argument.
                var publicationLogsPostRequest = new PublicationLogsPostRequest(

                    _publicationLogs.Select(p =>
                    new PublicationLogPostRequest(p.PublicationId, p.Type.ToString(), p.CreationDate, p.Description, null))
                );

                // Value on a missing component id throws InvalidOperationException, which the
                // catch below wraps like any other failure.
                var response = await _publicationsRepository.PostPublicationLogsAsync(publicationLogsPostRequest, _publisherConfig?.PublicationIni?.SerialNumber, (_publisherConfig?.Component?.ComponentId).Value);

                // A null response, or one with a null or empty response list, counts as a failed
                // post.
                if (response == null || response.PublicationLogPostResponses == null || !response.PublicationLogPostResponses.Any())
                {
                    throw new CustomException<PublicationErrors>(PublicationErrors.ErrorPostingPublicationLog, new Exception("Error while Posting Publication Logs"));
                }
            }
            catch (Exception ex)
            {
                // Every failure leaves as a CustomException with ErrorPostingPublicationLog, so
                // one thrown inside the try ends up nested as the inner exception of another.
                throw new CustomException<PublicationErrors>(PublicationErrors.ErrorPostingPublicationLog, ex);
            }
        }


        public async Task FinalizePublicationLogsAsync(int publicationId)
        {
            // These records are inserted before SetLogsPublicationId runs so that they also
            // receive the publication id.
            await AddPublicationInformationLogs();

            await InsertPublicationLogAsync(ePublicationLogTypes.FinishedPublicationProccess);

            SetLogsPublicationId(publicationId);

            // The saved helper holds a copy of the disk-backed entry list, not the PublicationLog
            // records.
            var publisherLogHelper = GenerateHelperXml();

            _ioService.Save(publisherLogHelper, _publicationLogFilePath);
        }



        public async Task InsertPublicationLogAsync(ePublicationLogTypes type, string description = null)
        {
            // The work runs on a thread-pool thread; every caller in this class awaits each call
            // before starting the next, so two calls never change the list at once.
            await Task.Run(() =>
            {
                PublicationLog publicationLog = new PublicationLog(type.ToString(), description, DateTime.SpecifyKind(DateTime.Now, DateTimeKind.Unspecified));

                // Records are matched by type name, so inserting UploadFiles twice leaves only the
                // second one, now at the end of the list.
                if (_publicationLogs.Any(p => p.LogType.Equals(type.ToString())))
                {
                    _publicationLogs.Remove(_publicationLogs.FirstOrDefault(p => p.LogType.Equals(type.ToString())));
                }

                _publicationLogs.Add(publicationLog);
            });

        }



        public void SetFilePath(string componentFilesListName)
        {
            // For a list name of "batch" the path is BASETEMPFOLDER, then batch, then
            // publication.log, joined with the platform's separator.
            _publicationLogFilePath = Path.Combine(ApplicationInfo.BASETEMPFOLDER, componentFilesListName, "publication.log");
        }



        /// <summary>
        /// An existing entry of this type has its value overwritten in place. When there is none, a
        /// new entry is appended, to a new list if there is none yet.
        /// </summary>
        private void UpdateLogFile(eLogDataType code, long value)
        {
            // Logs may be null here; the null-conditional then yields no entry, and the append
            // branch creates the list.
            var log = _publisherLogHelper.Logs?.FirstOrDefault(l => l.LogType == code);

            if (log == null)
            {
                RegisterPublisherLog(code, value);
            }
            else
            {
                // Every entry with this code is overwritten; an entry ComponentFileCount holding
                // "3" and a value of 5 ends up holding "5".
                _publisherLogHelper.Logs.ForEach((l) =>
                {
                    if (l.LogType != code)
                    {
                        return;
                    }

                    l.SetValue(value.ToString());
                });

                // The append branch saves inside RegisterPublisherLog, so both branches persist
                // the change to the SetFilePath location.
                _ioService.Save(_publisherLogHelper, _publicationLogFilePath);
            }
        }


        private async Task AddPublicationInformationLogs()
        {
            await InsertPublicationLogAsync(ePublicationLogTypes.MachineName, Environment.MachineName);
            await InsertPublicationLogAsync(ePublicationLogTypes.UserName, Environment.UserName);

            // The config itself must be non-null; only the serial-number record is skipped when
            // PublicationIni is missing.
            if (_publisherConfig.PublicationIni != null)
            {
                await InsertPublicationLogAsync(ePublicationLogTypes.ComputerNumber, _publisherConfig.PublicationIni.SerialNumber);
            }
        }

        private void SetLogsPublicationId(int publicationId)
        {
            // Zero or a negative id is rejected before any record is changed.
            if (publicationId <= 0)
            {
                throw new ArgumentNullException(nameof(publicationId));
            }

            var logs = _publicationLogs;

            // With no records there is nothing to stamp; the id check has already run.
            if (logs == null || !logs.Any())
            {
                return;
            }

            for (int i = 0; i < logs.Count; i++)
            {
                logs[i].SetPublicationId(publicationId);
            }
        }


        private PublisherLogHelper GenerateHelperXml()
        {
            // ToList copies the list, so later additions to the helper's list don't reach the
            // saved object, but the entries themselves are shared; a null Logs list makes ToList
            // throw.
            return new PublisherLogHelper { Logs = _publisherLogHelper.Logs.ToList() };
        }

    }
}
