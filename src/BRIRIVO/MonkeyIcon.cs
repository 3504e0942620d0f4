/*
 * A monkey power-up placed at a random spot above the top of the screen. When the rocket touches
 * it pixel-exactly before the game ends, it hides, adds 20 fuel, plays a whoosh and launches its
 * own Monkey from the left edge. Every frame it updates and draws that Monkey after itself.
 */
using System;
using FENVOLOR.CollisionDetection2D;
using FENVOLOR.Helpers;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;

namespace BRIRIVO
{
    class MonkeyIcon : Scrollable
    {
        Color[] textureData;
        Monkey monkey;

        SoundEffectInstance sfxMonkeyInstance;

        public MonkeyIcon(Microsoft.Xna.Framework.Game game) : base(game, "Powerups/powerupMonkey", 1f)
        {
            textureData = new Color[Texture.Width * Texture.Height];

            SoundEffect sfxMonkey = game.Content.Load<SoundEffect>("Sounds/Whoosh4");
            sfxMonkeyInstance = sfxMonkey.CreateInstance();
            sfxMonkeyInstance.Volume = 0.5f;

            monkey = new Monkey(game);
            Texture.GetData(textureData);

            isVisible = true;
            // Reset chooses the random start position and hides the inner monkey, so a new icon is
            // placed the same way as a reused one.
            Reset();
        }

        public void Reset()
        {
            // X ranges from 100 to 1000 and Y from -8000 to -4000, which puts the icon thousands
            // of pixels above the screen.
            Position = new Vector2(GameHelper.Random.Next(100, 1000), GameHelper.Random.Next(-8000, -4000));
            monkey.Reset();
            isVisible = true;
        }

        public override void Update(GameTime gameTime)
        {
            if (isVisible)
            {
                // The check runs only while the icon is visible, so a pickup fires once until
                // Reset. The hasGameEnded test blocks pickups after the game is over.
                if (CollisionDetection2D.IntersectPixels(new Rectangle((int)Position.X, (int)Position.Y, Texture.Width, Texture.Height), textureData, Main.Rocket.Rectangle, Main.Rocket.TextureData) && !Main.hasGameEnded)
                {
                    isVisible = false;
                    // The monkey starts one texture width off the left edge and 400 pixels above
                    // the icon.
                    monkey.Position = new Vector2(-monkey.Texture.Width, this.Position.Y - 400);
                    monkey.Start();
                    // Each pickup adds a flat 20 to the rocket's fuel.
                    Main.Rocket.FuelAmount += 20;

                    if (GameSettings.isSFXEnabled)
                        sfxMonkeyInstance.Play();
                }
            }

            // The monkey keeps updating while the icon is hidden, because its flight begins at the
            // moment the pickup hides the icon.
            monkey.Update(gameTime);
            base.Update(gameTime);
        }

        public override void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            base.Draw(gameTime, spriteBatch);
            monkey.Draw(gameTime, spriteBatch);
        }
    }
}
