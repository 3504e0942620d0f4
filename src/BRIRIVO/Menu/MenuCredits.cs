/*
 * A credits menu entry that, while selected, draws a credits image and two 3D avatars between an
 * End and a Begin of the caller's sprite batch. Each avatar's look comes from a text file of byte
 * values read by LoadAvatar. When the file is missing, a random look is used instead. Update
 * recomputes each avatar's matrices, and Draw advances and renders its animation.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;

using FENVOLOR;
using FENVOLOR.Helpers;

using System;
using System.IO;

namespace BRIRIVO
{
    class CreditsAvatar
    {
        #region Fields

        AvatarDescription avatarDesc;
        AvatarRenderer avatarRenderer;
        AvatarAnimation avatarAnimation;

        #endregion

        #region Methods
        public CreditsAvatar(byte[] avatarDescription, AvatarAnimationPreset preset)
        {
            // A null description yields a random avatar instead of failing.
            if (avatarDescription != null)
            {
                this.avatarDesc = new AvatarDescription(avatarDescription);
            }
            else
            {
                this.avatarDesc = AvatarDescription.CreateRandom();
            }

            this.avatarRenderer = new AvatarRenderer(this.avatarDesc, true);
            this.avatarAnimation = new AvatarAnimation(preset);
        }

        public Vector3 Position { get; set; }

        public void Update()
        {
            // The avatar is rotated 180 degrees about Y and then moved to Position. The camera is
            // fixed 6 units out along Z at height 1.2, with a 45 degree, 16:9 view, so only
            // Position differs between the avatars.
            avatarRenderer.World = Matrix.CreateRotationY(MathHelper.ToRadians(180)) * Matrix.CreateTranslation(this.Position);
            avatarRenderer.Projection = Matrix.CreatePerspectiveFieldOfView(MathHelper.ToRadians(45), 16f / 9f, 0.01f, 200);
            avatarRenderer.View = Matrix.CreateLookAt(new Vector3(-1, 1.2f, 6), new Vector3(-1, 1.2f, 0), Vector3.Up);
        }

        public void Draw(GameTime gameTime)
        {
            // The animation advances only once the renderer reports the model loaded, so it starts
            // from its first pose when the avatar appears.
            if (avatarRenderer.IsLoaded)
            {
                avatarAnimation.Update(gameTime.ElapsedGameTime, true);
            }
            avatarRenderer.Draw(avatarAnimation.BoneTransforms, avatarAnimation.Expression);
        }
        #endregion
    }

    class MenuCredits : MenuItem
    {
        #region Fields

        Texture2D about;
        CreditsAvatar creditsAvatarOne;
        CreditsAvatar creditsAvatarTwo;

        #endregion

        #region Methods

        public MenuCredits(Game game) : base(game, "Credits", new Vector2(0,250))
	    {
            about = game.Content.Load<Texture2D>("Menu/Credits");

            creditsAvatarOne = new CreditsAvatar(LoadAvatar("Content/Menu/CreditsAvatarOne.txt").Description,
                AvatarAnimationPreset.MaleIdleShiftWeight);
            creditsAvatarOne.Position = new Vector3(1.56f, 0.2f, -1);

            creditsAvatarTwo = new CreditsAvatar(LoadAvatar("Content/Menu/CreditsAvatarTwo.txt").Description, AvatarAnimationPreset.Stand3);
            creditsAvatarTwo.Position = new Vector3(-1.2f, 0.2f, -1);
        }

        /// <summary>
        /// Reads one decimal byte per line into a 1021-byte buffer. Fewer lines leave the rest of
        /// the buffer zero. More than 1021 lines throws IndexOutOfRangeException, and a non-numeric
        /// line or a value over 255 makes Convert.ToByte throw. In every case the finally block
        /// still closes the reader.
        /// </summary>
        public AvatarDescription LoadAvatar(string filename)
        {
            string lineinfo;
            byte[] b = new byte[1021];
            StreamReader sr = null;

            // This is created up front, so a random description is built even when the file is
            // read successfully.
            AvatarDescription defaultReturn = AvatarDescription.CreateRandom();

            if (File.Exists(filename))
            {
                
                try
                {
                    int i = 0;

                    sr = new StreamReader(filename);

                    while ((lineinfo = sr.ReadLine()) != null)
                    {
                        b[i] = System.Convert.ToByte(lineinfo);
                        i++;
                    }

                    defaultReturn = new AvatarDescription(b);
                    return defaultReturn;
                }
                finally
                {
                    // Close the file
                    if (sr != null)
                        sr.Close();
                }
            }
            else
            {
                return defaultReturn;
            }
        }

        public override void Update(GameTime gameTime, InputState input)
        {
            creditsAvatarOne.Update();
            creditsAvatarTwo.Update();

            // Pass update to base class
            base.Update(gameTime, input);
        }

        public override void Draw(GameTime gameTime, SpriteBatch spriteBatch, SpriteFont font, Vector2 position)
        {
            if (isSelected)
            {
                spriteBatch.Draw(about, new Vector2(150, 130), Color.White);

                // The sprite batch is ended so the avatars can render with 3D device state. It is
                // then restarted with default Begin settings for base.Draw, so the caller must
                // have begun it.
                spriteBatch.End();

                GameHelper.Enable3DDrawing(Main.Graphics.GraphicsDevice);

                creditsAvatarOne.Draw(gameTime);
                creditsAvatarTwo.Draw(gameTime);

                spriteBatch.Begin();
            }

            // Pass update to base class
            base.Draw(gameTime, spriteBatch, font, position);
        }
        #endregion
    }
}
