/*
 * Supplies two comparisons: ComponentFile equality and hashing by the MD5 value alone, so files
 * with the same content count as duplicates, and an ordering of version strings that goes through
 * CompareVersion.
 */
using Zentato.Publisher.Model.Components.Entities;
using System.Collections.Generic;

namespace Zentato.Publisher.Application.Extensions
{
    internal sealed class ComparerExtensions : IEqualityComparer<ComponentFile>, IComparer<object>
    {
        public bool Equals(ComponentFile x, ComponentFile y)
        {
            if (x.MD5.Equals(y.MD5))
                return true;
            else
                return false;
        }

        public int GetHashCode(ComponentFile obj)
        {
            return obj.MD5.GetHashCode();
        }

        public int Compare(object x, object y)
        {
            // Both arguments must be strings; any other type throws InvalidCastException on these
            // casts.
            var versionToCompare = (string)y;
            var version = (string)x;

            return version.CompareVersion(versionToCompare);
        }
    }
}
