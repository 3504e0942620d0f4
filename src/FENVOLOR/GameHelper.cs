/*
 * Static helpers shared across the game: the controlling player and storage manager that other
 * code sets, one shared Random, and small maths, graphics and Guide routines. Purchase reads
 * ControllingPlayer.Value directly, so ControllingPlayer must be set before Purchase runs.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;

namespace FENVOLOR.Helpers
{
    public static class GameHelper
    {
        #region Fields

        public static PlayerIndex? ControllingPlayer;

        public static StorageDeviceManager StorageDeviceManager;

        public static readonly Random Random = new Random();

        #endregion

        #region Methods

        public static bool ValidGamerProfileSignIn()
        {
            return ControllingPlayer.HasValue && Gamer.SignedInGamers[ControllingPlayer.Value] != null;
        }

        public static float RandomNumberBetween(float min, float max)
        {
            // Uniform in [min, max), since NextDouble stays below 1: min 2, max 6 and a draw of
            // 0.5 give 4.
            return min + (float)Random.NextDouble() * (max - min);
        }

        public static float AngleBetweenTwoPoints(Vector2 target, Vector2 origin)
        {
            // Degrees from -180 to 180, counted from the positive X axis toward positive Y: target
            // (0, 1) from origin (0, 0) gives 90.
            return MathHelper.ToDegrees((float)Math.Atan2(target.Y - origin.Y, target.X - origin.X));
        }

        /// <summary>
        /// Restores the opaque blending, depth testing, back-face culling and wrapping sampler that
        /// 3D models need after SpriteBatch has changed them.
        /// </summary>
        public static void Enable3DDrawing(GraphicsDevice graphicsDevice)
        {
            graphicsDevice.BlendState = BlendState.Opaque;
            graphicsDevice.DepthStencilState = DepthStencilState.Default;
            graphicsDevice.RasterizerState = RasterizerState.CullCounterClockwise;
            graphicsDevice.SamplerStates[0] = SamplerState.LinearWrap;
        }

        public static void Purchase()
        {
            if (!Guide.IsVisible)
            {
                if (Gamer.SignedInGamers[ControllingPlayer.Value].IsSignedInToLive)
                {
                    Guide.ShowMarketplace(ControllingPlayer.Value);
                }
                else
                {
                    Guide.ShowSignIn(1, true);
                }
            }
        }

        #endregion
    }
}
