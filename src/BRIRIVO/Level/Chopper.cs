/*
 * A three-frame helicopter animation drifts slowly up and to the left, and jumps back to (900,
 * 100) after crossing the left edge. It also plays a looped engine sound whose volume is
 * recalculated from its position on every Update.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Storage;
using FENVOLOR.Helpers;
using FENVOLOR;

namespace BRIRIVO
{
    class Chopper : Animation
    {
        SoundEffectInstance sfxInstance;

        public Chopper(Game game)
            : base(game, 0.9f)
        {
            // The looped sound starts playing here at volume 0, so it stays silent until the first
            // Update gives it a level.
            SoundEffect sfx = game.Content.Load<SoundEffect>("Sounds/Chooper");
            sfxInstance = sfx.CreateInstance();
            sfxInstance.Volume = 0;
            sfxInstance.IsLooped = true;
            sfxInstance.Play();


            Texture2D[] textures = new Texture2D[3];
            for (int i = 0; i < textures.Length; i++)
            {
                // Frames are loaded in order from Level/Chopper1 to Level/Chopper3.
                textures[i] = game.Content.Load<Texture2D>("Level/Chopper" + (i + 1));
            }

            Animations = textures;
            AnimationSpeed = 0.05f;
            Rotation = -0.3f;
            Position = new Vector2(900, 100);
        }

        public void Reset()
        {
            Position = new Vector2(900, 100);

        }

        public override void Update(GameTime gameTime)
        {
            if (GameSettings.isSFXEnabled)
            {
                GameSounds.UpdateSound(Position, layer, sfxInstance, 0, Globals.Constants.RESOLUTION_X, 1200);
                // UpdateSound sets Volume from the position first, and this scaling then cuts it
                // to a tenth; placed before the call, the scaling would be overwritten.
                sfxInstance.Volume *= 0.1f;
            }
            else
                sfxInstance.Volume = 0;


            // The heading is -90 degrees plus Rotation (about -1.87 rad), giving a direction near
            // (-0.30, -0.96). The speed works out to 3 units per second, so a 1/60 s frame moves
            // about (-0.015, -0.048).
            Position += new Vector2((float)Math.Cos(MathHelper.ToRadians(-90) + Rotation) * (300.0f * (float)gameTime.ElapsedGameTime.TotalSeconds) / 100, (float)Math.Sin(MathHelper.ToRadians(-90) + Rotation) * (300.0f * (float)gameTime.ElapsedGameTime.TotalSeconds) / 100);
            if (Position.X < 0)
                Position = new Vector2(900, 100);

            base.Update(gameTime);
        }
    }
}
