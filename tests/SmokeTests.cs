using Xunit;

namespace BB2Replayer.Tests
{
    public class SmokeTests
    {
        [Fact]
        public void LoadsProgramAssembly()
        {
            Assert.Equal(0, (int)BB2Replayer.Database.Types.TeamType.Home);
        }
    }
}
