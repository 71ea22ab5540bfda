/*
 * Fetches the calendar data for one date over HTTP and maps the JSON reply to a Date entity,
 * handling a missing date separately from other failures.
 */
using System;
using System.Net;
using System.Threading.Tasks;
using Zentato.Publisher.Data.Abstractions.Clients;
using Zentato.Publisher.Data.Abstractions.Repositories;
using Zentato.Publisher.Data.Abstractions.Serializers;
using Zentato.Publisher.Data.Exceptions;
using Zentato.Publisher.Data.Extensions;
using Zentato.Publisher.Data.Resources;
using Zentato.Publisher.Model.Date.DTOs;
using Zentato.Publisher.Model.Date.Entities;

namespace Zentato.Publisher.Data.Repositories
{
    /// <summary>
    /// Reads the calendar information of a date from the calendar service. Not found means null.
    /// </summary>
    internal sealed class CalendarRepository : ICalendarRepository
    {
        private readonly ICalendarNetworkClient _calendarNetworkClient;
        private readonly IJsonSerializer _jsonSerializer;

        public CalendarRepository(ICalendarNetworkClient calendarNetworkClient, IJsonSerializer jsonSerializer)
        {
            _calendarNetworkClient = calendarNetworkClient;
            _jsonSerializer = jsonSerializer;
        }

        /// <summary>
        /// Sends one request built from the date, checks the status, then reads the body as a
        /// string, deserializes it as DateGetResponse and maps it with MapToEntity.
        /// </summary>
        public async Task<Date> GetDateInfo(DateTime date)
        {
            var resource = new GetDateInfoResource(date);

            var result = await _calendarNetworkClient.SendRequestAsync(resource);

            // The 404 check comes first, so a missing date never reaches the failure branch below.
            if (result.StatusCode == HttpStatusCode.NotFound)
                return null;

            // Any other non-success status, such as 500, throws RemoteRequestException carrying
            // that status code.
            if (!result.IsSuccessStatusCode)
                throw new RemoteRequestException(result.StatusCode);

            return _jsonSerializer.Deserialize<DateGetResponse>(await result.Content.ReadAsStringAsync()).MapToEntity();
        }
    }
}
