/*
 * Pairs two centred particle effects: a single-texture kaboom that grows from 0.1 to full scale,
 * and a five-frame explosion. Update shakes the kaboom around Position and adds rumble while it is
 * visible, copies isVisible onto the explosion, then updates both particles. Draw shows the
 * explosion only while the kaboom is visible and draws the kaboom after it. Nothing in this class
 * makes the kaboom visible; the Kaboom property exposes it.
 */
using System;
using FENVOLOR.Helpers;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;

namespace BRIRIVO
{
    class ExplosionEffect
    {
        Particle kaboom;
        Particle explosion;

        public Particle Kaboom
        {
            get { return kaboom; }
        }

        public Particle Explosion
        {
            get { return explosion; }
        }

        public Vector2 Position { get; set; }

        public bool isVisible { get; set; }

        public ExplosionEffect(Microsoft.Xna.Framework.Game game)
        {
            kaboom = new Particle(game, null, new Texture2D[] 
            { 
                game.Content.Load<Texture2D>("Effects/Explosion/Kaboom"),
            
            }, 1f);

            kaboom.StartScale = 0.1f;
            kaboom.EndScale = 1f;
            kaboom.isVisible = false;
            kaboom.DrawCentered = true;

            Texture2D[] textures = new Texture2D[5];

            for (int i = 0; i < textures.Length; i++)
            {
                // Adding 1 to i makes the asset names run from Explosion1 to Explosion5.
                textures[i] = game.Content.Load<Texture2D>("Effects/Explosion/Explosion" + (i + 1));
            }

            explosion = new Particle(game, null, textures, 1f);
            explosion.DrawCentered = true;
        }

        public void Update(GameTime gameTime)
        {
            if (kaboom.isVisible)
            {
                // Each frame, each axis is offset by a fresh random amount from Next(-2, 2), which
                // gives the shake around Position.
                kaboom.Position = new Vector2(Position.X + GameHelper.Random.Next(-2, 2), Position.Y + GameHelper.Random.Next(-2, 2));

                // Adds 0.5 on each axis to Main.Rumble for every frame the kaboom is visible, so
                // the amount added grows with the number of such frames.
                if(GameSettings.isRumbleEnabled)
                    Main.Rumble += new Vector2(0.5f, 0.5f);
            }

             explosion.Update(gameTime);
             // The explosion's visibility is copied from this effect after the explosion has
             // already updated for this frame.
             explosion.isVisible = this.isVisible;
                kaboom.Update(gameTime);
        }

        public void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            // The explosion frames draw only while the kaboom shows. Because the kaboom is drawn
            // afterwards, it appears over them.
            if (kaboom.isVisible)
            {
                explosion.Draw(gameTime, spriteBatch);
            }

            kaboom.Draw(gameTime, spriteBatch);
        }
    }
}
