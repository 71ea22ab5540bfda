/*
 * Writes one exception record, stamped with the current user's identity, as JSON to Log.json in a
 * fixed subfolder of the temp folder. Each call overwrites the file, so only the latest record is
 * kept.
 */
using Zentato.Publisher.Application.Abstractions.Services;
using Zentato.Publisher.Data.Abstractions.Serializers;
using Zentato.Publisher.Model.Logs.Entities;
using Zentato.Publisher.Security.Providers;
using System;
using System.IO;

namespace Zentato.Publisher.Application.Services
{
    internal sealed class LogService : ILogService
    {
        private readonly IJsonSerializer _jsonSerializer;

        public LogService(IJsonSerializer jsonSerializer)
        {
            _jsonSerializer = jsonSerializer;
        }

        public void Log(Exception ex, int? accountId = 0, int? productId = 0, string productName = null, string exception = null)
        {
            var userId = IdentityProvider.GetUserId();
            var userName = IdentityProvider.GetUserName();
            var isInternalUser = IdentityProvider.IsInternalUser();

            // Only an explicit null account id is looked up; the default 0 passes through
            // unchanged.
            if (!accountId.HasValue)
                accountId = IdentityProvider.GetAccountId();

            // The inner exception text is stored in its own field and may be null.
            var logObj = new Log(accountId, userId, userName, isInternalUser, productId, productName, ex.ToString(), ex?.InnerException?.ToString(), exception);

            try
            {
                var log = _jsonSerializer.Serialize(logObj);

                var publisherLogDirectory = Path.Combine(Path.GetTempPath(), "ZentatoPublisher");

                var filePath = Path.Combine(publisherLogDirectory, "Log.json");

                // The folder is created on first use so WriteAllText can succeed.
                if (!Directory.Exists(publisherLogDirectory))
                    Directory.CreateDirectory(publisherLogDirectory);

                File.WriteAllText(filePath, log);
            }
            catch (Exception processEx)
            {
                throw processEx;
            }
        }
    }
}
