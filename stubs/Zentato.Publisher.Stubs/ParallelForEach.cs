// Stand-in for Dasync.Collections (package AsyncEnumerator, not served here): ParallelForEachAsync hands on to Parallel.ForEachAsync.
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Dasync.Collections
{
    public static class ParallelForEachExtensions
    {
        /// <summary>Runs asyncItemAction for each item, at most maxDegreeOfParallelism at a time (0: no limit).</summary>
        public static Task ParallelForEachAsync<T>(this IEnumerable<T> collection, Func<T, Task> asyncItemAction,
            int maxDegreeOfParallelism = 0, CancellationToken cancellationToken = default)
        {
            var options = new ParallelOptions
            {
                MaxDegreeOfParallelism = maxDegreeOfParallelism > 0 ? maxDegreeOfParallelism : -1,
                CancellationToken = cancellationToken
            };
            return Parallel.ForEachAsync(collection, options, async (item, _) => await asyncItemAction(item));
        }
    }
}
