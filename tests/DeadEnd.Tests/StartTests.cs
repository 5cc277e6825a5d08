/*
 * Checks startup: it runs the fixture's game past the splash, then reads private fields by name to
 * confirm loading finished, the main menu shows, and engine and ending exist.
 */
using Xunit;

namespace DeadEnd.Tests
{
    /// <summary>
    /// xUnit runs tests in the same "Game" collection one after another, not in parallel.
    /// </summary>
    [Collection("Game")]
    public class StartTests
    {
        readonly GameFixture fixture;

        public StartTests(GameFixture fixture)
        {
            this.fixture = fixture;
        }

        [Fact]
        public void TheGameGoesFromTheSplashThroughLoadingToTheMainMenu()
        {
            var game = fixture.Game;
            Assert.True(fixture.RunPastSplash());

            Assert.True(GameFixture.Field<bool>(game, "hasFinishedLoading"));
            Assert.Equal(GameScreen.MainMenu, fixture.Screen);
            Assert.NotNull(GameFixture.Field<RoadEngine.Engine>(game, "engine"));
            Assert.NotNull(GameFixture.Field<Ending>(game, "ending"));
        }
    }
}
