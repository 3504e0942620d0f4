/*
 * A smoke emitter that, while isEnabled, activates one hidden particle from its pool every 0.15
 * seconds. Each new particle starts below the rocket's center, rotated by the rocket's rotation
 * matrix and shifted by the scroll position. It then drifts sideways by -150 to 149 pixels while
 * it grows from 0.5 to 1.5 and fades from 225 to 0 over 3.5 seconds. Once every pooled particle is
 * visible, nothing spawns until one expires, so the pool size caps the smoke density.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using FENVOLOR;
using FENVOLOR.Helpers;

namespace BRIRIVO
{
    class SmokeEmitter : Emitter
    {
        float elapsedTime = 0;
        /// <summary>
        /// Spawn interval in seconds; with a 3.5 second lifetime, a steady stream keeps about 23
        /// particles alive at once, so a smaller pool runs out.
        /// </summary>
        float timePerFrame = 0.15f;

        public bool isEnabled
        {
            get;
            set;
        }

        public SmokeEmitter(Game game, int numParticles)
            : base(game, numParticles)
        {
            StartScale = 0.5f;
            EndScale = 1.5f;
            StartFadeAlpha = 225;
            EndFadeAlpha = 0;
            for (int i = 0; i < particle.Length; i++)
            {
                // Each particle gets all three smoke textures as its animation frames.
                particle[i] = new Particle(game, null, new Texture2D[] { game.Content.Load<Texture2D>("Effects/Smoke1"), 
                        game.Content.Load<Texture2D>("Effects/Smoke2"), game.Content.Load<Texture2D> ("Effects/Smoke3") }, 1.0f);
                particle[i].isVisible = false;
                particle[i].DrawCentered = true;
                particle[i].LifeSpan = 3.5f;
                // A random whole-degree rotation per particle, fixed here; spawning does not
                // change it.
                particle[i].Rotation = MathHelper.ToRadians(GameHelper.Random.Next(360));
                particle[i].StartPosition = new Vector2(Main.Rocket.Position.X + 60, Main.Rocket.Position.Y + 300);
                particle[i].EndPosition = new Vector2(Main.Rocket.Position.X + 60 + GameHelper.Random.Next(-100, 100), Main.Rocket.Position.Y + 200);
            }
            // The first particle is shown at once, so smoke appears before the first interval
            // passes.
            particle[0].isVisible = true;
            isEnabled = true;
        }

        /// <summary>
        /// Hides and rewinds every particle but leaves isEnabled and the spawn timer unchanged.
        /// </summary>
        public void Reset()
        {
            for (int i = 0; i < particle.Length; i++)
            {
                particle[i].Reset();
                particle[i].isVisible = false;
            }
        }

        public override void Update(GameTime gameTime)
        {
            if (isEnabled)
            {
                elapsedTime += (float)gameTime.ElapsedGameTime.TotalSeconds;
                if (elapsedTime >= timePerFrame)
                {
                    // Setting the timer to 0 instead of subtracting the interval drops the
                    // leftover time, so at most one particle spawns per update.
                    elapsedTime = 0;
                    SpawnNewParticle();
                }
            }

            base.Update(gameTime);
        }

        public void SpawnNewParticle()
        {
            // Takes the first hidden particle in array order; if none is hidden, nothing spawns.
            for (int i = 0; i < particle.Length; i++)
            {
                if (particle[i].isVisible == false)
                {
                    particle[i].isVisible = true;
                    particle[i].StartScale = StartScale;
                    particle[i].EndScale = EndScale;
                    particle[i].StartFadeAlpha = StartFadeAlpha;
                    particle[i].EndFadeAlpha = EndFadeAlpha;
                    // Uses the rocket's current X but its StartPosition Y, each plus the rocket's
                    // center, and 135 pixels lower.
                    Vector2 spawn = new Vector2(Main.Rocket.Position.X + Main.Rocket.Center.X, Main.Rocket.StartPosition.Y + Main.Rocket.Center.Y + 135); ;
                    // Rotating by the rocket's matrix keeps the spawn point in line with the
                    // rocket's tilt.
                    spawn = Vector2.Transform(spawn, Main.Rocket.RotationMatrix);
                    // Adding ScrollY places the point in scrolled space; start and end share that
                    // Y, so the smoke only drifts sideways.
                    particle[i].StartPosition = new Vector2(spawn.X, spawn.Y + Main.ScrollY);
                    particle[i].EndPosition = new Vector2(spawn.X + GameHelper.Random.Next(-150, 150), spawn.Y + Main.ScrollY);
                    // Stops after one particle, so each call spawns at most one.
                    break;
                }
            }
        }
    }
}
