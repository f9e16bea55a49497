using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace libmpv.Extensions
{
    public static class EnumerableExtensions
    {
        public static bool AnyEnumerable<T>(this IEnumerable<T> source, Func<T, bool> predicate)
        {
            foreach (var item in source)
            {
                if (predicate(item))
                    return true;
            }
            return false;
        }

        public static T FirstOrDefaultEnumerable<T>(this IEnumerable<T> source, Func<T, bool> predicate)
        {
            foreach (var item in source)
            {
                if (predicate(item))
                    return item;
            }
            return default;
        }

        /// <summary>Runs the action on every item the predicate accepts; returns how many it ran on.</summary>
        public static int FindAllEnumerable<T>(this IEnumerable<T> source, Action<T> action, Func<T, bool> predicate)
        {
            var count = 0;
            foreach (var item in source)
            {
                if (!predicate(item))
                    continue;
                action(item);
                count++;
            }
            return count;
        }

        public static void ForEach<T>(this IEnumerable<T> source, Action<T> action)
        {
            foreach (var item in source)
                action(item);
        }

        /// <summary>Adds the items to a source that is an IList, such as a collection view's SourceCollection.</summary>
        public static void AddRange(this IEnumerable source, IList items)
        {
            var list = (IList)source;
            foreach (var item in items)
                list.Add(item);
        }

        public static void Add(this IEnumerable source, object item) => ((IList)source).Add(item);

        /// <summary>A random index below count, from random or from the shared generator when null.</summary>
        public static int GetRandomIndex(this int count, Random random) => (random ?? Random.Shared).Next(count);

        /// <summary>Awaits the task with the calling thread set to the priority, and restores that thread's priority after.</summary>
        public static async Task RunOnProcessPriority(this Task task, ThreadPriority priority)
        {
            var thread = Thread.CurrentThread;
            var previous = thread.Priority;
            thread.Priority = priority;
            try
            {
                await task.ConfigureAwait(false);
            }
            finally
            {
                thread.Priority = previous;
            }
        }

        /// <summary>Writes the text as UTF-8 bytes followed by "\n", with no length prefix.</summary>
        public static void WriteLine(this BinaryWriter writer, string text)
        {
            writer.Write(Encoding.UTF8.GetBytes(text ?? StringExtensions.Empty));
            writer.Write((byte)'\n');
        }
    }
}
