using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace libmpv.Extensions
{
    public static class AsyncEnumerableExtensions
    {
        /// <summary>Runs the action on each item until the token is cancelled; returns how many items it ran on.</summary>
        public static int ForEachEnumerable<T>(this IEnumerable<T> source, Action<T> action, CancellationToken token = default)
        {
            var count = 0;
            foreach (var item in source)
            {
                if (token.IsCancellationRequested)
                    break;
                action(item);
                count++;
            }
            return count;
        }

        /// <summary>
        /// Runs the action on each item with its index, the first item getting startIndex, until
        /// the token is cancelled; returns how many items it ran on.
        /// </summary>
        public static int ForEachEnumerable<T>(this IEnumerable<T> source, Action<T, int> action, int startIndex = 0, CancellationToken token = default)
        {
            var index = startIndex;
            foreach (var item in source)
            {
                if (token.IsCancellationRequested)
                    break;
                action(item, index++);
            }
            return index - startIndex;
        }

        /// <summary>The same for a collection that is not generic, such as ItemCollection.</summary>
        public static int ForEachEnumerable(this IEnumerable source, Action<object> action)
        {
            var count = 0;
            foreach (var item in source)
            {
                action(item);
                count++;
            }
            return count;
        }

        /// <summary>
        /// Runs body on the items with at most maxDegreeOfParallelism running at once; a cancelled
        /// token ends the run quietly, as it stops ForEachEnumerable.
        /// </summary>
        public static async Task ParallelForEachAsync<T>(IEnumerable<T> source, Func<T, CancellationToken, Task> body, int maxDegreeOfParallelism, CancellationToken token)
        {
            var options = new ParallelOptions { MaxDegreeOfParallelism = maxDegreeOfParallelism, CancellationToken = token };
            try
            {
                await Parallel.ForEachAsync(source, options, (item, ct) => new ValueTask(body(item, ct))).ConfigureAwait(false);
            }
            catch (OperationCanceledException) when (token.IsCancellationRequested)
            {
            }
        }
    }
}
