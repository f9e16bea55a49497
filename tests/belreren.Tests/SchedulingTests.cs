using Xunit;

namespace belreren.Tests
{
    public class SchedulingTests
    {
        [Fact]
        public void Placeholder() => Assert.True(true);
    }
}
