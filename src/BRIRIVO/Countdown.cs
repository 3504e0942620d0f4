/*
 * Runs a launch countdown of five Count sprites chained by their AnimationEnd events: One, then
 * Two, then Three, and finally Blast and Off together, each lasting about a second. Update drives
 * all five while CountingDown is true, and each sprite's end handler makes the next one visible,
 * so only the current step animates. Blast's end clears CountingDown, which freezes every sprite
 * until Reset makes One visible again. When sound effects are enabled, a beep plays at the start
 * of each numbered step and a higher-pitched beep at blast-off.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;

namespace BRIRIVO
{
    class Countdown
    {
        public Count One;
        public Count Two;
        public Count Three;
        Count Blast;
        Count Off;

        SoundEffect sfxCountDown;
        SoundEffect sfxBeep;
        /// <summary>
        /// Lets the first Update play the opening beep, since the constructor starts One without
        /// sound. Reset plays that beep itself, so this flag is never set back to true.
        /// </summary>
        bool onFirstRun = true;

        public bool CountingDown { get; set; }
        public Countdown(Game game)
        {
            One = new Count(game, "Menu/Countdown/3");
            One.AnimationEnd += new Count.FiredEvent(StartTwo);

            Two = new Count(game,"Menu/Countdown/2");
            Two.AnimationEnd += new Count.FiredEvent(StartThree);

            Three = new Count(game, "Menu/Countdown/1");
            Three.AnimationEnd += new Count.FiredEvent(BlastOff);

            Blast = new Count(game, "Menu/Countdown/Blast");
            Blast.AnimationEnd += new Count.FiredEvent(BlastComplete);

            Off = new Count(game, "Menu/Countdown/Off");
            Off.AnimationEnd += new Count.FiredEvent(OffComplete);

            sfxCountDown = game.Content.Load<SoundEffect>("Sounds/count down beep");
            sfxBeep = game.Content.Load<SoundEffect>("Sounds/beep");

            One.Position = new Vector2(640, 360);
            Two.Position = new Vector2(640, 360);
            Three.Position = new Vector2(640, 360);
            Blast.Position = new Vector2(640, 360);
            // Off sits 100 pixels below Blast so the two words stack.
            Off.Position = new Vector2(640, 460);

            One.DrawCentered = true;
            Two.DrawCentered = true;
            Three.DrawCentered = true;
            Blast.DrawCentered = true;
            Off.DrawCentered = true;

            CountingDown = true;
            One.isVisible = true;
        }

        public void Reset()
        {
            CountingDown = true;
            One.Reset();
            One.isVisible = true;
            Two.Reset();
            Three.Reset();
            Blast.Reset();
            Off.Reset();

            if (GameSettings.isSFXEnabled)
                sfxCountDown.Play(0.15f, 0.0f, 0.0f);
        }

        public void StartTwo(object sender)
        {
            Two.isVisible = true;
            if (GameSettings.isSFXEnabled)
                sfxCountDown.Play(0.15f, 0.0f, 0.0f);
        }

        public void StartThree(object sender)
        {
            Three.isVisible = true;
            if (GameSettings.isSFXEnabled)
                sfxCountDown.Play(0.15f, 0.0f, 0.0f);
        }

        public void BlastOff(object sender)
        {
            Blast.isVisible = true;
            // Blast and Off reverse the default shrink and grow from 0.3 to 1.5 over their second.
            Blast.StartScale = 0.3f;
            Blast.EndScale = 1.5f;
            Off.isVisible = true;
            Off.StartScale = 0.3f;
            Off.EndScale = 1.5f;

            if (GameSettings.isSFXEnabled)
                sfxBeep.Play(0.15f, 1.0f, 0.0f);
        }

        public void BlastComplete(object sender)
        {
            // Off was started in the same frame and accumulates the same time, so it also ends in
            // this frame and stopping here cuts none of its animation.
            CountingDown = false;
        }

        public void OffComplete(object sender)
        {
        }

        public void Update(GameTime gameTime)
        {
            if(CountingDown)
            {
                if (onFirstRun)
                {
                    onFirstRun = false;
                    if (GameSettings.isSFXEnabled)
                        sfxCountDown.Play(0.15f, 0.0f, 0.0f);
                }
                // Order matters: when One ends inside its Update, Two is made visible and then
                // advances in this same frame, so there is no blank frame between steps.
                One.Update(gameTime);
                Two.Update(gameTime);
                Three.Update(gameTime);
                Blast.Update(gameTime);
                Off.Update(gameTime);
            }
        }

        public void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            One.Draw(gameTime, spriteBatch);
            Two.Draw(gameTime, spriteBatch);
            Three.Draw(gameTime, spriteBatch);
            Blast.Draw(gameTime, spriteBatch);
            Off.Draw(gameTime, spriteBatch);
        }
    }
}
