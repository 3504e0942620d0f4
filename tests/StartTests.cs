/*
 * Checks that after five frames the game has not loaded, and that once on the title the main menu
 * is visible and still showing thirty frames later without input.
 */
using BRIRIVO;
using Xunit;

namespace AvatarRockets.Tests
{
    public class StartTests
    {
        [Fact]
        public void IntroLoadsThenTitleWaitsForStart()
        {
            Harness.Play(game =>
            {
                game.Frames(5);
                Assert.False(Harness.Get<bool>(game, "hasLoaded"));
                game.ToTitle();
                Assert.True(Harness.Get<bool>(game, "isMainMenu"));
                Assert.True(Main.menu.isVisible);
                game.Frames(30);
                Assert.True(Harness.Get<bool>(game, "isMainMenu"));
            });
        }
    }
}
