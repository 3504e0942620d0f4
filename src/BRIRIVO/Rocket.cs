/*
 * Player-controlled rocket sprite. The right trigger gives thrust and the left stick steers;
 * velocity is integrated under gravity with clamps, fuel burns, and the thruster sound and rumble
 * are driven from the flame size. Two power-ups each last 5 seconds and reverse steering while
 * active. Drawing layers the flames, the player's avatar, the hull, an overlay, power-up
 * animations and a blinking glow. Position is the world position used by physics, the ground test
 * and collision, while the sprite is drawn at the fixed height StartPosition.Y. A batch-wide
 * RotationMatrix turns the drawing about the rocket's centre. Results are reported through the
 * Explode, GameEnded, MonkeyEnd and SpaceManEnd delegates.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using FENVOLOR;
using FENVOLOR.Helpers;
using Microsoft.Xna.Framework.Graphics;
using FENVOLOR.CollisionDetection2D;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;

namespace BRIRIVO
{
    public class Rocket : Sprite
    {
        #region Properties

        const float MaxSpeed = 0.7f, TerminalVelocity = 5f;
        /// <summary>
        /// Axis-aligned bounds of the rotated texture in world coordinates, rebuilt on every Update
        /// from Transform.
        /// </summary>
        public Rectangle CollisionRectangle { get; set; }

        public Matrix Transform { get; set; }

        /// <summary>
        /// Flame scale, from 0.25 at idle to 0.75 at full trigger; it also sets fuel burn, thruster
        /// volume and pitch, and rumble.
        /// </summary>
        public float FlameSize { get; set; }

        /// <summary>
        /// Flight physics, steering and power-up timers run only while this is true and the rocket
        /// is visible.
        /// </summary>
        public bool hasTakenOff { get; set; }

        public Vector2 Velocity { get; set; }

        public Vector2 StartPosition { get; set; }

        public Vector2 DrawPosition { get; set; }

        /// <summary>
        /// Unrotated bounds at Position with the texture's size; unlike CollisionRectangle, it
        /// ignores Rotation.
        /// </summary>
        public Rectangle Rectangle { get { return new Rectangle((int)Position.X, (int)Position.Y, Texture.Width, Texture.Height); } }

        public float FuelAmount { get; set; }

        /// <summary>
        /// Pixel colours copied from the body texture loaded in the constructor.
        /// </summary>
        public Color[] TextureData { get; set; }

        /// <summary>
        /// Transform passed to the sprite batch in Draw so every piece rotates about the rocket's
        /// on-screen centre; UpdateMatrix rebuilds it on each Update.
        /// </summary>
        public Matrix RotationMatrix = Matrix.Identity;

        Texture2D[] flames = new Texture2D[3];

        Texture2D[] monkeyAnim = new Texture2D[3];

        Texture2D[] spaceManAnim = new Texture2D[3];

        int iSpaceManFrame = 0;
        float lastSpaceManFrame = 0;

        int iMonkeyFrame = 0;
        float lastMonkeyFrame = 0, spaceManAnimSpeed = 0.3f, monkeyAnimSpeed = 0.3f;

        public bool isMonkeyEnabled { get; set; }

        public bool isSpaceManEnabled { get; set; }

        int iFrame = 0;

        float flameSpeed = 0.2f;
        float lastFrame = 0;

        #endregion

        #region Rocket Changer

        /// <summary>
        /// Index n maps to content named with n + 1. For example, iRocket 0 loads
        /// "Rocket/rocket1alpha" as the body and "Rocket/rocket1" as the overlay. Indices 12 to 15
        /// then replace the body with Main.rocketPaintTexture[iRocket - 12], but the overlay is
        /// still loaded from content.
        /// </summary>
        public void ChangeRocket(Game game, int iRocket)
        {
            Texture = game.Content.Load<Texture2D>("Rocket/rocket" + (iRocket + 1) + "alpha");

            iRocketNum = iRocket;

            if (iRocket == 12)
            {
                Texture = Main.rocketPaintTexture[0];
            }

            if (iRocket == 13)
            {
                Texture = Main.rocketPaintTexture[1];
            }

            if (iRocket == 14)
            {
                Texture = Main.rocketPaintTexture[2];
            }

            if (iRocket == 15)
            {
                Texture = Main.rocketPaintTexture[3];
            }

            rocketOverlay = game.Content.Load<Texture2D>("Rocket/rocket" + (iRocket + 1));
        }

        #endregion

        public Rocket(Game game) : base(game, "Rocket/rocket1alpha")
        {
            // The looped thruster starts right away at volume 0; after that, the code here only
            // changes its volume, pitch and pan.
            SoundEffect sfx = game.Content.Load<SoundEffect>("Sounds/FinalThruster");

            sfxThrusterInstance = sfx.CreateInstance();

            sfxThrusterInstance.IsLooped = true;

            sfxThrusterInstance.Volume = 0.0f;

            sfxThrusterInstance.Play();

            // Three flame frames, cycled by iFrame in Update.
            flames[0] = game.Content.Load<Texture2D>("Rocket/RocketFlames1");
            flames[1] = game.Content.Load<Texture2D>("Rocket/RocketFlames2");
            flames[2] = game.Content.Load<Texture2D>("Rocket/RocketFlames3");

            rocketOverlay = game.Content.Load<Texture2D>("Rocket/rocket1");

            monkeyAnim[0] = game.Content.Load<Texture2D>("Rocket/Monkey/m1");
            monkeyAnim[1] = game.Content.Load<Texture2D>("Rocket/Monkey/m2");
            monkeyAnim[2] = game.Content.Load<Texture2D>("Rocket/Monkey/m3");

            spaceManAnim[0] = game.Content.Load<Texture2D>("Powerups/SpaceMan/thump1");
            spaceManAnim[1] = game.Content.Load<Texture2D>("Powerups/SpaceMan/thump2");
            spaceManAnim[2] = game.Content.Load<Texture2D>("Powerups/SpaceMan/thump3");

            glow = game.Content.Load<Texture2D>("Effects/Glow");

            FlameSize = 0.25f;

            TextureData = new Color[Texture.Width * Texture.Height];

            Texture.GetData<Color>(TextureData);

            FuelAmount = 100f;

            isMonkeyEnabled = false;

            avatar2D = new Avatar2D(game);
        }

        public void Reset()
        {
            FuelAmount = 100f;

            Rotation = 0f;

            isMonkeyEnabled = false;

            isSpaceManEnabled = false;

            hasTakenOff = false;

            Velocity = new Vector2(0f, 0f);

            // 385 is the pad line. Update pins the rocket there, and touching it after takeoff
            // counts as a crash.
            Position = new Vector2(600, 385);

            DrawPosition = StartPosition;

            isVisible = true;

            avatar2D.isAvatarLoaded = false;

            // Requests the avatar again, so a player who signed in since the last run gets their
            // avatar.
            avatar2D.PreLoad();

            monkeyTime = 0f;

            spaceManTime = 0f;
        }

        Vector2 shake = new Vector2(0, 0);

        /// <summary>
        /// Downward acceleration of 784 px/s²; screen y grows downward, so up is negative.
        /// </summary>
        Vector2 gravity = new Vector2(0, 28 * 28);

        /// <summary>
        /// Equals -750. Update uses it as the limit for upward speed and for leftward speed; 25 *
        /// 30 = 750 limits rightward speed.
        /// </summary>
        const float maxSpeed = 25 * -30;

        /// <summary>
        /// Vertical thrust acceleration at full trigger, in px/s². Straight up, the net is 1700 -
        /// 784 = 916 px/s² upward.
        /// </summary>
        const int acceleration = 1700;

        Vector2 flameShake = new Vector2(0, 0);

        float thrust;

        /// <summary>
        /// Last right-trigger value read by Input, forced to 0 when out of fuel; Update uses it for
        /// the hull shake.
        /// </summary>
        float amount = 0f;

        SoundEffectInstance sfxThrusterInstance;

        /// <summary>
        /// Runs whenever the rocket is visible, even before takeoff, so a rocket idling on the pad
        /// still burns fuel.
        /// </summary>
        public void Input(GameTime gameTime, FENVOLOR.InputState inputState)
        {
            if (isVisible)
            {
                if (FuelAmount > 0)
                {
                    amount = inputState.CurrentGamePadStates[(int)GameHelper.ControllingPlayer].Triggers.Right;
                }
                else
                {
                    amount = 0;
                }

                // Trigger values 0..1 map to flame scale 0.25..0.75; a half press of 0.5 gives
                // 0.5.
                FlameSize = 0.25f + ((amount) * 0.5f);

                // Fuel burns at FlameSize * 9 per second while the trigger is pressed and at half
                // that when idle. Full trigger (0.75) burns 6.75 units/s and empties 100 units in
                // about 14.8 s; idle (0.25) burns 1.125 units/s.
                if (FlameSize > 0.25f)
                {
                    FuelAmount -= FlameSize * (float)gameTime.ElapsedGameTime.TotalSeconds * 9;
                }
                else
                {
                    FuelAmount -= (FlameSize * 0.5f) * (float)gameTime.ElapsedGameTime.TotalSeconds * 9;
                }

                if (GameSettings.isSFXEnabled)
                {
                    // Volume goes from 0 at idle to (0.75 - 0.25) * 0.6 = 0.3 at full trigger.
                    sfxThrusterInstance.Volume = FlameSize - 0.25f;
                    sfxThrusterInstance.Volume *= 0.6f;
                    // Pitch goes from -0.375 at idle to -0.125 at full trigger.
                    sfxThrusterInstance.Pitch = -0.5f + MathHelper.Lerp(0.0f, 0.5f, FlameSize / 1.0f);
                    // Pan follows the horizontal screen position through a smoothstep, from -0.7
                    // at x = 0 to 0.7 at the right edge of the resolution.
                    sfxThrusterInstance.Pan = MathHelper.SmoothStep(-0.7f, 0.7f, Position.X / Globals.Constants.RESOLUTION_X);

                    if (Main.menu.isVisible)
                    {
                        sfxThrusterInstance.Volume = 0;
                    }
                }
                else
                {
                    sfxThrusterInstance.Volume = 0;
                }

                if (GameSettings.isRumbleEnabled && isVisible)
                {
                    if (FuelAmount > 0)
                    {
                        // Each axis gets its full target added only while it is below that target,
                        // so one call adds at most FlameSize / 4 to X and 0.1 + FlameSize / 4 to
                        // Y. Each active power-up adds 0.5 to both axes on every call.
                        if (Main.Rumble.X < FlameSize / 4)
                        {
                            Main.Rumble += new Vector2(FlameSize / 4, 0);
                        }

                        if (Main.Rumble.Y < 0.1f + (FlameSize) / 4)
                        {
                            Main.Rumble += new Vector2(0, 0.1f + (FlameSize) / 4);
                        }
                    }

                    if (isMonkeyEnabled)
                    {
                        Main.Rumble += new Vector2(0.5f, 0.5f);
                    }

                    if (isSpaceManEnabled)
                    {
                        Main.Rumble += new Vector2(0.5f, 0.5f);
                    }
                }
            }
            else
            {
                sfxThrusterInstance.Volume = 0;
            }
        }

        /// <summary>
        /// Silences the loop without stopping it; the next Input call sets the volume again.
        /// </summary>
        public void TurnOffThrusterSFX()
        {
            sfxThrusterInstance.Volume = 0;
        }

        /// <summary>
        /// Set by other code on cloud contact. Update cuts thrust to two thirds and clears this
        /// flag on every fueled flight frame, so it must be set again before each Update to keep
        /// the penalty.
        /// </summary>
        public bool isCollidingWithCloud { get; set; }

        public override void Update(GameTime gameTime, InputState inputState)
        {
            #region Shake

            if (hasTakenOff && isVisible)
            {
                float elapsed = (float)gameTime.ElapsedGameTime.TotalSeconds;

                #region Update Powerups

                if (isSpaceManEnabled)
                {
                    spaceManTime += elapsed;

                    // Each power-up ends once its timer passes 5 s of flight; the timer does not
                    // advance before takeoff or while the rocket is hidden. Ending clears the flag
                    // and raises MonkeyEnd or SpaceManEnd.
                    if (spaceManTime > 5)
                    {
                        spaceManTime = 0;

                        isSpaceManEnabled = false;

                        SpaceManEnd(this);
                    }
                }

                if (isMonkeyEnabled)
                {
                    monkeyTime += elapsed;

                    if (monkeyTime > 5)
                    {
                        monkeyTime = 0;

                        isMonkeyEnabled = false;

                        MonkeyEnd(this);
                    }
                }

                #endregion

                if (FuelAmount > 0)
                {
                    if (isCollidingWithCloud)
                    {
                        // A full trigger of 1 gives thrust 0.667 while in cloud.
                        thrust = inputState.CurrentGamePadStates[(int)GameHelper.ControllingPlayer].Triggers.Right / 1.5f;

                        if (GameSettings.isRumbleEnabled)
                        {
                            Main.Rumble += new Vector2(0.4f, 0.4f);
                        }
                    }
                    else
                    {
                        thrust = inputState.CurrentGamePadStates[(int)GameHelper.ControllingPlayer].Triggers.Right;
                    }

                    isCollidingWithCloud = false;
                }
                else
                {
                    thrust = 0;
                }

                // Steering only works above the pad line, at up to 1.45 rad/s at full stick;
                // either power-up reverses the stick direction.
                if (Position.Y < 385)
                {
                    if (isMonkeyEnabled || isSpaceManEnabled)
                    {
                        Rotation += inputState.CurrentGamePadStates[(int)GameHelper.ControllingPlayer].ThumbSticks.Left.X * elapsed * 1.45f * -1;
                    }
                    else
                    {
                        Rotation += inputState.CurrentGamePadStates[(int)GameHelper.ControllingPlayer].ThumbSticks.Left.X * elapsed * 1.45f;
                    }
                }
                
                shake = new Vector2(GameHelper.Random.Next(-2, 2) * thrust, GameHelper.Random.Next(-10, 10) / 10f * thrust);

                flameShake = new Vector2(GameHelper.Random.Next(-2, 2), GameHelper.Random.Next(-1, 1));

                // Thrust points straight up, turned by Rotation (angle -90° + Rotation), so
                // Rotation 0 gives cos 0 and sin -1. The horizontal push scales with 1000 *
                // (thrust + 0.5), so a tilted rocket drifts sideways even with no trigger. The
                // vertical push scales with thrust * 1700. Upright at full trigger and 60 fps, Y
                // velocity changes by -28.3 plus gravity's 13.1, about -15.2 per frame.
                Velocity += new Vector2((float)Math.Cos(MathHelper.ToRadians(-90) + Rotation) * elapsed * (1000 * (thrust + 0.5f)), (float)Math.Sin(MathHelper.ToRadians(-90) + Rotation) * (thrust * acceleration * elapsed));

                Velocity += (gravity * elapsed);

                // Falling speed is capped at 7840, rising speed at 750, and horizontal speed at
                // ±750.
                if (Velocity.Y > gravity.Y * 10)
                {
                    Velocity = new Vector2(Velocity.X, gravity.Y * 10);
                }

                if (Velocity.Y < maxSpeed)
                {
                    Velocity = new Vector2(Velocity.X, maxSpeed);
                }

                if (Velocity.X < maxSpeed)
                {
                    Velocity = new Vector2(maxSpeed, Velocity.Y);
                }

                if (Velocity.X > 25 * 30)
                {
                    Velocity = new Vector2((25 * 30), Velocity.Y);
                }

                Position += Velocity * elapsed * 1;

                // The side walls at x 0 and 1150 halve horizontal speed and pin the position. The
                // speed keeps its sign, so the rocket stays against the wall until it is steered
                // away.
                if (Position.X < 0)
                {
                    Velocity = new Vector2(Velocity.X * 0.5f, Velocity.Y);

                    Position = new Vector2(0, Position.Y);
                }

                if (Position.X > 1150)
                {
                    Velocity = new Vector2(Velocity.X * 0.5f, Velocity.Y);

                    Position = new Vector2(1150, Position.Y);
                }

                // Below 620 the rocket stops dead. Because 620 is past the pad line, the ground
                // check below also triggers on the same frame.
                if (Position.Y > 620)
                {
                    Velocity = new Vector2(0, 0);

                    Position = new Vector2(Position.X, 620);
                }
            }

            // Reaching y 385 or more after takeoff hides the rocket and raises Explode once, since
            // isVisible is false afterward. The rocket is always pinned to 385 with zero velocity
            // here, which also holds it on the pad before takeoff. Once hasTakenOff is set, the
            // next flight Update must lift it above 385, or it explodes.
            if (Position.Y >= 385)
            {
                if (hasTakenOff && isVisible == true)
                {
                    isVisible = false;

                    Explode(this);
                }

                Position = new Vector2(Position.X, 385);

                Velocity = new Vector2(0, 0);
            }

            // Flame frames step 0, 1, 2 every 0.2 s of total game time, on the pad and in flight.
            if (gameTime.TotalGameTime.TotalSeconds - lastFrame > flameSpeed)
            {
                lastFrame = (float)gameTime.TotalGameTime.TotalSeconds;

                iFrame++;

                if (iFrame > 2)
                {
                    iFrame = 0;
                }
            }

            #region Non-Speed

            // Monkey and space-man frames cycle every 0.3 s whether or not the power-up is shown.
            if (gameTime.TotalGameTime.TotalSeconds - lastMonkeyFrame > monkeyAnimSpeed)
            {
                lastMonkeyFrame = (float)gameTime.TotalGameTime.TotalSeconds;

                iMonkeyFrame++;

                if (iMonkeyFrame > 2)
                {
                    iMonkeyFrame = 0;
                }
            }

            if (gameTime.TotalGameTime.TotalSeconds - lastSpaceManFrame > spaceManAnimSpeed)
            {
                lastSpaceManFrame = (float)gameTime.TotalGameTime.TotalSeconds;

                iSpaceManFrame++;

                if (iSpaceManFrame > spaceManAnim.Count() - 1)
                {
                    iSpaceManFrame = 0;
                }
            }

            // The hull shake scales with Input's trigger amount, up to about 2 px sideways and 1
            // px vertically at full trigger; flameShake ignores thrust.
            shake = new Vector2(GameHelper.Random.Next(-2, 2) * amount, GameHelper.Random.Next(-10, 10) / 10f * amount);

            flameShake = new Vector2(GameHelper.Random.Next(-2, 2), GameHelper.Random.Next(-1, 1));

            // The pivot uses StartPosition.Y because the sprite is drawn at a fixed screen height;
            // only Position.X follows the world.
            Vector2 center = new Vector2(Position.X + Texture.Width / 2.0f, StartPosition.Y + Texture.Height / 2.0f);

            UpdateMatrix(ref center, Rotation);

            Vector2 origin = new Vector2(Texture.Width / 2.0f, Texture.Height / 2.0f);

            // Puts the texture's own centre at Position + Center and rotates it there, in world
            // coordinates. Center is set in Draw, so it reflects the texture as of the last draw.
            this.Transform =
              Matrix.CreateTranslation(new Vector3(-origin, 0.0f)) *
              Matrix.CreateRotationZ(Rotation) *
              Matrix.CreateTranslation(new Vector3(new Vector2(Position.X + Center.X, Position.Y + Center.Y), 0));

            CollisionRectangle = CollisionDetection2D.CalculateBoundingRectangle(new Rectangle(0, 0, Texture.Width, Texture.Height), Transform);

            // lastTimeSinceHadFuel counts seconds spent hidden or out of fuel and is zeroed while
            // the rocket is fueled and visible. GameEnded fires 1 s after a crash hides the
            // rocket, or 3 s after a visible rocket runs dry. It fires again on every later Update
            // until Main.hasGameEnded is true.
            if (FuelAmount <= 0 || !isVisible)
            {
                lastTimeSinceHadFuel += (float)gameTime.ElapsedGameTime.TotalSeconds;
            }

            if (FuelAmount > 0 && isVisible)
            {
                lastTimeSinceHadFuel = 0;
            }

            if (lastTimeSinceHadFuel >= 1f && !Main.hasGameEnded && !isVisible)
            {
                GameEnded(this);
            }

            if (lastTimeSinceHadFuel >= 3f && !Main.hasGameEnded && isVisible)
            {
                GameEnded(this);
            }

            base.Update(gameTime);

            #endregion

            #endregion
        }

        /// <summary>
        /// These delegate fields are invoked directly, so each one needs a handler assigned before
        /// its condition can occur.
        /// </summary>
        public delegate void FiredEvent(object sender);

        public FiredEvent Explode;

        public FiredEvent GameEnded;

        float lastTimeSinceHadFuel = 0;

        #region Transforms

        /// <summary>
        /// Translates to the pivot, rotates, then translates back, so the batch rotates all drawing
        /// about that screen point.
        /// </summary>
        private void UpdateMatrix(ref Vector2 origin, float radians)
        {
            Vector3 pivotPoint = new Vector3(origin, 0);

            RotationMatrix = Matrix.CreateTranslation(-pivotPoint) * Matrix.CreateRotationZ(radians) * Matrix.CreateTranslation(pivotPoint);
        }

        /// <summary>
        /// Rotates Vector in place about origin. For example, origin (0, 0), Vector (1, 0) and
        /// radians π/2 give (0, 1).
        /// </summary>
        private static void RotatePoints(ref Vector2 origin, float radians, ref Vector2 Vector)
        {
            Matrix RotationMatrix = Matrix.CreateRotationZ(radians);

            Vector2 NewPos = Vector2.Transform(Vector - origin, RotationMatrix);

            Vector = NewPos + origin;
        }

        #endregion

        Texture2D rocketOverlay;

        Avatar2D avatar2D;

        int iRocketNum = 0;

        public void UpdateAvatar(GraphicsDevice graphicsDevice, GameTime gameTime)
        {
            avatar2D.Update(graphicsDevice, gameTime);
        }

        /// <summary>
        /// Renders the avatar texture for the selected rocket, so it must run before Draw samples
        /// it. Even ids 0–14 use the left-type pose and odd ids 1–15 the other; any other id
        /// renders nothing.
        /// </summary>
        public void SetupAvatar(GraphicsDevice graphicsDevice, GameTime gameTime)
        {
            switch (Main.SelectedRocketId)
            {
                case 0:
                    avatar2D.Draw(graphicsDevice, gameTime, true);
                    break;

                case 1:
                    avatar2D.Draw(graphicsDevice, gameTime, false);
                    break;

                case 2:
                    avatar2D.Draw(graphicsDevice, gameTime, true);
                    break;

                case 3:
                    avatar2D.Draw(graphicsDevice, gameTime, false);
                    break;

                case 4:
                    avatar2D.Draw(graphicsDevice, gameTime, true);
                    break;

                case 5:
                    avatar2D.Draw(graphicsDevice, gameTime, false);
                    break;

                case 6:
                    avatar2D.Draw(graphicsDevice, gameTime, true);
                    break;

                case 7:
                    avatar2D.Draw(graphicsDevice, gameTime, false);
                    break;

                case 8:
                    avatar2D.Draw(graphicsDevice, gameTime, true);
                    break;

                case 9:
                    avatar2D.Draw(graphicsDevice, gameTime, false);
                    break;

                case 10:
                    avatar2D.Draw(graphicsDevice, gameTime, true);
                    break;

                case 11:
                    avatar2D.Draw(graphicsDevice, gameTime, false);
                    break;

                case 12:
                    avatar2D.Draw(graphicsDevice, gameTime, true);
                    break;

                case 13:
                    avatar2D.Draw(graphicsDevice, gameTime, false);
                    break;

                case 14:
                    avatar2D.Draw(graphicsDevice, gameTime, true);
                    break;

                case 15:
                    avatar2D.Draw(graphicsDevice, gameTime, false);
                    break;
            }
        }

        public void PreLoad()
        {
            avatar2D.PreLoad();
        }

        float monkeyTime, spaceManTime;

        public FiredEvent MonkeyEnd;

        public FiredEvent SpaceManEnd;

        float lastTime = 0;

        /// <summary>
        /// Blink state and its timer; Draw flips glowEnabled every 0.75 s while the rocket is
        /// visible.
        /// </summary>
        bool glowEnabled = false;

        Texture2D glow;

        /// <summary>
        /// Ends the caller's sprite batch and begins an Immediate one transformed by
        /// RotationMatrix, so everything drawn here turns with the rocket. It ends that batch and
        /// begins a default one before returning, so a batch must already be active on entry.
        /// </summary>
        public override void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            spriteBatch.End();

            spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Immediate, SaveStateMode.None, RotationMatrix);

            if (isVisible)
            {
                bool isLeftRocketType = false;

                try
                {
                    // Even ids use the left-type pose, matching the parity used in SetupAvatar.
                    if (Main.SelectedRocketId % 2 == 0)
                    {
                        isLeftRocketType = true;
                    }
                    else
                    {
                        isLeftRocketType = false;
                    }
                }
                catch
                {
                    isLeftRocketType = true;
                }

                // Flames hang at fixed offsets below the hull; origin (49, 15) is the point they
                // scale from, so they lengthen with FlameSize.
                spriteBatch.Draw(flames[iFrame],
                        new Vector2(Position.X + 64 + flameShake.X, StartPosition.Y + 260 + flameShake.Y), // Posiotion
                          new Rectangle(0, 0, flames[iFrame].Width, flames[iFrame].Height), // source rectangle 
                               Color.White, // Color
                                0, // Rotation
                              new Vector2(49.0f, 15.0f), // Orgin
                              FlameSize, // Scale
                               0, // Sprite Effects None
                              0); // Layer Depth

                Colour = new Color(new Vector4(this.Colour.A, this.Colour.G, this.Colour.B, this.Alpha));

                Center = new Vector2(Texture.Width / 2.0f, Texture.Height / 2.0f);

                // The left-type pose shows only the left 540 columns of the 1280x720 target, at
                // scale 0.2. The other pose shows the full width at 0.15, about 192x108 px. In
                // both, origin (640, 360) is the target's centre.
                if (avatar2D.renderTarget != null)
                {
                    if (isLeftRocketType)
                    {
                        spriteBatch.Draw(avatar2D.renderTarget.GetTexture(),
                        new Vector2(Position.X + 128 + shake.X - 30, StartPosition.Y + 72 + shake.Y + 47), // Posiotion
                          new Rectangle(0, 0, 540, 720), // source rectangle 
                               Colour, // Color
                                0, // Rotation
                              new Vector2(640, 360), // Orgin
                              0.2f, // Scale
                               0, // Sprite Effects None
                              0); // Layer Depth
                    }
                    else
                    {
                        spriteBatch.Draw(avatar2D.renderTarget.GetTexture(),
                        new Vector2(Position.X + 128 + shake.X - 63, StartPosition.Y + 72 + shake.Y + 90), // Posiotion
                          new Rectangle(0, 0, 1280, 720), // source rectangle 
                               Colour, // Color
                                0, // Rotation
                              new Vector2(640, 360), // Orgin
                              0.15f, // Scale
                               0, // Sprite Effects None
                              0); // Layer Depth
                    }
                }

                // Hull, overlay, monkey and space-man frames share one position and origin, so
                // they stack exactly in that order. The power-up frames are cropped to the hull's
                // size.
                spriteBatch.Draw(Texture,
                        new Vector2(Position.X + Center.X + shake.X, StartPosition.Y + Center.Y + shake.Y), // Posiotion
                          new Rectangle(0, 0, Texture.Width, Texture.Height), // source rectangle 
                               Colour, // Color
                                0, // Rotation
                              new Vector2(Center.X, Center.Y), // Orgin
                              Scale, // Scale
                               0, // Sprite Effects None
                              0); // Layer Depth

                spriteBatch.Draw(rocketOverlay,
                        new Vector2(Position.X + Center.X + shake.X, StartPosition.Y + Center.Y + shake.Y), // Posiotion
                          new Rectangle(0, 0, Texture.Width, Texture.Height), // source rectangle 
                               Colour, // Color
                                0, // Rotation
                              new Vector2(Center.X, Center.Y), // Orgin
                              Scale, // Scale
                               0, // Sprite Effects None
                              0); // Layer Depth

                if (isMonkeyEnabled)
                {
                    spriteBatch.Draw(monkeyAnim[iMonkeyFrame],
                      new Vector2(Position.X + Center.X + shake.X, StartPosition.Y + Center.Y + shake.Y), // Posiotion
                        new Rectangle(0, 0, Texture.Width, Texture.Height), // source rectangle 
                             Colour, // Color
                              0, // Rotation
                            new Vector2(Center.X, Center.Y), // Orgin
                            Scale, // Scale
                             0, // Sprite Effects None
                            0); // Layer Depth
                }

                if (isSpaceManEnabled)
                {
                    spriteBatch.Draw(spaceManAnim[iSpaceManFrame],
                      new Vector2(Position.X + Center.X + shake.X, StartPosition.Y + Center.Y + shake.Y), // Posiotion
                        new Rectangle(0, 0, Texture.Width, Texture.Height), // source rectangle 
                             Colour, // Color
                              0, // Rotation
                            new Vector2(Center.X, Center.Y), // Orgin
                            Scale, // Scale
                             0, // Sprite Effects None
                            0); // Layer Depth
                }

                // The glow is on for 0.75 s and off for 0.75 s, a 1.5 s cycle. It is tinted red
                // and placed 6 px higher for the left-type pose.
                lastTime += (float)gameTime.ElapsedGameTime.TotalSeconds;

                if (lastTime >= 0.75f)
                {
                    glowEnabled = !glowEnabled;

                    lastTime = 0;
                }

                if (glowEnabled)
                {
                    if (isLeftRocketType)
                    {
                        spriteBatch.Draw(glow, new Vector2(Position.X + Center.X + shake.X - 17, StartPosition.Y + Center.Y + shake.Y - 148), Color.Red);
                    }
                    else
                    {
                        spriteBatch.Draw(glow, new Vector2(Position.X + Center.X + shake.X - 17, StartPosition.Y + Center.Y + shake.Y - 142), Color.Red);
                    }
                }
            }

            // Restores a default batch for the drawing that follows.
            spriteBatch.End();

            spriteBatch.Begin();
        }
    }
}
