using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Storage;
using FENVOLOR;
using FENVOLOR.Helpers;
using System.Xml.Serialization;
using System.IO;
#if WINDOWS || XBOX
using System.Diagnostics;
#endif

namespace BRIRIVO
{
    class MenuOptions : MenuItem
    {
        public enum Options
        {
            noneSelected,
            sound,
            music,
            rumble
        }
        public FiredEvent back;    
        private Texture2D soundOn;
        private Texture2D soundOff;
        private Texture2D musicOn;
        private Texture2D musicOff;
        private Texture2D rumbleOn;
        private Texture2D rumbleOff;
        private MenuButton buttonA;

        private SpriteFont smallFont;

        private SoundEffect sfxSwoosh;
        private Texture2D disabled;
        public Options options;

        public delegate void FiredEvent(object sender);
        public MenuOptions(Game game)
            : base(game, "Options", new Vector2(0, 200))
        {
            soundOn = game.Content.Load<Texture2D>("Menu/Options/soundOn");
            soundOff = game.Content.Load<Texture2D>("Menu/Options/soundOff");
            musicOn = game.Content.Load<Texture2D>("Menu/Options/musicOn");
            musicOff = game.Content.Load<Texture2D>("Menu/Options/musicOff");

            rumbleOn = game.Content.Load<Texture2D>("Menu/Options/rumbleOn");
            rumbleOff = game.Content.Load<Texture2D>("Menu/Options/rumbleOff");
            buttonA = new MenuButton(game, MenuButton.ControllerButton.A);
            disabled = game.Content.Load<Texture2D>("Menu/Options/Disabled");

            smallFont = game.Content.Load<SpriteFont>("Fonts/smallFont");

            sfxSwoosh = game.Content.Load<SoundEffect>("Sounds/MenuSwoosh");

            options = Options.sound;
        }

        private void reselectPromptCallback(IAsyncResult ar)
        {

        }

        /// <summary> 
        /// save current settings 
        /// </summary> 
        private void SaveSettings()
        {
            if (GameHelper.StorageDeviceManager.Device.FreeSpace < 1000000L && !Microsoft.Xna.Framework.GamerServices.Guide.IsVisible)
            {
                Guide.BeginShowMessageBox("Warning",
                    "You need to free up some space, the Storage Device requires at least 1 MB free space in order to save game settings",
                     new string[] { "Ok" }, 0, MessageBoxIcon.Alert, reselectPromptCallback, null);
            }
            else
            {
                GameHelper.StorageDeviceManager.PlayerToPrompt = GameHelper.ControllingPlayer.Value;
                StorageContainer container = GameHelper.StorageDeviceManager.Device.OpenContainer("AvatarRockets");

                try
                {
                    Trace.WriteLine("Saving Settings");

                    Settings settings = new Settings();

                    settings.isRumbleEnabled = GameSettings.isRumbleEnabled;
                    settings.isSFXEnabled = GameSettings.isSFXEnabled;

                    string filename = Path.Combine(container.Path, "settings.xml");
                    using Stream stream = File.Create(filename);
                    XmlSerializer serializer = new XmlSerializer(typeof(Settings));
                    serializer.Serialize(stream, settings);
                    stream.Close();
                    Trace.WriteLine("Save Settings DONE");

                }
                catch (Exception ex)
                {
                    System.Diagnostics.Trace.WriteLine("Save Settings Error: " + ex);
                }


                container.Dispose();



            }
        }

        public override void Update(GameTime gameTime, InputState input)
        {
            if (isSelected)
            {
                buttonA.Update(gameTime);
                if (input.IsNewButtonPress(Buttons.A, GameHelper.ControllingPlayer))
                {
                    if (GameSettings.isSFXEnabled)
                        sfxSwoosh.Play();

                    switch (options)
                    {
                        case Options.sound:
                            GameSettings.isSFXEnabled = !GameSettings.isSFXEnabled;
                            break;
                        case Options.music:
                            GameSettings.isMusicEnabled = !GameSettings.isMusicEnabled;

                            if (!GameSettings.isMusicEnabled)
                                MediaPlayer.Stop();
                            else
                                MediaPlayer.Play(Main.sfxMusicLayer1);

                            break;
                        case Options.rumble:
                            GameSettings.isRumbleEnabled = !GameSettings.isRumbleEnabled;
                            break;
                        case Options.noneSelected:
                            break;
                    }
                    SaveSettings();
                }

                if (input.IsNewButtonPress(Buttons.DPadLeft, GameHelper.ControllingPlayer) ||
                    ((input.CurrentGamePadStates[(int)GameHelper.ControllingPlayer].ThumbSticks.Left.X < -0.5f) &&
                    (input.LastGamePadStates[(int)GameHelper.ControllingPlayer].ThumbSticks.Left.X > -0.5f)))
                {
                    if (options != Options.sound)
                        options = options -1;
                    else
                        options = Options.rumble;

                    if (GameSettings.isSFXEnabled)
                        sfxSwoosh.Play();
                }

                if (input.IsNewButtonPress(Buttons.DPadRight, GameHelper.ControllingPlayer) ||
                    ((input.CurrentGamePadStates[(int)GameHelper.ControllingPlayer].ThumbSticks.Left.X > 0.5f) &&
                    (input.LastGamePadStates[(int)GameHelper.ControllingPlayer].ThumbSticks.Left.X < 0.5f)))
                {
                    if (options != Options.rumble)
                        options = options + 1;
                    else
                        options = Options.sound;

                    if (GameSettings.isSFXEnabled)
                        sfxSwoosh.Play();
                }
            }
            base.Update(gameTime, input);
        }

