/*
 * Gets a Date entity for a given DateTime, asynchronously.
 */
using System;
using System.Threading.Tasks;
using Zentato.Publisher.Model.Date.Entities;

namespace Zentato.Publisher.Data.Abstractions.Repositories
{
    public interface ICalendarRepository
    {
        Task<Date> GetDateInfo(DateTime date);
    }
}
