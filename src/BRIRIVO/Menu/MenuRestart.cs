/*
 * A rocket-selection menu entry. While it is selected, the D-pad or left stick steps through 16
 * rockets shown four to a page, Y toggles a controls help screen, and the selected rocket shakes
 * above an animated flame. Update owns the selection, page and flame-frame state that Draw reads,
 * while Draw itself drives the bobbing of the page arrows. Each rocket is drawn as its "alpha"
 * texture with its main texture on top. UpdateTextures can swap the last page's "alpha" textures
 * for those held in Main.rocketPaintTexture.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.GamerServices;

using FENVOLOR;
using FENVOLOR.Helpers;

namespace BRIRIVO
{
    public class MenuRestart : MenuItem
    {
        #region Fields

        /// <summary>
        /// Main rocket textures, indices 0 to 15, four per page. rocketsAlpha holds the texture
        /// drawn beneath each one at the same index.
        /// </summary>
        Texture2D[] rockets = new Texture2D[16];
        Texture2D[] rocketsAlpha = new Texture2D[16];

        /// <summary>
        /// Flame animation frames, cycled by iFrame in Update.
        /// </summary>
        Texture2D[] flames = new Texture2D[3];

        Texture2D restartController,rocketSelection,rocketSelectionRight;

        SpriteFont smallFont;

        SoundEffect swoosh;

        /// <summary>
        /// The selected rocket's index, kept between 0 and 15 by the clamps in Update. Dividing it
        /// by four gives iPage, and the remainder gives its slot on screen.
        /// </summary>
        public int iSelectedRocket;
        int iFrame;
		/// <summary>
		/// Seconds each flame frame is shown. lastFrame holds the total game time of the last frame
		/// change.
		/// </summary>
		float flameSpeed = 0.2f;
		float lastFrame;

		MenuButton buttonA, buttonY;

        /// <summary>
        /// When true, Draw shows the controller image instead of the rockets.
        /// </summary>
        public bool showHelp;

        int iPage = 0;

        /// <summary>
        /// Seconds into the current one-second arrow sweep. direction flips at the end of each
        /// sweep.
        /// </summary>
        float arrowPos;
        bool direction = true;

        #endregion

        #region Methods

        public MenuRestart(Game game) : base(game, "Restart", new Vector2(0, 0))
        {
            restartController = game.Content.Load<Texture2D>("Menu/Controller");

            buttonA = new MenuButton(game, MenuButton.ControllerButton.A);
            buttonY = new MenuButton(game, MenuButton.ControllerButton.Y);

            flames[0] = game.Content.Load<Texture2D>("Rocket/RocketFlames1");
            flames[1] = game.Content.Load<Texture2D>("Rocket/RocketFlames2");
            flames[2] = game.Content.Load<Texture2D>("Rocket/RocketFlames3");

            rocketSelection = game.Content.Load<Texture2D>("Menu/Rockets/LeftArrow");
            rocketSelectionRight = game.Content.Load<Texture2D>("Menu/Rockets/rightarrow");

            swoosh = game.Content.Load<SoundEffect>("Sounds/MenuSwoosh");

            smallFont = game.Content.Load<SpriteFont>("Fonts/smallFont");

            // Loads "Rocket/rocket1" through "Rocket/rocket16" and each one's "alpha" counterpart,
            // naming each by index i+1.
            for (int i = 0; i < rockets.Length; i++)
            {
                rockets[i] = game.Content.Load<Texture2D>("Rocket/rocket" + (i+1));
                rocketsAlpha[i] = game.Content.Load<Texture2D>("Rocket/rocket" + (i + 1) + "alpha");
            }
        }

        /// <summary>
        /// Replaces the last page's under-textures, indices 12 to 15, with each
        /// Main.rocketPaintTexture entry that is not null. A null entry keeps the current texture.
        /// A replaced entry's previously loaded texture is overwritten in the array.
        /// </summary>
        public void UpdateTextures()
        {
            if (Main.rocketPaintTexture[0] != null)
                rocketsAlpha[12] = Main.rocketPaintTexture[0];
            if (Main.rocketPaintTexture[1] != null)
                rocketsAlpha[13] = Main.rocketPaintTexture[1];
            if (Main.rocketPaintTexture[2] != null)
                rocketsAlpha[14] = Main.rocketPaintTexture[2];
            if (Main.rocketPaintTexture[3] != null)
                rocketsAlpha[15] = Main.rocketPaintTexture[3];
        }

        public override void Update(GameTime gameTime, InputState input)
        {
            // Input, selection and flame timing only change while this entry is selected.
            if (isSelected)
            {
                buttonA.Update(gameTime);
                buttonY.Update(gameTime);

                // The swoosh here plays whether or not isSFXEnabled is set.
                if (input.IsNewButtonPress(Buttons.Y, GameHelper.ControllingPlayer))
                {
                    showHelp = !showHelp;
                    swoosh.Play();
                }

                // Steps left on a new D-pad press, or when the stick's X crosses -0.5 between the
                // last and the current state (for example, -0.3 then -0.8). Holding the stick
                // therefore moves only one step. The non-short-circuit | and & evaluate every
                // operand. ControllingPlayer must have a value here because .Value is read.
                if (input.IsNewButtonPress(Buttons.DPadLeft, GameHelper.ControllingPlayer) | (input.CurrentGamePadStates[(int)GameHelper.ControllingPlayer.Value].ThumbSticks.Left.X < -.5f &
                    input.LastGamePadStates[(int)GameHelper.ControllingPlayer.Value].ThumbSticks.Left.X > -.5f))
                {
                    iSelectedRocket--;

                    // The index is clamped at 0 without wrapping, and the swoosh still plays when
                    // the first rocket is already selected.
                    if (iSelectedRocket < 0)
                        iSelectedRocket = 0;

                    if (GameSettings.isSFXEnabled)
                        swoosh.Play();
                }

                // This mirrors the left test, stepping right when X crosses 0.5.
                if (input.IsNewButtonPress(Buttons.DPadRight, GameHelper.ControllingPlayer) | (input.CurrentGamePadStates[(int)GameHelper.ControllingPlayer.Value].ThumbSticks.Left.X > .5f &
                    input.LastGamePadStates[(int)GameHelper.ControllingPlayer.Value].ThumbSticks.Left.X < .5f))
                {
                    iSelectedRocket++;

                    // Clamped at the last index, 15.
                    if (iSelectedRocket > (rockets.Length - 1))
                        iSelectedRocket = (rockets.Length - 1);

                    if (GameSettings.isSFXEnabled)
                        swoosh.Play();
                }

                // Maps the selection to its page of four, the same as iSelectedRocket / 4; for
                // example, 9 gives page 2.
                switch (iSelectedRocket)
                {
                    case 0:
                    case 1:
                    case 2:
                    case 3:
                        iPage = 0;
                        break;
                    case 4:
                    case 5:
                    case 6:
                    case 7:
                        iPage = 1;
                        break;
                    case 8:
                    case 9:
                    case 10:
                    case 11:
                        iPage = 2;
                        break;
                    case 12:
                    case 13:
                    case 14:
                    case 15:
                        iPage = 3;
                        break;
                }

                // Advances the flame frame once more than flameSpeed seconds have passed since
                // lastFrame, cycling 0, 1, 2, 0. lastFrame is not updated while the entry is
                // unselected, so the first check after reselection passes at once.
                if ((gameTime.TotalGameTime.TotalSeconds) - lastFrame > flameSpeed)
                {
                    lastFrame = (float)gameTime.TotalGameTime.TotalSeconds;

                    iFrame++;
                    if (iFrame > (flames.Length - 1))
                        iFrame = 0;
                }
            }

            // Pass update to base class
            base.Update(gameTime, input);
        }

        /// <summary>
        /// base.Draw runs first, so everything below is drawn over it.
        /// </summary>
        public override void Draw(GameTime gameTime, SpriteBatch spriteBatch, SpriteFont font, Vector2 position)
        {
            // Pass update to base class
            base.Draw(gameTime, spriteBatch, font, position);

            if (isSelected)
            {
                if (showHelp)
                {
                    // The help view draws the controller image and the Y and A labels, and no
                    // rockets.
                    spriteBatch.Draw(restartController, new Vector2(position.X + 50, position.Y + -25), Color.White);

                    buttonY.Draw(gameTime, spriteBatch, " Rockets", new Vector2(position.X + 130, position.Y + 325));
                    buttonA.Draw(gameTime, spriteBatch, " Launch", new Vector2(1020, 505));
                }
                else
                {
                    // Random.Next excludes its upper bound. rocketShake X is therefore -2 to 1,
                    // and Y is -1.0 to 0.9 in tenths (Next returning -7 gives -0.7). flameShake X
                    // is -2 to 1, and Y is -1 or 0.
                    Vector2 rocketShake = new Vector2(GameHelper.Random.Next(-2, 2), GameHelper.Random.Next(-10, 10) / 10f);
                    Vector2 flameShake = new Vector2(GameHelper.Random.Next(-2, 2), GameHelper.Random.Next(-1, 1));

                    // The case is the selection's slot on its page (the index mod 4). The slot
                    // sets the flame's X and which of the four rockets gets the shake. Every case
                    // draws all four under-textures first and then all four main textures, at
                    // index slot + iPage * 4.
                    switch (iSelectedRocket)
                    {
                        case 0:
                        case 4:
                        case 8:
                        case 12:
                            // The flame is drawn at half scale with origin (49, 15), 260 below
                            // position. Its X offset depends on the slot: 198 here, then 332, 454
                            // and 592.
                            spriteBatch.Draw(flames[iFrame], new Vector2(position.X + 198 + flameShake.X, position.Y + 260 + flameShake.Y), new Rectangle(0, 0, flames[iFrame].Width, flames[iFrame].Height),
                                Color.White, 0f, new Vector2(49, 15), .5f, SpriteEffects.None, 0f);

                            // Slots sit at X offsets 70, 200, 330 and 460, plus half the widths of
                            // rockets[0] to rockets[3]. The first page's widths are used on every
                            // page; for example, page 2 slot 1 draws rocketsAlpha[9] and then
                            // rockets[9].
                            spriteBatch.Draw(rocketsAlpha[0 + (iPage * 4)], new Vector2(position.X + 70 + (rockets[0].Width / 2) + rocketShake.X, position.Y + rocketShake.Y), Color.White);
                            spriteBatch.Draw(rocketsAlpha[1 + (iPage * 4)], new Vector2(position.X + 200 + (rockets[1].Width / 2), position.Y), Color.White);
                            spriteBatch.Draw(rocketsAlpha[2 + (iPage * 4)], new Vector2(position.X + 330 + (rockets[2].Width / 2), position.Y), Color.White);
                            spriteBatch.Draw(rocketsAlpha[3 + (iPage * 4)], new Vector2(position.X + 460 + (rockets[3].Width / 2), position.Y), Color.White);

                            spriteBatch.Draw(rockets[0+(iPage*4)], new Vector2(position.X + 70 + (rockets[0].Width / 2) + rocketShake.X, position.Y + rocketShake.Y), Color.White);
                            spriteBatch.Draw(rockets[1+(iPage*4)], new Vector2(position.X + 200 + (rockets[1].Width / 2), position.Y), Color.White);
                            spriteBatch.Draw(rockets[2+(iPage*4)], new Vector2(position.X + 330 + (rockets[2].Width / 2), position.Y), Color.White);
                            spriteBatch.Draw(rockets[3+(iPage*4)], new Vector2(position.X + 460 + (rockets[3].Width / 2), position.Y), Color.White);

                            break;
                        case 1:
                        case 5:
                        case 9:
                        case 13:
                            spriteBatch.Draw(flames[iFrame], new Vector2(position.X + 332 + flameShake.X, position.Y + 260 + flameShake.Y), new Rectangle(0, 0, flames[iFrame].Width, flames[iFrame].Height),
                                Color.White, 0f, new Vector2(49, 15), .5f, SpriteEffects.None, 0f);

                            spriteBatch.Draw(rocketsAlpha[0 + (iPage*4)], new Vector2(position.X + 70 + (rockets[0].Width / 2), position.Y), Color.White);
                            spriteBatch.Draw(rocketsAlpha[1 + (iPage * 4)], new Vector2(position.X + 200 + (rockets[1].Width / 2) + rocketShake.X, position.Y + rocketShake.Y), Color.White);
                            spriteBatch.Draw(rocketsAlpha[2+(iPage*4)], new Vector2(position.X + 330 + (rockets[2].Width / 2), position.Y), Color.White);
                            spriteBatch.Draw(rocketsAlpha[3+(iPage*4)], new Vector2(position.X + 460 + (rockets[3].Width / 2), position.Y), Color.White);

                            spriteBatch.Draw(rockets[0+(iPage*4)], new Vector2(position.X + 70 + (rockets[0].Width / 2), position.Y), Color.White);
                            spriteBatch.Draw(rockets[1+(iPage*4)], new Vector2(position.X + 200 + (rockets[1].Width / 2) + rocketShake.X, position.Y + rocketShake.Y), Color.White);
                            spriteBatch.Draw(rockets[2+(iPage*4)], new Vector2(position.X + 330 + (rockets[2].Width / 2), position.Y), Color.White);
                            spriteBatch.Draw(rockets[3+(iPage*4)], new Vector2(position.X + 460 + (rockets[3].Width / 2), position.Y), Color.White);

                            break;
                        case 2:
                        case 6:
                        case 10:
                        case 14:
                            spriteBatch.Draw(flames[iFrame], new Vector2(position.X + 454 + flameShake.X, position.Y + 260 + flameShake.Y), new Rectangle(0, 0, flames[iFrame].Width, flames[iFrame].Height),
                                Color.White, 0f, new Vector2(49, 15), .5f, SpriteEffects.None, 0f);
                            spriteBatch.Draw(rocketsAlpha[0+(iPage*4)], new Vector2(position.X + 70 + (rockets[0].Width / 2), position.Y), Color.White);
                            spriteBatch.Draw(rocketsAlpha[1+(iPage*4) ], new Vector2(position.X + 200 + (rockets[1].Width / 2), position.Y), Color.White);
                            spriteBatch.Draw(rocketsAlpha[2+(iPage*4)], new Vector2(position.X + 330 + (rockets[2].Width / 2) + rocketShake.X, position.Y + rocketShake.Y), Color.White);
                            spriteBatch.Draw(rocketsAlpha[3+(iPage*4)], new Vector2(position.X + 460 + (rockets[3].Width / 2), position.Y), Color.White);

                            spriteBatch.Draw(rockets[0+(iPage*4)], new Vector2(position.X + 70 + (rockets[0].Width / 2), position.Y), Color.White);
                            spriteBatch.Draw(rockets[1+(iPage*4)], new Vector2(position.X + 200 + (rockets[1].Width / 2), position.Y), Color.White);
                            spriteBatch.Draw(rockets[2+(iPage*4)], new Vector2(position.X + 330 + (rockets[2].Width / 2) + rocketShake.X, position.Y + rocketShake.Y), Color.White);
                            spriteBatch.Draw(rockets[3+(iPage*4)], new Vector2(position.X + 460 + (rockets[3].Width / 2), position.Y), Color.White);
                            break;
                        case 3:
                        case 7:
                        case 11:
                        case 15:
                            spriteBatch.Draw(flames[iFrame], new Vector2(position.X + 592 + flameShake.X, position.Y + 260 + flameShake.Y), new Rectangle(0, 0, flames[iFrame].Width, flames[iFrame].Height),
                                Color.White, 0f, new Vector2(49, 15), .5f, SpriteEffects.None, 0f);
                            spriteBatch.Draw(rocketsAlpha[0+(iPage*4)], new Vector2(position.X + 70 + (rockets[0].Width / 2), position.Y), Color.White);
                            spriteBatch.Draw(rocketsAlpha[1+(iPage*4) ], new Vector2(position.X + 200 + (rockets[1].Width / 2), position.Y), Color.White);
                            spriteBatch.Draw(rocketsAlpha[2+(iPage*4) ], new Vector2(position.X + 330 + (rockets[2].Width / 2), position.Y), Color.White);
                            spriteBatch.Draw(rocketsAlpha[3+(iPage*4)], new Vector2(position.X + 460 + (rockets[3].Width / 2) + rocketShake.X, position.Y + rocketShake.Y), Color.White);
                            
                            spriteBatch.Draw(rockets[0+(iPage*4)], new Vector2(position.X + 70 + (rockets[0].Width / 2), position.Y), Color.White);
                            spriteBatch.Draw(rockets[1+(iPage*4)], new Vector2(position.X + 200 + (rockets[1].Width / 2), position.Y), Color.White);
                            spriteBatch.Draw(rockets[2+(iPage*4)], new Vector2(position.X + 330 + (rockets[2].Width / 2), position.Y), Color.White);
                            spriteBatch.Draw(rockets[3+(iPage*4)], new Vector2(position.X + 460 + (rockets[3].Width / 2) + rocketShake.X, position.Y + rocketShake.Y), Color.White);
                            break;
                    }
                    buttonY.Draw(gameTime, spriteBatch, "  Show Controls", new Vector2(position.X + 160, position.Y + 325));

                    // In trial mode, only indices 0 to 3 show the Launch label. Later rockets show
                    // "Full Version" at X 1000 instead.
                    if (Guide.IsTrialMode)
                    {
                        if (iSelectedRocket < 4)
                        {
                            buttonA.Draw(gameTime, spriteBatch, " Launch", new Vector2(1020, 505));
                        }
                        else
                        {
                            buttonA.Draw(gameTime, spriteBatch, "  Full Version", new Vector2(1000, 505));
                        }
                    }
                    else
                    {
                        buttonA.Draw(gameTime, spriteBatch, " Launch", new Vector2(1020, 505));
                    }

                    // The arrow timing advances here in Draw, so the arrows only move while the
                    // rocket view is drawn. Each sweep lasts one second and then reverses.
                    arrowPos += (float)gameTime.ElapsedGameTime.TotalSeconds;
                    if (arrowPos > 1f)
                    {
                        arrowPos = 0f;
                        if (direction)
                            direction = false;
                        else
                            direction = true;
                    }

                    // SmoothStep eases between 0 and 7 pixels, and pos1 and pos2 mirror each
                    // other, so the two arrows move in opposite directions. At arrowPos 0.5, both
                    // are 3.5.
                    float pos1, pos2;
                    if (direction)
                    {
                        pos1 = MathHelper.SmoothStep(0, 7, arrowPos / 1f);
                        pos2 = MathHelper.SmoothStep(7, 0, arrowPos / 1f);
                    }
                    else
                    {
                        pos2 = MathHelper.SmoothStep(0, 7, arrowPos / 1f);
                        pos1 = MathHelper.SmoothStep(7, 0, arrowPos / 1f);
                    }

                        // The left arrow shows only when a previous page exists, and the right one
                        // only when a later page does.
                        if (iPage > 0)
                            spriteBatch.Draw(rocketSelection, new Vector2(459 + pos2, 310), Color.White);
                        if (iPage < 3)
                            spriteBatch.Draw(rocketSelectionRight, new Vector2(1035 + pos1, 310), Color.White);
                }

            }
        }
        #endregion
    }
}
