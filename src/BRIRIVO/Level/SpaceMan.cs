/*
 * A collectible space man floats far above the start at a random X and scrolls with the level.
 * Each Update tests it pixel by pixel against the rocket. On a hit it hides, sets the rocket's
 * isSpaceManEnabled flag and plays a hit sound. When the rocket raises SpaceManEnd, the space man
 * reappears at the rocket's centre marked dead, so it can't be collected again. Reset restores the
 * floating state.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Storage;
using FENVOLOR.CollisionDetection2D;
using FENVOLOR.Helpers;

namespace BRIRIVO
{
    class SpaceMan : Scrollable
    {
        bool isFloating = true;
        Color[] textureData;
        bool isDead;
        SoundEffectInstance sfxInstance;

        public SpaceMan(Game game)
            : base(game, "Powerups/SpaceMan/Floating", 1)
        {
            Position = new Vector2(GameHelper.Random.Next(100, 1100), -25000);
            // The colour data is read once here and reused by IntersectPixels on every Update.
            textureData = new Color[Texture.Width * Texture.Height];
            Texture.GetData<Color>(textureData);
            // The handler is attached to Main.Rocket when the object is built, so Main.Rocket must
            // already exist at that point.
            Main.Rocket.SpaceManEnd += new Rocket.FiredEvent(SpaceManEnd);

            SoundEffect sfx = game.Content.Load<SoundEffect>("Sounds/MonkeyHit");
            sfxInstance = sfx.CreateInstance();
            sfxInstance.Volume = 0.35f;
        }

        /// <summary>
        /// A true argument places it at Y -25000 and false places it at -35000. Both take their X
        /// from GameHelper.Random.Next(100, 1100).
        /// </summary>
        public void Reset(bool one)
        {
            if (one)
            {
                Position = new Vector2(GameHelper.Random.Next(100, 1100), -25000);
            }
            else
            {
                Position = new Vector2(GameHelper.Random.Next(100, 1100), -35000);
            }
            isVisible = true;
            isFloating = true;
            isDead = false;
        }

        /// <summary>
        /// The space man is shown at the rocket's centre, taken as its position plus half the
        /// texture size. isDead blocks any further pickup until Reset.
        /// </summary>
        private void SpaceManEnd(object sender)
        {
            isVisible = true;
            isDead = true;
            Position = new Vector2(Main.Rocket.Position.X + Main.Rocket.Texture.Width / 2, Main.Rocket.Position.Y + Main.Rocket.Texture.Height/2);
        }

        public override void Update(GameTime gameTime)
        {
            if (isFloating)
            {
                if (!isDead)
                    if (CollisionDetection2D.IntersectPixels(new Rectangle((int)Position.X, (int)Position.Y, Texture.Width, Texture.Height),
                                   textureData, Main.Rocket.Rectangle, Main.Rocket.TextureData))
                                {
                                    isFloating = false;
                                    Main.Rocket.isSpaceManEnabled = true;
                                    isVisible = false;

                                    if (GameSettings.isSFXEnabled)
                                        sfxInstance.Play();
                                }

            }
            else
            {
                // After pickup, the hit sound's pan follows the rocket's X as a fraction of screen
                // width, through SmoothStep from -0.7 to 0.7. A rocket at mid-screen gives pan 0.
                sfxInstance.Pan = MathHelper.SmoothStep(-0.7f, 0.7f, Main.Rocket.Position.X / Globals.Constants.RESOLUTION_X);
            }

            base.Update(gameTime);
        }
    }
}
