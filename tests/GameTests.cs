/*
 * End-to-end tests that drive the whole game through Harness: each builds a fresh Main on the game
 * thread, steps frames, presses keys and reads private fields by reflection. They cover a solo
 * flight from countdown to scores, scores and settings read back at the next start (damaged files
 * included), a painted rocket saved and flown, the stars mode against a second network session,
 * and the pause menu, credits music and exit. Keys reach the game as buttons through
 * KeyboardGamePad: Space is A, Enter Start, Back B, Y the Y button, C the right trigger, arrows
 * the D-pad.
 */
using System;
using System.IO;
using System.Linq;
using BRIRIVO;
using FENVOLOR.Helpers;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Net;
using Xunit;

namespace AvatarRockets.Tests
{
    public class GameTests
    {
        [Fact]
        public void FlightCountsDownThrustsRefuelsAndEndsWithScores()
        {
            Harness.Play(game =>
            {
                game.ToTitle();
                Chopper chopper = Harness.Get<Chopper>(game, "chopper");
                chopper.Position = new Vector2(600, 100); // just left of centre: still heard
                game.Frame();
                Assert.True(Harness.Get<SoundEffectInstance>(chopper, "sfxInstance").Volume > 0.05f);
                game.ToMenu();
                // A starts the flight, but takeoff only comes after a countdown, so Until gives it
                // up to 600 frames.
                game.Press(Keys.Space);
                Assert.False(Main.Rocket.hasTakenOff);
                Assert.True(game.Until(() => Main.Rocket.hasTakenOff, 600));
                // C holds the right trigger, the thrust, until the game's Height field passes 300.
                Harness.Hold(Keys.C, true);
                Assert.True(game.Until(() => Harness.Get<int>(game, "Height") > 300, 600));
                Assert.True(game.Until(() => Harness.Get<Vector2>(Main.Rocket, "shake").Y % 1 != 0, 60)); // the thrust's shake is fractional
                Harness.Hold(Keys.C, false);
                Assert.True(Harness.Get<Sprite>(game, "fuelBar").isVisible);
                float fuel = Main.Rocket.FuelAmount;
                // Moving the fuel sprite onto the rocket at this offset makes them meet on the
                // next frame; the pickup is expected to add between 12.5 and 13 fuel.
                Harness.Get<Sprite>(game, "fuel").Position = Main.Rocket.Position + new Vector2(65, 146);
                game.Frame();
                Assert.InRange(Main.Rocket.FuelAmount - fuel, 12.5f, 13f);
                // With the tank empty the flight must end within 600 frames; one more frame shows
                // the session menu and hides the fuel bar.
                Main.Rocket.FuelAmount = 0;
                Assert.True(game.Until(() => Main.hasGameEnded, 600));
                game.Frame();
                Assert.True(Main.sessionMenu.isVisible);
                Assert.False(Harness.Get<Sprite>(game, "fuelBar").isVisible);
                Score attempt = Main.Records.LastAttempt;
                // The attempt carries the gamertag Harness sets in GAMERTAG and the flight's
                // highest point as its score; session best must equal it and personal best be at
                // least as high.
                Assert.Equal(("Tester", Harness.Get<int>(game, "ThisAttemptsMaxHeight")), (attempt.GamerTag, attempt.TopScore));
                Assert.Equal(attempt.TopScore, Main.Records.SessionBest.TopScore);
                Assert.True(Main.Records.PersonalBest.TopScore >= attempt.TopScore);
            });
        }

