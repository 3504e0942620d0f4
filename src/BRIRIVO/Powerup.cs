/*
 * A pulsing fuel pickup that scrolls with the level and is tested against the rocket every frame.
 * The test first compares bounding rectangles and then compares pixels. On a hit it adds fuel to
 * Main.Rocket, may play a panned sound, updates the shared help flag and pickup counter in Main,
 * and moves itself back above the rocket. Initialize places it for a new run and RePosition places
 * it after each pickup. Both make it visible.
 */
using FENVOLOR.CollisionDetection2D;
using FENVOLOR.Helpers;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;

namespace BRIRIVO
{
    class Powerup : Scrollable
    {
        public PowerupType PowerupType { get; set; }

        /// <summary>
        /// Pixel colours are copied once in the constructor so the per-pixel collision test can
        /// read them without touching the texture each frame.
        /// </summary>
        Color[] powerupTextureData;
        /// <summary>
        /// pulse stays between 0 and 1. While direction is true it rises, and while false it falls.
        /// </summary>
        float pulse;
        bool direction = true;

        SoundEffectInstance sfxFuelPickupInstance;


        public Powerup(Game game, string filename, PowerupType powerupType)
            : base(game, filename, 1.0f)
        {
            this.PowerupType = powerupType;
            this.powerupTextureData = new Color[Texture.Width * Texture.Height];
            Texture.GetData(powerupTextureData);

            SoundEffect sfxFuelPickup = game.Content.Load<SoundEffect>("Sounds/Fuel");
            sfxFuelPickupInstance = sfxFuelPickup.CreateInstance();
        }

        public void Initialize()
        {
            // Random.Next excludes its upper bound, so X runs from 100 to 949. Y starts 1804 above
            // the world origin.
            this.Position = new Vector2(GameHelper.Random.Next(100, 950), -1804);
            this.isVisible = true;
        }

        public override void Update(GameTime gameTime)
        {
            if (isVisible)
            {
                Vector2 origin = new Vector2(Texture.Width / 2, Texture.Height / 2);
                this.DrawCentered = true;

                // Maps texture pixels to world space: it moves the texture's center to the origin,
                // rotates about it, then moves to Position. This matches DrawCentered drawing,
                // where Position is the sprite's center.
                Matrix powerUpTransform =
                   Matrix.CreateTranslation(new Vector3(-origin, 0.0f)) *
                   Matrix.CreateRotationZ(this.Rotation) *
                   Matrix.CreateTranslation(new Vector3(this.Position, 0.0f));

                // The cheap rectangle test runs first, so the pixel-by-pixel comparison only runs
                // when the boxes overlap.
                Rectangle powerUpBounds = CollisionDetection2D.CalculateBoundingRectangle(new Rectangle(0,
                                        0, this.Texture.Width, this.Texture.Height), powerUpTransform);

                if (powerUpBounds.Intersects(Main.Rocket.CollisionRectangle) &&
                    CollisionDetection2D.IntersectPixels(powerUpTransform, Texture.Width,
                        Texture.Height, powerupTextureData,
                                  Main.Rocket.Transform, Main.Rocket.Texture.Width,
                                  Main.Rocket.Texture.Height, Main.Rocket.TextureData))
                {
                    this.isVisible = false;
                    Main.Rocket.FuelAmount += 13;
                    
                    if(GameSettings.isSFXEnabled)
                    {
                        // Pan runs from -1 at X 0 to 1 at RESOLUTION_X. A pickup at half the
                        // resolution gives 0, which is centred.
                        sfxFuelPickupInstance.Pan = -1 + (this.Position.X / Globals.Constants.RESOLUTION_X * 2.0f);
                        sfxFuelPickupInstance.Play();
                    }

                    Main.showExtraHelp = false;
                    Main.iNumFuelPickedUp++;
                    // RePosition makes the pickup visible again at once, 1804 above the rocket.
                    // The isVisible = false above only blocks further hits within this frame.
                    RePosition();
                }
            }

            this.Center = new Vector2(Texture.Width / 2, Texture.Height / 2);
            UpdatePulse(gameTime);
            base.Update(gameTime);
        }

        private void UpdatePulse(GameTime gameTime)
        {
            if (direction)
                pulse += 1.2f * (float)gameTime.ElapsedGameTime.TotalSeconds;
            else
                pulse -= 1.2f * (float)gameTime.ElapsedGameTime.TotalSeconds;

            // At 1.2 per second, one sweep from 0 to 1 takes about 0.83 seconds. Clamping and
            // flipping direction makes the scale bounce between 0.8 and 1.04, and SmoothStep eases
            // it near both ends.
            if (pulse > 1) { pulse = 1; direction = false; }
            if (pulse < 0) { pulse = 0; direction = true; }

            this.Scale = MathHelper.SmoothStep(0.8f, 1.04f, pulse);
        }

        public void RePosition()
        {
            this.Position = new Vector2(GameHelper.Random.Next(100, 950), Main.Rocket.Position.Y - 1804);
            this.isVisible = true;
        }
    }
}
