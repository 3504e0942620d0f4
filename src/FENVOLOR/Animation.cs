/*
 * A Scrollable sprite that cycles through the Animations texture array. Each frame is shown for
 * AnimationSpeed seconds (0.35 by default) before looping back to the first.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using BRIRIVO;

namespace FENVOLOR
{
    public class Animation : Scrollable
    {
        #region Fields

        private float elapsedTime = 0;
        private int iFrame = 0;

        private Texture2D[] animation;

        public float AnimationSpeed
        {
            get { return timePerFrame; }
            set { timePerFrame = value; }
        }
        public Texture2D[] Animations
        {
            get { return animation; }
            set { animation = value; }
        }

        float timePerFrame = 0.35f;

        #endregion

        #region Methods

        /// <summary>
        /// No texture goes to the base. Animations must be set before the first Update, which then
        /// takes animation[0].
        /// </summary>
        public Animation(Game game, float layer)
            : base(game, null, layer)
        {
        }

        public override void Update(GameTime gameTime)
        {
            elapsedTime += (float)gameTime.ElapsedGameTime.TotalSeconds;

            if (Texture == null)
                Texture = animation[0];

            if (elapsedTime >= timePerFrame)
            {
                // The count restarts at 0, dropping any overshoot. With 0.35 s frames and 0.02 s
                // ticks, a switch comes at 0.36 s.
                elapsedTime = 0;
                iFrame++;

                if (iFrame > (animation.Length - 1))
                    iFrame = 0;

                Texture = animation[iFrame];
            }

            base.Update(gameTime);
        }
        #endregion
    }
}
