/*
 * Normalizes a library id by padding a single digit from "0" to "9" with a leading zero, so "7"
 * becomes "07"; any other value, such as "10" or "a", is returned unchanged.
 */
using System;
using System.Linq;

namespace Zentato.Publisher.Application.Extensions
{
    public static class LibraryExtensions
    {
        public static string FixLibraryId(this string fromKey)
        {
            // A null fromKey throws NullReferenceException here, because Equals is called on it.
            var fromToKeys = fromToCollection.FirstOrDefault(x => fromKey.Equals(x[0]));

            if (fromToKeys != null)
                return fromToKeys[1];
            else
                return fromKey;
        }

        readonly static string[][] fromToCollection = new[] {
            new[] {"0", "00"},
            new[] {"1", "01"},
            new[] {"2", "02"},
            new[] {"3", "03"},
            new[] {"4", "04"},
            new[] {"5", "05"},
            new[] {"6", "06"},
            new[] {"7", "07"},
            new[] {"8", "08"},
            new[] {"9", "09"}
        };
    }
}
