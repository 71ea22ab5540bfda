/*
 * Builds the POST body for publication logs by copying each PublicationLog entity into a
 * PublicationLogPostRequest and wrapping the whole batch in a PublicationLogsPostRequest.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Zentato.Publisher.Model.Commom.Entities;
using Zentato.Publisher.Model.Publications.DTOs;

namespace Zentato.Publisher.Data.Extensions
{
	internal static class PublisherLogsExtensions
	{
		public static PublicationLogsPostRequest MapToRequest(this List<PublicationLog> publicationLogs)
		{
			// A null or empty list returns null instead of a request with an empty Logs list, so
			// callers must handle the case where there is no body.
			if (publicationLogs == null || !publicationLogs.Any())
				return null;

			var publicationLogsPostRequest = new PublicationLogsPostRequest();

			var logsPostRequests = new List<PublicationLogPostRequest>();

			foreach (var publicationLog in publicationLogs)
			{
				// This resolves to the single-log overload below because the element type is
				// PublicationLog, and a null element becomes a null entry in Logs.
				var publicationLogPostRequest = publicationLog.MapToRequest();

				logsPostRequests.Add(publicationLogPostRequest);
			}

			publicationLogsPostRequest.Logs = logsPostRequests;

			return publicationLogsPostRequest;
		}

		public static PublicationLogPostRequest MapToRequest(this PublicationLog publicationLog)
		{
			return publicationLog == null
				? null
				: new PublicationLogPostRequest
				{
					PublicationId = publicationLog.PublicationId,
					Type = publicationLog.Type,
					Description = publicationLog.Description,
					CreationDate = publicationLog.CreationDate
				};
		}
	}
}
