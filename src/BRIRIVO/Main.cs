/*
 * Runs the whole rocket game on the XNA Game class and loads content in two stages. A small set
 * loads in LoadContent while an intro plays, then the bulk loads on a background thread that sets
 * hasLoaded when it finishes, and from then on Update and Draw switch from the intro to the game.
 * After Start is pressed and a storage device is chosen, a handler loads saved paintings, high
 * scores and settings and moves play off the title screen. Each frame Update reads input, advances
 * the rocket and scenery, turns rocket height into records and, in network sessions, sends packets
 * through live; Draw paints the scene back to front in one sprite batch, then height markers, HUD
 * and overlays. Rocket, countdown and menu events call back into Restart, blastoff, RocketExplode
 * and GameEnded, and much state is shared through public static fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using FENVOLOR.Helpers;
using FENVOLOR;
using Microsoft.Xna.Framework.Storage;
using System.Xml.Serialization;
using System.IO;
using Microsoft.Xna.Framework.Net;

namespace BRIRIVO
{
    /// <summary>
    /// Holds every scene object as a field so that LoadThreaded can create them once and Update,
    /// Draw and the event handlers can all reach them. Public statics such as Rocket, Records,
    /// GameMode, ScrollY and Rumble are exposed without needing a Main reference.
    /// </summary>
    public class Main : Game
    {
        /// <summary>
        /// Assigned once in the constructor, which also sets the preferred back buffer size from
        /// the global resolution constants.
        /// </summary>
        public static GraphicsDeviceManager Graphics;
        SpriteBatch spriteBatch;
        /// <summary>
        /// Vertical view offset in world units. Update sets it to Rocket.Position.Y - 385, so it is
        /// 0 on the pad and grows more negative as the rocket climbs. Draw subtracts it from world
        /// Y to get screen Y: a world Y of -1000 with ScrollY at -1000 lands at screen Y 0.
        /// </summary>
        public static float ScrollY;
        public static float WindSpeed = 10f;
        public static Vector2 Vibrations;

        /// <summary>
        /// Live records that Update raises during a flight. Update never edits a Score in place; it
        /// assigns a new Score whenever the current height beats an entry.
        /// </summary>
        public static Records Records;
        /// <summary>
        /// Snapshot of Records taken by Restart. Draw places the session-best and personal-best
        /// markers from this copy, so those markers stay where they were when the attempt began
        /// while Records moves during the flight.
        /// </summary>
        public Records LastRecords;

        public static bool hasGameEnded = false;
        public static short Version = 1;
        /// <summary>
        /// Vibration strengths for the two gamepad motors, each clamped to 0..1. Update lowers both
        /// by 3 per second, so a value of 1 fades to 0 in about a third of a second.
        /// </summary>
        public static Vector2 Rumble;
        /// <summary>
        /// Four rocket paint slots. They are allocated in LoadThreaded and filled by the storage
        /// handler, either from saved paintings or from built-in textures.
        /// </summary>
        public static Texture2D[] rocketPaintTexture;
        /// <summary>
        /// Built in LoadContent but started only from startLoading, once the intro reports it is
        /// ready.
        /// </summary>
        ThreadStart ThreadStarter;

        /// <summary>
        /// Selected play mode. In NoneSelected (free play) the fuel help overlay can appear and the
        /// mode HUD is skipped. Stars, BestOfFive and ToTheMoon change how Update tracks records
        /// and ends a network session.
        /// </summary>
        public static GameMode GameMode = GameMode.NoneSelected;
        /// <summary>
        /// Set true on the first Playing frame of a network session, so that the per-session reset
        /// block in Update runs only once while it stays true.
        /// </summary>
        public static bool isStartOfNetworkSession = false;

        /// <summary>
        /// True while the title screen runs. The storage handler clears it after loading saves, and
        /// Update and Draw set it again whenever the controlling profile is lost.
        /// </summary>
        private bool isMainMenu = true;
        Gradient gradient;

        Texture2D arrow;

        public static LIVE live;
        /// <summary>
        /// Highest height reached with its gamertag, kept across attempts; it is raised only
        /// outside Stars mode.
        /// </summary>
        Score MaxHeight;
        /// <summary>
        /// Current height in world units, computed as StartPosition.Y minus Position.Y. A start of
        /// 385 and a position of -615 gives 1000. GameEnded and Restart set it to 0.
        /// </summary>
        int Height;
        /// <summary>
        /// Best height of the current attempt. Restart sets it to 0, and GameEnded submits it as
        /// the score.
        /// </summary>
        int ThisAttemptsMaxHeight;
        SpriteFont font;

        /// <summary>
        /// Attempt counter for the five-round network modes. The network start block sets it to 1,
        /// Update ends the game once it passes 5, and Draw shows it as "Attempt n of 5" or "Round n
        /// of 5".
        /// </summary>
        public static int Attempts = 1;

        Logo logo;
        Land land;
        Hills hills;
        City city;
        CityBack cityBack;
        Mountains mountains;
        private static Rocket rocket;

        public static Rocket Rocket
        {
            get { return Main.rocket; }
        }
        Fuel fuelBar;
        public static Star[] star;
        Powerup fuel;
        MonkeyIcon monkey;
        Countdown countdown;
        /// <summary>
        /// 55 cloud sprites. After creation they are sorted by Layer, and Draw paints them in three
        /// bands: below 1 behind the ground scenery, exactly 1 over the rocket and effects, and
        /// above 1 over everything else in the scene.
        /// </summary>
        Clouds[] clouds = new Clouds[55];
        SmokeEmitter smokeEmitter;
        SmokePlumes smokePlumeEmitter;
        ExplosionEffect explosion;

        InputState inputState;

        public static Menu menu;
        public static SessionEndMenu sessionMenu;
        Camera2D camera;

        /// <summary>
        /// Set to menu.isVisible on each gameplay frame. While it is true, Update freezes the world
        /// and runs only the menu, and Draw adds the menu on top.
        /// </summary>
        public bool isPaused;

        SoundEffect sfxHighScore;
        SoundEffect sfxExplosion;
        SoundEffect sfxMenuSwoosh;
        SoundEffectInstance sfxCityAmbienceInstance;

        LevelXML level;

        Earth earth;
        Stars skyStars;
        Chopper chopper;
        HotAirBalloon hotAirBalloon;
        HotAirBalloon hotAirBalloon2;
        HotAirBalloon hotAirBalloon3;
        Aeroplane aeroplane;
        Satellite satellite;
        Jeep jeep;
        CloudLayer cloudLayer;
        SpaceShip spaceShip;
        SpaceMan spaceMan;
        SpaceMan spaceMan2;
        JumboJet jumboJet;

        public static Song sfxMusicLayer1;
        SoundEffectInstance sfxRadioChatInstance;
        Texture2D popup;
        Texture2D buttonY;
        Texture2D extraFuelIcon;

        MenuButton buttonA;
        MenuButton buttonB;

        Intro intro;
        /// <summary>
        /// Set by the loading thread as its final setup step. Until then Update and Draw only run
        /// the intro, so no game object is touched before LoadThreaded has created it.
        /// </summary>
        bool hasLoaded = false;

        /// <summary>
        /// Shows a Yes/No popup over a network game; Start toggles it. A leaves the session and B
        /// closes the popup. Draw clears it once the session is gone or back in the lobby.
        /// </summary>
        bool isNetworkPaused;

        SpriteFont fontPurchase;
        Texture2D purchase1;
        Texture2D purchase2;
        Texture2D help;
        /// <summary>
        /// Limits the new high score sound to one play per flight; GameEnded clears it.
        /// </summary>
        bool newRecord;
        /// <summary>
        /// Duration of the music track, stored in startLoading so the trial check in Update can
        /// tell when the song is near its end.
        /// </summary>
        TimeSpan songLength;

        /// <summary>
        /// While true, Update runs only the purchase screens and Draw shows them over the game. It
        /// is set by the trial timers and cleared only when the game is not in trial mode.
        /// </summary>
        bool showPurchase = false;
     
        /// <summary>
        /// Purchase screen page: 0 shows the first image and 1 shows the second. Pressing A on page
        /// 0 moves to page 1; nothing in this class sets it back to 0.
        /// </summary>
        int iPurchaseFrame = 0;

        SoundEffectInstance sfxChatterInstance;
        /// <summary>
        /// Recomputed on every non-ended Draw as the number of stars whose isVisible is false. In a
        /// Stars game this is the count collected so far.
        /// </summary>
        public static int iStars = 0;

        public static int SelectedRocketId = 0;
        /// <summary>
        /// Re-entry guard for the storage handler. The handler clears it on entry and sets it back
        /// to true when it finishes, so each later device selection runs the handler again.
        /// </summary>
        public static bool onceOnly = true;

        /// <summary>
        /// Sets a fixed time step with vsync and the back buffer size, then registers the
        /// components the rest of the class relies on: gamer services for the Gamer and Guide
        /// calls, the storage device manager, and the LIVE network component for player-match
        /// sessions.
        /// </summary>
        public Main()
        {
            Graphics = new GraphicsDeviceManager(this);
            Content.RootDirectory = "Content";
            Graphics.PreferredBackBufferWidth = Globals.Constants.RESOLUTION_X;
            Graphics.PreferredBackBufferHeight = Globals.Constants.RESOLUTION_Y;
            Graphics.SynchronizeWithVerticalRetrace = true;
            IsFixedTimeStep = true;

            // The Gamer.SignedInGamers and Guide calls used in Update, Draw and the storage
            // handler depend on this gamer services component being present.
            Components.Add(new GamerServicesComponent(this));

            GameHelper.StorageDeviceManager = new StorageDeviceManager(this);
            Components.Add(GameHelper.StorageDeviceManager);

            live = new LIVE(this, NetworkSessionType.PlayerMatch);
            Components.Add(live);
            // An invite can be accepted at any time, so this handler is attached here and only
            // forwards to live. Update then sees live.isInviteAccepted and switches to the party
            // menu.
            NetworkSession.InviteAccepted += (sender, e) => live.InviteAccepted(this, e);
        }

        
        /// <summary>
        /// InputState is created before base.Initialize, which in XNA calls LoadContent, so input
        /// handling exists before any content loads.
        /// </summary>
        protected override void Initialize()
        {
            inputState = new InputState();

            base.Initialize();
        }
      
        /// <summary>
        /// Loads only what the intro and the purchase prompt need, then starts the radio chatter at
        /// a quarter volume. Everything else waits for LoadThreaded, which starts only when the
        /// intro raises its loaded event.
        /// </summary>
        protected override void LoadContent()
        {
            spriteBatch = new SpriteBatch(GraphicsDevice);
            
            intro = new Intro(this);
            intro.loaded += new Intro.FiredEvent(startLoading);

            sfxMusicLayer1 = Content.Load<Song>("Music/OnMyWay");
            buttonY = Content.Load<Texture2D>("Menu/Buttons/Y");

            SoundEffect sfxRadio = Content.Load<SoundEffect>("Sounds/RadioChat");
            sfxChatterInstance = sfxRadio.CreateInstance();
            sfxChatterInstance.Volume = 0.25f;
            // The chatter keeps playing until LoadThreaded stops it near the end of loading, so it
            // covers the background load.
            sfxChatterInstance.Play();

            popup = Content.Load<Texture2D>("Menu/popup");
            
            fontPurchase = Content.Load<SpriteFont>("Fonts/Roughage36");

            // The delegate pins the loading thread to hardware thread 4 with the XNA processor
            // affinity call before running LoadThreaded.
            ThreadStarter = new ThreadStart(delegate()
            {
                System.Threading.Thread.CurrentThread.SetProcessorAffinity(4);
                LoadThreaded();
            });
        }

        /// <summary>
        /// Handler for intro.loaded. If the game has control of the media player, it starts the
        /// music once at low volume, without repeating, and keeps the song length. It then starts
        /// LoadThreaded on a thread named for loading.
        /// </summary>
        private void startLoading(object sender)
        {

            if (MediaPlayer.GameHasControl)
            {
                MediaPlayer.Volume = 0.15f;
                MediaPlayer.IsRepeating = false;
                MediaPlayer.Play(sfxMusicLayer1);
                // songLength is only assigned here, so the near-end purchase trigger in Update
                // depends on the game having had media control at this moment.
                songLength = sfxMusicLayer1.Duration;
            }

            Thread thread = new Thread(ThreadStarter) { Name = "Loading_Thread" };
            thread.Start();
            
        }

        /// <summary>
        /// Runs on the loading thread and builds every scene object, updating intro.Text between
        /// groups as progress text. Order matters where objects use each other: menu, sessionMenu,
        /// rocket and rocketPaintTexture all exist before the storage handler is attached, the star
        /// layout loads before the stars are placed, and hasLoaded is set last.
        /// </summary>
        public void LoadThreaded()
        {
           
            land = new Land(this);
            hills = new Hills(this);
            city = new City(this);
            cityBack = new CityBack(this);
            mountains = new Mountains(this);

            buttonA = new MenuButton(this, MenuButton.ControllerButton.A);
            buttonB = new MenuButton(this, MenuButton.ControllerButton.B);

            help = Content.Load<Texture2D>("HUD/FuelHelp");
           
            for (int i = 0; i < clouds.Length; i++)
            {
                // Next excludes its upper bound, so rand is 1 to 5 and picks one of five cloud
                // textures.
                int rand = GameHelper.Random.Next(1, 6);
                clouds[i] = new Clouds(this, "Sky/cloud" + rand);
                // X runs from one texture width off the left edge to one width short of the right
                // edge. Y places the cloud between world Y -10000 and -1000, above the start view.
                clouds[i].Position = new Vector2(GameHelper.Random.Next(-clouds[i].Texture.Width, Globals.Constants.RESOLUTION_X - clouds[i].Texture.Width), GameHelper.Random.Next(-10000, -1000));
                clouds[i].Scale = 0.5f;

                // Textures 1 and 2 form the Layer 1.0 band at full scale, which Draw paints over
                // the rocket and smoke. Texture 5 goes to Layer 1.2, the front band. Textures 3
                // and 4 fall to the else branch and end up behind the ground scenery.
                if (rand == 1 | rand == 2)
                {
                    clouds[i].Layer = 1.0f;
                    clouds[i].Speed = 0.5f;
                    clouds[i].Scale = 1f;
                }
                else if (rand == 5)
                {
                    clouds[i].Scale = 0.6f;
                    clouds[i].Layer = 1.2f;
                    clouds[i].Speed = 0.55f;
                }
                else
                {
                    // Next(1, 50) yields 1..49 and Next(1, 10) yields 1..9, so Layer is 0.46 to
                    // 0.94 and Speed is 0.41 to 0.49. Every cloud from this branch stays below 1
                    // and is drawn in the back band.
                    clouds[i].Layer = 0.45f + GameHelper.Random.Next(1, 50) / 100f;
                    clouds[i].Speed = 0.4f + GameHelper.Random.Next(1, 10) / 100f;
                }
            }

            // Sorting by Layer means each band loop in Draw paints lower-layer clouds first, so
            // within a band deeper clouds are covered by nearer ones.
            clouds = clouds.OrderBy(r => r.Layer).ToArray();

            earth = new Earth(this);
            skyStars = new Stars(this);
            
            fuel = new Powerup(this, "Powerups/powerupFuel", PowerupType.JetFuel);
            fuel.Initialize();

            // Progress text shown by the intro while loading continues; later assignments replace
            // it as each group of objects is built.
            intro.Text = "perform MPS helium reconfiguration";

            city.Position = new Vector2(150, 340);
            cityBack.Position = new Vector2(150, 300);
            mountains.Position = new Vector2(-250, 50);
            purchase1 = Content.Load<Texture2D>("purchasescreen1");
            purchase2 = Content.Load<Texture2D>("purchasescreen2");
  
            // Four slots, left null until the storage handler fills them.
            rocketPaintTexture = new Texture2D[4];
            rocket = new Rocket(this);

            rocket.Position = new Vector2(600, 385);
            // StartPosition is the height baseline at Y 385. Height, ScrollY and every height
            // marker in Draw are measured from it, so moving the pad changes all of them together.
            rocket.StartPosition = rocket.Position;
            rocket.DrawPosition = rocket.StartPosition;

            monkey = new MonkeyIcon(this);

            intro.Text = "adjust fuel cell loads";

            extraFuelIcon = Content.Load<Texture2D>("HUD/ExtraFuel");

            logo = new Logo(this);
            logo.Position = new Vector2(80, 50);
            logo.isVisible = true;

            gradient = new Gradient(this);

            fuelBar = new Fuel(this);
            // Screen position of the fuel gauge; Restart shows it and GameEnded hides it.
            fuelBar.Position = new Vector2(1140, 420);

            countdown = new Countdown(this);
            // Countdown.Three's AnimationEnd launches the rocket through blastoff, and One's
            // AnimationEnd turns on the smoke plumes through countdown2.
            countdown.Three.AnimationEnd += new Count.FiredEvent(blastoff);
            countdown.One.AnimationEnd += new Count.FiredEvent(countdown2);

            // Rocket events drive the end of a flight: Explode positions the explosion, and
            // GameEnded submits scores and network updates.
            rocket.Explode += new Rocket.FiredEvent(RocketExplode);
            rocket.GameEnded += new Rocket.FiredEvent(GameEnded);

            intro.Text = "main fuel valve heaters on";

            smokeEmitter = new SmokeEmitter(this, 30);
            smokePlumeEmitter = new SmokePlumes(this);
            menu = new Menu(this);
            // Menu clicks are routed to MenuClick, which restarts or exits.
            menu.MenuClick += new Menu.FiredEvent(MenuClick);
            font = Content.Load<SpriteFont>("Fonts/TopScores");
            camera = new Camera2D();
            explosion = new ExplosionEffect(this);

            sessionMenu = new SessionEndMenu(this);
            // A click on the session end menu always restarts, whatever was chosen.
            sessionMenu.MenuClick += new SessionEndMenu.FiredEvent(RestartGame);

            // Every record slot gets a Score object so that the TopScore and GamerTag reads in
            // Update and Draw work before any save is loaded.
            MaxHeight = new Score("", 0);
            Records = new Records();
            Records.FriendsRecord = new Score();
            Records.PartyRecord = new Score();
            Records.PersonalBest = new Score();
            Records.SessionBest = new Score();
            Records.WorldRecord = new Score();
            Records.LastAttempt = new Score();

            // Filled the same way so that Draw can read LastRecords before the first Restart takes
            // a snapshot.
            LastRecords = new Records();
            LastRecords.FriendsRecord = new Score();
            LastRecords.PartyRecord = new Score();
            LastRecords.PersonalBest = new Score();
            LastRecords.SessionBest = new Score();
            LastRecords.WorldRecord = new Score();
            LastRecords.LastAttempt = new Score();

            intro.Text = "initiate RSL5";

            sfxHighScore = Content.Load<SoundEffect>("Sounds/NewHighScore");
            sfxExplosion = Content.Load<SoundEffect>("Sounds/RocketExplode");
            sfxMenuSwoosh = Content.Load<SoundEffect>("Sounds/MenuSwoosh");
            SoundEffect sfxCityAmbience = Content.Load<SoundEffect>("Sounds/City_Amb_01");

            // Attached only after menu, sessionMenu and rocketPaintTexture exist, because the
            // handler writes into all three.
            GameHelper.StorageDeviceManager.DeviceSelected += new EventHandler(StorageDeviceManager_DeviceSelected);

            level = new LevelXML();
            // The instance created just above is replaced at once by the layout loaded from the
            // star level file. Its starPositions must hold at least 54 entries for the loop below.
            level = LevelXML.Load("Content/Level/starLevel.xml");

            // 54 stars, hidden at load. The network start block makes them visible in Stars mode,
            // and 54 is also the finishing total checked in Update.
            star = new Star[54];
            for (int i = 0; i < star.Length; i++)
            {
                star[i] = new Star(this);
                star[i].isVisible = false;
                star[i].Position = level.starPositions[i];
            }

            intro.Text = "all systems go";

            arrow = Content.Load<Texture2D>("HUD/arrow");

            chopper = new Chopper(this);

            hotAirBalloon = new HotAirBalloon(this, "Level/Balloon");
            hotAirBalloon2 = new HotAirBalloon(this, "Level/BalloonBlue");
            hotAirBalloon3 = new HotAirBalloon(this, "Level/BalloonBlack");

            aeroplane = new Aeroplane(this);
            satellite = new Satellite(this);
            jeep = new Jeep(this);
            cloudLayer = new CloudLayer(this);
            spaceShip = new SpaceShip(this);
            spaceMan = new SpaceMan(this);
            spaceMan2 = new SpaceMan(this);
            // The second spaceman is placed at a random X from 100 to 1099 and far up, at world Y
            // -35000.
            spaceMan2.Position = new Vector2(GameHelper.Random.Next(100, 1100), -35000);
            jumboJet = new JumboJet(this);

            sfxCityAmbienceInstance = sfxCityAmbience.CreateInstance();
            sfxCityAmbienceInstance.IsLooped = true;

            // Stops the radio chatter started in LoadContent, now that loading is done.
            sfxChatterInstance.Stop();

            // City ambience loops and starts only with sound effects on; Update restarts it later
            // if effects are turned on afterward.
            if (GameSettings.isSFXEnabled) sfxCityAmbienceInstance.Play();

            // From the next frame, Update and Draw leave the intro and run the title screen.
            hasLoaded = true;

            menu.isVisible = true;

            // Turns on simulated trial mode, which the Guide.IsTrialMode checks in Update and Draw
            // then report.
            Guide.SimulateTrialMode = true;
        }

        private void reselectPromptCallback(IAsyncResult ar)
        {
        }

        /// <summary>
        /// Runs after the player picks a storage device. It loads four rocket paintings with
        /// built-in fallbacks, then HiScores.xml and settings.xml from the same container, then the
        /// default top list in the content folder, and finally leaves the title screen. Each stage
        /// sits in its own try, so a failure is written to the trace and the next stage still runs.
        /// </summary>
        private void StorageDeviceManager_DeviceSelected(object sender, EventArgs e)
        {
            if (!onceOnly) return;
            onceOnly = false;
            System.Diagnostics.Trace.WriteLine("FIRED");
            StorageContainer container = null;
            string filename = null;
            try
            {
                container = GameHelper.StorageDeviceManager.Device.OpenContainer("AvatarRockets");

                filename = Path.Combine(container.Path, "rocketDrawn.rkt");
                // A saved painting replaces the built-in texture for the same slot. Slots 0 to 3
                // fall back to rocket13alpha through rocket16alpha, and the same pattern repeats
                // below.
                if (File.Exists(filename))
                {
                    rocketPaintTexture[0] = menu.menuRocketPaint.Load(this, filename);
                }
                else
                {
                    rocketPaintTexture[0] = Content.Load<Texture2D>("Rocket/rocket13alpha");
                }

                filename = Path.Combine(container.Path, "rocketDrawn2.rkt");
                if (File.Exists(filename))
                {
                    rocketPaintTexture[1] = menu.menuRocketPaint.Load(this, filename);
                }
                else
                {
                    rocketPaintTexture[1] = Content.Load<Texture2D>("Rocket/rocket14alpha");
                }

                filename = Path.Combine(container.Path, "rocketDrawn3.rkt");
                if (File.Exists(filename))
                {
                    rocketPaintTexture[2] = menu.menuRocketPaint.Load(this, filename);
                }
                else
                {
                    rocketPaintTexture[2] = Content.Load<Texture2D>("Rocket/rocket15alpha");
                }

                filename = Path.Combine(container.Path, "rocketDrawn4.rkt");
                if (File.Exists(filename))
                {
                    rocketPaintTexture[3] = menu.menuRocketPaint.Load(this, filename);
                }
                else
                {
                    rocketPaintTexture[3] = Content.Load<Texture2D>("Rocket/rocket16alpha");
                }

                // Both menus rebuild their rocket previews from the now-filled rocketPaintTexture
                // array.
                menu.menuRestart.UpdateTextures();
                menu.menuRocketPaint.UpdateTextures();
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("Loading Error: " + ex);
            }

            try
            {
                // HiScores.xml holds both the saved top score list and the Records block.
                filename = Path.Combine(container.Path, "HiScores.xml");
                
                if (File.Exists(filename))
                {
                    try
                    {
                        using FileStream fileStream = File.Open(filename, FileMode.OpenOrCreate, FileAccess.Read);
                        XmlSerializer formatter = new XmlSerializer(typeof(HiScores));

                        HiScores hiScores = (HiScores)formatter.Deserialize(fileStream);

                        if (hiScores.TopScores != null)
                        {
                            // The saved list replaces the session menu's top scores as a whole;
                            // the default list is only offered entry by entry later.
                            sessionMenu.TopScores.TopScores = hiScores.TopScores.ToArray();
                        }

                        // Records now refers to the deserialized object, so the next assignment
                        // also resets Records.FriendsRecord to an empty score.
                        Records = hiScores.Records;
                        hiScores.Records.FriendsRecord = new Score("", 0);

                        // A personal best saved under another gamertag does not carry over. It is
                        // reset here and can be rebuilt from the controlling player's entries in
                        // the top list below.
                        if (Records.PersonalBest.GamerTag != Gamer.SignedInGamers[GameHelper.ControllingPlayer.Value].Gamertag)
                        {
                            Records.PersonalBest = new Score("", 0);
                        }

                        // Friends are fetched only for a profile signed in to LIVE that is not a
                        // guest. Otherwise friends stays null and the friend checks are skipped.
                        FriendCollection friends = null;
                        if (Gamer.SignedInGamers[GameHelper.ControllingPlayer.Value].IsSignedInToLive)
                        {
                            if (!Gamer.SignedInGamers[GameHelper.ControllingPlayer.Value].IsGuest)
                            {
                                friends = Gamer.SignedInGamers[GameHelper.ControllingPlayer.Value].GetFriends();
                            }
                        }

                        // Each saved entry is passed through UpdateHiScore. Entries under the
                        // controlling gamertag can also raise PersonalBest: with PersonalBest at
                        // 0, an entry of 4200 under the player's tag makes PersonalBest 4200.
                        for (int i = 0; i < sessionMenu.TopScores.TopScores.Count(); i++)
                        {
                            sessionMenu.UpdateHiScore(sessionMenu.TopScores.TopScores[i]);

                            if (sessionMenu.TopScores.TopScores[i].GamerTag == Gamer.SignedInGamers[GameHelper.ControllingPlayer.Value].Gamertag)
                            {
                                if (Records.PersonalBest.TopScore < sessionMenu.TopScores.TopScores[i].TopScore)
                                {
                                    Records.PersonalBest = new Score(Gamer.SignedInGamers[GameHelper.ControllingPlayer.Value].Gamertag, sessionMenu.TopScores.TopScores[i].TopScore);
                                }

                                if (friends != null)
                                {
                                    foreach (var f in friends)
                                    {
                                        if (f.Gamertag == sessionMenu.TopScores.TopScores[i].GamerTag)
                                        {
                                            if (Records.FriendsRecord.TopScore < sessionMenu.TopScores.TopScores[i].TopScore)
                                            {
                                                Records.FriendsRecord = new Score(sessionMenu.TopScores.TopScores[i].GamerTag, sessionMenu.TopScores.TopScores[i].TopScore);
                                            }
                                        }
                                    }

                                    if (Records.FriendsRecord.TopScore < sessionMenu.TopScores.TopScores[i].TopScore)
                                    {
                                        Records.FriendsRecord = new Score(Gamer.SignedInGamers[GameHelper.ControllingPlayer.Value].Gamertag, sessionMenu.TopScores.TopScores[i].TopScore);
                                    }
                                }
                            }
                        }

                        if (!Gamer.SignedInGamers[GameHelper.ControllingPlayer.Value].IsSignedInToLive)
                        {
                            Records.FriendsRecord = Records.PersonalBest;
                        }
                        else
                        {
                            Records.FriendsRecord = Records.PersonalBest;
                        }

                        // SessionBest starts empty on each load, so it reflects only flights flown
                        // after this point.
                        Records.SessionBest = new Score();
                        fileStream.Close();
                    }
                    catch (Exception ex)
                    {
                        System.Diagnostics.Trace.WriteLine("Error loading file: " + filename + ". Error: " + ex);
                    }
                }
                else
                {
                    // Without a score file, the restart menu is set to show its help.
                    menu.menuRestart.showHelp = true;
                    System.Diagnostics.Trace.WriteLine("File does not exist:" + filename);
                }

                filename = Path.Combine(container.Path, "settings.xml");
                if (File.Exists(filename))
                {
                    try
                    {
                        using FileStream fileStream = File.Open(filename, FileMode.OpenOrCreate, FileAccess.Read);
                        XmlSerializer formatter = new XmlSerializer(typeof(Settings));

                        Settings s = (Settings)formatter.Deserialize(fileStream);
                        // Only the rumble and sound effect flags are restored from settings.xml.
                        GameSettings.isRumbleEnabled = s.isRumbleEnabled;
                        GameSettings.isSFXEnabled = s.isSFXEnabled;

                        fileStream.Close();
                    }
                    catch (Exception ex)
                    {
                        System.Diagnostics.Trace.WriteLine("Error loading file: " + filename + ". Error: " + ex);
                    }
                }
                else
                {
                    System.Diagnostics.Trace.WriteLine("File does not exist: " + filename);
                }
                // The container is disposed inside its own try, and any error from that is
                // ignored.
                try { container.Dispose(); }
                catch { }
            }
            catch(Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("Error: " + ex);
            }
            try
            {

                // Default top scores shipped with the content are offered one by one to
                // UpdateHiScore after the saved list is in place.
                filename = "Content/Top20.xml";
                if (File.Exists(filename))
                {
                    using FileStream fileStream = File.Open(filename, FileMode.OpenOrCreate, FileAccess.Read);
                    XmlSerializer formatter = new XmlSerializer(typeof(HiScores));

                    HiScores hiScores = (HiScores)formatter.Deserialize(fileStream);

                    if (hiScores.TopScores != null)
                    {
                        foreach (Score s in hiScores.TopScores.ToArray())
                        {
                            sessionMenu.UpdateHiScore(s);
                        }
                    }
                    fileStream.Close();
                }
            }
            catch(Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("Error loading defualt top 20: " + ex);
            }
            // Clearing isMainMenu moves Update into the game loop. Restoring onceOnly lets a later
            // device selection run this handler again.
            isMainMenu = false;
            onceOnly = true;
        }

        /// <summary>
        /// Restart resets the attempt and plays the swoosh when effects are on. Exit tells the menu
        /// first, then closes the game.
        /// </summary>
        public void MenuClick(object sender, MainMenu mainMenu)
        {
            switch (mainMenu)
            {
                case MainMenu.Restart:
                    Restart();
                    if (GameSettings.isSFXEnabled) sfxMenuSwoosh.Play();
                    break;
                case MainMenu.Exit:
                    menu.Exit();
                    this.Exit();
                    break; 
            }
        }

        /// <summary>
        /// Handler for countdown.One's AnimationEnd; it starts the launch smoke plumes.
        /// </summary>
        private void countdown2(object sender)
        {
            smokePlumeEmitter.Enable(true);
        }

        /// <summary>
        /// Adapts the session end menu's event to Restart, so any click there starts a new attempt.
        /// </summary>
        private void RestartGame(object sender)
        {
            Restart();
        }

        /// <summary>
        /// Returns every per-attempt object to its launch state. It resets counters and help flags,
        /// the scenery that moves during a flight, the selected rocket, the countdown, the smoke
        /// and the fuel powerup, then hides menus and shows the fuel bar. It is called from both
        /// menus, the network start, leaving a session, and whenever the controlling profile is
        /// lost.
        /// </summary>
        private void Restart()
        {
            iNumFuelPickedUp = 0;
            showExtraHelp = false;

            // Outside a network session, a profile signed in to LIVE starts a leaderboard session
            // search for each new attempt.
            if (live.NetworkSession == null && GameHelper.ValidGamerProfileSignIn())
            {
                if (Gamer.SignedInGamers[GameHelper.ControllingPlayer.Value].IsSignedInToLive)
                {
                    live.LeaderBoardFindSessions(GameHelper.ControllingPlayer.Value);
                }
            }

            sessionMenu.Reset();

            spaceMan.Reset(true);
            spaceMan2.Reset(false);
            monkey.Reset();
            chopper.Reset();
            cloudLayer.Reset();
    
            // ChangeRocket runs before Reset so that Reset acts on the rocket just chosen in the
            // restart menu.
            rocket.ChangeRocket(this, menu.menuRestart.iSelectedRocket);
            rocket.Reset();

            hotAirBalloon.Reset();
            hotAirBalloon2.Reset();
            hotAirBalloon3.Reset();

            countdown.Reset();
            smokePlumeEmitter.Reset();
            smokeEmitter.Reset();

            fuel.Initialize();

            isPaused = false;
            menu.isVisible = false;
            explosion.isVisible = false;
            smokeEmitter.isEnabled = true;
            sessionMenu.isVisible = false;
            hasGameEnded = false;
            fuelBar.isVisible = true;

            ThisAttemptsMaxHeight = 0;
            Height = 0;
            // LastAttempt restarts from 0 so that Update can raise it afresh during this flight.
            Records.LastAttempt.TopScore = 0;

            // Update assigns new Score objects rather than editing these, so LastRecords keeps the
            // values from the start of this attempt. Draw's markers therefore show the targets to
            // beat, not values that move during the flight.
            LastRecords.FriendsRecord = Records.FriendsRecord;
            LastRecords.LastAttempt = Records.LastAttempt;
            LastRecords.PartyRecord = Records.PartyRecord;
            LastRecords.PersonalBest = Records.PersonalBest;
            LastRecords.SessionBest = Records.SessionBest;
            LastRecords.WorldRecord = Records.WorldRecord;

            // Puts the view back on the pad before the next frame's camera update.
            ScrollY = 0;

            // With music enabled and the game in control of the media player, a stopped song plays
            // again and a paused one resumes.
            if (MediaPlayer.GameHasControl && GameSettings.isMusicEnabled)
            {
                if (MediaPlayer.State == MediaState.Stopped)
                {
                    MediaPlayer.Play(sfxMusicLayer1);
                }
                if (MediaPlayer.State == MediaState.Paused)
                {
                    MediaPlayer.Resume();
                }
            }
        }

        /// <summary>
        /// Handler for countdown.Three's AnimationEnd. It marks takeoff and gives an upward
        /// velocity of 300, since negative Y is up in this world.
        /// </summary>
        private void blastoff(object sender)
        {
            rocket.hasTakenOff = true;
            rocket.Velocity = new Vector2(0, -300);
        }

        /// <summary>
        /// Centers the explosion on the rocket texture, 50 units lower, and stops the exhaust
        /// smoke. Both explosion sprites start, end and stay at that point for 1.3 seconds.
        /// </summary>
        private void RocketExplode(object sender)
        {
            explosion.isVisible = true;
            explosion.Position = new Vector2((Rocket.Position.X + Rocket.Texture.Width / 2), (Rocket.Position.Y + Rocket.Texture.Height / 2 + 50));
            smokeEmitter.isEnabled = false;

            explosion.Explosion.Position = explosion.Position;
            explosion.Explosion.StartPosition = explosion.Explosion.Position;
            explosion.Explosion.EndPosition = explosion.Explosion.Position;
            explosion.Explosion.StartScale = 1;
            explosion.Explosion.LifeSpan = 1.3f;

            explosion.Kaboom.Position = explosion.Position;
            explosion.Kaboom.StartPosition = explosion.Position;
            explosion.Kaboom.EndPosition = explosion.Position;
            explosion.Kaboom.isVisible = true;
            explosion.Kaboom.LifeSpan = 1.3f;

            // Volume 0.5, no pitch change, and a pan from -1 at the left edge to +1 at the right.
            // A rocket at half the screen width gives 0, centered.
            if (GameSettings.isSFXEnabled) sfxExplosion.Play(0.5f, 0, -1f + (Rocket.Position.X / Globals.Constants.RESOLUTION_X) * 2f);
        }

        /// <summary>
        /// At the end of a flight in BestOfFive or ToTheMoon, when session property 0 is above 1,
        /// each non-guest local player gets the final height and one more attempt, and both are
        /// sent reliably. Because | binds tighter than &amp;&amp;, the property check applies to
        /// both modes.
        /// </summary>
        private void EndBestOfFiveAttempt()
        {
            if (live.NetworkSession != null)
            {
                System.Diagnostics.Trace.WriteLine("Got here: " + live.NetworkSession.SessionProperties[0]);
                if (GameMode == GameMode.BestOfFive | GameMode == GameMode.ToTheMoon && live.NetworkSession.SessionProperties[0] > 1)
                {
                    foreach (LocalNetworkGamer l in live.NetworkSession.LocalGamers)
                    {
                        if (!l.IsGuest)
                        {
                            if (l.Tag != null)
                            {
                                LivePlayer p = l.Tag as LivePlayer;

                                p.Height = Height;
                                p.Attempts++;

                                // Packet layout is the showPosition tag, then height, attempts and
                                // max height, all as ints; the receiving side must read them in
                                // this order.
                                live.PacketWriter.Write((int)LIVE.NetworkState.showPosition);
                                live.PacketWriter.Write(Height);
                                live.PacketWriter.Write(p.Attempts);
                                live.PacketWriter.Write(p.MaxHeight);

                                l.SendData(live.PacketWriter, SendDataOptions.Reliable);
                                
                                System.Diagnostics.Trace.WriteLine("Send To the BO5 and TTM details. TotalHeight: " + p.Height + " Attempts " + p.Attempts);
                                System.Diagnostics.Trace.WriteLine(p.Gamer + " -> " + p.MaxHeight);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// In ToTheMoon with session property 0 above 1, folds the round's best into the running
        /// total. A TotalHeight of 3000 with a MaxHeight of 2000 becomes 5000 with MaxHeight 0. The
        /// sentTotalHeight tag, the total and the zeroed max are then sent reliably.
        /// </summary>
        private void EndToTheMoonAttempt()
        {
            if (live.NetworkSession != null)
            {
                if (GameMode == GameMode.ToTheMoon && live.NetworkSession.SessionProperties[0] > 1)
                {
                    foreach (LocalNetworkGamer l in live.NetworkSession.LocalGamers)
                    {
                        if (!l.IsGuest)
                        {
                            if (l.Tag != null)
                            {
                                LivePlayer p = l.Tag as LivePlayer;
                                p.TotalHeight += p.MaxHeight;
                                p.MaxHeight = 0;
                                 
                                live.PacketWriter.Write((int)LIVE.NetworkState.sentTotalHeight);
                                live.PacketWriter.Write(p.TotalHeight);
                                live.PacketWriter.Write(p.MaxHeight);

                                l.SendData(live.PacketWriter, SendDataOptions.Reliable);
                                

                                System.Diagnostics.Trace.WriteLine("Send To the Moon details: TotalHeight: " + p.TotalHeight);
                                System.Diagnostics.Trace.WriteLine(p.Gamer + " -> " + p.MaxHeight);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Handler for rocket.GameEnded. It hides the fuel bar and resets the spacemen and monkey.
        /// Outside Stars mode it submits this attempt's best height to the top list and shows it as
        /// presence for profiles allowed online sessions; in Stars mode presence shows game over.
        /// The network attempt updates follow.
        /// </summary>
        private void GameEnded(object sender)
        {
            Height = 0;
            hasGameEnded = true;
            fuelBar.isVisible = false;
            newRecord = false;
           
            monkey.Reset();
            spaceMan.Reset(true);
            spaceMan2.Reset(false);

            if (GameMode != GameMode.Stars)
            {
                // The score is ThisAttemptsMaxHeight, not Height, which was just set to 0 above.
                Score s = new Score(Gamer.SignedInGamers[GameHelper.ControllingPlayer.Value].Gamertag, ThisAttemptsMaxHeight);
                sessionMenu.UpdateHiScore(s);
                foreach (SignedInGamer g in Gamer.SignedInGamers)
                {
                    if (g.IsSignedInToLive && g.Privileges.AllowOnlineSessions)
                    {
                        g.Presence.PresenceMode = GamerPresenceMode.Score;
                        g.Presence.PresenceValue = s.TopScore;
                    }
                }
            }
            else
            {
                
                foreach (SignedInGamer g in Gamer.SignedInGamers)
                {
                    if (g.IsSignedInToLive && g.Privileges.AllowOnlineSessions)
                    {
                        g.Presence.PresenceMode = GamerPresenceMode.GameOver;
                    }
                }
            }

            // The moon update runs first, so in ToTheMoon the showPosition packet that follows
            // already carries MaxHeight 0 and the increased attempt count.
            EndToTheMoonAttempt();
            EndBestOfFiveAttempt();
        }

        /// <summary>
        /// Fuel pickups this attempt; Restart sets it to 0, and Draw uses it to decide whether the
        /// fuel help appears.
        /// </summary>
        public static int iNumFuelPickedUp = 0;
        /// <summary>
        /// Once Draw sets it, the help overlay stays on until Restart clears it.
        /// </summary>
        public static bool showExtraHelp = false;

        /// <summary>
        /// Seconds the network message has been shown; Update hides the message once this passes 8.
        /// </summary>
        public static float fNetworkMessageTime = 0;

        public static bool bShowNetworkMessage = false;

        protected override void UnloadContent()
        {

        }

        /// <summary>
        /// Each frame it checks the trial timers, then runs the intro until loading finishes. After
        /// that it runs one of three loops: the title screen, the purchase screens, or the game
        /// loop. The game loop handles network session setup and scoring, pausing, rumble, the
        /// camera, every moving object and the record updates. Some paths return early, and then
        /// base.Update is not reached for that frame.
        /// </summary>
        protected override void Update(GameTime gameTime)
        {
            inputState.Update();

            if (Guide.IsTrialMode)
            {
                if (!showPurchase)
                {
                    // In trial mode the purchase screens appear after seven minutes of game time,
                    // unless the system guide is open.
                    if (gameTime.TotalGameTime.TotalMinutes >= 7 && !Guide.IsVisible)
                    {
                        showPurchase = true;
                    }
                    // With music on, after four minutes the purchase screens also appear once the
                    // song enters its last 13 seconds; a 3:00 song triggers them from 2:47.
                    if (gameTime.TotalGameTime.TotalMinutes >= 4 && GameSettings.isMusicEnabled)
                    {
                        if (MediaPlayer.PlayPosition > songLength.Subtract(new TimeSpan(0, 0, 13)))
                        {
                            showPurchase = true;
                        }
                    }
                }
            }
            else
            {
                // As soon as the game is no longer in trial mode, the purchase screens are hidden.
                showPurchase = false;
            }

            if (!hasLoaded)
            {
                intro.Update(gameTime);
            }
            else
            {
                // If effects are on, the ambience restarts whenever it has stopped; if they are
                // off, it is muted by volume rather than stopped.
                if (GameSettings.isSFXEnabled)
                {
                    if (sfxCityAmbienceInstance.State == SoundState.Stopped) sfxCityAmbienceInstance.Play();
                }
                else
                {
                    sfxCityAmbienceInstance.Volume = 0;
                }

                // A pending invite switches to BestOfFive and opens the party menu. The flag is
                // cleared so this block runs once per invite.
                if (live.isInviteAccepted)
                {
                    GameMode = GameMode.BestOfFive;
                    live.isInviteAccepted = false;
                    menu.isVisible = true;
                    menu.MainMenu = MainMenu.LiveParty;
                    menu.SetGameInvite();
                    isMainMenu = false;
                    live.KillConnection = false;
                    rocket.PreLoad();
                }

                // The rocket avatar updates every frame, on the title screen as well as in play.
                rocket.UpdateAvatar(GraphicsDevice, gameTime);

                if (isMainMenu)
                {
                    rocket.Update(gameTime, inputState);
                    chopper.Update(gameTime);
                    jeep.Update(gameTime);
                    logo.Update(gameTime);
                    explosion.Update(gameTime);
                    smokeEmitter.Update(gameTime);
                    for (int i = 0; i < clouds.Length; i++)
                    {
                        clouds[i].Update(gameTime);
                    }

                    // On the title screen, the first new Start press on any pad decides which pad
                    // controls the game.
                    PlayerIndex e;
                    if (inputState.IsNewButtonPress(Buttons.Start, null, out e))
                    {
                        GameHelper.ControllingPlayer = e;
                        if (Gamer.SignedInGamers[e] != null)
                        {
                            if (Gamer.SignedInGamers[e].IsSignedInToLive)
                            {
                                live.LeaderBoardFindSessions(e);
                            }
                            // Choosing a device raises DeviceSelected, whose handler loads the
                            // saves and clears isMainMenu.
                            GameHelper.StorageDeviceManager.PromptForDevice();
                            rocket.PreLoad();
                        }
                        else
                        {
                            if (!Guide.IsVisible)
                            {
                                // Without a signed-in profile on that pad, control is dropped and
                                // the sign-in guide opens for one player. The frame ends here.
                                GameHelper.ControllingPlayer = null;
                                Guide.ShowSignIn(1, false);
                            }
                            return;
                        }
                    }
                }
                else
                {
                    if(!showPurchase)
                    {
                        // The network message timer only advances while a message is showing, and
                        // the message hides after 8 seconds.
                        if (bShowNetworkMessage)
                        {
                            fNetworkMessageTime += (float)gameTime.ElapsedGameTime.TotalSeconds;
                        }
                        if (fNetworkMessageTime > 8)
                        {
                            fNetworkMessageTime = 0;
                            bShowNetworkMessage = false;
                        }

                        // While the guide is open during free play with no mode chosen, the menu
                        // is forced visible, which also pauses the game below.
                        if (Guide.IsVisible && GameMode == GameMode.NoneSelected)
                        {
                            menu.isVisible = true;
                        }

                        // Vibration is set to zero on all four pads except the controlling one.
                        for (int i = 0; i < 4; i++)
                        {
                            if (GameHelper.ControllingPlayer != (PlayerIndex)i)
                            {
                                GamePad.SetVibration((PlayerIndex)i, 0, 0);
                            }
                        }

                        // City ambience fades with height through SmoothStep, from full volume at
                        // the pad to silence at 3000 units up. At ScrollY -1500 the volume is 0.5,
                        // and above 3000 it is held at 0.
                        if (ScrollY * -1 < 3000)
                        {
                            if (GameSettings.isSFXEnabled) sfxCityAmbienceInstance.Volume = MathHelper.SmoothStep(1, 0, (ScrollY * -1) / 3000);
                        }
                        else
                        {
                            sfxCityAmbienceInstance.Volume = 0;
                        }

                        if (live.NetworkSession != null)
                        {
                            if (live.NetworkSession.SessionState == NetworkSessionState.Playing)
                            {
                                // Runs once at the start of a Playing session. It resets every
                                // local player's counters and sends them, shares the avatar,
                                // resets the stars and records for the chosen mode, then calls
                                // Restart.
                                if (!isStartOfNetworkSession)
                                {
                                    isStartOfNetworkSession = true;

                                    fuel.isVisible = true;
                                    menu.Reset();
                                    Height = 0;
                                    Attempts = 1;

                                    foreach (SignedInGamer g in Gamer.SignedInGamers)
                                    {
                                        if (g.IsSignedInToLive && g.Privileges.AllowOnlineSessions)
                                        {
                                            g.Presence.PresenceMode = GamerPresenceMode.OnlineVersus;
                                        }
                                    }

                                    foreach (LocalNetworkGamer l in live.NetworkSession.LocalGamers)
                                    {
                                        if (!l.IsGuest)
                                        {
                                            // The party record restarts at an empty score for the
                                            // new session.
                                            Records.PartyRecord = null;
                                            Records.PartyRecord = new Score("", 0);

                                            LivePlayer p = l.Tag as LivePlayer;
                                            p.Attempts = 0;
                                            p.MaxHeight = 0;
                                            p.Stars = 0;
                                            p.Height = 0;
                                            p.TotalHeight = 0;

                                            // Reset packet: the reset tag, then attempts, max
                                            // height, stars, height and total height, in that
                                            // order.
                                            live.PacketWriter.Write((int)LIVE.NetworkState.reset);
                                            live.PacketWriter.Write(p.Attempts);
                                            live.PacketWriter.Write(p.MaxHeight);
                                            live.PacketWriter.Write(p.Stars);
                                            live.PacketWriter.Write(p.Height);
                                            live.PacketWriter.Write(p.TotalHeight);

                                            l.SendData(live.PacketWriter, SendDataOptions.Reliable);

                                            // The avatar description of the matching signed-in
                                            // profile is stored on the player and sent as a
                                            // separate reliable packet.
                                            foreach (SignedInGamer s in Gamer.SignedInGamers)
                                            {
                                                if (s.Gamertag == p.Gamer)
                                                {
                                                    p.AvatarDescription = s.Avatar.Description;
                                                    live.PacketWriter.Write((int)LIVE.NetworkState.avatarDescription);
                                                    live.PacketWriter.Write(p.AvatarDescription);
                                                    l.SendData(live.PacketWriter, SendDataOptions.Reliable);
                                                    break;
                                                }
                                            }
                                        }
                                    }

                                    menu.isVisible = false;

                                    // Stars are recreated hidden first. Only a Stars game makes
                                    // them visible again in the switch below.
                                    for (int i = 0; i < star.Length; i++)
                                    {

                                        star[i] = new Star(this);
                                        star[i].Position = level.starPositions[i]; 
                                        star[i].isVisible = false;
                                    }

                                    switch (GameMode)
                                    {
                                        case GameMode.Stars:
                                            Records.SessionBest = new Score();
                                            Records.PartyRecord = new Score();
                                            for (int i = 0; i < star.Length; i++)
                                            {
                                                
                                                star[i] = new Star(this);
                                                star[i].Position = level.starPositions[i];
                                                star[i].isVisible = true;
                                            }
                                            break;
                                        case GameMode.BestOfFive:
                                            Records.SessionBest = new Score();
                                            Records.PartyRecord = new Score();
                                            Attempts = 1;
                                            break;
                                        case GameMode.ToTheMoon:
                                            Records.SessionBest = new Score();
                                            Records.PartyRecord = new Score();
                                            Attempts = 1;
                                            break;
                                    }
                                    // Restart runs after the mode-specific resets, so the first
                                    // attempt starts from a clean pad.
                                    Restart();
                                }

                                // Runs every Playing frame to track the party lead and end the
                                // game when a mode's goal is reached.
                                switch (GameMode)
                                {
                                    case GameMode.Stars:
                                        fuel.isVisible = false;
                                        bool finished = false;
                                        // The party record follows the highest star count among
                                        // all gamers. Any gamer reaching 54, the full star count,
                                        // marks the game as finished.
                                        foreach (NetworkGamer l in live.NetworkSession.AllGamers)
                                        {
                                            if ((l.Tag as LivePlayer).Stars > Records.PartyRecord.TopScore)
                                            {
                                                LivePlayer p = l.Tag as LivePlayer;
                                                Records.PartyRecord = new Score(p.Gamer, p.Stars);
                                            }
                                            if ((l.Tag as LivePlayer).Stars >= 54) finished = true;
                                        }

                                        // Only a local host ends the game. finished is cleared and
                                        // the loop breaks, so EndGame is called at most once per
                                        // frame here.
                                        foreach (LocalNetworkGamer g in live.NetworkSession.LocalGamers)
                                        {
                                            if (g.IsHost && finished)
                                            {
                                                finished = false;
                                                live.NetworkSession.EndGame();
                                                break;
                                            }
                                        }
                                        break;
                                    case GameMode.BestOfFive:
                                        // After the fifth attempt, the host ends the game and
                                        // every non-guest local player gets the menu back.
                                        if (Attempts > 5 && live.NetworkSession != null && live.NetworkSession.SessionState == NetworkSessionState.Playing)
                                        {
                                            foreach (LocalNetworkGamer l in live.NetworkSession.LocalGamers)
                                            {
                                                if (!l.IsGuest)
                                                {
                                                    if (l.IsHost) live.NetworkSession.EndGame();
                                                    menu.isVisible = true;
                                                }
                                            }
                                        }
                                        break;
                                    case GameMode.ToTheMoon:
                                        if (Attempts > 5 && live.NetworkSession != null && live.NetworkSession.SessionState == NetworkSessionState.Playing)
                                        {
                                            foreach (LocalNetworkGamer l in live.NetworkSession.LocalGamers)
                                            {
                                                if (!l.IsGuest)
                                                {
                                                    if (l.IsHost) live.NetworkSession.EndGame();
                                                    menu.isVisible = true;
                                                }
                                            }
                                        }
                                        break;
                                }
                            }
                            // Back in the lobby with the menu hidden and session property 0 above
                            // 1, the stars are hidden, the menu is shown and the rocket's fuel is
                            // emptied.
                            if (!menu.isVisible && live.NetworkSession.SessionState == NetworkSessionState.Lobby)
                            {
                                if (live.NetworkSession.SessionProperties[0] > 1)
                                {
                                    for (int i = 0; i < star.Length; i++)
                                    {
                                        star[i] = new Star(this);
                                        star[i].Position = level.starPositions[i];
                                        star[i].isVisible = false;
                                    }
                                    menu.isVisible = true;
                                    Rocket.FuelAmount = 0;
                                }
                            }
                        }
                        // Any open menu pauses the game for the rest of this frame.
                        isPaused = menu.isVisible;

                        gradient.Update(gameTime);
                        // In a mode-based session with session property 0 above 1, every frame
                        // sends each non-guest local player's current height and a running max.
                        // The max stops rising once the flight has ended, and in Stars mode it is
                        // not raised at all. These packets use InOrder, which is not reliable, so
                        // a lost one is simply replaced by the next.
                        if (live.NetworkSession != null && GameMode != GameMode.NoneSelected && live.NetworkSession.SessionProperties[0] > 1)
                        {
                            foreach (LocalNetworkGamer l in live.NetworkSession.LocalGamers)
                            {
                                if (!l.IsGuest)
                                {
                                    if (l.Tag != null)
                                    {
                                        LivePlayer p = l.Tag as LivePlayer;
                                        p.Height = Height;

                                        if (GameMode != GameMode.Stars)
                                        {
                                            if (!hasGameEnded)
                                            {
                                                if (Height > p.MaxHeight) p.MaxHeight = Height;
                                            }
                                        }

                                        live.PacketWriter.Write((int)LIVE.NetworkState.showPosition);
                                        live.PacketWriter.Write(Height);
                                        live.PacketWriter.Write(p.Attempts);
                                        live.PacketWriter.Write(p.MaxHeight);

                                        l.SendData(live.PacketWriter, SendDataOptions.InOrder);
                                    }
                                }
                            }

                            // In a network game, Start toggles the leave popup instead of the
                            // pause menu, and only while the menu is closed.
                            if (!menu.isVisible && inputState.IsNewButtonPress(Buttons.Start, GameHelper.ControllingPlayer)) isNetworkPaused = !isNetworkPaused;
                        }
                        else
                        {
                            // Offline, Start toggles the pause menu and sets presence to paused or
                            // single player for profiles allowed online sessions.
                            if (inputState.IsNewButtonPress(Buttons.Start, GameHelper.ControllingPlayer))
                            {
                                menu.isVisible = !menu.isVisible;

                                // A paused song resumes on this toggle, and the menu is told to
                                // exit at the same time.
                                if (MediaPlayer.GameHasControl && GameSettings.isMusicEnabled)
                                {
                                    if (MediaPlayer.State == MediaState.Paused)
                                    {
                                        MediaPlayer.Resume();
                                        menu.Exit();
                                    }
                                }

                                foreach (SignedInGamer g in Gamer.SignedInGamers)
                                {
                                    if (g.IsSignedInToLive && g.Privileges.AllowOnlineSessions)
                                    {
                                        if (menu.isVisible)
                                        {
                                            g.Presence.PresenceMode = GamerPresenceMode.Paused;
                                        }
                                        else
                                        {

                                            g.Presence.PresenceMode = GamerPresenceMode.SinglePlayer;
                                        }
                                    }
                                }
                            }

                        }

                        if (!isPaused)
                        {
                            if (isNetworkPaused)
                            {
                                // While the leave popup is up, A leaves the session, returns to
                                // free play, clears the menu and hides the stars; B only closes
                                // the popup.
                                buttonA.Update(gameTime);
                                buttonB.Update(gameTime);
                                if (inputState.IsNewButtonPress(Buttons.A, GameHelper.ControllingPlayer))
                                {
                                    isNetworkPaused = false;
                                    live.LeaveSession();
                                    GameMode = GameMode.NoneSelected;
                                    menu.ClearMenu();
                                    Restart();

                                    for (int i = 0; i < star.Length; i++)
                                    {
                                        star[i] = new Star(this);
                                        star[i].Position = level.starPositions[i]; 
                                        star[i].isVisible = false;
                                    }
                                }
                                if (inputState.IsNewButtonPress(Buttons.B, GameHelper.ControllingPlayer)) isNetworkPaused = false;
                            }
                            else
                            {
                                // In trial mode, Y opens the purchase flow at any time during
                                // play.
                                if (Guide.IsTrialMode)
                                {
                                    if (inputState.IsNewButtonPress(Buttons.Y, GameHelper.ControllingPlayer))
                                    {
                                        GameHelper.Purchase();
                                    }
                                }
                            }

                            // Rumble decays here every frame and is sent to the controlling pad.
                            // If the profile has signed out, control is dropped, and the check
                            // further down then returns to the title screen.
                            if (GameSettings.isRumbleEnabled)
                            {
                                float x = Rumble.X;
                                float y = Rumble.Y;
                                x -= 3 * (float)gameTime.ElapsedGameTime.TotalSeconds;
                                y -= 3 * (float)gameTime.ElapsedGameTime.TotalSeconds;

                                Rumble = new Vector2(MathHelper.Clamp(x, 0, 1), MathHelper.Clamp(y, 0, 1));
                                if (GameHelper.ValidGamerProfileSignIn())
                                {
                                    GamePad.SetVibration(GameHelper.ControllingPlayer.Value, Rumble.X, Rumble.Y);
                                }
                                else
                                {
                                    GameHelper.ControllingPlayer = null;
                                }
                            }

                            //update start
                            camera.Update(gameTime);
                            // The camera follows the rocket, and ScrollY is derived from the same
                            // position so that Draw's markers line up with it.
                            camera.DesiredPosition = new Vector2(Rocket.Position.X, Rocket.Position.Y);
                            ScrollY = Rocket.Position.Y - 385;

                            for (int i = 0; i < clouds.Length; i++)
                            {
                                clouds[i].Update(gameTime);
                            }

                            // Input and rocket update run only while the controlling profile is
                            // still valid; otherwise control is dropped.
                            if (GameHelper.ValidGamerProfileSignIn())
                            {
                                rocket.Input(gameTime, inputState);
                            }
                            else
                            {
                                GameHelper.ControllingPlayer = null;
                            }
                            if (GameHelper.ValidGamerProfileSignIn())
                            {
                                rocket.Update(gameTime, inputState);
                            }
                            else
                            {
                                GameHelper.ControllingPlayer = null;
                            }
                            earth.Update(gameTime);
                            skyStars.Update(gameTime);

                            fuelBar.Update(gameTime);
                            chopper.Update(gameTime);
                            hotAirBalloon.Update(gameTime);
                            hotAirBalloon2.Update(gameTime);
                            hotAirBalloon3.Update(gameTime);
                            aeroplane.Update(gameTime);
                            satellite.Update(gameTime);
                            jeep.Update(gameTime);
                            cloudLayer.Update(gameTime);
                            spaceShip.Update(gameTime);
                            spaceMan.Update(gameTime);
                            spaceMan2.Update(gameTime);
                            countdown.Update(gameTime);
                            jumboJet.Update(gameTime);
                            smokeEmitter.Update(gameTime);
                            smokePlumeEmitter.Update(gameTime);
                            monkey.Update(gameTime);
                            explosion.Update(gameTime);
                            sessionMenu.Update(gameTime, inputState);

                            // Losing the controlling player at any point above sends the game back
                            // to the title screen and restarts the attempt, skipping the rest of
                            // the frame.
                            if (!GameHelper.ControllingPlayer.HasValue)
                            {
                                isMainMenu = true;
                                Restart();
                                return;
                            }

                            fuel.Update(gameTime);

                            for (int i = 0; i < star.Length; i++)
                            {
                                star[i].Update(gameTime);
                            }

                            // Height comes from the rocket's climb above its start point. With a
                            // start of 385 and a position of -4615 it is 5000.
                            Height = (int)rocket.StartPosition.Y - (int)rocket.Position.Y;
                            // Outside Stars mode, each record is compared with the current height
                            // and replaced by a new Score under the controlling gamertag when
                            // beaten.
                            if (GameMode != GameMode.Stars)
                            {
                                if (ThisAttemptsMaxHeight < Height)
                                {
                                    ThisAttemptsMaxHeight = Height;
                                }

                                if (GameHelper.ValidGamerProfileSignIn())
                                {
                                    if (Records.LastAttempt.TopScore < Height)
                                    {
                                        Records.LastAttempt = new Score(Gamer.SignedInGamers[GameHelper.ControllingPlayer.Value].Gamertag, Height);
                                    }
                                    if (Records.PersonalBest.TopScore < Height)
                                    {
                                        Records.PersonalBest = new Score(Gamer.SignedInGamers[GameHelper.ControllingPlayer.Value].Gamertag, Height);
                                        // A new personal best is sent to the top score list each
                                        // time it rises, and the high score sound plays only on
                                        // the first rise per flight.
                                        sessionMenu.TopScores.SendHiScore(Records.PersonalBest);

                                        if (!newRecord)
                                        {
                                            newRecord = true;
                                            if(GameSettings.isSFXEnabled)sfxHighScore.Play();
                                        }
                                    }
                                    if (Records.PartyRecord.TopScore < Height)
                                    {
                                        Records.PartyRecord = new Score(Gamer.SignedInGamers[GameHelper.ControllingPlayer.Value].Gamertag, Height);
                                        // A new party record is sent to other players only while a
                                        // session is Playing.
                                        if (live.NetworkSession != null && live.NetworkSession.SessionState == NetworkSessionState.Playing)
                                        {
                                            sessionMenu.TopScores.SendHiPartyScore(Records.PartyRecord);
                                        }
                                    }
                                    if (Records.SessionBest.TopScore < Height)
                                    {
                                        Records.SessionBest = new Score(Gamer.SignedInGamers[GameHelper.ControllingPlayer.Value].Gamertag, Height);
                                    }
                                    if (Records.WorldRecord.TopScore < Height)
                                    {
                                        Records.WorldRecord = new Score(Gamer.SignedInGamers[GameHelper.ControllingPlayer.Value].Gamertag, Height);
                                    }
                                    if (Records.FriendsRecord.TopScore < Height)
                                    {
                                        Records.FriendsRecord = new Score(Gamer.SignedInGamers[GameHelper.ControllingPlayer.Value].Gamertag, Height);
                                    }
                                    if (MaxHeight.TopScore < Height)
                                    {
                                        MaxHeight = new Score(Gamer.SignedInGamers[GameHelper.ControllingPlayer.Value].Gamertag, Height);
                                    }
                                }
                            }
                        }
                        else
                        {
                            // While paused, the controlling pad's vibration is stopped and only
                            // the menu receives input.
                            if (GameHelper.ValidGamerProfileSignIn())
                            {
                                GamePad.SetVibration(GameHelper.ControllingPlayer.Value, 0, 0);
                                menu.Update(gameTime, inputState);
                            }
                        }
                    }
                    else
                    {
                        // While the purchase screens are up, the thrusters are silenced and every
                        // signed-in pad stops vibrating.
                        rocket.TurnOffThrusterSFX();
                        foreach (SignedInGamer s in Gamer.SignedInGamers)
                        {
                            GamePad.SetVibration(s.PlayerIndex, 0, 0);
                        }

                        // A moves from the first purchase page to the second; on the second page A
                        // starts the purchase.
                        if (inputState.IsNewButtonPress(Buttons.A, GameHelper.ControllingPlayer))
                        {
                            if (iPurchaseFrame == 1)
                            {
                                GameHelper.Purchase();
                            }
                            else
                                iPurchaseFrame++;
                            
                        }
                        // B exits the game, but only from the second purchase page.
                        if (inputState.IsNewButtonPress(Buttons.B, GameHelper.ControllingPlayer))
                        {
                            if (iPurchaseFrame == 1)
                            {
                                this.Exit();
                            }
                        }
                    }

                    
                }
            }

            base.Update(gameTime);
        }

        /// <summary>
        /// XML shape for a star layout, a list of positions. The public parameterless constructor
        /// lets XmlSerializer create it when reading.
        /// </summary>
        public class StarPositions
        {
            public List<Vector2> starPositions;

            public StarPositions() { }
        }

        /// <summary>
        /// Collects every star's position into StarPositions and writes it as XML to filename. A
        /// storage container is opened before the write and disposed after it.
        /// </summary>
        private void DoSaveLevel(string filename)
        {
            StarPositions s = new StarPositions();
            s.starPositions = new List<Vector2>();

            foreach (Star levelStar in star)
            {
                s.starPositions.Add(levelStar.Position);
            }

            StorageContainer container = GameHelper.StorageDeviceManager.Device.OpenContainer("AvatarRockets");
            System.IO.Stream stream = File.Create(filename);
            XmlSerializer xmlSerializer = new XmlSerializer(typeof(StarPositions));

            xmlSerializer.Serialize(stream, s);

            stream.Close();
            container.Dispose();
        }

        /// <summary>
        /// Paints the whole frame in one SpriteBatch, back to front: sky layers, far objects, the
        /// back cloud band, ground scenery, stars, the rocket and effects, the middle cloud band,
        /// foreground sprites, the front cloud band, then HUD text and overlays. Before loading
        /// finishes, only the intro is drawn.
        /// </summary>
        protected override void Draw(GameTime gameTime)
        {
            if (hasLoaded)
            {
                // Both run before Clear and Begin, so any drawing they prepare is done before the
                // frame's back buffer is cleared.
                menu.DrawSetup(this, spriteBatch);
                rocket.SetupAvatar(GraphicsDevice, gameTime);
                GraphicsDevice.Clear(Color.White);
                spriteBatch.Begin();
                gradient.Draw(gameTime, spriteBatch);
                cloudLayer.Draw(gameTime, spriteBatch);
                skyStars.Draw(gameTime, spriteBatch);
                earth.Draw(gameTime, spriteBatch);
                spaceShip.Draw(gameTime, spriteBatch);
                satellite.Draw(gameTime, spriteBatch);
                jumboJet.Draw(gameTime, spriteBatch);
                aeroplane.Draw(gameTime, spriteBatch);
                hotAirBalloon3.Draw(gameTime, spriteBatch);
                hotAirBalloon2.Draw(gameTime, spriteBatch);
                hotAirBalloon.Draw(gameTime, spriteBatch);

                // Back band: clouds with Layer below 1 are drawn before the mountains and city, so
                // they appear behind them.
                for (int i = 0; i < clouds.Length; i++)
                {
                    if (clouds[i].Layer < 1)
                    {
                        clouds[i].Draw(gameTime, spriteBatch);
                    }
                }

                mountains.Draw(gameTime, spriteBatch);
                cityBack.Draw(gameTime, spriteBatch);
                city.Draw(gameTime, spriteBatch);
                hills.Draw(gameTime, spriteBatch);
                land.Draw(gameTime, spriteBatch);
                chopper.Draw(gameTime, spriteBatch);

                for (int i = 0; i < star.Length; i++)
                {
                    star[i].Draw(gameTime, spriteBatch);
                }

                // If the profile is lost during play, the game returns to the title screen. End is
                // called before returning so that Begin and End stay paired.
                if (!isMainMenu && !GameHelper.ValidGamerProfileSignIn())
                {
                    isMainMenu = true;
                    Restart();
                    spriteBatch.End();
                    return;
                }

                if (!isMainMenu && !menu.isVisible && GameMode == GameMode.NoneSelected)
                {

                    // In free play, a last attempt between 5000 and 12000 with no fuel pickup
                    // turns on the fuel help. For example, a 6000 flight with iNumFuelPickedUp at
                    // 0 shows it.
                    if (Records.LastAttempt.TopScore > 5000 && Records.LastAttempt.TopScore < 12000 && iNumFuelPickedUp < 1)
                    {
                        showExtraHelp = true;
                    }


                    if (showExtraHelp)
                    {
                        spriteBatch.Draw(help, new Vector2(100, 50), Color.White);
                    }
                }

                rocket.Draw(gameTime, spriteBatch);
                jeep.Draw(gameTime, spriteBatch);
                
                smokePlumeEmitter.Draw(gameTime, spriteBatch);
                smokeEmitter.Draw(gameTime, spriteBatch);
                explosion.Draw(gameTime, spriteBatch);

                // Middle band: Layer exactly 1 is drawn over the rocket, jeep, smoke and
                // explosion.
                for (int i = 0; i < clouds.Length; i++)
                {
                    if (clouds[i].Layer == 1)
                    {
                        clouds[i].Draw(gameTime, spriteBatch);
                    }
                }

                monkey.Draw(gameTime, spriteBatch);
                spaceMan.Draw(gameTime, spriteBatch);
                spaceMan2.Draw(gameTime, spriteBatch);
                fuel.Draw(gameTime, spriteBatch);

                // Front band: Layer above 1 is drawn last among the scene sprites, over the fuel
                // powerup and spacemen.
                for (int i = 0; i < clouds.Length; i++)
                {
                    if (clouds[i].Layer > 1)
                    {
                        clouds[i].Draw(gameTime, spriteBatch);
                    }
                }

                // When the rocket is above the fuel powerup and the powerup is more than 750 units
                // below the top of the view, an arrow at the bottom center points at it. Past 1100
                // units, the extra fuel icon is added as well.
                if (GameMode != GameMode.Stars && rocket.Position.Y < fuel.Position.Y)
                {
                    if (fuel.Position.Y > 750 + ScrollY)
                    {
                        // The angle runs from the powerup's on-screen center to the point 640,
                        // 700, and is converted to radians for the sprite rotation.
                        float rotation = MathHelper.ToRadians(GameHelper.AngleBetweenTwoPoints(new Vector2(fuel.Position.X + fuel.Texture.Width / 2, fuel.Position.Y + fuel.Texture.Height / 2 - ScrollY), new Vector2(640, 700)));
                        spriteBatch.Draw(arrow, new Vector2(640 - arrow.Width / 2 + 20, 640), new Rectangle(0, 0, arrow.Width, arrow.Height), Color.White, rotation, new Vector2(arrow.Width / 2, arrow.Height / 2), 1.0f, SpriteEffects.None, 0);
                    }

                    if (fuel.Position.Y > 1100 + ScrollY)
                    {
                        spriteBatch.Draw(extraFuelIcon, new Vector2(680, 630), new Rectangle(0, 0, extraFuelIcon.Width, extraFuelIcon.Height), Color.White, 0, new Vector2(), 0.65f, SpriteEffects.None, 0);
                    }
                }

                // After a flight the session end menu is shown. It is hidden again when the
                // session is back in the lobby with session property 0 above 1, and it is not
                // drawn while paused.
                if (hasGameEnded)
                {
                    sessionMenu.isVisible = true;

                    if (live.NetworkSession != null && live.NetworkSession.SessionState == NetworkSessionState.Lobby)
                    {
                        if (live.NetworkSession.SessionProperties[0] > 1)
                        {
                            sessionMenu.isVisible = false;
                        }
                    }
                    if (!isPaused) sessionMenu.Draw(gameTime, spriteBatch);
                }
                else
                {
                    // Counts hidden stars on each frame that hasn't ended. In Stars mode this
                    // gives the number collected, which the HUD shows.
                    iStars = 0;
                    for (int i = 0; i < star.Length; i++)
                    {
                        if (!star[i].isVisible) iStars += 1;
                    }

                    if (isMainMenu)
                    {
                        logo.Draw(gameTime, spriteBatch);
                    }
                    else
                    {
                        fuelBar.Draw(gameTime, spriteBatch);
                        countdown.Draw(gameTime, spriteBatch);

                        // The session best marker is skipped when it equals the personal best,
                        // which has its own label. It turns black once the current height passes
                        // it.
                        if (LastRecords.SessionBest.TopScore != LastRecords.PersonalBest.TopScore && LastRecords.SessionBest.GamerTag != null)
                        {
                            Color color;
                            if (Height > LastRecords.SessionBest.TopScore)
                            {
                                color = new Color(Color.Black, 200);
                            }
                            else
                            {
                                color = new Color(Color.White, 200);
                            }
                            
                            // Each label is drawn twice, in black one pixel lower and to the
                            // right, then in colour, to give a drop shadow. Its Y is
                            // StartPosition.Y - score - ScrollY: a start of 385, a score of 2000
                            // and ScrollY -1800 place it at screen Y 185.
                            spriteBatch.DrawString(font, "Session Best - " + LastRecords.SessionBest.GamerTag, new Vector2(71, (int)rocket.StartPosition.Y - LastRecords.SessionBest.TopScore - ScrollY + 1), Color.Black);
                            spriteBatch.DrawString(font, "Session Best - " + LastRecords.SessionBest.GamerTag, new Vector2(70, (int)rocket.StartPosition.Y - LastRecords.SessionBest.TopScore - ScrollY), color);
                        }

                        // Each remote player with a LivePlayer tag gets a marker at their last
                        // reported height.
                        if (live.NetworkSession != null)
                        {
                            foreach (var g in live.NetworkSession.RemoteGamers)
                            {
                                if (g.Tag != null)
                                {
                                    LivePlayer p = g.Tag as LivePlayer;
                                    spriteBatch.DrawString(font, "* " + p.Gamer, new Vector2(71, (int)rocket.StartPosition.Y - p.Height - ScrollY + 1), Color.Black);
                                    spriteBatch.DrawString(font, "* " + p.Gamer, new Vector2(70, (int)rocket.StartPosition.Y - p.Height - ScrollY), Color.LightGoldenrodYellow); 
                                }
                            }
                        }

                        // Rank counter for the top list, raised for every entry, including entries
                        // that are skipped, so shown ranks match list positions.
                        int displayed = 0;

                        if (GameMode != GameMode.Stars)
                        {
                            int displayY = 0;
                            foreach (Score s in sessionMenu.TopScores.TopScores)
                            {
                                displayed++;
                                if (GameHelper.ValidGamerProfileSignIn())
                                {
                                    if (s.GamerTag != Gamer.SignedInGamers[GameHelper.ControllingPlayer.Value].Gamertag && s.TopScore > 0)
                                    {
                                        Color color;
                                        if (Height > s.TopScore)
                                        {
                                            color = new Color(Color.Black, 200);
                                        }
                                        else
                                        {
                                            color = new Color(Color.White, 200);
                                        }

                                        // Entries at the session best or personal best heights are
                                        // skipped because those heights already have their own
                                        // labels.
                                        if (s.TopScore != LastRecords.SessionBest.TopScore && s.TopScore != LastRecords.PersonalBest.TopScore)
                                        {
                                            string suffix = "";
                                            int x = displayed;
                                            // From 10 upward, only the last digit picks the
                                            // suffix: 22 gives "nd" and 15 gives "th". 11, 12 and
                                            // 13 are caught inside the switch and give "th".
                                            if (displayed > 9)
                                            {
                                                x = Convert.ToInt16((displayed.ToString().Remove(0, displayed.ToString().Length - 1)));
                                            }
                                            switch (x)
                                            {
                                                case 0:
                                                case 4:
                                                case 5:
                                                case 6:
                                                case 7:
                                                case 8:
                                                case 9:
                                                    suffix = "th";
                                                    break;
                                                case 1:
                                                    if (displayed == 11)
                                                    {
                                                        suffix = "th";
                                                    }
                                                    else
                                                    {
                                                        suffix = "st";
                                                    }
                                                    break;
                                                case 2:
                                                    if (displayed == 12)
                                                    {
                                                        suffix = "th";
                                                    }
                                                    else
                                                    {
                                                        suffix = "nd";
                                                    }
                                                    break;
                                                case 3:
                                                    if (displayed == 13)
                                                    {
                                                        suffix = "th";
                                                    }
                                                    else
                                                    {
                                                        suffix = "rd";
                                                    }
                                                    break;
                                            }
                                            // A label is drawn only if it sits more than one line
                                            // height below the last label drawn. With the last
                                            // label at 300 and a line height of 40, a label at 330
                                            // is skipped and one at 350 is drawn and becomes the
                                            // new reference.
                                            if ((int)rocket.StartPosition.Y - s.TopScore - ScrollY - displayY > font.MeasureString("1").Y)
                                            {
                                                displayY = (int)(rocket.StartPosition.Y - s.TopScore - ScrollY);
                                                spriteBatch.DrawString(font, displayed + suffix + " " + s.GamerTag, new Vector2(71, (int)rocket.StartPosition.Y - s.TopScore - ScrollY + 1), Color.Black);
                                                spriteBatch.DrawString(font, displayed + suffix + " " + s.GamerTag, new Vector2(70, (int)rocket.StartPosition.Y - s.TopScore - ScrollY), color);
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    // A lost profile here also sends the game back to the title
                                    // screen, ending the batch before returning.
                                    if (!isMainMenu)
                                    {
                                        Restart();
                                        isMainMenu = true;

                                        spriteBatch.End();
                                        return;
                                    }
                                }
                            }

                            // Friend scores are drawn in yellow without a rank. Friends already in
                            // the top list, the player's own entries, zero scores and entries at
                            // the session or personal best heights are left out.
                            foreach (Score s in sessionMenu.TopScores.TopFriendScores)
                            {
                                if (s.GamerTag != Gamer.SignedInGamers[GameHelper.ControllingPlayer.Value].Gamertag && s.TopScore != LastRecords.SessionBest.TopScore && s.TopScore != LastRecords.PersonalBest.TopScore)
                                {
                                    bool isMatch = false;
                                    foreach (Score t20 in sessionMenu.TopScores.TopScores)
                                    {
                                        if (s.GamerTag == t20.GamerTag)
                                        {
                                            isMatch = true;
                                            break;
                                        }
                                    }
                                    if (!isMatch && s.TopScore != 0)
                                    {
                                        spriteBatch.DrawString(font, s.GamerTag, new Vector2(71, (int)rocket.StartPosition.Y - s.TopScore - ScrollY + 1), Color.Black);
                                        spriteBatch.DrawString(font, s.GamerTag, new Vector2(70, (int)rocket.StartPosition.Y - s.TopScore - ScrollY), Color.Yellow);
                                    }
                                }
                            }
                            // The personal best marker turns black once passed and stays yellow
                            // until then; a best of 0 is not drawn.
                            if (LastRecords.PersonalBest.GamerTag != null)
                            {
                                Color color;
                                if (Height > LastRecords.PersonalBest.TopScore)
                                {
                                    color = new Color(Color.Black, 200);
                                }
                                else
                                {
                                    color = new Color(Color.Yellow, 200);
                                }

                                if (LastRecords.PersonalBest.TopScore > 0)
                                {
                                    spriteBatch.DrawString(font, "Personal Best - " + LastRecords.PersonalBest.GamerTag, new Vector2(71, (int)rocket.StartPosition.Y - LastRecords.PersonalBest.TopScore - ScrollY + 1), Color.Black);
                                    spriteBatch.DrawString(font, "Personal Best - " + LastRecords.PersonalBest.GamerTag, new Vector2(70, (int)rocket.StartPosition.Y - LastRecords.PersonalBest.TopScore - ScrollY), color);
                                }
                            }
                        }
                        else
                        {
                            // In Stars mode, the arrow points at the first visible star that is
                            // below the rocket and beyond the 750 line; the loop stops after that
                            // one arrow.
                            for (int i = 0; i < star.Length; i++)
                            {
                                if (star[i].isVisible)
                                {
                                    if (rocket.Position.Y < star[i].Position.Y && star[i].Position.Y > 750 + ScrollY)
                                    {
                                        float rotation = MathHelper.ToRadians(GameHelper.AngleBetweenTwoPoints(new Vector2(star[i].Position.X + star[i].Texture.Width / 2, star[i].Position.Y + star[i].Texture.Height / 2 - ScrollY), new Vector2(640, 700)));
                                        spriteBatch.Draw(arrow, new Vector2(640 - arrow.Width / 2 + 20, 640), new Rectangle(0, 0, arrow.Width, arrow.Height), Color.White, rotation, new Vector2(arrow.Width / 2, arrow.Height / 2), 1.0f, SpriteEffects.None, 0);
                                        break;
                                    }
                                }
                            }
                        }

                        // In a Playing session other than ToTheMoon, the top right shows the party
                        // leader and their score, or their star count in Stars mode. Offline, the
                        // same spot shows the friends record.
                        if (live.NetworkSession != null && live.NetworkSession.SessionState == NetworkSessionState.Playing)
                        {
                            if (GameMode != GameMode.ToTheMoon && Records.PartyRecord.GamerTag != null)
                            {
                                string leader = "1st - " + Records.PartyRecord.GamerTag;
                                string partyScore;
                                if (GameMode == GameMode.Stars)
                                {
                                    partyScore = Records.PartyRecord.TopScore.ToString() + " Stars Collected";
                                }
                                else
                                {
                                    partyScore = Records.PartyRecord.TopScore.ToString();
                                }

                                spriteBatch.DrawString(font, leader, new Vector2(1185 - font.MeasureString(leader).X, 61), Color.Black);
                                spriteBatch.DrawString(font, partyScore, new Vector2(1185 - font.MeasureString(partyScore).X, 99), Color.Black);
                                spriteBatch.DrawString(font, leader, new Vector2(1184 - font.MeasureString(leader).X, 60), Color.White);
                                spriteBatch.DrawString(font, partyScore, new Vector2(1184 - font.MeasureString(partyScore).X, 98), Color.White);
                            }
                        }
                        else
                        {
                            if (Records.FriendsRecord.GamerTag != null)
                            {
                                spriteBatch.DrawString(font, Records.FriendsRecord.GamerTag, new Vector2(1184 - font.MeasureString(Records.FriendsRecord.GamerTag).X + 1, 61), Color.Black);
                                spriteBatch.DrawString(font, Records.FriendsRecord.TopScore.ToString(), new Vector2(1184 - font.MeasureString(Records.FriendsRecord.TopScore.ToString()).X + 1, 99), Color.Black);
                                spriteBatch.DrawString(font, Records.FriendsRecord.GamerTag, new Vector2(1184 - font.MeasureString(Records.FriendsRecord.GamerTag).X, 60), Color.White);
                                spriteBatch.DrawString(font, Records.FriendsRecord.TopScore.ToString(), new Vector2(1184 - font.MeasureString(Records.FriendsRecord.TopScore.ToString()).X, 98), Color.White);
                            }
                        }

                        // The top left shows the player's gamertag with the current height, or in
                        // Stars mode with the stars collected.
                        if (GameMode != GameMode.Stars)
                        {
                            if (GameHelper.ValidGamerProfileSignIn())
                            {
                                spriteBatch.DrawString(font, Gamer.SignedInGamers[GameHelper.ControllingPlayer.Value].Gamertag, new Vector2(71, 61), Color.Black);
                                spriteBatch.DrawString(font, Height.ToString(), new Vector2(71, 99), Color.Black);
                                spriteBatch.DrawString(font, Gamer.SignedInGamers[GameHelper.ControllingPlayer.Value].Gamertag, new Vector2(70, 60), Color.White);
                                spriteBatch.DrawString(font, Height.ToString(), new Vector2(70, 98), Color.White);
                            }
                        }
                        else
                        {
                            if (!menu.isVisible)
                            {
                                string s = iStars + " Stars Collected";

                                if (GameHelper.ValidGamerProfileSignIn())
                                {
                                    spriteBatch.DrawString(font, Gamer.SignedInGamers[GameHelper.ControllingPlayer.Value].Gamertag, new Vector2(71, 61), Color.Black);
                                    spriteBatch.DrawString(font, s, new Vector2(71, 99), Color.Black);
                                    spriteBatch.DrawString(font, Gamer.SignedInGamers[GameHelper.ControllingPlayer.Value].Gamertag, new Vector2(70, 60), Color.White);
                                    spriteBatch.DrawString(font, s, new Vector2(70, 98), Color.White);
                                }
                                // In Stars mode the rocket's fuel is refilled to 100 on every
                                // drawn frame while the menu is closed.
                                Rocket.FuelAmount = 100;
                            }
                        }
                    }

                    if (live.NetworkSession != null && live.NetworkSession.SessionState == NetworkSessionState.Playing)
                    {
                        switch (GameMode)
                        {
                            case GameMode.NoneSelected: break;
                            case GameMode.Stars:

                                string strWhoIsLeading = "";
                                Color leadingColor = Color.White;
                                int iAmountOfStarsLeading = 0;
                                string strWhosWinning = "";
                                // Finds the other gamer with the most stars; gamers with equal
                                // counts keep the first one found.
                                foreach (LocalNetworkGamer g in live.NetworkSession.LocalGamers)
                                {
                                    if (!g.IsGuest)
                                    {
                                        foreach (NetworkGamer s in live.NetworkSession.AllGamers)
                                        {
                                            if (s.Gamertag != g.Gamertag)
                                            {
                                                if (iAmountOfStarsLeading < (s.Tag as LivePlayer).Stars)
                                                {
                                                    iAmountOfStarsLeading = (s.Tag as LivePlayer).Stars;
                                                    strWhosWinning = s.Gamertag;
                                                }
                                            }
                                        }
                                    }
                                }

                                // With iStars at 10 and a party record of 14, the text reads "4
                                // behind" the leader, in red. Level with the best other gamer it
                                // reads "Tied!"; with 12 against 9 it reads "3 ahead of" that
                                // gamer.
                                if (iStars < Records.PartyRecord.TopScore)
                                {
                                    strWhoIsLeading = (Records.PartyRecord.TopScore - iStars) + " behind " + strWhosWinning;
                                    leadingColor = Color.Red;
                                }
                                else
                                {
                                    if (iStars == iAmountOfStarsLeading)
                                    {
                                        strWhoIsLeading = "Tied!";
                                        leadingColor = Color.Yellow;
                                    }
                                    else
                                    {
                                        strWhoIsLeading = iStars - iAmountOfStarsLeading + " ahead of " + strWhosWinning;
                                        leadingColor = Color.White;
                                    }
                                }

                                spriteBatch.DrawString(font, strWhoIsLeading, new Vector2(640 - font.MeasureString(strWhoIsLeading).X / 2 + 1, 61), Color.Black);
                                spriteBatch.DrawString(font, strWhoIsLeading, new Vector2(640 - font.MeasureString(strWhoIsLeading).X / 2, 60), leadingColor);
                                break;
                            case GameMode.BestOfFive:
                                // Attempt 5 is labelled as the last; earlier attempts show
                                // "Attempt n of 5".
                                if (Attempts == 5)
                                {
                                    spriteBatch.DrawString(font, "Last Attempt!", new Vector2(640 - font.MeasureString("Last Attempt!").X / 2 + 1, 61), Color.Black);
                                    spriteBatch.DrawString(font, "Last Attempt!", new Vector2(640 - font.MeasureString("Last Attempt!").X / 2, 60), Color.White);
                                }
                                else
                                {
                                    spriteBatch.DrawString(font, "Attempt " + Attempts + " of 5", new Vector2(640 - font.MeasureString("Attempt " + Attempts + " of 5").X / 2 + 1, 61), Color.Black);
                                    spriteBatch.DrawString(font, "Attempt " + Attempts + " of 5", new Vector2(640 - font.MeasureString("Attempt " + Attempts + " of 5").X / 2, 60), Color.White);
                                }
                                break;
                            case GameMode.ToTheMoon:
                                if (Attempts == 5)
                                {
                                    spriteBatch.DrawString(font, "Last Round!", new Vector2(640 - font.MeasureString("Last Round!").X / 2 + 1, 61), Color.Black);
                                    spriteBatch.DrawString(font, "Last Round!", new Vector2(640 - font.MeasureString("Last Round!").X / 2, 60), Color.White);
                                }
                                else
                                {
                                    spriteBatch.DrawString(font, "Round " + Attempts + " of 5", new Vector2(640 - font.MeasureString("Round " + Attempts + " of 5").X / 2 + 1, 61), Color.Black);
                                    spriteBatch.DrawString(font, "Round " + Attempts + " of 5", new Vector2(640 - font.MeasureString("Round " + Attempts + " of 5").X / 2, 60), Color.White);
                                }

                                // Works out the ToTheMoon lead against the best other gamer. A
                                // rival who has finished more rounds counts only their banked
                                // TotalHeight; otherwise their current round's MaxHeight is added
                                // as well.
                                int rightNow = 0;
                                string who = "";
                                string leading = "";
                                Color c = Color.White;

                                if (live.NetworkSession != null)
                                {
                                    foreach (LocalNetworkGamer l in live.NetworkSession.LocalGamers)
                                    {
                                        if (!l.IsGuest)
                                        {
                                            foreach (NetworkGamer l2 in live.NetworkSession.AllGamers)
                                            {
                                                if (l2.Gamertag != l.Gamertag)
                                                {
                                                    if ((l2.Tag as LivePlayer).Attempts > (l.Tag as LivePlayer).Attempts)
                                                    {

                                                        if ((l2.Tag as LivePlayer).TotalHeight > rightNow)
                                                        {
                                                            rightNow = (l2.Tag as LivePlayer).TotalHeight;
                                                            who = (l2.Tag as LivePlayer).Gamer;
                                                        }
                                                    }
                                                    else
                                                    {
                                                        if ((l2.Tag as LivePlayer).TotalHeight + (l2.Tag as LivePlayer).MaxHeight > rightNow)
                                                        {
                                                            rightNow = (l2.Tag as LivePlayer).TotalHeight + (l2.Tag as LivePlayer).MaxHeight;
                                                            who = (l2.Tag as LivePlayer).Gamer;
                                                        }
                                                    }
                                                }
                                            }
                                            // The local score is TotalHeight plus MaxHeight. A
                                            // local 8000 + 1500 against a rival's 9000 reads
                                            // "Leading by 500"; 8000 + 500 reads "500 behind" the
                                            // rival, in red.
                                            if ((l.Tag as LivePlayer).TotalHeight + (l.Tag as LivePlayer).MaxHeight > rightNow)
                                            {
                                                int diff = ((l.Tag as LivePlayer).TotalHeight + (l.Tag as LivePlayer).MaxHeight) - rightNow;
                                                leading = "Leading by " + diff;
                                            }
                                            else
                                            {
                                                if ((l.Tag as LivePlayer).TotalHeight + (l.Tag as LivePlayer).MaxHeight < rightNow)
                                                {
                                                    int diff = rightNow - ((l.Tag as LivePlayer).TotalHeight + (l.Tag as LivePlayer).MaxHeight);
                                                    leading = diff + " behind " + who;
                                                    c = Color.Red;
                                                }
                                                else
                                                {
                                                    leading = "Tied with " + who + "!";
                                                }
                                            }

                                            // Nothing is drawn until some other gamer has a
                                            // positive score, because who stays empty until then.
                                            if (who != "")
                                            {
                                                // Red text gets a white shadow instead of black, so
                                                // it stays readable.
                                                if (c == Color.Red)
                                                {
                                                    spriteBatch.DrawString(font, leading, new Vector2(1184 - font.MeasureString(leading).X + 1, 61), Color.White);
                                                }
                                                else
                                                {
                                                    spriteBatch.DrawString(font, leading, new Vector2(1184 - font.MeasureString(leading).X + 1, 61), Color.Black);
                                                }
                                                spriteBatch.DrawString(font, leading, new Vector2(1184 - font.MeasureString(leading).X, 60), c);
                                            }
                                        }
                                    }
                                }
                                break;
                        }
                    }
                }

                if (isPaused)
                {
                    menu.Draw(gameTime, spriteBatch);
                }

                // The leave popup is centered with Yes and No button prompts.
                if (isNetworkPaused)
                {
                    spriteBatch.Draw(popup, new Vector2(640 - popup.Width / 2, 360 - popup.Height / 2), Color.White);
                    buttonA.Draw(gameTime, spriteBatch, "Yes", new Vector2(570, 370));
                    buttonB.Draw(gameTime, spriteBatch, "No", new Vector2(720, 370));

                    // The popup closes itself when the session is gone or has returned to the
                    // lobby.
                    if (live.NetworkSession == null) isNetworkPaused = false;
                    else
                    {

                        if (live.NetworkSession.SessionState == NetworkSessionState.Lobby)
                        {
                            isNetworkPaused = false;
                        }
                    }
                }

                // Network messages from live appear at the bottom left while the 8 second timer in
                // Update allows.
                if (live.NetworkMessage != null && bShowNetworkMessage)
                {
                    spriteBatch.DrawString(font, live.NetworkMessage, new Vector2(71, 651), Color.Black);
                    spriteBatch.DrawString(font, live.NetworkMessage, new Vector2(70, 650), Color.White);
                }

                // During play in trial mode, a Y prompt to buy is shown whenever the menu is
                // closed.
                if (Guide.IsTrialMode && !menu.isVisible && !isMainMenu)
                {
                    spriteBatch.Draw(buttonY, new Vector2(80, 630), Color.White);
                    spriteBatch.DrawString(fontPurchase, "Buy Now!", new Vector2(141, 631), Color.Black);
                    spriteBatch.DrawString(fontPurchase, "Buy Now!", new Vector2(140, 630), Color.White);
                }

                // Purchase pages are drawn over the whole frame. The button animations are
                // advanced here because Update skips its normal path while the pages are up.
                if (showPurchase)
                {
                    buttonA.Update(gameTime);
                    buttonB.Update(gameTime);
                    if (iPurchaseFrame == 0) 
                    {
                        spriteBatch.Draw(purchase1, new Vector2(0, 0), Color.White);
                        buttonA.Draw(gameTime, spriteBatch, "Next", new Vector2(1069, 625), Color.White); 
                    }
                    if (iPurchaseFrame == 1)
                    {
                        spriteBatch.Draw(purchase2, new Vector2(0, 0), Color.White);
                        buttonA.Draw(gameTime, spriteBatch, " Purchase", new Vector2(1069, 625), Color.White);
                        buttonB.Draw(gameTime, spriteBatch, "Exit", new Vector2(165, 625), Color.White);
                    }
                }
                // One End closes the single Begin for the loaded path.
                spriteBatch.End();
            }
            else
            {
                // Until loading finishes, the intro is drawn with its progress text.
                intro.Draw(gameTime, spriteBatch);
            }
            base.Draw(gameTime);
        }
    }
}