        public override void Draw(GameTime gameTime, SpriteBatch spriteBatch, SpriteFont font, Vector2 position)
        {
            if (this.isSelected)
            {
                switch (options)
                {
                    case Options.noneSelected:
                        spriteBatch.Draw(soundOff, new Vector2(position.X + 70, position.Y - 8), Color.White);
                        {
                            if (!GameSettings.isSFXEnabled)
                                spriteBatch.Draw(disabled, new Vector2(position.X + 70, position.Y - 8), Color.White);
                        }
                        spriteBatch.Draw(musicOff, new Vector2(position.X + 285, position.Y - 8), Color.White);
                        {
                            if (!GameSettings.isMusicEnabled)
                                spriteBatch.Draw(disabled, new Vector2(position.X + 285, position.Y - 8), Color.White);
                        }
                        spriteBatch.Draw(rumbleOff, new Vector2(position.X + 500, position.Y - 8), Color.White);
                        {
                            if (!GameSettings.isRumbleEnabled)
                                spriteBatch.Draw(disabled, new Vector2(position.X + 500, position.Y - 8), Color.White);
                        }

                        spriteBatch.DrawString(smallFont, "Configure game options", new Vector2(position.X + 70, position.Y +200), Color.Black);
                        break;

                    case Options.sound:
                        spriteBatch.Draw(soundOn, new Vector2(position.X + 70, position.Y - 8), Color.White);
                        {
                            if (!GameSettings.isSFXEnabled)
                                spriteBatch.Draw(disabled, new Vector2(position.X + 70, position.Y - 8), Color.White);
                        }
                        spriteBatch.Draw(musicOff, new Vector2(position.X + 285, position.Y - 8), Color.White);
                        {
                            if (!GameSettings.isMusicEnabled)
                                spriteBatch.Draw(disabled, new Vector2(position.X + 285, position.Y - 8), Color.White);
                        }
                        spriteBatch.Draw(rumbleOff, new Vector2(position.X + 500, position.Y - 8), Color.White);
                        {
                            if (!GameSettings.isRumbleEnabled)
                                spriteBatch.Draw(disabled, new Vector2(position.X + 500, position.Y - 8), Color.White);
                        }

                        if (!GameSettings.isSFXEnabled)
                            spriteBatch.DrawString(smallFont, "Turn all sound effects on", new Vector2(position.X + 70, position.Y + 200), Color.Black);
                        else
                            spriteBatch.DrawString(smallFont, "Turn all sound effects off", new Vector2(position.X + 70, position.Y + 200), Color.Black);
                        break;
                    case Options.music:
                        spriteBatch.Draw(soundOff, new Vector2(position.X + 70, position.Y - 8), Color.White);
                        {
                            if (!GameSettings.isSFXEnabled)
                                spriteBatch.Draw(disabled, new Vector2(position.X + 70, position.Y - 8), Color.White);
                        }
                        spriteBatch.Draw(musicOn, new Vector2(position.X + 285, position.Y - 8), Color.White);
                        {
                            if (!GameSettings.isMusicEnabled)
                                spriteBatch.Draw(disabled, new Vector2(position.X + 285, position.Y - 8), Color.White);
                        }
                        spriteBatch.Draw(rumbleOff, new Vector2(position.X + 500, position.Y - 8), Color.White);
                        {
                            if (!GameSettings.isRumbleEnabled)
                                spriteBatch.Draw(disabled, new Vector2(position.X + 500, position.Y - 8), Color.White);
                        }

                        if (!GameSettings.isMusicEnabled)
                            spriteBatch.DrawString(smallFont, "Turn all music on", new Vector2(position.X + 70, position.Y + 200), Color.Black);
                        else
                            spriteBatch.DrawString(smallFont, "Turn all music off", new Vector2(position.X + 70, position.Y + 200), Color.Black);
                        break;
                    case Options.rumble:
                        spriteBatch.Draw(soundOff, new Vector2(position.X + 70, position.Y - 8), Color.White);
                        {
                            if (!GameSettings.isSFXEnabled)
                                spriteBatch.Draw(disabled, new Vector2(position.X + 70, position.Y - 8), Color.White);
                        }
                        spriteBatch.Draw(musicOff, new Vector2(position.X + 285, position.Y - 8), Color.White);
                        {
                            if (!GameSettings.isMusicEnabled)
                                spriteBatch.Draw(disabled, new Vector2(position.X + 285, position.Y - 8), Color.White);
                        }
                        spriteBatch.Draw(rumbleOn, new Vector2(position.X + 500, position.Y - 8), Color.White);
                        {
                            if (!GameSettings.isRumbleEnabled)
                                spriteBatch.Draw(disabled, new Vector2(position.X + 500, position.Y - 8), Color.White);
                        }

                        if (!GameSettings.isRumbleEnabled)
                            spriteBatch.DrawString(smallFont, "Turn gamepad rumble on", new Vector2(position.X + 70, position.Y + 200), Color.Black);
                        else
                            spriteBatch.DrawString(smallFont, "Turn gamepad rumble off", new Vector2(position.X + 70, position.Y + 200), Color.Black);
                        break;
                }
                buttonA.Draw(gameTime, spriteBatch," Change", new Vector2(position.X + 620, position.Y + 325));

            }
            base.Draw(gameTime, spriteBatch, font, position);
        }
    }
}
