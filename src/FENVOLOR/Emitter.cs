/*
 * Holds a fixed-size particle array and copies its scale and fade settings onto each particle
 * before updating it. Draw then renders every particle in array order.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using BRIRIVO;

namespace FENVOLOR
{
    class Emitter
    {
        #region Fields

        protected Particle[] particle;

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
        #endregion

        #region Methods

        /// <summary>
        /// By default particles grow from 0.5 to 1.5 scale while alpha goes from 225 to 0. The
        /// array is only sized here; Update and Draw use every one of its numParticles slots.
        /// </summary>
        public Emitter(Game game, int numParticles)
        {
            StartScale = 0.5f;
            EndScale = 1.5f;
            StartFadeAlpha = 225;
            EndFadeAlpha = 0;

            particle = new Particle[numParticles];
        }

        /// <summary>
        /// The settings are pushed before each particle's Update on every call, so changing a
        /// property takes effect on the next Update.
        /// </summary>
        public virtual void Update(GameTime gameTime)
        {
            for (int i = 0; i < particle.Length; i++)
            {
                particle[i].StartScale = StartScale;
                particle[i].EndScale = EndScale;
                particle[i].StartFadeAlpha = StartFadeAlpha;
                particle[i].EndFadeAlpha = EndFadeAlpha;

                particle[i].Update(gameTime);
            }
        }

        public virtual void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            for (int i = 0; i < particle.Length; i++)
                particle[i].Draw(gameTime, spriteBatch);
        }
        #endregion
    }
}
