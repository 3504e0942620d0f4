/*
 * Animates a two-frame aeroplane sprite that moves against its Rotation direction and jumps back
 * to X 2280, Y -2500 once X drops below -100. A looped engine sound runs alongside; each frame
 * GameSounds.UpdateSound is given the plane's position and layer, and the SFX setting then scales
 * or mutes the volume.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using FENVOLOR.Helpers;
using FENVOLOR;

namespace BRIRIVO
{
    public class Aeroplane : Animation
    {
        SoundEffectInstance sfxInstance;
        Texture2D[] aeroplane = new Texture2D[2];
        public Aeroplane(Game game)
            : base(game, 0.85f)
        {

            aeroplane[0] = game.Content.Load<Texture2D>("Level/Aeroplane1");
            aeroplane[1] = game.Content.Load<Texture2D>("Level/Aeroplane2");

            Animations = aeroplane;
            AnimationSpeed = 0.05f;

            SoundEffect sfx = game.Content.Load<SoundEffect>("Sounds/Airplane");
            sfxInstance = sfx.CreateInstance();
            sfxInstance.IsLooped = true;
            sfxInstance.Play();
            // The loop starts playing at zero volume, so nothing is heard until Update changes the
            // level.
            sfxInstance.Volume = 0;
            Scale = 0.7f;
            Position = new Vector2(600, -2500);
        }

        public override void Update(GameTime gameTime)
        {
            // Moves 340 units per second opposite the Rotation direction; at Rotation 0 and 1/60 s
            // per frame, X falls by about 5.67.
            Position -= new Vector2((float)Math.Cos(Rotation) * (340 * (float)gameTime.ElapsedGameTime.TotalSeconds), (float)Math.Sin(Rotation) * (340 * (float)gameTime.ElapsedGameTime.TotalSeconds));
            if (Position.X < -100)
            {
                Position = new Vector2(1920 + 360, -2500);
            }
            GameSounds.UpdateSound(Position, layer, sfxInstance, -1720, 3000, 1200);

            if (GameSettings.isSFXEnabled)
                sfxInstance.Volume *= 0.3f;
            else
                sfxInstance.Volume = 0;

            base.Update(gameTime);
        }
    }
}