        [Fact]
        public void ScoresAndSettingsAreReadBackAtNextStart()
        {
            int score = 0;
            Harness.Play(game =>
            {
                game.ToTitle();
                int selected = 0;
                // Subscribed before ToMenu because pressing Start on the title picks the storage
                // device, and exactly one selection is expected.
                GameHelper.StorageDeviceManager.DeviceSelected += (s, e) => selected++;
                game.ToMenu();
                Assert.Equal(1, selected);
                Assert.NotNull(GameHelper.StorageDeviceManager.Device);
                Assert.Equal(PlayerIndex.One, GameHelper.ControllingPlayer);
                Assert.True(Directory.Exists(Harness.Saves));
                // Down four and A toggles the entry that the second run shows to be sound effects;
                // Up four and A then starts a flight that ends on its own.
                game.Press(Keys.Down, 4);
                game.Press(Keys.Space);
                game.Press(Keys.Up, 4);
                game.Press(Keys.Space);
                Assert.True(game.Until(() => Main.hasGameEnded, 600));
                score = Main.Records.LastAttempt.TopScore;
            });
            // Checked after Play returns, so the files come from that run: the first Play deleted
            // Storage.
            Assert.True(score > 0 && File.Exists(Path.Combine(Harness.Saves, "HiScores.xml")) && File.Exists(Path.Combine(Harness.Saves, "settings.xml")));
            Harness.Play(game =>
            {
                game.ToMenu();
                // Play set isSFXEnabled back to true, so false here can only come from
                // settings.xml read at this start.
                Assert.False(GameSettings.isSFXEnabled);
                Assert.Equal(score, Main.Records.PersonalBest.TopScore);
                // Down twice lands on Top Scores, whose first entry must be the score saved in the
                // first run.
                game.Press(Keys.Down, 2);
                Assert.True(Harness.Get<MenuItem>(Main.menu, "menuTopScores").isSelected);
                Score top = Main.sessionMenu.TopScores.TopScores[0];
                Assert.Equal(("Tester", score), (top.GamerTag, top.TopScore));
            }, keepSaves: true);

            // Damaged saves are let go once read: the next saves write over them.
            string scores = Path.Combine(Harness.Saves, "HiScores.xml"), settings = Path.Combine(Harness.Saves, "settings.xml");
            // Each file is cut off after its root tag, which makes it malformed XML.
            File.WriteAllText(scores, "<HiScores>");
            File.WriteAllText(settings, "<Settings>");
            Harness.Play(game =>
            {
                game.ToMenu();
                // Play reset isSFXEnabled to true, so one toggle writes false into settings.xml,
                // and UpdateHiScore writes a 5 into HiScores.xml.
                game.Press(Keys.Down, 4);
                game.Press(Keys.Space);
                Main.sessionMenu.UpdateHiScore(new Score("Tester", 5));
            }, keepSaves: true);
            Assert.Contains("<isSFXEnabled>false</isSFXEnabled>", File.ReadAllText(settings));
            Assert.Contains("<TopScore>5</TopScore>", File.ReadAllText(scores));
        }

        [Fact]
        public void RocketPaintSavesLoadsAndFliesRocket13()
        {
            Color[] painted = null;
            // Play turns trial mode back on when a run ends, so it is cleared before each run
            // here.
            Guide.IsTrialMode = false;
            Harness.Play(game =>
            {
                game.ToMenu();
                // Down three and A opens the rocket paint menu, whose canvas texture is then read
                // from its rocketAlpha field.
                game.Press(Keys.Down, 3);
                game.Press(Keys.Space);
                Texture2D canvas = Harness.Get<Texture2D>(Main.menu.menuRocketPaint, "rocketAlpha");
                Color[] before = Pixels(canvas);
                // Holding the right trigger for five frames paints, so the canvas pixels must
                // change.
                Harness.Hold(Keys.C, true);
                game.Frames(5);
                Harness.Hold(Keys.C, false);
                painted = Pixels(canvas);
                Assert.NotEqual(before, painted);
                string file = Path.Combine(Harness.Saves, "rocketDrawn.rkt");
                Directory.CreateDirectory(file); // the file can't be made: not saved
                // Y asks to save; with a directory in the way the saved flag stays false, and the
                // same press after removing it writes the file.
                game.Press(Keys.Y);
                Assert.False(Harness.Get<bool>(Main.menu.menuRocketPaint, "saved"));
                Directory.Delete(file);
                game.Press(Keys.Y);
                Assert.True(File.Exists(Path.Combine(Harness.Saves, "rocketDrawn.rkt")));
            });
            Guide.IsTrialMode = false;
            Harness.Play(game =>
            {
                game.ToMenu();
                // Right twelve times moves the selection from 0 to id 12; that rocket must use
                // rocketPaintTexture[0], loaded from the saved file with exactly the pixels
                // painted in the first run.
                game.Press(Keys.Right, 12);
                game.Press(Keys.Space);
                Assert.Equal(12, Main.SelectedRocketId);
                Assert.Same(Main.rocketPaintTexture[0], Main.Rocket.Texture);
                Assert.Equal(painted, Pixels(Main.Rocket.Texture));
            }, keepSaves: true);
        }

