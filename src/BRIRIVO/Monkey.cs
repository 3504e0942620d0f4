/*
 * A monkey sprite that flies right at 800 pixels per second and down at 100 while jumping. After
 * Start it checks for pixel collisions with Main.Rocket; on a hit it hides, sets the rocket's
 * isMonkeyEnabled and plays a sound. When the rocket raises MonkeyEnd, the monkey reappears at the
 * rocket's centre in the dead state and flies off without collision checks. In either state it
 * stops and hides once it passes the right edge of the screen.
 */
using FENVOLOR.CollisionDetection2D;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;


namespace BRIRIVO
{
    class Monkey : Scrollable
    {
        Texture2D jumping;
        bool isJumping;
        bool isDead;

        Color[] textureData;

        SoundEffectInstance sfxMonkeyInstance;

        public Monkey(Microsoft.Xna.Framework.Game game) : base(game, null, 1f)
        {
            SoundEffect sfxMonkey = game.Content.Load<SoundEffect>("Sounds/Monkey");
            sfxMonkeyInstance = sfxMonkey.CreateInstance();

            jumping = game.Content.Load<Texture2D>("Powerups/Monkey/monkeyDive");
            this.Texture = jumping;

            // The pixel colours are cached once here for per-pixel collision tests against the
            // rocket.
            textureData = new Color[Texture.Width * Texture.Height];
            Texture.GetData(textureData);

            // Main.Rocket must already exist when a Monkey is constructed, because the constructor
            // subscribes to its MonkeyEnd event here.
            Main.Rocket.MonkeyEnd += MonkeyDie;
            isVisible = false;
        }

        public void MonkeyDie(object sender)
        {
            isVisible = true;
            isJumping = true;
            isDead = true;
            // The monkey starts from the rocket's centre, found from the rocket's texture size.
            // Setting isDead skips the collision check, so the monkey cannot be caught again.
            Position = new Vector2(Main.Rocket.Position.X + Main.Rocket.Texture.Width / 2, Main.Rocket.Position.Y + Main.Rocket.Texture.Height / 2);
        }

        public void Start()
        {
            isVisible = true;
            isJumping = true;
            isDead = false;
        }

        public void Reset()
        {
            isVisible = false;
            isJumping = false;
            isDead = false;
        }

        public override void Update(GameTime gameTime)
        {
            if (isJumping)
            {
                // At 60 frames per second this moves the monkey about 13.3 pixels right and 1.7
                // pixels down each frame.
                Position += new Vector2((float)gameTime.ElapsedGameTime.TotalSeconds * 800, (float)gameTime.ElapsedGameTime.TotalSeconds * 100);

                if (!isDead)
                {
                    // The monkey's rectangle uses the truncated position and the full texture
                    // size, which matches the layout of textureData.
                    if (CollisionDetection2D.IntersectPixels(new Rectangle((int)Position.X, (int)Position.Y, Texture.Width, Texture.Height), textureData, Main.Rocket.Rectangle, Main.Rocket.TextureData))
                    {
                        isJumping = false;
                        Main.Rocket.isMonkeyEnabled = true;
                        isVisible = false;
                        if (GameSettings.isSFXEnabled)
                            sfxMonkeyInstance.Play();

                        sfxMonkeyInstance.Volume = 0.5f;
                    }
                }

                // Crossing the right edge ends the flight in either state and clears isDead,
                // leaving the monkey ready for another Start.
                if (Position.X > Globals.Constants.RESOLUTION_X)
                {
                    isJumping = false;
                    isVisible = false;
                    isDead = false;
                }
            }
            else
            {
                // While the monkey is not jumping, the sound's pan follows the rocket across the
                // screen. It runs from -0.7 at x 0 to 0.7 at the right edge, and SmoothStep clamps
                // anything beyond. At half the screen width the pan is 0.
                sfxMonkeyInstance.Pan = MathHelper.SmoothStep(-0.7f, 0.7f, Main.Rocket.Position.X / Globals.Constants.RESOLUTION_X);
            }

            base.Update(gameTime);
        }

        public override void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            if (isJumping)
            {
                // While jumping, the dive texture is reassigned before the base class draws.
                this.Texture = jumping;
            }


            base.Draw(gameTime, spriteBatch);
        }


    }
}
