/*
 * A jet sprite flies along its Rotation heading at 140 units per second and jumps back to X 3000
 * after passing X -1720. It carries a looping engine sound whose volume is set from its position
 * each frame.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;

using FENVOLOR;
using FENVOLOR.Helpers;

namespace BRIRIVO
{
    class JumboJet : Scrollable
    {
        #region Fields

        SoundEffect sfxJumbo;
        SoundEffectInstance sfxInstance;

        #endregion

        #region Methods

        public JumboJet(Game game)
            : base(game, "Level/JumboJet", .4f)
        {
            Position = new Vector2(GameHelper.Random.Next(200, 1280), -5500f);

            sfxJumbo = game.Content.Load<SoundEffect>("Sounds/JumboJet");

            sfxInstance = sfxJumbo.CreateInstance();
            sfxInstance.IsLooped = true;
            sfxInstance.Play();

            Scale = 0.5f;
            // The sound starts silent after Play, so the loop is already running but is only heard
            // once Update sets a volume.
            sfxInstance.Volume = 0.0f;
        }

        public override void Update(GameTime gameTime)
        {
            // The heading vector is subtracted, so at Rotation 0 the jet loses 140 units of X per
            // second.
            Position -= new Vector2((float)Math.Cos(Rotation) * (140 * (float)gameTime.ElapsedGameTime.TotalSeconds),
                               (float)Math.Sin(Rotation) * (140 * (float)gameTime.ElapsedGameTime.TotalSeconds));
            
            if (Position.X < -1720f)
                Position = new Vector2(3000f, -5500f);

            if (GameSettings.isSFXEnabled)
            {
                GameSounds.UpdateSound(Position, layer, sfxInstance, -1720, 3000, 1200);
                // Cuts whatever volume UpdateSound left on the instance down to 5%; for example,
                // 0.8 becomes 0.04.
                sfxInstance.Volume *= .05f;
            }
            else
                sfxInstance.Volume = 0;
            
            base.Update(gameTime);
        }
        #endregion
    }
}