        [Fact]
        public void StarsGameCountsTouchedStarAndSendsIt()
        {
            var positions = LevelXML.Load("Content/Level/starLevel.xml").starPositions;
            // 54 distinct positions; once the stars game starts, the game's stars must stand at
            // exactly these, in the same order.
            Assert.Equal(54, positions.Distinct().Count());
            Guide.IsTrialMode = false;
            Harness.Play(game =>
            {
                game.ToMenu();
                using Peer other = Peer.Host("Other", 8, 0, 3, (int)GameMode.Stars);
                game.Press(Keys.Down);
                game.Press(Keys.Left);
                game.Press(Keys.Space);
                game.Press(Keys.Space);
                // Pump updates the other session before each game frame, so packets and joins go
                // both ways while the game runs.
                Assert.True(other.Pump(game, () => Main.live.NetworkSession?.RemoteGamers.Count == 1));
                // A readies the local player; the other side sees it and starts the game as host.
                game.Press(Keys.Space);
                Assert.True(other.Pump(game, () => other.Session.RemoteGamers[0].IsReady));
                other.Session.StartGame();
                Assert.True(other.Pump(game, () => Main.star.All(s => s.isVisible)));
                Assert.Equal(positions, Main.star.Select(s => s.Position));
                // Star 7 is set on the rocket at this offset so one frame touches it: it hides,
                // the count and the local LivePlayer's Stars become 1, and a sendStar packet
                // carrying 1 reaches the other side.
                Main.star[7].Position = Main.Rocket.Position + new Vector2(40, 120);
                game.Frame();
                Assert.False(Main.star[7].isVisible);
                Assert.Equal(1, Main.iStars);
                Assert.Equal(1, ((LivePlayer)Main.live.NetworkSession.LocalGamers[0].Tag).Stars);
                Assert.True(other.Pump(game, () => other.Got.Contains("sendStar 1")));
            });
        }

        [Fact]
        public void MenuPausesResumesOpensCreditsAndExits()
        {
            Harness.Play(game =>
            {
                bool exited = false;
                game.Exiting += (s, e) => exited = true;
                game.ToMenu();
                game.Press(Keys.Space);
                Assert.True(game.Until(() => Main.Rocket.hasTakenOff, 600));
                // Start pauses: the menu shows and ten frames leave the rocket where it was; B
                // then resumes, and one frame moves it.
                game.Press(Keys.Enter);
                Vector2 at = Main.Rocket.Position;
                game.Frames(10);
                Assert.True(Main.menu.isVisible && game.isPaused);
                Assert.Equal(at, Main.Rocket.Position);
                game.Press(Keys.Back);
                game.Frame();
                Assert.False(Main.menu.isVisible || game.isPaused);
                Assert.NotEqual(at, Main.Rocket.Position);
                game.Press(Keys.Enter);
                game.Press(Keys.Down, 5);
                Assert.True(Harness.Get<MenuItem>(Main.menu, "menuCredits").isSelected);
                MediaPlayer.Play(Main.sfxMusicLayer1); // the song, as at the start (its placeholder lasts a quarter second)
                game.Press(Keys.Down);
                Assert.Equal(MediaState.Playing, Harness.Get<VideoStandIn>(Harness.Get<MenuItem>(Main.menu, "menuExit"), "videoPlayer").State);
                Assert.Equal(MediaState.Paused, MediaPlayer.State);
                game.Press(Keys.Up); // the music is back on Credits
                Assert.Equal(MediaState.Playing, MediaPlayer.State);
                game.Press(Keys.Down);
                Assert.False(exited);
                // A on Exit makes the game raise Exiting.
                game.Press(Keys.Space);
                Assert.True(exited);
            });
        }

        /// <summary>
        /// Reads every pixel of the texture, row by row, into an array of exactly Width × Height.
        /// </summary>
        static Color[] Pixels(Texture2D texture)
        {
            Color[] data = new Color[texture.Width * texture.Height];
            texture.GetData(data);
            return data;
        }
    }
}
