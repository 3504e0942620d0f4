/*
 * A menu panel lets the player choose between finding an online game and starting a private one,
 * with its owner calling Update and Draw each frame while isActive is set. Left and right cycle
 * sessionType between the two choices, and B invokes the back delegate. A checks trial mode, LIVE
 * sign-in, guest status and online privileges, then invokes click with the chosen type. A passed
 * check sets isBusyCreatingOrSearching, which stops input handling and makes Draw show a spinner
 * and the caller's message. After 20 busy seconds, Draw clears the flag and sets
 * Main.live.KillConnection.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;
using FENVOLOR.Helpers;


namespace BRIRIVO
{
    class ContainerSessionType
    {
        SpriteFont smallFont;
        SessionType sessionType;
        /// <summary>
        /// While this is true, Update handles no input and Draw shows the spinner. Within this
        /// class only the 20-second timeout in Draw clears it, though the public setter lets others
        /// reset it.
        /// </summary>
        public bool isBusyCreatingOrSearching { get; set; }
        SoundEffect sfxSwoosh;
        MenuButton buttonA, buttonB;
        public bool isActive { get; set; }
        Texture2D findGame, findGameSelected, privateGame, privateGameSelected;
        Texture2D spinIcon;


        public delegate void FiredEvent(object sender);
        /// <summary>
        /// Both click and back are invoked without a null check, so the owner must assign them
        /// before a B press, or an A press that passes every check, reaches Update.
        /// </summary>
        public ButtonEvent click;
        public FiredEvent back;
        public delegate void ButtonEvent(object sender, SessionType sessionType);


        public ContainerSessionType(Game game)
        {
            smallFont = game.Content.Load<SpriteFont>("Fonts/smallFont");
            // Starts on FindGame, and nothing here resets the choice when the panel is
            // reactivated.
            sessionType = SessionType.FindGame;
            sfxSwoosh = game.Content.Load<SoundEffect>("Sounds/MenuSwoosh");
            buttonA = new MenuButton(game, MenuButton.ControllerButton.A);
            buttonB = new MenuButton(game, MenuButton.ControllerButton.B);
            findGame = game.Content.Load<Texture2D>("Menu/LIVE/FindGame");
            findGameSelected = game.Content.Load<Texture2D>("Menu/LIVE/FindGameHighlighted");
            privateGame = game.Content.Load<Texture2D>("Menu/LIVE/PrivateGame");
            privateGameSelected = game.Content.Load<Texture2D>("Menu/LIVE/PrivateGameHighlighted");
            spinIcon = game.Content.Load<Texture2D>("Menu/refreshIcon");
            isBusyCreatingOrSearching = false;
        }


        public void Update(GameTime gameTime, FENVOLOR.InputState input)
        {
            // All input is ignored while inactive or while a session request is pending.
            if (isActive && !isBusyCreatingOrSearching)
            {
                // While no network session exists, hasSynchedCompleted is forced to true on every
                // active frame.
                if (Main.live.NetworkSession == null)
                    Main.live.hasSynchedCompleted = true;

                //if we want to go back then do so
                if (input.IsNewButtonPress(Buttons.B, GameHelper.ControllingPlayer))
                {
                    // Update keeps running after back is invoked, so the same frame can still
                    // change the selection or handle A.
                    back.Invoke(this);
                    if (GameSettings.isSFXEnabled)
                        sfxSwoosh.Play();
                }

                buttonA.Update(gameTime);
                buttonB.Update(gameTime);

                // Left is either a new D-pad press or the left stick crossing -0.5 this frame
                // (below now, above last frame), so a held stick moves the choice only once.
                // Because && binds tighter than ||, the two stick tests form one term.
                if (input.IsNewButtonPress(Buttons.DPadLeft, GameHelper.ControllingPlayer) ||
                         input.CurrentGamePadStates[(int)GameHelper.ControllingPlayer].ThumbSticks.Left.X < -0.50f && input.LastGamePadStates[(int)GameHelper.ControllingPlayer].ThumbSticks.Left.X > -0.50f)
                {
                    // Stepping left from FindGame wraps to PrivateGame, and any other value is
                    // decremented. Cycling between the two requires them to be adjacent enum
                    // values with FindGame first.
                    if (sessionType == SessionType.FindGame)
                        sessionType = SessionType.PrivateGame;
                    else
                        sessionType = sessionType - 1;

                    if (GameSettings.isSFXEnabled)
                        sfxSwoosh.Play();
                }
                if (input.IsNewButtonPress(Buttons.DPadRight, GameHelper.ControllingPlayer) ||
                             input.CurrentGamePadStates[(int)GameHelper.ControllingPlayer].ThumbSticks.Left.X > 0.50f && input.LastGamePadStates[(int)GameHelper.ControllingPlayer].ThumbSticks.Left.X < 0.50f)
                {
                    // This mirrors the left case: PrivateGame wraps to FindGame, and any other
                    // value is incremented.
                    if (sessionType == SessionType.PrivateGame)
                        sessionType = SessionType.FindGame;
                    else
                        sessionType = sessionType + 1;

                    if (GameSettings.isSFXEnabled)
                        sfxSwoosh.Play();
                }

                if (input.IsNewButtonPress(Buttons.A, GameHelper.ControllingPlayer))
                {
                    switch (sessionType)
                    {
                        case SessionType.FindGame:
                            // In trial mode the player is sent to the marketplace or the sign-in
                            // screen instead. The return also skips the rest of this frame's
                            // Update.
                            if(Guide.IsTrialMode)
                            {
                                ShowMarketplace();
                                return;
                            }
                            
                            // SignedInGamers is indexed with ControllingPlayer.Value only after
                            // ValidGamerProfileSignIn returns true, because && short-circuits.
                            if (GameHelper.ValidGamerProfileSignIn() && Gamer.SignedInGamers[GameHelper.ControllingPlayer.Value].IsSignedInToLive)
                            {
                                // The player is correctly signed-in and has privs
                                if (!Gamer.SignedInGamers[GameHelper.ControllingPlayer.Value].IsGuest)
                                {
                                    // The player is allowed to access online usages
                                    if (!Gamer.SignedInGamers[GameHelper.ControllingPlayer.Value].Privileges.AllowOnlineSessions)
                                    {
                                        // But they don't have privs so show the guide box
                                        if (!Guide.IsVisible)
                                        {
                                            // Every failed check shows the same message box. The
                                            // IsVisible guard stops a second box from being
                                            // requested while the Guide is already open.
                                            Guide.BeginShowMessageBox(GameHelper.ControllingPlayer.Value,
                                            "LIVE Support",
                                            "You need to be signed in with a Gold LIVE Account to play online",
                                            new string[] { "Ok" },
                                            0,
                                            MessageBoxIcon.Error,
                                            reselectPromptCallback, null);
                                        }
                                    }
                                    else
                                    {
                                        // No one is guest so all is well
                                        if (!Gamer.SignedInGamers[GameHelper.ControllingPlayer.Value].IsGuest)
                                        {
                                            // In this branch the busy flag is set before click
                                            // runs. The PrivateGame branch sets it after, so there
                                            // a click handler that clears the flag has its change
                                            // overwritten.
                                            isBusyCreatingOrSearching = true;
                                            click.Invoke(this, sessionType);
                                            if (GameSettings.isSFXEnabled)
                                                sfxSwoosh.Play();
                                        }
                                    }
                                }
                                else
                                {
                                    // Guest
                                    if (!Guide.IsVisible)
                                    {
                                        Guide.BeginShowMessageBox(GameHelper.ControllingPlayer.Value,
                                        "LIVE Support",
                                        "You need to be signed in with a Gold LIVE Account to play online",
                                        new string[] { "Ok" },
                                        0,
                                        MessageBoxIcon.Error,
                                        reselectPromptCallback, null);
                                    }
                                }
                            }
                            else
                            {
                                // No signed in
                                if (!Guide.IsVisible)
                                {
                                    Guide.BeginShowMessageBox(GameHelper.ControllingPlayer.Value,
                                    "LIVE Support",
                                    "You need to be signed in with a Gold LIVE Account to play online",
                                    new string[] { "Ok" },
                                    0,
                                    MessageBoxIcon.Error,
                                    reselectPromptCallback, null);
                                }
                            }
                            break;
                        // These checks and messages are the same as in the FindGame branch; only
                        // the order of setting the busy flag and invoking click differs.
                        case SessionType.PrivateGame:
                            if (Guide.IsTrialMode)
                            {
                                ShowMarketplace();
                                return;
                            }

                            if (GameHelper.ValidGamerProfileSignIn() && Gamer.SignedInGamers[GameHelper.ControllingPlayer.Value].IsSignedInToLive)
                            {
                                // The player is correctly signed-in and has privs
                                if (!Gamer.SignedInGamers[GameHelper.ControllingPlayer.Value].IsGuest)
                                {
                                    // The player is allowed to access online usages
                                    if (!Gamer.SignedInGamers[GameHelper.ControllingPlayer.Value].Privileges.AllowOnlineSessions)
                                    {
                                        // But they don't have privs so show the guide box
                                        if (!Guide.IsVisible)
                                        {
                                            Guide.BeginShowMessageBox(GameHelper.ControllingPlayer.Value,
                                            "LIVE Support",
                                            "You need to be signed in with a Gold LIVE Account to play online",
                                            new string[] { "Ok" },
                                            0,
                                            MessageBoxIcon.Error,
                                            reselectPromptCallback, null);
                                        }
                                    }
                                    else
                                    {
                                        // No one is guest so all is well
                                        if (!Gamer.SignedInGamers[GameHelper.ControllingPlayer.Value].IsGuest)
                                        {
                                            click.Invoke(this, sessionType);
                                            isBusyCreatingOrSearching = true;
                                            if (GameSettings.isSFXEnabled)
                                                sfxSwoosh.Play();
                                        }
                                    }
                                }
                                else
                                {
                                    // Guest
                                    if (!Guide.IsVisible)
                                    {
                                        Guide.BeginShowMessageBox(GameHelper.ControllingPlayer.Value,
                                        "LIVE Support",
                                        "You need to be signed in with a Gold LIVE Account to play online",
                                        new string[] { "Ok" },
                                        0,
                                        MessageBoxIcon.Error,
                                        reselectPromptCallback, null);
                                    }
                                }
                            }
                            else
                            {
                                // No signed in
                                if (!Guide.IsVisible)
                                {
                                    Guide.BeginShowMessageBox(GameHelper.ControllingPlayer.Value,
                                    "LIVE Support",
                                    "You need to be signed in with a Gold LIVE Account to play online",
                                    new string[] { "Ok" },
                                    0,
                                    MessageBoxIcon.Error,
                                    reselectPromptCallback, null);
                                }
                            }
                            break;
                        default:
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Completion callback for every message box; it does nothing with the result, so closing
        /// the box simply leaves the player on this menu.
        /// </summary>
        private void reselectPromptCallback(IAsyncResult ar)
        {
        }

        /// <summary>
        /// Opens the marketplace for the controlling player when they are signed in to LIVE, and
        /// otherwise the sign-in screen with one pane and online-only profiles. Does nothing while
        /// the Guide is already showing.
        /// </summary>
        private void ShowMarketplace()
        {
            if (!Guide.IsVisible)
            {
                if (GameHelper.ValidGamerProfileSignIn() && Gamer.SignedInGamers[GameHelper.ControllingPlayer.Value].IsSignedInToLive)
                {
                    Guide.ShowMarketplace(GameHelper.ControllingPlayer.Value);
                }
                else
                {
                    Guide.ShowSignIn(1, true);
                }
            }
        }

        /// <summary>
        /// Both values build up across Draw calls: rotation is the spinner angle in radians, and
        /// sessionTimeOut is seconds spent busy.
        /// </summary>
        float rotation, sessionTimeOut;
        /// <summary>
        /// Draw also changes state: while busy it advances the timeout and writes
        /// Main.live.KillConnection each frame, so the timeout only advances if Draw is called.
        /// </summary>
        public void Draw(GameTime gameTime, SpriteBatch spriteBatch, Vector2 position, string Message)
        {
            if (!isBusyCreatingOrSearching)
            {
                switch (sessionType)
                {
                    case SessionType.FindGame:
                        // The selected choice uses its highlighted texture, and the two tiles sit
                        // at X offsets 70 and 285 from position.
                        spriteBatch.Draw(findGameSelected, new Vector2(position.X + 70, position.Y - 8), Color.White);
                        spriteBatch.Draw(privateGame, new Vector2(position.X + 285, position.Y - 8), Color.White);
                        spriteBatch.DrawString(smallFont, "Find a game", new Vector2(position.X + 70, position.Y + 200), Color.Black);
                        break;
                    case SessionType.PrivateGame:
                        spriteBatch.Draw(findGame, new Vector2(position.X + 70, position.Y - 8), Color.White);
                        spriteBatch.Draw(privateGameSelected, new Vector2(position.X + 285, position.Y - 8), Color.White);
                        spriteBatch.DrawString(smallFont, "Start a private game", new Vector2(position.X + 70, position.Y + 200), Color.Black);
                        break;
                    default:
                        break;
                }
                // Both buttons are drawn only while idle, so the B and A prompts disappear during
                // a pending request.
                buttonB.Draw(gameTime, spriteBatch, "Back", position + new Vector2(135, 325));

                buttonA.Draw(gameTime, spriteBatch, " Next", position + new Vector2(620, 325));

                // Set to zero while idle, so each busy period counts from zero.
                sessionTimeOut = 0;
            }
            else
            {
                // At 60 frames per second each frame adds about 0.0167, so after about 1200 busy
                // frames the flag clears and KillConnection becomes true. Every frame before that
                // writes false. KillConnection stays true afterwards, because the idle branch
                // never writes it.
                sessionTimeOut += (float)gameTime.ElapsedGameTime.TotalSeconds;
                if (sessionTimeOut >= 20)
                {
                    isBusyCreatingOrSearching = false;
                    Main.live.KillConnection = true;
                }
                else
                    Main.live.KillConnection = false;

                // Grows by one radian per second without limit. It is drawn as a rotation about
                // the icon's centre, which sits at offset (380, 140).
                rotation += 1.0f * (float)gameTime.ElapsedGameTime.TotalSeconds;
                spriteBatch.Draw(spinIcon, new Vector2(position.X + 380, position.Y + 140), new Rectangle(0, 0, spinIcon.Width, spinIcon.Height), Color.White, rotation, new Vector2(spinIcon.Width / 2, spinIcon.Height / 2), 1.0f, SpriteEffects.FlipVertically, 0);
                // The message is centred on X offset 380 by subtracting half its measured width,
                // so a 200-pixel-wide string starts at offset 280.
                spriteBatch.DrawString(smallFont, Message, new Vector2((position.X + 380) - smallFont.MeasureString(Message).X / 2, position.Y + 200), Color.Black);
            }
        }
    }
}
