/*
 * Shows a sprite, once made visible, for a one-second animation that fades it from opaque to
 * transparent and eases its scale from StartScale to EndScale. It then hides itself and raises
 * AnimationEnd so a caller can chain the next step.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace BRIRIVO
{
    class Count : Sprite
    {
        public delegate void FiredEvent(object sender);
        public FiredEvent AnimationEnd;

        float elapsedTime = 0;
        public float FadeTime { get; set; }
        public float StartScale { get; set; }
        public float EndScale { get; set; }

        public Count(Game game, string filename)
            :base(game, filename)
        {
            FadeTime = 255;
            StartScale = 1.5f;
            EndScale = 0.2f;
            isVisible = false;
        }

        public void Reset()
        {
            isVisible = false;
            elapsedTime = 0;
        }

        public override void Update(GameTime gameTime)
        {
            if (isVisible)
            {
                elapsedTime += (float)gameTime.ElapsedGameTime.TotalSeconds;
                // After more than one second the clock restarts, the sprite hides and AnimationEnd
                // fires, so the rest of this frame runs with elapsedTime 0.
                if (elapsedTime > 1)
                {
                    elapsedTime = 0;
                    isVisible = false;
                    AnimationEnd(this);
                }
                // At 0.5 s FadeTime is 127.5 and Alpha becomes (byte)127.5 = 127.
                FadeTime = (elapsedTime / 1) * 255;
                Alpha = (byte)(255 - FadeTime);

                Scale = MathHelper.SmoothStep(StartScale, EndScale, (elapsedTime / 1));
                base.Update(gameTime);
            }
        }

        public override void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            base.Draw(gameTime, spriteBatch);
        }
    }
}
