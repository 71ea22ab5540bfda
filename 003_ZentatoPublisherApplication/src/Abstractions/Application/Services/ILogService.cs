/*
 * Logs an exception. Account and product ids default to 0, and the text fields to null.
 */
using System;

namespace Zentato.Publisher.Application.Abstractions.Services
{
    public interface ILogService
    {
        void Log(Exception ex, int? accountId = 0, int? productId = 0, string productName = null, string exception = null);
    }
}
