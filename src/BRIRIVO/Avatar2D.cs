/*
 * Renders the signed-in player's avatar, playing an idle look-around animation, into a transparent
 * 1280x720 off-screen texture that other code then draws as a flat sprite. PreLoad requests the
 * appearance and picks the animation. Update advances the animation once the renderer exists and
 * reports it is loaded. Draw renders one frame into the render target and switches the device back
 * to the back buffer, so it has to run before that frame samples the texture. DrawAvatar draws
 * that texture.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System;
using FENVOLOR.Helpers;
using FENVOLOR;

namespace BRIRIVO
{
    class Avatar2D
    {
        AvatarDescription avatarDesc;

        AvatarRenderer avatarRenderer;

        public RenderTarget2D renderTarget { get; set; }

        public bool isAvatarLoaded { get; set; }

        AvatarAnimation avatarAnimation;

        public Avatar2D(Game game)
        {
            // Depth24 gives the 3D avatar a depth buffer of its own while it renders here;
            // Rocket.Draw later crops regions of this 1280x720 surface with its source rectangles.
            renderTarget = new RenderTarget2D(game.GraphicsDevice, 1280, 720, false, SurfaceFormat.Color, DepthFormat.Depth24);

            isAvatarLoaded = false;
        }

        public void PreLoad()
        {
            if (GameHelper.ValidGamerProfileSignIn())
            {
                // Request the appearance only if the gamer profile is valid
                Avatar.TryToLoadUserAvatar(ref avatarRenderer, ref avatarDesc,
                  Matrix.CreatePerspectiveFieldOfView(MathHelper.ToRadians(45.0f),
                  Main.Graphics.GraphicsDevice.Viewport.AspectRatio, 0.01f, 200.0f), GameHelper.ControllingPlayer.Value);

                // Any body type other than Male gets the female preset.
                if (avatarDesc.BodyType == AvatarBodyType.Male)
                {
                    avatarAnimation = new AvatarAnimation(AvatarAnimationPreset.MaleIdleLookAround);
                }
                else
                {
                    avatarAnimation = new AvatarAnimation(AvatarAnimationPreset.FemaleIdleLookAround);
                }

                // This only records that a load was requested; Update and Draw check the renderer
                // itself before using it.
                isAvatarLoaded = true;
            }
        }

        public void Update(GraphicsDevice graphicsDevice, GameTime gameTime)
        {
            if (avatarRenderer != null && !avatarRenderer.IsDisposed)
            {
                if (avatarRenderer.IsLoaded)
                {
                    if (avatarAnimation != null)
                    {
                        // The true argument loops the idle animation.
                        avatarAnimation.Update(gameTime.ElapsedGameTime, true);
                    }
                }
            }
        }

        public void Draw(GraphicsDevice graphicsDevice, GameTime gameTime, bool isLeftRocketType)
        {
            // Only if AvatarRenderer is ready
            if (avatarRenderer != null)
            {
                // Set the Render target
                graphicsDevice.SetRenderTarget(0, renderTarget);

                // Clear the render target to transparent
                graphicsDevice.Clear(new Color(0, 0, 0, 0));  

                // The left rocket type turns the model 90° about X and then 270° about Y; the
                // other type only turns it 180° about Y.
                if (isLeftRocketType)
                {
                    avatarRenderer.World = Matrix.CreateScale(1f) * Matrix.CreateRotationX(MathHelper.ToRadians(90.0f)) * Matrix.CreateRotationY(MathHelper.ToRadians(270.0f));
                }
                else
                {
                    avatarRenderer.World = Matrix.CreateScale(1f) * Matrix.CreateRotationX(MathHelper.ToRadians(0.0f)) * Matrix.CreateRotationY(MathHelper.ToRadians(180.0f));
                }

                avatarRenderer.Projection = Matrix.CreatePerspectiveFieldOfView(
                                                MathHelper.ToRadians(45.0f),
                                                graphicsDevice.Viewport.AspectRatio,
                                                0.01f, 200.0f);

                // Set the View
                avatarRenderer.View = Matrix.CreateLookAt(new Vector3(0, 0, 4.0f), new Vector3(0, 0, 0), Vector3.Up);

                GameHelper.Enable3DDrawing(graphicsDevice);

                // A drawing exception is written to trace output and swallowed, so the code below
                // still restores the back buffer.
                try
                {
                    if (!avatarRenderer.IsDisposed)
                    {
                        // Starts drawing the models.
                        if (avatarAnimation != null)
                        {
                            avatarRenderer.Draw(avatarAnimation.BoneTransforms, avatarAnimation.Expression);
                        }
                    }
                }
                catch (Exception e) { System.Diagnostics.Trace.WriteLine("Avatar2D Draw Error: " + e); }

                // Removed the Render target
                graphicsDevice.SetRenderTarget(0, null);
            }
        }

        public void DrawAvatar(SpriteBatch spriteBatch)
        {
            // Draws the whole render target untinted at the screen origin.
            spriteBatch.Draw(renderTarget.GetTexture(), new Vector2(0, 0), Color.White);
        }
    }
}
