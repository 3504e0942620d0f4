/*
 * An animated particle that, while visible, advances its own lifetime. By the fraction of LifeSpan
 * that has passed, it interpolates scale with a smooth step and alpha and position linearly from
 * start to end values. When the lifetime runs out, the timer returns to zero and the particle
 * hides itself, so callers reuse it by setting isVisible true again. Reset rewinds the timer
 * without changing visibility.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using FENVOLOR;

namespace BRIRIVO
{
    class Particle : Animation
    {
        /// <summary>
        /// Seconds since the particle last became visible; it advances only while isVisible is
        /// true.
        /// </summary>
        float elapsedLifeTime = 0;

        public float LifeSpan
        {
            get;
            set;
        }

        public float FadeTime
        {
            get;
            set;
        }

        public float StartScale
        {
            get;
            set;
        }

        public float EndScale
        {
            get;
            set;
        }

        public byte StartFadeAlpha
        {
            get;
            set;
        }

        public byte EndFadeAlpha
        {
            get;
            set;
        }

        public Vector2 StartPosition
        {
            get;
            set;
        }

        public Vector2 EndPosition
        {
            get;
            set;
        }

        public Particle(Game game, string filename, Texture2D[] textures, float layer)
            : base(game, layer)
        {
            Animations = textures;
            FadeTime = 255.0f;
            LifeSpan = 1.0f;
            StartFadeAlpha = 255;
            EndFadeAlpha = 255;
            StartScale = 0.2f;
            EndScale = 1.0f;
            // Starts hidden, so nothing animates until a caller sets isVisible.
            isVisible = false;
        }

        public override void Update(GameTime gameTime)
        {
            if (isVisible)
            {
                elapsedLifeTime += (float)gameTime.ElapsedGameTime.TotalSeconds;
                // On expiry the timer returns to 0 before the interpolation below, so the values
                // computed this frame are the start values.
                if (elapsedLifeTime >= LifeSpan)
                {
                    elapsedLifeTime = 0;
                    isVisible = false;
                }
                // The fraction is elapsed / LifeSpan; e.g. 1.55 of 3.1 gives 0.5, which puts the
                // scale midway between StartScale and EndScale.
                Scale = MathHelper.SmoothStep(StartScale, EndScale, (elapsedLifeTime / LifeSpan));
                // Linear alpha; with 255 to 0 at fraction 0.5, the result is 127.5, truncated to
                // 127 by the byte cast.
                Alpha = (byte)MathHelper.Lerp(StartFadeAlpha, EndFadeAlpha, elapsedLifeTime / LifeSpan);
                Position = new Vector2(MathHelper.Lerp(StartPosition.X, EndPosition.X, (elapsedLifeTime / LifeSpan)),
                    MathHelper.Lerp(StartPosition.Y, EndPosition.Y, (elapsedLifeTime / LifeSpan)));
                // The base update is skipped while the particle is hidden, so its animation frames
                // do not advance then.
                base.Update(gameTime);
            }
        }

        public void Reset()
        {
            elapsedLifeTime = 0;
        }
    }
}
