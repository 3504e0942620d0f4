/*
 * A collectable star that only appears in the Stars game mode. Each update tests the rocket first
 * by bounding rectangles, then pixel by pixel. On a hit the star hides itself, and SendStars
 * counts every hidden star in Main.star as collected. When a network session exists, that count is
 * stored on each non-guest local gamer's LivePlayer tag and sent to the session reliably.
 */
using FENVOLOR.CollisionDetection2D;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Net;

namespace BRIRIVO
{
    public class Star : Scrollable
    {
        Color[] starTextureData;

        public Star(Game game)
            : base(game, "Level/Star", 1.0f)
        {
            // The texture's pixels are copied once here, so the per-frame pixel test reads an
            // array instead of the texture.
            this.starTextureData = new Color[Texture.Width * Texture.Height];
            Texture.GetData(starTextureData);
        }

        public override void Update(GameTime gameTime)
        {
            if (isVisible && Main.GameMode == GameMode.Stars)
            {
                // Translation only, matching the unrotated rectangle below; it is tested against
                // the rocket's own transform and pixel data.
                Matrix starTransform = Matrix.CreateTranslation(new Vector3(this.Position, 0.0f));
                Rectangle starBounds = new Rectangle((int)Position.X, (int)Position.Y, Texture.Width, Texture.Height);

                if (starBounds.Intersects(Main.Rocket.CollisionRectangle) &&
                    CollisionDetection2D.IntersectPixels(starTransform, Texture.Width, Texture.Height, starTextureData,
                                  Main.Rocket.Transform, Main.Rocket.Texture.Width,
                                  Main.Rocket.Texture.Height, Main.Rocket.TextureData))
                {
                    this.isVisible = false;
                    SendStars();
                }
            }

            base.Update(gameTime);
        }

        private void SendStars()
        {
            int collected = 0;
            foreach (Star s in Main.star)
            {
                if (!s.isVisible) collected++;
            }

            if (Main.live.NetworkSession != null)
            {
                foreach (LocalNetworkGamer l in Main.live.NetworkSession.LocalGamers)
                {
                    if (!l.IsGuest && l.Tag != null)
                    {
                        (l.Tag as LivePlayer).Stars = collected;

                        // Each packet is the sendStar code followed by the count, written anew for
                        // each gamer.
                        Main.live.PacketWriter.Write((int)LIVE.NetworkState.sendStar);
                        Main.live.PacketWriter.Write(collected);
                        l.SendData(Main.live.PacketWriter, SendDataOptions.Reliable);
                    }
                }
            }
        }

        public override void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            if (Main.GameMode == GameMode.Stars)
                base.Draw(gameTime, spriteBatch);
        }
    }
}
