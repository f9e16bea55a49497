using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using libmpv.Collections;
using libmpv.Extensions;
using Xunit;

namespace belreren.Tests
{
    public class CollectionsTests
    {
        [Fact]
        public void SafeDictionaryTakesConcurrentAddsWhileEnumerated()
        {
            var dict = new SafeDictionary<int, int>();
            Parallel.For(0, 2000, new ParallelOptions { MaxDegreeOfParallelism = 8 }, i =>
            {
                if (i % 2 == 0)
                    dict.Add(i, i);
                else
                    _ = dict.Sum(x => x.Value);
            });
            Assert.Equal(1000, dict.Count);
            Assert.Equal(Enumerable.Range(0, 1000).Select(i => i * 2), dict.Keys.OrderBy(k => k));
        }

        [Fact]
        public void AddRangeOverwritesAndFirstValue()
        {
            ISafeDictionary<string, int> dict = new SafeDictionary<string, int> { { "a", 1 } };
            dict.AddRange(new[] { new KeyValuePair<string, int>("a", 2), new KeyValuePair<string, int>("b", 3) });
            Assert.Equal(2, dict.FirstValue());
            Assert.Equal(3, dict["b"]);
            Assert.Equal(0, new SafeDictionary<string, int>().FirstValue());
        }

        [Fact]
        public void ForEachEnumerableNumbersFromStartIndexAndStopsOnCancel()
        {
            var seen = new List<string>();
            var count = new[] { "a", "b" }.ForEachEnumerable((x, i) => seen.Add(x + i), 1);
            Assert.Equal(2, count);
            Assert.Equal(new[] { "a1", "b2" }, seen);
            Assert.Equal(0, new[] { "a" }.ForEachEnumerable(seen.Add, new CancellationToken(true)));
        }

        [Fact]
        public async Task ParallelForEachAsyncStopsQuietlyOnCancel()
        {
            // The player's logo loads are cancelled whenever another list opens.
            using var cts = new CancellationTokenSource();
            var count = 0;
            await AsyncEnumerableExtensions.ParallelForEachAsync(Enumerable.Range(0, 100), (i, ct) =>
            {
                Interlocked.Increment(ref count);
                cts.Cancel();
                return Task.CompletedTask;
            }, 1, cts.Token);
            Assert.True(count < 100);
        }
    }
}
