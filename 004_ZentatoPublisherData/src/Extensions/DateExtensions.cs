/*
 * Maps a remote date reply to the domain Date, converting the day-type text into the enum.
 */
using System;
using Zentato.Publisher.Model.Date.DTOs;
using Zentato.Publisher.Model.Date.Entities;
using Zentato.Publisher.Model.Date.Enums;

namespace Zentato.Publisher.Data.Extensions
{
    internal static class DateExtensions
    {
        internal static Date MapToEntity(this DateGetResponse dateGetResponse)
        {
            if (dateGetResponse is null) return null;

            // Enum.Parse is case-sensitive here and throws when the text matches no member name or
            // number.
            return new Date(dateGetResponse.BaseDate, (eDayType)Enum.Parse(typeof(eDayType), dateGetResponse.DayType), dateGetResponse.NextBusinessDay);
        }
    }
}
