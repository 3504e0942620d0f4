/*
 * Menu entry for painting the colour layers of rockets with a gamepad. While it is only selected,
 * it previews four rockets, jitters the chosen one, and lets the D-pad or left stick move between
 * them. Once it is active, Update moves a colour selector and a brush, and Draw samples the colour
 * under the selector. DrawSetup renders the brush tinted with that colour into a render target,
 * and InitializeBrush copies that target's pixels into pixelBrushData. Paint blends pixelBrushData
 * into the rocket's paint layer, so it depends on DrawSetup having run with the current brush and
 * colour. Save and Load convert that layer to and from a compressed text file of hex pixel values.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;

namespace BRIRIVO
{
    public class MenuRocketPaint : MenuItem
    {
        public delegate void FiredEvent(object sender);



        /// <summary>
        /// Raised with this item as the sender when B is pressed in painting mode while help is
        /// hidden.
        /// </summary>
        public FiredEvent back;

        #region Declarations

        /// <summary>
        /// Colour swatch drawn 420 pixels right of the item position; GetColorFromColorPicker reads
        /// the single texel under the selector from it.
        /// </summary>
        private Texture2D picker;

        private Texture2D selectorIcon;

        private Texture2D leftTriangle;

        private Texture2D leftTriangleColor;

        private Texture2D triangle;

        private Texture2D triangleColor;



        private Texture2D menuRocketPaint;

        private Texture2D help;



        /// <summary>
        /// Indexed by iSelectedRocketToPaint, from 0 to 3; the preview draws each entry over the
        /// rocketsAlpha entry with the same index.
        /// </summary>
        private Texture2D[] rockets = new Texture2D[4];

        /// <summary>
        /// Paint layers for the four rockets, drawn under them; UpdateTextures can replace these
        /// entries.
        /// </summary>
        private Texture2D[] rocketsAlpha = new Texture2D[4];

        /// <summary>
        /// The rocket being painted; ChangeRocket points it at an entry of rockets.
        /// </summary>
        private Texture2D rocket;

        /// <summary>
        /// Paint layer that Paint writes into. After ChangeRocket it refers to the same object as
        /// an entry of rocketsAlpha, so painting changes that entry too. Load replaces it with a
        /// new texture.
        /// </summary>
        private Texture2D rocketAlpha;



        /// <summary>
        /// Twelve brush shapes; brushId selects one, and Update wraps it at both ends.
        /// </summary>
        private Texture2D[] brush;

        private int brushId = 0;

        /// <summary>
        /// Screen position of the selector icon's top-left corner; Draw clamps it onto the swatch
        /// each frame.
        /// </summary>
        private Vector2 colorPicker = new Vector2();

        /// <summary>
        /// Screen position of the brush's top-left corner, which is also the point passed to Paint;
        /// Draw clamps it.
        /// </summary>
        private Vector2 brushPosition = new Vector2();

        private SpriteFont smallFont;
        private MenuButton buttonA;

        private MenuButton buttonX;

        private MenuButton buttonB;

        private MenuButton buttonY;

        private Texture2D backGrey;

        private SoundEffect menuSwoosh;

        /// <summary>
        /// Holds the current brush tinted with selectedColor. It matches the brush's width so that
        /// InitializeBrush can read every brush pixel from it.
        /// </summary>
        private RenderTarget2D renderTarget;

        private int iSelectedRocketToPaint = 0;

        /// <summary>
        /// Flame frame index, cycling 0, 1, 2 while the item is selected but not active.
        /// </summary>
        private int iFrame = 0;

        /// <summary>
        /// Total game time in seconds at the last flame frame change.
        /// </summary>
        private float lastFrame = 0;

        private Texture2D[] flames = new Texture2D[3];

        private float flameSpeed = 0.2f;

        /// <summary>
        /// Cursor speed in pixels per second at full stick deflection: 50 normally, or 10 while the
        /// left trigger is held.
        /// </summary>
        private int speed = 50;

        /// <summary>
        /// Colour sampled under the selector in Draw. It tints the brush preview, the triangle
        /// markers and the brush that DrawSetup renders.
        /// </summary>
        private Color selectedColor = new Color();

        /// <summary>
        /// Set by a successful Save and cleared by every Paint. While it is set, Y does nothing and
        /// Draw shows a Saved label instead of the Save button.
        /// </summary>
        private bool saved = false;

        private bool isHelpShowing = false;



        /// <summary>
        /// Row-major pixels of the tinted brush, brush width times height long, read back from
        /// renderTarget.
        /// </summary>
        private Color[] pixelBrushData;

        #endregion



        #region Constructor





        /// <summary>
        /// Loads every texture, font and sound up front, starts with brush 0 and the rocket3
        /// textures, and sizes renderTarget to brush 0.
        /// </summary>
        public MenuRocketPaint(Game game)

            : base(game, "Rocket Paint", new Vector2(0, 150))

        {

            flames[0] = game.Content.Load<Texture2D>("Rocket/RocketFlames1");

            flames[1] = game.Content.Load<Texture2D>("Rocket/RocketFlames2");

            flames[2] = game.Content.Load<Texture2D>("Rocket/RocketFlames3");



            for (int i = 0; i < rockets.Length; i++)
            {

                // Indices 0 to 3 load rocket assets numbered 13 to 16, each with a matching alpha
                // asset.
                rockets[i] = game.Content.Load<Texture2D>("Rocket/rocket" + (i + 13));

                rocketsAlpha[i] = game.Content.Load<Texture2D>("Rocket/rocket" + (i + 13) + "alpha");

            }



            picker = game.Content.Load<Texture2D>("Menu/Paint/Picker");

            selectorIcon = game.Content.Load<Texture2D>("Menu/Paint/SelectorIcon");

            leftTriangle = game.Content.Load<Texture2D>("Menu/Paint/TriangleLeft");

            leftTriangleColor = game.Content.Load<Texture2D>("Menu/Paint/TriangleColorLeft");

            triangle = game.Content.Load<Texture2D>("Menu/Paint/Triangle");

            triangleColor = game.Content.Load<Texture2D>("Menu/Paint/TriangleColor");



            menuRocketPaint = game.Content.Load<Texture2D>("Menu/Paint/menuRocketPaint");



            rocket = game.Content.Load<Texture2D>("Rocket/rocket3");

            rocketAlpha = game.Content.Load<Texture2D>("Rocket/rocket3alpha");



            brush = new Texture2D[12];
            brush[0] = game.Content.Load<Texture2D>("Menu/Paint/Brushes/Brush");

            brush[1] = game.Content.Load<Texture2D>("Menu/Paint/Brushes/star1");

            brush[2] = game.Content.Load<Texture2D>("Menu/Paint/Brushes/triangle");

            brush[3] = game.Content.Load<Texture2D>("Menu/Paint/Brushes/4pointstar");

            brush[4] = game.Content.Load<Texture2D>("Menu/Paint/Brushes/big");

            brush[5] = game.Content.Load<Texture2D>("Menu/Paint/Brushes/hor");

            brush[6] = game.Content.Load<Texture2D>("Menu/Paint/Brushes/RoundSmall");

            brush[7] = game.Content.Load<Texture2D>("Menu/Paint/Brushes/square");

            brush[8] = game.Content.Load<Texture2D>("Menu/Paint/Brushes/star");

            brush[9] = game.Content.Load<Texture2D>("Menu/Paint/Brushes/target");

            brush[10] = game.Content.Load<Texture2D>("Menu/Paint/Brushes/tube");

            brush[11] = game.Content.Load<Texture2D>("Menu/Paint/Brushes/vert");



            buttonA = new MenuButton(game, MenuButton.ControllerButton.A);

            buttonB = new MenuButton(game, MenuButton.ControllerButton.B);

            buttonX = new MenuButton(game, MenuButton.ControllerButton.X);

            buttonY = new MenuButton(game, MenuButton.ControllerButton.Y);

            help = game.Content.Load<Texture2D>("Menu/Paint/PaintHelp");

            smallFont = game.Content.Load<SpriteFont>("Fonts/smallFont");

            backGrey = game.Content.Load<Texture2D>("Menu/Paint/RocketPaintBack");

            // The start position is in absolute screen coordinates; the first Draw clamps it onto
            // the swatch relative to the item position.
            colorPicker = new Vector2(820 + picker.Width / 2, 600 + picker.Height / 2);

            renderTarget = new RenderTarget2D(game.GraphicsDevice, brush[brushId].Width, brush[brushId].Height, false, SurfaceFormat.Color, DepthFormat.None);

            menuSwoosh = game.Content.Load<SoundEffect>("Sounds/MenuSwoosh");

            // Allocates pixelBrushData for brush 0 before DrawSetup has drawn anything into the
            // target.
            InitializeBrush(brush[brushId]);

            brushPosition = new Vector2(640, 340);

        }



        /// <summary>
        /// Points the painted rocket and its paint layer at the entries for iSelectedRocketToPaint.
        /// From then on, Paint changes the texture stored in rocketsAlpha itself.
        /// </summary>
        public void ChangeRocket()

        {

            rocket = rockets[iSelectedRocketToPaint];

            rocketAlpha = rocketsAlpha[iSelectedRocketToPaint];

        }



        /// <summary>
        /// Replaces each paint layer with the texture at the same index of Main.rocketPaintTexture,
        /// which must hold at least four entries. rocket and rocketAlpha keep their old references
        /// until ChangeRocket runs again.
        /// </summary>
        public void UpdateTextures()

        {

            for (int i = 0; i < rockets.Length; i++)
            {

                rocketsAlpha[i] = Main.rocketPaintTexture[i];

            }

        }

        #endregion



        #region Update
        
        /// <summary>
        /// Has two modes. When the item is selected but not active, it browses rockets and advances
        /// the flame frame; when active, it runs the paint controls. base.Update runs last in both
        /// modes.
        /// </summary>
        public override void Update(GameTime gameTime, FENVOLOR.InputState input)

        {
        
            buttonA.Update(gameTime);



            if (isSelected && !isActive)

            {

                // && binds tighter than ||, so this fires on a new D-pad press or on the one frame
                // the left stick first crosses -0.5. Holding the stick past the threshold moves
                // the selection only once.
                if (input.IsNewButtonPress(Buttons.DPadLeft, FENVOLOR.Helpers.GameHelper.ControllingPlayer) || input.CurrentGamePadStates[(int)FENVOLOR.Helpers.GameHelper.ControllingPlayer].ThumbSticks.Left.X < -0.5 && input.LastGamePadStates[(int)FENVOLOR.Helpers.GameHelper.ControllingPlayer].ThumbSticks.Left.X > -0.5)

                {

                    // The selection stops at 0 instead of wrapping, and the swoosh still plays
                    // when it is already at the end.
                    iSelectedRocketToPaint--;

                    if (iSelectedRocketToPaint < 0)

                    {

                        iSelectedRocketToPaint = 0;

                    }

                    if (GameSettings.isSFXEnabled)
                    {
                        menuSwoosh.Play();
                    }

                }



                if (input.IsNewButtonPress(Buttons.DPadRight, FENVOLOR.Helpers.GameHelper.ControllingPlayer) || input.CurrentGamePadStates[(int)FENVOLOR.Helpers.GameHelper.ControllingPlayer].ThumbSticks.Left.X > 0.5 && input.LastGamePadStates[(int)FENVOLOR.Helpers.GameHelper.ControllingPlayer].ThumbSticks.Left.X < 0.5)
                {

                    iSelectedRocketToPaint++;

                    // It stops at 3, the last rocket index.
                    if (iSelectedRocketToPaint > 3)

                    {

                        iSelectedRocketToPaint = 3;

                    }

                    if (GameSettings.isSFXEnabled)
                    {
                        menuSwoosh.Play();
                    }

                }



                // Example: with flameSpeed 0.2, an Update at 10.25 s after an advance at 10.0 s
                // moves iFrame on and stores 10.25 as the new reference time.
                if (gameTime.TotalGameTime.TotalSeconds - lastFrame > flameSpeed)

                {

                    lastFrame = (float)gameTime.TotalGameTime.TotalSeconds;

                    iFrame++;

                    if (iFrame > 2)

                    {

                        iFrame = 0;

                    }

                }

            }



            if (isActive)

            {

                buttonX.Update(gameTime);

                buttonB.Update(gameTime);

                buttonY.Update(gameTime);



                // B closes help first. Because this is an if/else on the help flag, the press that
                // closes help does not also raise back.
                if (isHelpShowing)

                {

                    if (input.IsNewButtonPress(Buttons.B, FENVOLOR.Helpers.GameHelper.ControllingPlayer))

                    {

                        if (GameSettings.isSFXEnabled)

                        {

                            menuSwoosh.Play();

                        }

                        isHelpShowing = false;

                    }

                }

                else

                {

                    if (input.IsNewButtonPress(Buttons.B, FENVOLOR.Helpers.GameHelper.ControllingPlayer))
                    {
                        
                        back(this);

                        if (GameSettings.isSFXEnabled)

                        {

                            menuSwoosh.Play();

                        }

                    }
                }



                // The flag is read again after the B handling, so the painting controls already
                // run in the frame that closes help.
                if (!isHelpShowing)
                {
                    
                    if (input.IsNewButtonPress(Buttons.LeftShoulder, FENVOLOR.Helpers.GameHelper.ControllingPlayer))
                    {
                        brushId--;

                        if (brushId < 0)

                        {
                            // Wraps from the first brush to the last, index 11.
                            brushId = brush.Count() - 1;
                        }

                        // Reads the render target immediately, while it still shows the previous
                        // brush; DrawSetup redraws it later. If the new brush is larger, the read
                        // fails inside InitializeBrush and the error is only logged.
                        InitializeBrush(brush[brushId]);
                    
                        if (GameSettings.isSFXEnabled)

                        {
                            menuSwoosh.Play();

                        }
                    }



                    if (input.IsNewButtonPress(Buttons.RightShoulder, FENVOLOR.Helpers.GameHelper.ControllingPlayer))
                    {
                        brushId++;

                        if (brushId > brush.Count() - 1)
                        {
                            brushId = 0;
                        }

                        InitializeBrush(brush[brushId]);
                        if (GameSettings.isSFXEnabled)

                        {
                            menuSwoosh.Play();

                        }
                    }
                    
                    // A left trigger past 0.2 selects the slow speed for both cursors in this
                    // frame.
                    if (input.CurrentGamePadStates[(int)FENVOLOR.Helpers.GameHelper.ControllingPlayer].Triggers.Left > 0.2)

                    {

                        speed = 10;

                    }

                    else

                    {

                        speed = 50;

                    }
                    
                    // Example: full right-stick deflection of 1.0 at 1/60 s per frame moves the
                    // selector 50/60, about 0.83 pixels, or about 0.17 with the trigger held. Y is
                    // subtracted because stick up is positive while screen Y grows downward.
                    colorPicker.X += input.CurrentGamePadStates[(int)FENVOLOR.Helpers.GameHelper.ControllingPlayer].ThumbSticks.Right.X * speed * (float)gameTime.ElapsedGameTime.TotalSeconds;

                    colorPicker.Y -= input.CurrentGamePadStates[(int)FENVOLOR.Helpers.GameHelper.ControllingPlayer].ThumbSticks.Right.Y * speed * (float)gameTime.ElapsedGameTime.TotalSeconds;



                    brushPosition.X += input.CurrentGamePadStates[(int)FENVOLOR.Helpers.GameHelper.ControllingPlayer].ThumbSticks.Left.X * speed * (float)gameTime.ElapsedGameTime.TotalSeconds;

                    brushPosition.Y -= input.CurrentGamePadStates[(int)FENVOLOR.Helpers.GameHelper.ControllingPlayer].ThumbSticks.Left.Y * speed * (float)gameTime.ElapsedGameTime.TotalSeconds;

                    // Paints on every frame the right trigger is past 0.2, so holding it lays
                    // repeated dabs, and each dab marks the rocket unsaved.
                    if (input.CurrentGamePadStates[(int)FENVOLOR.Helpers.GameHelper.ControllingPlayer].Triggers.Right > 0.2)
                    {
                        Paint((int)brushPosition.X, (int)brushPosition.Y);
                        saved = false;
                    }

                    if (input.IsNewButtonPress(Buttons.X, FENVOLOR.Helpers.GameHelper.ControllingPlayer))
                    {
                        isHelpShowing = true;
                        if (GameSettings.isSFXEnabled)

                        {
                            menuSwoosh.Play();

                        }
                    }



                    // Each rocket index saves to its own file. While saved is set the press is
                    // ignored, until something is painted again.
                    if (input.IsNewButtonPress(Buttons.Y, FENVOLOR.Helpers.GameHelper.ControllingPlayer) && saved == false)

                    {

                        switch (iSelectedRocketToPaint)
                        {
                            case 0:

                                Save("rocketDrawn.rkt");
                                break;

                            case 1:

                                Save("rocketDrawn2.rkt");
                                break;

                            case 2:

                                Save("rocketDrawn3.rkt");
                                break;

                            case 3:

                                Save("rocketDrawn4.rkt");
                                break;
                        }
                    }
                }
            }

            // Runs in every mode, after this item's own input handling.
            base.Update(gameTime, input);

        }
        #endregion



        #region Draw

        /// <summary>
        /// Clamps both cursors against the item position before drawing, so positions changed in
        /// Update only become bounded here. In painting mode it also samples selectedColor.
        /// </summary>
        public override void Draw(GameTime gameTime, SpriteBatch spriteBatch, SpriteFont font, Vector2 position)

        {

            base.Draw(gameTime, spriteBatch, font, position);

            // The selector X stays between position.X+413 and position.X+410+picker.Width. Adding
            // the 7 used when sampling gives swatch texels 0 to picker.Width-3, so the one-pixel
            // read stays inside the texture; Y works the same way, from 0 to picker.Height-3.
            colorPicker.X = MathHelper.Clamp(colorPicker.X, position.X + 420 - 7, position.X + 420 + picker.Width - 10);

            colorPicker.Y = MathHelper.Clamp(colorPicker.Y, position.Y - 7, position.Y + picker.Height - 10);



            // The brush can range 200 pixels across and 400 down, relative to the item position.
            brushPosition.X = MathHelper.Clamp(brushPosition.X, position.X + 100, position.X + 300);

            brushPosition.Y = MathHelper.Clamp(brushPosition.Y, position.Y - 50, position.Y + 350);



            if (isSelected)
            {
                if (!isActive)

                {

                    // Random.Next excludes its upper bound, so the X jitter is -2 to 1 pixels and
                    // the Y jitter is -1.0 to 0.9 in tenths. The selected rocket gets this offset
                    // on both its layers each frame.
                    Vector2 randXY = new Vector2(FENVOLOR.Helpers.GameHelper.Random.Next(-2, 2), FENVOLOR.Helpers.GameHelper.Random.Next(-10, 10) / 10f);
                    Vector2 randXY2 = new Vector2(FENVOLOR.Helpers.GameHelper.Random.Next(-2, 2), FENVOLOR.Helpers.GameHelper.Random.Next(-1, 1));



                    switch (iSelectedRocketToPaint)

                    {

                        case 0:

                            // Paint layers are drawn first and rockets on top of them; the four
                            // cases differ only in which index gets the jitter.
                            spriteBatch.Draw(rocketsAlpha[0], new Vector2(position.X + 70 + rockets[0].Width / 2 + randXY.X, position.Y + randXY.Y), Color.White);

                            spriteBatch.Draw(rocketsAlpha[1], new Vector2(position.X + 200 + rockets[1].Width / 2, position.Y), Color.White);

                            spriteBatch.Draw(rocketsAlpha[2], new Vector2(position.X + 330 + rockets[2].Width / 2, position.Y), Color.White);

                            spriteBatch.Draw(rocketsAlpha[3], new Vector2(position.X + 460 + rockets[3].Width / 2, position.Y), Color.White);

                            spriteBatch.Draw(rockets[0], new Vector2(position.X + 70 + rockets[0].Width / 2 + randXY.X, position.Y + randXY.Y), Color.White);

                            spriteBatch.Draw(rockets[1], new Vector2(position.X + 200 + rockets[1].Width / 2, position.Y), Color.White);

                            spriteBatch.Draw(rockets[2], new Vector2(position.X + 330 + rockets[2].Width / 2, position.Y), Color.White);

                            spriteBatch.Draw(rockets[3], new Vector2(position.X + 460 + rockets[3].Width / 2, position.Y), Color.White);

                            break;



                        case 1:

                            spriteBatch.Draw(rocketsAlpha[0], new Vector2(position.X + 70 + rockets[0].Width / 2, position.Y), Color.White);

                            spriteBatch.Draw(rocketsAlpha[1], new Vector2(position.X + 200 + rockets[1].Width / 2 + randXY.X, position.Y + randXY.Y), Color.White);

                            spriteBatch.Draw(rocketsAlpha[2], new Vector2(position.X + 330 + rockets[2].Width / 2, position.Y), Color.White);

                            spriteBatch.Draw(rocketsAlpha[3], new Vector2(position.X + 460 + rockets[3].Width / 2, position.Y), Color.White);

                            spriteBatch.Draw(rockets[0], new Vector2(position.X + 70 + rockets[0].Width / 2, position.Y), Color.White);

                            spriteBatch.Draw(rockets[1], new Vector2(position.X + 200 + rockets[1].Width / 2 + randXY.X, position.Y + randXY.Y), Color.White);

                            spriteBatch.Draw(rockets[2], new Vector2(position.X + 330 + rockets[2].Width / 2, position.Y), Color.White);

                            spriteBatch.Draw(rockets[3], new Vector2(position.X + 460 + rockets[3].Width / 2, position.Y), Color.White);

                            break;



                        case 2:

                            spriteBatch.Draw(rocketsAlpha[0], new Vector2(position.X + 70 + rockets[0].Width / 2, position.Y), Color.White);

                            spriteBatch.Draw(rocketsAlpha[1], new Vector2(position.X + 200 + rockets[1].Width / 2, position.Y), Color.White);

                            spriteBatch.Draw(rocketsAlpha[2], new Vector2(position.X + 330 + rockets[2].Width / 2 + randXY.X, position.Y + randXY.Y), Color.White);

                            spriteBatch.Draw(rocketsAlpha[3], new Vector2(position.X + 460 + rockets[3].Width / 2, position.Y), Color.White);

                            spriteBatch.Draw(rockets[0], new Vector2(position.X + 70 + rockets[0].Width / 2, position.Y), Color.White);

                            spriteBatch.Draw(rockets[1], new Vector2(position.X + 200 + rockets[1].Width / 2, position.Y), Color.White);

                            spriteBatch.Draw(rockets[2], new Vector2(position.X + 330 + rockets[2].Width / 2 + randXY.X, position.Y + randXY.Y), Color.White);

                            spriteBatch.Draw(rockets[3], new Vector2(position.X + 460 + rockets[3].Width / 2, position.Y), Color.White);

                            break;



                        case 3:

                            spriteBatch.Draw(rocketsAlpha[0], new Vector2(position.X + 70 + rockets[0].Width / 2, position.Y), Color.White);

                            spriteBatch.Draw(rocketsAlpha[1], new Vector2(position.X + 200 + rockets[1].Width / 2, position.Y), Color.White);

                            spriteBatch.Draw(rocketsAlpha[2], new Vector2(position.X + 330 + rockets[2].Width / 2, position.Y), Color.White);

                            spriteBatch.Draw(rocketsAlpha[3], new Vector2(position.X + 460 + rockets[3].Width / 2 + randXY.X, position.Y + randXY.Y), Color.White);

                            spriteBatch.Draw(rockets[0], new Vector2(position.X + 70 + rockets[0].Width / 2, position.Y), Color.White);

                            spriteBatch.Draw(rockets[1], new Vector2(position.X + 200 + rockets[1].Width / 2, position.Y), Color.White);

                            spriteBatch.Draw(rockets[2], new Vector2(position.X + 330 + rockets[2].Width / 2, position.Y), Color.White);

                            spriteBatch.Draw(rockets[3], new Vector2(position.X + 460 + rockets[3].Width / 2 + randXY.X, position.Y + randXY.Y), Color.White);

                            break;

                    }



                    buttonA.Draw(gameTime, spriteBatch, "   Start Painting", new Vector2(position.X + 580, position.Y + 325));

                    spriteBatch.DrawString(font, "Rocket Paint", new Vector2(position.X + 245, position.Y - 20), Color.Black);

                }

                else

                {

                    if (!isHelpShowing)
                    {

                        spriteBatch.Draw(backGrey, new Vector2(position.X + 365, position.Y - 35), Color.White);



                        spriteBatch.Draw(picker, new Vector2(position.X + 420, position.Y), Color.White);

                        spriteBatch.Draw(selectorIcon, colorPicker, Color.White);

                        // Samples the point 7 pixels right of and below the selector's drawn
                        // corner, in screen coordinates.
                        selectedColor = GetColorFromColorPicker((int)colorPicker.X + 7, (int)colorPicker.Y + 7, position);



                        // The coloured triangles mark the selector's row at the swatch's left edge
                        // and its column above the swatch; a white outline is drawn over each.
                        spriteBatch.Draw(leftTriangleColor, new Vector2(position.X + 420 - leftTriangleColor.Width + 1, colorPicker.Y), selectedColor);

                        spriteBatch.Draw(leftTriangle, new Vector2(position.X + 420 - leftTriangle.Width + 1, colorPicker.Y), Color.White);

                        spriteBatch.Draw(triangleColor, new Vector2(colorPicker.X + 1, position.Y - triangleColor.Height), selectedColor);

                        spriteBatch.Draw(triangle, new Vector2(colorPicker.X + 1, position.Y - triangle.Height), Color.White);



                        // Draws the paint layer first, then the rocket over it at the same spot;
                        // both use rocketAlpha's size as the source rectangle.
                        spriteBatch.Draw(rocketAlpha, new Vector2(position.X + 150, position.Y + 20), new Rectangle(0, 0, rocketAlpha.Width, rocketAlpha.Height), Color.White, 0, new Vector2(), 1, SpriteEffects.None, 0);

                        spriteBatch.Draw(rocket, new Vector2(position.X + 150, position.Y + 20), new Rectangle(0, 0, rocketAlpha.Width, rocketAlpha.Height), Color.White, 0, new Vector2(), 1, SpriteEffects.None, 0);



                        // The preview's top-left corner sits at brushPosition, the same point
                        // Paint receives.
                        spriteBatch.Draw(brush[brushId], brushPosition, selectedColor);

                        buttonB.Draw(gameTime, spriteBatch, "Back", new Vector2(position.X + 135, position.Y + 325));



                        buttonX.Draw(gameTime, spriteBatch, "Help", new Vector2(position.X + 420, position.Y + 325));



                          // Shows the Save button until a save succeeds, then the Saved label
                          // until the next paint stroke.
                          if (!saved)

                            {

                                buttonY.Draw(gameTime, spriteBatch, "Save", new Vector2(position.X + 620, position.Y + 325));

                            }

                            else

                            {

                                spriteBatch.DrawString(smallFont, "Saved", new Vector2(position.X + 615, position.Y + 330), Color.Black);

                            }

                    }

                    else

                    {

                        // While help is showing, only the help image and the B prompt are drawn.
                        spriteBatch.Draw(help, new Vector2(position.X + 60, position.Y), Color.White);

                        buttonB.Draw(gameTime, spriteBatch, "Back", new Vector2(position.X + 135, position.Y + 325));

                    }



                }
    

            }



        }



        /// <summary>
        /// Draws a texture centred on position, because the origin is half its size; it is tinted
        /// with selectedColor and scaled by scale.
        /// </summary>
        public void drawBrush(SpriteBatch spriteBatch, Texture2D texture, Vector2 position, float scale)

        {

            spriteBatch.Draw(texture, position, new Rectangle(0, 0, texture.Width, texture.Height), selectedColor, 0, new Vector2(texture.Width / 2, texture.Height / 2), scale, SpriteEffects.None, 0);

        }
        #endregion



        /// <summary>
        /// Redraws the current brush tinted with selectedColor into renderTarget, over a
        /// transparent clear, then reads its pixels into pixelBrushData; it does nothing while the
        /// item is inactive. It switches render targets and runs its own Begin and End, so it must
        /// not be called inside another batch on the same SpriteBatch.
        /// </summary>
        public void DrawSetup(Game game, SpriteBatch spriteBatch)

        {

            if (isActive)

            {

                // A new target is created when the brush width differs from the target's, so the
                // read that follows covers the whole brush.
                if (renderTarget.Width != brush[brushId].Width)

                {

                    renderTarget = new RenderTarget2D(game.GraphicsDevice, brush[brushId].Width, brush[brushId].Height, false, SurfaceFormat.Color, DepthFormat.None);

                }



                game.GraphicsDevice.SetRenderTarget(0, renderTarget);

                // The clear is fully transparent, so target pixels the brush leaves uncovered have
                // alpha 0 and no effect in Paint's blend.
                game.GraphicsDevice.Clear(new Color(0, 0, 0, 0));

                spriteBatch.Begin();

                spriteBatch.Draw(brush[brushId], new Rectangle(0, 0, brush[brushId].Width, brush[brushId].Height), selectedColor);

                spriteBatch.End();

                game.GraphicsDevice.SetRenderTarget(0, null);



                InitializeBrush(brush[brushId]);

            }

        }



        /// <summary>
        /// Allocates pixelBrushData for b's size, then copies that many pixels from the top-left of
        /// renderTarget. If the read throws, the error is logged and pixelBrushData stays a fresh
        /// array of default colours; their alpha of 0 makes Paint leave the rocket unchanged.
        /// </summary>
        public void InitializeBrush(Texture2D b)

        {

            try

            {

                pixelBrushData = new Color[b.Width * b.Height];

                renderTarget.GetTexture().GetData<Color>(0, new Rectangle(0, 0, b.Width, b.Height), pixelBrushData, 0, b.Width * b.Height);

            }

            catch (Exception e)

            {

                Trace.WriteLine("Error " + e);

            }

        }



        #region Image Manipluation
        /// <summary>
        /// Blends the tinted brush into rocketAlpha at a screen point. The point is shifted by
        /// fixed offsets into texture space, and the copy is cut at the texture's right and bottom
        /// edges. A negative start is moved to 0, with addX or addY recording how many brush
        /// columns or rows fall off the left or top. Any exception is swallowed and the texture
        /// keeps whatever was last written.
        /// </summary>
        private void Paint(int X, int Y)

        {

            try

            {

                // These fixed offsets do not use the position passed to Draw.
                X -= 550;

                Y -= 200;



                int dw;

                // Example: X of 10 after the offset, a 32-pixel brush and a 40-pixel-wide rocket
                // give dw of 30, so the last two brush columns are dropped.
                if (rocket.Width - X >= brush[brushId].Width)

                {

                    dw = brush[brushId].Width;

                }

                else

                {

                    dw = rocket.Width - X;

                }



                int dh;

                if (rocket.Height - Y >= brush[brushId].Height)

                {

                    dh = brush[brushId].Height;

                }

                else

                {

                    dh = rocket.Height - Y;

                }



                int addX = 0;

                int addY = 0;

                // Example: Y of -10 after the offset gives addY of 10 and Y of 0. dh was set
                // earlier from the unshifted Y, so with a 32-pixel brush it stays 32, and rows 0
                // to 21 of the region receive brush rows 10 to 31.
                if (X < 0)

                {

                    addX = -X;

                    X = 0;

                }



                if (Y < 0)

                {

                    addY = -Y;

                    Y = 0;

                }



                // dw or dh is 0 or less when the point lies past the right or bottom edge; then
                // nothing is read or written.
                if (dw > 0 && dh > 0)

                {

                    Color[] pixelArray = new Color[dw * dh];

                    rocketAlpha.GetData<Color>(0, new Rectangle(X, Y, dw, dh), pixelArray, 0, dw * dh);



                    for (int x = 0; x < dw; x++)

                    {

                        for (int y = 0; y < dh; y++)

                        {

                            // Brush pixel (x, y) lands on region pixel (x - addX, y - addY); brush
                            // pixels left of or above the texture are skipped.
                            if ((x >= addX && y >= addY))

                            {

                                int p = pixelArray[(x - addX) + (y - addY) * dw].R;

                                int p2 = pixelBrushData[x + y * brush[brushId].Width].R;

                                // l is the brush alpha as a weight from 0 to 1. Example: old red
                                // 200, brush red 100 and alpha 128 give 200 * 0.498 + 100 * 0.502
                                // = 149.8, stored as 149. The region's own alpha channel is not
                                // changed.
                                float l = pixelBrushData[x + y * brush[brushId].Width].A / 255.0f;

                                pixelArray[(x - addX) + (y - addY) * dw].R = (byte)(p * (1 - l) + p2 * l);



                                int pG = pixelArray[(x - addX) + (y - addY) * dw].G;

                                int pG2 = pixelBrushData[x + y * brush[brushId].Width].G;

                                pixelArray[(x - addX) + (y - addY) * dw].G = (byte)(pG * (1 - l) + pG2 * l);



                                int pB = pixelArray[(x - addX) + (y - addY) * dw].B;

                                int pB2 = pixelBrushData[x + y * brush[brushId].Width].B;

                                pixelArray[(x - addX) + (y - addY) * dw].B = (byte)(pB * (1 - l) + pB2 * l);

                            }

                        }

                    }

                    // Writes the whole dw by dh region back, including pixels left as they were
                    // read.
                    rocketAlpha.SetData<Color>(0, new Rectangle(X, Y, dw, dh), pixelArray, 0, dw * dh, SetDataOptions.None);

                }

            }

            catch

            {

            }

        }
        #endregion


        #region Get Color from Color Picker

        /// <summary>
        /// Turns screen coordinates into a swatch texel by subtracting the point where the swatch
        /// is drawn, reads that one pixel, and returns it as a Color with the same components,
        /// alpha included.
        /// </summary>
        private Color GetColorFromColorPicker(int X, int Y, Vector2 position)

        {

            Color[] alphaArray = new Color[1];

            picker.GetData<Color>(0, new Rectangle(X - (int)position.X - 420, Y - (int)position.Y, 1, 1), alphaArray, 0, 1);

            return new Color(alphaArray[0].ToVector4());

        }

        #endregion


        #region Save //load rocket paint image
        /// <summary>
        /// Completion callback for the low-space message box; it takes no action.
        /// </summary>
        private void reselectPromptCallback(IAsyncResult ar)

        {

        }



        /// <summary>
        /// Writes rocketAlpha to file inside the AvatarRockets container on the current storage
        /// device. Each pixel's 32-bit packed colour becomes eight hex digits and a space, row by
        /// row. The text is then UTF-8 encoded and passed through Compression.Compress. saved
        /// becomes true only when the write completes.
        /// </summary>
        public void Save(string file)

        {
            try
            {
                // With under 1,000,000 bytes free, a message box is shown and nothing is written.
                // The check is skipped while the Guide is already visible, and in that case the
                // save goes ahead.
                if (FENVOLOR.Helpers.GameHelper.StorageDeviceManager.Device.FreeSpace < 1000000
                    && !Guide.IsVisible)
                {
                    string title = "Warning";
                    string text =
                     "You need to free up some space, the Storage Device requires"
                   + " at least 1 MB free space in order to save this Rocket.";
                    string[] buttons = new string[] { "Ok" };
                    Guide.BeginShowMessageBox(title, text, buttons, 0, MessageBoxIcon.Alert, reselectPromptCallback, null);

                    saved = false;

                    return;
                }



                Trace.WriteLine("Save Tank Thumbnail : " + file + " : " + DateTime.Now.TimeOfDay);

                int rocketWidth = rocketAlpha.Width;

                int rocketHeight = rocketAlpha.Height;

                Color[] alphaArray = new Color[rocketWidth * rocketHeight];

                // The whole texture is copied out first, so the file reflects the layer at this
                // moment.
                rocketAlpha.GetData<Color>(0, new Rectangle(0, 0, rocketWidth, rocketHeight), alphaArray, 0, rocketWidth * rocketHeight);



                //save

                StorageContainer container = FENVOLOR.Helpers.GameHelper.StorageDeviceManager.Device.OpenContainer("AvatarRockets");

                // Errors in here are only logged, and the container is still disposed after them.
                // Errors before this point, such as opening the container, reach the outer catch,
                // which clears saved.
                try
                {

                    string filename = Path.Combine(container.Path, file);



                    using FileStream fs = File.Create(filename);

                    using BinaryWriter sw = new BinaryWriter(fs);



                    StringBuilder sb = new StringBuilder();

                    for (int y = 0; y < rocketHeight; y++)

                    {

                        for (int x = 0; x < rocketWidth; x++)

                        {

                            // Example: a pixel whose PackedValue is 0x00FF00FF becomes the token
                            // 00FF00FF. A 2 by 1 texture yields two such tokens.
                            sb.AppendFormat("{0:X8}", alphaArray[x + y * rocketWidth].PackedValue);

                            // Both branches append one space, so every token, the last included,
                            // ends with a space.
                            if (((y * rocketWidth) + x) % 64 == 64 - 1)

                            {

                                sb.Append(" ");

                            }

                            else

                            {

                                sb.Append(" ");

                            }

                        }

                    }



                    byte[] buffer = Compression.Compress(StringToUTF8ByteArray(sb.ToString()));

                    sw.Write(buffer);

                    sw.Close();

                    fs.Close();

                    Trace.WriteLine("Saved Succesfully : " + DateTime.Now.TimeOfDay);

                    // Reached only after the compressed bytes are written and both streams are
                    // closed.
                    saved = true;

                }
                catch (Exception e)
                {
                    Trace.WriteLine("Error Saving : " + e);
                }



                container.Dispose();

                container = null;



            }
            catch (Exception e)
            {
                Trace.WriteLine("ErrorSavingRocket: " + e);
                saved = false;
            }

        }


        /// <summary>
        /// Reads a file written by Save into a new texture the size of the current rocketAlpha,
        /// sets rocketAlpha to it, and returns it. file is opened as given rather than joined to
        /// the container path as in Save. If anything fails, the error is traced and the new
        /// texture is still used, with whatever data it already held.
        /// </summary>
        public Texture2D Load(Game game, string file)

        {

            Texture2D t = new Texture2D(game.GraphicsDevice, rocketAlpha.Width, rocketAlpha.Height);



            Trace.WriteLine("Load thumbnail: " + file + " : " + DateTime.Now.TimeOfDay);

            //load

            try
            {
                int rocketWidth = rocketAlpha.Width;

                int rocketHeight = rocketAlpha.Height;

                Color[] alphaArray = new Color[rocketWidth * rocketHeight];



                game.GraphicsDevice.Textures[0] = null;



                // Seeds alphaArray with the new texture's own data, so any pixel not parsed from
                // the file keeps that value.
                t.GetData<Color>(0, new Rectangle(0, 0, rocketWidth, rocketHeight), alphaArray, 0, rocketWidth * rocketHeight);



                int i = 0;



                // Decompresses the file bytes and decodes them back into the hex text Save
                // produced.
                byte[] returnBytes = Compression.DeCompress(FileToArray(file), 342810);

                String res = UTF8ByteArrayToString(returnBytes);




                string[] delimiters = new string[] { " ", "\t" };

                // The trailing space Save writes leaves one final empty token. Empty tokens still
                // advance i, so each parsed value stays at its pixel index. A file with more
                // tokens than pixels runs past alphaArray and ends in the catch.
                foreach (string s in res.Split(delimiters, StringSplitOptions.None))
                {

                    if (s != "")

                        alphaArray[i].PackedValue = uint.Parse(s, System.Globalization.NumberStyles.HexNumber);

                    i++;
                }
                // Writes the whole texture at once from the parsed array.
                t.SetData<Color>(0, new Rectangle(0, 0, rocketWidth, rocketHeight), alphaArray, 0, rocketWidth * rocketHeight, SetDataOptions.None);
            }
            catch (Exception e)
            {
                Trace.Write("Error loading thumbnail... continue: " + e);
            }

            Trace.WriteLine("Loaded Thumbnail : " + DateTime.Now.TimeOfDay);

            rocketAlpha = t;

            return t;

        }



        /// <summary>
        /// Reads the whole file at sFilePath into a byte array in one call; the file's length must
        /// fit in an int.
        /// </summary>
        public byte[] FileToArray(string sFilePath)

        {

            #region Purpose: Reads a byte formatted file into an array of bytes.

            FileStream fsSourceFile = new FileStream(sFilePath,

                                 FileMode.Open, FileAccess.Read);

            BinaryReader brSourceFile = new BinaryReader(fsSourceFile);

            byte[] bData = brSourceFile.ReadBytes((int)(fsSourceFile.Length));

            brSourceFile.Close();

            fsSourceFile.Close();



            return bData;

            #endregion

        }



        /// <summary>
        /// UTF-8 encodes the hex text before compression; the text is ASCII only, so each character
        /// becomes one byte.
        /// </summary>
        private byte[] StringToUTF8ByteArray(String pXmlString)

        {

            #region Purpose: to encode a string into UTF8 bytes.

            System.Text.UTF8Encoding encoding = new System.Text.UTF8Encoding();

            return encoding.GetBytes(pXmlString);

            #endregion

        }



        /// <summary>
        /// Decodes all bytes of the decompressed buffer back into the hex text that Load splits.
        /// </summary>
        private String UTF8ByteArrayToString(Byte[] characters)

        {

            #region Purpose: Write an array of UTF8 encoded bytes to string formatted data.

            System.Text.UTF8Encoding encoding = new System.Text.UTF8Encoding();

            return encoding.GetString(characters, 0, characters.Length);

            #endregion

        }

        #endregion

    }

}
