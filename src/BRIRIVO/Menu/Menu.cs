/*
 * Runs the game's main menu: it holds seven menu items, moves a highlighted entry up and down with
 * the D-pad or left thumbstick, raises MenuClick when A is pressed, and draws the background, the
 * items, an underline strip and an arrow for the current entry. The highlighted entry lives in
 * mainMenu, and hasMenuItemGotControl locks navigation while the LIVE party or rocket paint item
 * takes over input. Back events from those sub-items and from options re-enable every item and
 * release that lock. The constructor loads all content, and each frame the caller runs Update and
 * then Draw.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.GamerServices;

namespace BRIRIVO
{
    public class Menu
    {
        /// <summary>
        /// Handlers receive the raising menu and the entry that was chosen; Update raises MenuClick
        /// with this and the current selection when A is pressed.
        /// </summary>
        public delegate void FiredEvent(object sender, MainMenu mainMenu);
        public FiredEvent MenuClick;

        /// <summary>
        /// Starts at Restart; Update steps it with ++ and -- and wraps at both ends, so the
        /// stepping treats the entries as consecutive values from Restart to Exit.
        /// </summary>
        private MainMenu mainMenu;

        //Textures
        private Texture2D arrow;
        /// <summary>
        /// Added to position when Update recomputes the arrow location; with (5, 0) the arrow sits
        /// 5 pixels right of the list anchor.
        /// </summary>
        private Vector2 arrowPositionOffset;
        private Texture2D mainMenuBackground;
        /// <summary>
        /// Used as a vertical strip of 50-pixel-high rows, one row per entry; Draw picks the row
        /// that matches the selection.
        /// </summary>
        private Texture2D underline;

        //Positions
        private Vector2 position;
        /// <summary>
        /// Set once in the constructor and then recomputed on every visible Update from position,
        /// arrowPositionOffset and the selection.
        /// </summary>
        private Vector2 arrowPosition;

        //Fonts
        private SpriteFont fontMenu;

        //Sounds
        private SoundEffect sfxSwoosh;

        //Menu Items
        public MenuRestart menuRestart;
        private MenuLiveParty menuLIVEParty;
        private MenuTopScores menuTopScores;
        public MenuRocketPaint menuRocketPaint;
        private MenuOptions menuOptions;
        private MenuCredits menuCredits;
        private MenuExit menuExit;

        /// <summary>
        /// While true, up/down, A and B on the main list are ignored; it is set when the LIVE party
        /// or rocket paint item takes over or by SetGameInvite, and cleared by the back handlers
        /// and ClearMenu.
        /// </summary>
        private bool hasMenuItemGotControl;

        public MainMenu MainMenu
        {
            get { return mainMenu; }
            set { mainMenu = value; }
        }

        /// <summary>
        /// Update does nothing while this is false; pressing B on the main list sets it to false.
        /// </summary>
        public bool isVisible { get; set; }

        /// <summary>
        /// Leaves the exit item's video started but paused.
        /// </summary>
        public void VideoPreLoad()
        {
            menuExit.StartVideo();
            menuExit.PauseVideo();
        }

        /// <summary>
        /// Selection starts at Restart; with position (400, 180) the first arrow location is (370,
        /// 192), which Update replaces on its first visible frame.
        /// </summary>
        public Menu(Game game)
        {
            mainMenu = MainMenu.Restart;

            //Textures
            this.arrow = game.Content.Load<Texture2D>("Menu/Arrow");
            this.fontMenu = game.Content.Load<SpriteFont>("Fonts/mediumFont28");
            this.mainMenuBackground = game.Content.Load<Texture2D>("Menu/mainMenuBackground");
            this.underline = game.Content.Load<Texture2D>("Menu/underline");

            this.position = new Vector2(400, 180);
            this.arrowPositionOffset = new Vector2(5, 0);
            this.arrowPosition = new Vector2(position.X - 30, position.Y + 12);

            //Sounds
            sfxSwoosh = game.Content.Load<SoundEffect>("Sounds/MenuSwoosh");

            //Menu Items
            menuRestart = new MenuRestart(game);
            menuLIVEParty = new MenuLiveParty(game);
            // The LIVE party item and its session-type container both route their back event to
            // the same handler.
            menuLIVEParty.back += new MenuLiveParty.FiredEvent(backLIVEPressed);
            menuLIVEParty.containerSessionType.back += new ContainerSessionType.FiredEvent(backLIVEPressed);
            menuTopScores = new MenuTopScores(game);
            menuRocketPaint = new MenuRocketPaint(game);
            menuRocketPaint.back += new MenuRocketPaint.FiredEvent(backRocketPressed);
            menuOptions = new MenuOptions(game);
            menuOptions.back += new MenuOptions.FiredEvent(backOptionsPressed);
            menuCredits = new MenuCredits(game);
            menuExit = new MenuExit(game);
        }

        /// <summary>
        /// Only the rocket paint item gets this setup call.
        /// </summary>
        public void DrawSetup(Game game, SpriteBatch spriteBatch)
        {
            menuRocketPaint.DrawSetup(game, spriteBatch);
        }

        public void Exit()
        {
            menuExit.PauseVideo();
        }

        /// <summary>
        /// Returns the menu to its starting state: the LIVE party item is turned off and
        /// deselected, the selection goes back to Restart, and the LIVE back handler then
        /// re-enables every item and sets the game mode to NoneSelected; that handler never reads
        /// its sender, so passing null is harmless.
        /// </summary>
        public void ClearMenu()
        {
            this.menuLIVEParty.isActive = false;
            this.menuLIVEParty.isSelected = false;
            this.hasMenuItemGotControl = false;
            this.menuLIVEParty.TurnOff();
            this.mainMenu = MainMenu.Restart;
            this.backLIVEPressed(null);
        }

        public void Reset()
        {
            this.menuLIVEParty.Reset();
        }

        /// <summary>
        /// Undoes UpdateActiveMenu: all seven items are re-enabled and control returns to the main
        /// list, then the LIVE party item is deactivated and the global game mode is cleared.
        /// </summary>
        private void backLIVEPressed(object sender)
        {
            this.hasMenuItemGotControl = false;
            this.menuRestart.isDisabled = false;
            this.menuTopScores.isDisabled = false;
            this.menuLIVEParty.isDisabled = false;
            this.menuRocketPaint.isDisabled = false;
            this.menuOptions.isDisabled = false;
            this.menuCredits.isDisabled = false;
            this.menuExit.isDisabled = false;

            this.menuLIVEParty.isActive = false;
            Main.GameMode = GameMode.NoneSelected;
        }

        /// <summary>
        /// Same release as the LIVE handler, but it also moves the options item back to its sound
        /// page.
        /// </summary>
        private void backOptionsPressed(object sender)
        {
            this.hasMenuItemGotControl = false;
            this.menuRestart.isDisabled = false;
            this.menuTopScores.isDisabled = false;
            this.menuLIVEParty.isDisabled = false;
            this.menuRocketPaint.isDisabled = false;
            this.menuOptions.isDisabled = false;
            this.menuCredits.isDisabled = false;
            this.menuExit.isDisabled = false;

            this.menuOptions.isActive = false;
            this.menuOptions.options = MenuOptions.Options.sound;
        }

        private void backRocketPressed(object sender)
        {
            this.hasMenuItemGotControl = false;
            this.menuRestart.isDisabled = false;
            this.menuTopScores.isDisabled = false;
            this.menuLIVEParty.isDisabled = false;
            this.menuRocketPaint.isDisabled = false;
            this.menuOptions.isDisabled = false;
            this.menuCredits.isDisabled = false;
            this.menuExit.isDisabled = false;

            this.menuRocketPaint.isActive = false;
        }

        /// <summary>
        /// Puts the LIVE party item in control the way an A press would, but hands focus to its
        /// session-type container, which is marked active and busy creating or searching.
        /// </summary>
        public void SetGameInvite()
        {
            this.UpdateActiveMenu(menuLIVEParty);
            this.hasMenuItemGotControl = true;
            this.menuLIVEParty.hasFocus = false;
            this.menuLIVEParty.containerSessionType.isActive = true;
            this.menuLIVEParty.containerSessionType.isBusyCreatingOrSearching = true;
        }

        /// <summary>
        /// Per frame: navigation, item updates, arrow placement, A handling, side effects of the
        /// current selection, then the B-to-close check and the rocket paint update, all skipped
        /// while the menu is hidden.
        /// </summary>
        public void Update(GameTime gameTime, FENVOLOR.InputState input)
        {
            if (this.isVisible)
            {
                if (!this.hasMenuItemGotControl)
                {
                    // Down fires on a new D-pad press or when the left stick crosses below -0.5
                    // this frame; for example, last -0.3 and current -0.7 moves once, while
                    // holding at -0.7 does not repeat, because last is then -0.7.
                    if (input.IsNewButtonPress(Buttons.DPadDown, FENVOLOR.Helpers.GameHelper.ControllingPlayer) || (input.CurrentGamePadStates[(int)FENVOLOR.Helpers.GameHelper.ControllingPlayer].ThumbSticks.Left.Y < -0.5f && input.LastGamePadStates[(int)FENVOLOR.Helpers.GameHelper.ControllingPlayer].ThumbSticks.Left.Y > -0.5f))
                    {
                        // Exit wraps round to Restart; any other entry moves to the next one.
                        if (mainMenu != MainMenu.Exit)
                            mainMenu++;
                        else
                            mainMenu = MainMenu.Restart;
                        // The swoosh plays only when sound effects are enabled.
                        if (GameSettings.isSFXEnabled)
                        {
                            sfxSwoosh.Play();
                        }
                    }

                    // Mirror of the down check: the stick must cross above 0.5 this frame, and
                    // Restart wraps round to Exit.
                    if (input.IsNewButtonPress(Buttons.DPadUp, FENVOLOR.Helpers.GameHelper.ControllingPlayer) || (input.CurrentGamePadStates[(int)FENVOLOR.Helpers.GameHelper.ControllingPlayer].ThumbSticks.Left.Y > 0.5f && input.LastGamePadStates[(int)FENVOLOR.Helpers.GameHelper.ControllingPlayer].ThumbSticks.Left.Y < 0.5f))
                    {
                        if (mainMenu != MainMenu.Restart)
                            mainMenu--;
                        else
                            mainMenu = MainMenu.Exit;
                        if (GameSettings.isSFXEnabled)
                        {
                            sfxSwoosh.Play();
                        }
                    }
                }

                // These items update even while one of them holds control; the rocket paint item
                // is updated separately at the end of this method.
                this.menuRestart.Update(gameTime, input);
                this.menuLIVEParty.Update(gameTime, input);
                this.menuTopScores.Update(gameTime, input);
                this.menuOptions.Update(gameTime, input);
                this.menuCredits.Update(gameTime, input);
                this.menuExit.Update(gameTime, input);

                // The arrow Y is position.Y + offset.Y + 12 + 50 per entry index; for Options
                // (index 4) that gives 180 + 0 + 212 = 392, with X at 405.
                switch (mainMenu)
                {
                    case MainMenu.Restart:
                        this.arrowPosition = new Vector2(this.position.X + this.arrowPositionOffset.X, this.position.Y + this.arrowPositionOffset.Y + 12);
                        break;
                    case MainMenu.LiveParty:
                        this.arrowPosition = new Vector2(this.position.X + this.arrowPositionOffset.X, this.position.Y + this.arrowPositionOffset.Y + 62);
                        break;
                    case MainMenu.TopScores:
                        this.arrowPosition = new Vector2(this.position.X + this.arrowPositionOffset.X, this.position.Y + this.arrowPositionOffset.Y + 112);
                        break;
                    case MainMenu.RocketPaint:
                        this.arrowPosition = new Vector2(this.position.X + this.arrowPositionOffset.X, this.position.Y + this.arrowPositionOffset.Y + 162);
                        break;
                    case MainMenu.Options:
                        this.arrowPosition = new Vector2(this.position.X + this.arrowPositionOffset.X, this.position.Y + this.arrowPositionOffset.Y + 212);
                        break;
                    case MainMenu.Credits:
                        this.arrowPosition = new Vector2(this.position.X + this.arrowPositionOffset.X, this.position.Y + this.arrowPositionOffset.Y + 262);
                        break;
                    case MainMenu.Exit:
                        this.arrowPosition = new Vector2(this.position.X + this.arrowPositionOffset.X, this.position.Y + this.arrowPositionOffset.Y + 312);
                        break;
                }

                // A only acts on the main list when no item holds control.
                if (!this.hasMenuItemGotControl && input.IsNewButtonPress(Buttons.A, FENVOLOR.Helpers.GameHelper.ControllingPlayer))
                {
                    switch (mainMenu)
                    {
                        case MainMenu.Restart:

                            this.menuExit.PauseVideo();

                            // In trial mode only rockets with an index below 4 launch; any higher
                            // index opens the purchase flow instead, and MenuClick is not raised.
                            if (Guide.IsTrialMode)
                            {
                                if (this.menuRestart.iSelectedRocket < 4)
                                {
                                    // MenuClick handlers run before Main.SelectedRocketId is
                                    // assigned, so during the event they still see the previous
                                    // id.
                                    this.MenuClick(this, MainMenu.Restart);
                                    Main.SelectedRocketId = this.menuRestart.iSelectedRocket;
                                }
                                else
                                {
                                    FENVOLOR.Helpers.GameHelper.Purchase();
                                }
                            }
                            else
                            {
                                this.MenuClick(this, MainMenu.Restart);
                                Main.SelectedRocketId = this.menuRestart.iSelectedRocket;
                            }

                            break;
                        // LIVE party raises the event, disables every other item, takes control
                        // and starts in BestOfFive mode.
                        case MainMenu.LiveParty:
                            
                            this.MenuClick(this, MainMenu.LiveParty);
                            this.UpdateActiveMenu(this.menuLIVEParty);
                            this.hasMenuItemGotControl = true;
                            this.menuLIVEParty.gameMode = GameMode.BestOfFive;
                            break;
                        case MainMenu.TopScores:
                            this.MenuClick(this, MainMenu.TopScores);
                            break;
                        // The rocket is changed before the item is activated and given control.
                        case MainMenu.RocketPaint:
                            this.MenuClick(this, MainMenu.RocketPaint);
                            this.menuRocketPaint.ChangeRocket();
                            this.UpdateActiveMenu(this.menuRocketPaint);
                            this.hasMenuItemGotControl = true;
                            break;
                        case MainMenu.Options:
                            this.MenuClick(this, MainMenu.Options);
                            break;
                        case MainMenu.Credits:
                            this.menuExit.PauseVideo();
                            this.MenuClick(this, MainMenu.Credits);
                            break;
                        case MainMenu.Exit:
                            this.MenuClick(this, MainMenu.Exit);
                            break;
                    }
                }

                // These side effects run on every visible frame for the current entry: moving onto
                // Exit pauses music and starts the video, and both neighbours of Exit (Restart,
                // reached by wrapping, and Credits) pause the video again and resume music if it
                // is enabled.
                switch (mainMenu)
                {
                    case MainMenu.Restart:

                        this.menuExit.PauseVideo();

                        if (GameSettings.isMusicEnabled)
                        {
                            MediaPlayer.Resume();
                        }

                        this.UpdateSelectedMenu(this.menuRestart);
                        break;
                    case MainMenu.LiveParty:
                        this.UpdateSelectedMenu(this.menuLIVEParty);
                        // Set on every frame while the entry is highlighted, so it comes back on
                        // the frame after the back handler clears it.
                        this.menuLIVEParty.isActive = true;
                        break;
                    case MainMenu.TopScores:
                        this.UpdateSelectedMenu(this.menuTopScores);
                        break;
                    case MainMenu.RocketPaint:
                        this.UpdateSelectedMenu(this.menuRocketPaint);
                        break;
                    case MainMenu.Options:
                        this.UpdateSelectedMenu(this.menuOptions);
                        // Like LIVE party, options is activated simply by being highlighted, with
                        // no A press needed.
                        this.menuOptions.isActive = true;
                        break;
                    case MainMenu.Credits:

                        this.menuExit.PauseVideo();

                        if (GameSettings.isMusicEnabled)
                        {
                            MediaPlayer.Resume();
                        }

                        this.UpdateSelectedMenu(this.menuCredits);
                        break;
                    case MainMenu.Exit:
                        this.UpdateSelectedMenu(this.menuExit);

                        if (GameSettings.isMusicEnabled)
                        {
                            MediaPlayer.Pause();
                        }
                        this.menuExit.StartVideo();
                        break;
                }

                if (this.isVisible)
                {
                    // B hides the menu only when nothing holds control and neither the LIVE lobby,
                    // the session-type container nor rocket paint is active; hiding also pauses
                    // the exit video and resumes music if enabled.
                    if (!this.hasMenuItemGotControl && !this.menuLIVEParty.containerLobby.isActive && !this.menuLIVEParty.containerSessionType.isActive && !this.menuRocketPaint.isActive && input.IsNewButtonPress(Buttons.B, FENVOLOR.Helpers.GameHelper.ControllingPlayer))
                    {
                        this.isVisible = false;
                        this.menuExit.PauseVideo();

                        if (GameSettings.isMusicEnabled)
                        {
                            MediaPlayer.Resume();
                        }
                    }

                    // Runs after the B check and only if the menu is still visible, so on the
                    // frame B hides the menu the rocket paint item is not updated.
                    this.menuRocketPaint.Update(gameTime, input);
                }
            }
        }

        /// <summary>
        /// Gives one item exclusive use: all seven are disabled and deactivated, then only the
        /// given item is re-enabled and activated; an item that is not one of the seven leaves them
        /// all disabled.
        /// </summary>
        public void UpdateActiveMenu(MenuItem item)
        {
            this.menuRestart.isDisabled = true;
            this.menuTopScores.isDisabled = true;
            this.menuLIVEParty.isDisabled = true;
            this.menuRocketPaint.isDisabled = true;
            this.menuOptions.isDisabled = true;
            this.menuCredits.isDisabled = true;
            this.menuExit.isDisabled = true;

            this.menuRestart.isActive = false;
            this.menuTopScores.isActive = false;
            this.menuLIVEParty.isActive = false;
            this.menuRocketPaint.isActive = false;
            this.menuOptions.isActive = false;
            this.menuCredits.isActive = false;
            this.menuExit.isActive = false;

            item.isDisabled = false;
            item.isActive = true;
        }

        /// <summary>
        /// Clears the selected flag on all seven and sets it on the given item, so exactly one of
        /// them is marked selected.
        /// </summary>
        public void UpdateSelectedMenu(MenuItem item)
        {
            this.menuRestart.isSelected = false;
            this.menuTopScores.isSelected = false;
            this.menuLIVEParty.isSelected = false;
            this.menuRocketPaint.isSelected = false;
            this.menuOptions.isSelected = false;
            this.menuCredits.isSelected = false;
            this.menuExit.isSelected = false;

            item.isSelected = true;
        }

        /// <summary>
        /// Draw does not check isVisible itself; the background goes at position minus (250, 50),
        /// which is (150, 130) for the default anchor.
        /// </summary>
        public void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            spriteBatch.Draw(mainMenuBackground, new Vector2(this.position.X - 250, this.position.Y - 50), Color.White);

            // The restart item's label is set to "Launch" on every draw, before it renders.
            this.menuRestart.Name = "Launch";
            this.menuRestart.Draw(gameTime, spriteBatch, fontMenu, this.position);

            this.menuLIVEParty.Draw(gameTime, spriteBatch, fontMenu, this.position);
            this.menuTopScores.Draw(gameTime, spriteBatch, fontMenu, this.position);
            this.menuRocketPaint.Draw(gameTime, spriteBatch, fontMenu, this.position);
            this.menuOptions.Draw(gameTime, spriteBatch, fontMenu, this.position);
            this.menuCredits.Draw(gameTime, spriteBatch, fontMenu, this.position);
            this.menuExit.Draw(gameTime, spriteBatch, fontMenu, this.position);

            // The underline uses a fixed X of 175 and a Y of 195 + 50 per index, and it takes the
            // matching 50-pixel row of the strip; for Credits (index 5) that is Y 445 with source
            // rows 250 to 299.
            switch (mainMenu)
            {
                case MainMenu.Restart:
                    spriteBatch.Draw(underline, new Vector2(175, 195), new Rectangle(0, 0, underline.Width, 50), Color.White);
                    break;
                case MainMenu.LiveParty:
                    spriteBatch.Draw(underline, new Vector2(175, 245), new Rectangle(0, 50, underline.Width, 50), Color.White);
                    break;
                case MainMenu.TopScores:
                    spriteBatch.Draw(underline, new Vector2(175, 295), new Rectangle(0, 100, underline.Width, 50), Color.White);
                    break;
                case MainMenu.RocketPaint:
                    spriteBatch.Draw(underline, new Vector2(175, 345), new Rectangle(0, 150, underline.Width, 50), Color.White);
                    break;
                case MainMenu.Options:
                    spriteBatch.Draw(underline, new Vector2(175, 395), new Rectangle(0, 200, underline.Width, 50), Color.White);
                    break;
                case MainMenu.Credits:
                    spriteBatch.Draw(underline, new Vector2(175, 445), new Rectangle(0, 250, underline.Width, 50), Color.White);
                    break;
                case MainMenu.Exit:
                    spriteBatch.Draw(underline, new Vector2(175, 495), new Rectangle(0, 300, underline.Width, 50), Color.White);
                    break;
            }

            // The arrow is drawn last so it lies over the items and underline, using the full
            // texture, with no rotation and a scale of 1.
            spriteBatch.Draw(arrow, this.arrowPosition, new Rectangle(0, 0, arrow.Width, arrow.Height), Color.White, 0, new Vector2(0, 0), 1, SpriteEffects.None, 0);

        }
    }
}
