/*
 * Runs the game with console output captured in a Marketplace writer, so each test can count the
 * marketplace lines the Guide prints as keys move through the menus. Run swaps Console.Out in for
 * the whole play and restores it in finally, even when an assertion throws. ToRocket moves to a
 * rocket in the Launch menu. The trial test checks which choices open the marketplace instead of
 * going ahead, and the paid test checks that rocket five launches directly.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using BRIRIVO;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace AvatarRockets.Tests
{
    public class TrialTests
    {
        // What the Guide stand-in prints to the console.
        class Marketplace : StringWriter
        {
            /// <summary>
            /// Output is never cleared, so this is a running total and the tests assert 1, 2, 3,
            /// then 4.
            /// </summary>
            public int Shown => ToString().Split(NewLine).Count(line => line.StartsWith("Guide: marketplace"));
        }

        // Start on the title, then d-pad right in Launch to the 0-based rocket.
        static void ToRocket(Main game, int rocket)
        {
            game.ToMenu();
            for (int i = 0; i < rocket; i++) game.Press(Keys.Right);
            // Fails early if a press did not move the selection; rocket 4 takes four Right
            // presses.
            Assert.Equal(rocket, Main.menu.menuRestart.iSelectedRocket);
        }

        static void Run(System.Action<Main, Marketplace> body)
        {
            Marketplace market = new Marketplace();
            TextWriter console = Console.Out;
            Console.SetOut(market);
            try { Harness.Play(game => body(game, market)); }
            finally
            {
                Console.SetOut(console);
            }
        }

        [Fact]
        public void TrialSendsRocketFiveAndLivePartyToMarketplace()
        {
            Run((game, market) =>
            {
                ToRocket(game, 4);
                Assert.True(Guide.IsTrialMode);
                game.Press(Keys.Space);
                Assert.Equal(1, market.Shown);
                Assert.True(Main.menu.isVisible);
                // In trial the launch is refused, so the menu stays open and the id stays 0.
                Assert.Equal(0, Main.SelectedRocketId);

                // Kept so the end of this block can check that no session was being created or
                // searched.
                ContainerSessionType sessionType = Harness.Get<MenuLiveParty>(Main.menu, "menuLIVEParty").containerSessionType;
                game.Press(Keys.Down);
                game.Press(Keys.Space);
                game.Press(Keys.Space);
                Assert.Equal(2, market.Shown);
                game.Press(Keys.Right);
                game.Press(Keys.Space);
                Assert.Equal(3, market.Shown);
                Assert.False(sessionType.isBusyCreatingOrSearching);

                game.Press(Keys.Back);
                game.Press(Keys.Up);
                game.Press(Keys.Left);
                game.Press(Keys.Space);
                // Left moves to rocket 3, which launches in trial without another marketplace
                // line.
                Assert.Equal(3, market.Shown);
                Assert.False(Main.menu.isVisible);
                Assert.Equal(3, Main.SelectedRocketId);

                bool exited = false;
                game.Exiting += (s, e) => exited = true;
                // Sets the private field by reflection so the next presses go to the purchase
                // prompt.
                typeof(Main).GetField("showPurchase", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(game, true); // as the trial's timer does
                game.Press(Keys.Space);
                game.Press(Keys.Space);
                Assert.Equal(4, market.Shown);
                game.Press(Keys.Back); // the purchase was not made: B still exits
                Assert.True(exited);
            });
        }

        [Fact]
        public void PaidLaunchesRocketFive()
        {
            Run((game, market) =>
            {
                Guide.IsTrialMode = false;
                ToRocket(game, 4);
                game.Press(Keys.Space);
                Assert.Equal(0, market.Shown);
                Assert.False(Main.menu.isVisible);
                Assert.Equal(4, Main.SelectedRocketId);
                Assert.Equal(4, Harness.Get<int>(Main.Rocket, "iRocketNum"));
            });
        }
    }
}
