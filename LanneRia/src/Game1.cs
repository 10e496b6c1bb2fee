using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using LanneRia.Colliders;
using LanneRia.GameObjects;
using Squared.Tiled;
using Microsoft.Xna.Framework.Media;
using Object = Squared.Tiled.Object;

namespace LanneRia
{
    /// <summary>
    /// This is the main type for your game
    /// </summary>
    public class Game1 : Game
    {
        /// <summary>
        /// Current top-level state. Update and Draw both switch on it, so a state change made
        /// during Update is already drawn in the same frame.
        /// </summary>
        public GameStatus GameState;
        GraphicsDeviceManager graphics;
        SpriteBatch spriteBatch;
        /// <summary>
        /// alpha is the overlay opacity used by DrawFade, from 0 (clear) to 1 (fully covered).
        /// fadeToBlackSpeed is added or subtracted once per Update, so 0.01 takes 100 updates to go
        /// fully dark.
        /// </summary>
        public float fadeToBlackSpeed = 0.01f, alpha = 0;
        /// <summary>
        /// fadeToBlack is the darkening phase and fadeIn is the brightening phase. doFadeIn only
        /// records that a brightening phase should follow once the darkening phase finishes.
        /// </summary>
        public bool fadeToBlack, doFadeIn = false, fadeIn = false;
        Color fadeColor;
        /// <summary>
        /// Counted in Update frames, not seconds. waitTimer runs up to waitFadeStartTime before
        /// darkening starts, then keeps counting while fully dark until it passes
        /// waitFadeAfterTime.
        /// </summary>
        public float waitTimer = 0, waitFadeStartTime = 0, waitFadeAfterTime = 0;
        /// <summary>
        /// Counts only gameplay updates, through UpdateFrameCounter. BigBadReset sets it back to 0.
        /// </summary>
        public long frameCount = 0;
        //FPS    
        private int frameRate = 0;
        /// <summary>
        /// Incremented in DrawDebugTexts, which only runs in the game state. The FPS readout
        /// therefore counts drawn gameplay frames, not menu frames.
        /// </summary>
        private int frameCounter = 0;
        private TimeSpan elapsedTime = TimeSpan.Zero;
        //-FPS
        static int loadProgress = 0;
        /// <summary>
        /// Static so the loading flags outlive a single call. Initialize resets them, and once
        /// doneLoading is true LoadRooms returns straight away.
        /// </summary>
        static bool doneLoading = false;
        static string loadDesc = "Initializing";

        /// <summary>
        /// Set to true for one frame at a time while Debug.benchmark is on. Each is cleared again
        /// after its stopwatch is read.
        /// </summary>
        private bool measureUpdate = false;
        private bool measureDraw = false;

        //Stopwatches
        private Stopwatch StopWatchUpdate;
        private Vector2 origtextsize;
        private Stopwatch StopWatchDraw;

        private long updatems = 0;
        private long drawms = 0;

        public float TheFadeAlpha
        {
            get
            {
                return alpha;
            }
        }

        /// <summary>
        /// Frames left before EventManager.RunDelayedEvents; -1 means nothing is pending. A value
        /// of N runs the events on the Nth Update after it is set.
        /// </summary>
        public int delayedEventsTimer = -1;

        #region room manager
        List<string> files = new List<string>();
        List<string> onlyLoadThese = new List<string>();
        List<string> filenameswithoutbullshit = new List<string>();
        private int loadIndex;
        private bool gotfilestoload;
        private string pathToMapLoader;
        private bool playerspawnset;
        private int roomLoadIndex;

        #endregion

        public Game1()
        {
            graphics = new GraphicsDeviceManager(this);
            Window.Title = "恶魔峰";
            Content.RootDirectory = "Content";

            // The invariant culture is set as the default for threads that have not chosen their
            // own. Number formatting and parsing, such as the map property floats, then use '.' as
            // the decimal separator whatever the player's system locale is.
            CultureInfo newCulture = CultureInfo.InvariantCulture;

            CultureInfo.DefaultThreadCurrentCulture = newCulture;
            CultureInfo.DefaultThreadCurrentUICulture = newCulture;

            // Vsync together with a fixed time step makes Update run at a steady rate. All timers
            // here count frames, so fade and wait durations depend on that rate.
            graphics.SynchronizeWithVerticalRetrace = true;
            IsFixedTimeStep = true;
            graphics.PreferMultiSampling = false;
            SteamManager.Start(this);
            // Shutdown runs in reverse dependency order: rooms and the darkness target first, then
            // content, then audio, then Steam last.
            this.Exiting += new EventHandler<EventArgs>(GameShutdown);
        }

        public void GameShutdown (object sender, EventArgs e)
        {
            
            // Called from the Exiting event, so it can run in any game state, including during
            // loading.
            RoomManager.instance.Shutdown();
            Darkscreen.instance.Shutdown();
            ContentBank.instance.UnloadContent();
            AudioManager.KillAllSounds();
            AudioManager.StopMusic(true);
            SteamManager.Shutdown();
        }

        /// <summary>
        /// Allows the game to perform any initialization it needs to before starting to run.
        /// This is where it can query for any required services and load any non-graphic
        /// related content.  Calling base.Initialize will enumerate through any components
        /// and initialize them as well.
        /// </summary>
        protected override void Initialize()
        {
            //contentbank needs to exist before any texture is loaded
            new ContentBank(this);
            SteamManager.Initialize(this);
            SaveGame.instance.Initialize();
            PlayerInput.Initialize();
            new RoomManager(this);
            frameCount = 0;
            // waitTimer is 0 at this point, so this starts the game with no fade overlay.
            alpha = waitTimer;
            loadProgress = 0;
            doneLoading = false;
            loadDesc = "Initializing";
            loadIndex = 0;

            this.measureUpdate = this.measureDraw = false;
            StopWatchUpdate = new Stopwatch();
            StopWatchDraw = new Stopwatch();
            base.Initialize();
        }

        /// <summary>
        /// LoadContent will be called once per game and is the place to load
        /// all of your content.
        /// </summary>
        protected override void LoadContent()
        {
            // Create a new SpriteBatch, which can be used to draw textures.
            spriteBatch = new SpriteBatch(GraphicsDevice);
            // AudioManager and ContentBank are loaded first because almost every step below looks
            // up textures, fonts or sounds through them.
            AudioManager.Initialize(this);
            ContentBank.instance.Load();
            AreaMapHandler.Initialize(Path.Combine(Content.RootDirectory, "Maps", "Maps"));
            Inventory.Initialize();

            // The player is created before any room, using the default new-game start position.
            // LoadRooms later moves it to the spawn found in the maps, and ConnectDoors reads its
            // collider size.
            var playa = new Player(GameManager.NewGameStartPosition, 16, 31);
            GameManager.instance.game = this;
            GameManager.SetPlayer(playa);
            Resolution.Init(ref graphics);
            // Every screen-space offset in this file assumes a 448x252 virtual screen, for example
            // the centre at (224,126) and the 16-pixel bleed around the fade and dark layers.
            Resolution.SetVirtualResolution(448, 252);
            Menu.instance.Initialize(this);
            //kaikki mykistetään jottei musa käyntistyisi
            AudioManager.Mute();
            GameManager.SetGameUI(new GameUI());
            GameManager.GetGameUI().Initialize();
            GameManager.instance.InitializePickups();
            SpeedRun.Reset();

            new Darkscreen(GraphicsDevice);
            // Called here, during LoadContent, so the poked types are set up before any room
            // construction in LoadRooms uses them.
            PokeThings();
            SplashScreen.Initialize();
            DialogueBox.Initialize();
            FadeBlock.Init();

            Camera.UpdateScreenMatrix();
            DreamDojo.Init();
            InitDummy();
            ToggleFPSLimit();
        }

        void InitDummy()
        {
            Creature.TestingDummy = new Creature(Vector2.Zero, 1, 1);
            Creature.TestingDummy.ignoreDiagonalMove = true;
            Creature.TestingDummy.invisFrames = 3;
            Creature.TestingDummy.gameobjType = GOType.other;
            Creature.TestingDummy.type = CreatureType.npc;
            Creature.TestingDummy.unmoveable = true;
            Creature.TestingDummy.dropDown = true;
            Creature.TestingDummy.dropDownTimer = (int)3;
        }

        /// <summary>
        /// UnloadContent will be called once per game and is the place to unload
        /// all content.
        /// </summary>
        protected override void UnloadContent()
        {
        }

        /// <summary>
        /// Allows the game to run logic such as updating the world,
        /// checking for collisions, gathering input, and playing audio.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Update(GameTime gameTime)
        {
            // Input is read first, so every state update in this frame sees the same keyboard, pad
            // and mouse snapshot.
            UpdateCurrentInput();
            if (Debug.benchmark)
            {
                this.measureUpdate = this.measureDraw = true;
            }
            // The update time includes everything below, including base.Update, and is stored in
            // updatems for the benchmark overlay.
            if (this.measureUpdate)
            {
                this.StopWatchUpdate.Reset();
                this.StopWatchUpdate.Start();
            }
            AudioManager.Update();
            // Start-of-frame events run before any state logic, and end-of-frame events run after
            // the fade step. Events queued during the state update therefore run later in the same
            // frame.
            EventManager.RunStartOfFrameEvents();
            switch (GameState)
            {
                case GameStatus.splash:
                    UpdateSplash();
                    break;

                case GameStatus.menu:
                    UpdateMenu(gameTime);
                    break;

                // The speedrun timer keeps running in the game and inventory states but not while
                // paused. The inventory also updates in the game state, which lets it take the
                // input that opens it.
                case GameStatus.game:                    
                    SpeedRun.Update();
                    UpdateGame(gameTime);
                    UpdateInventory();
                    break;

                case GameStatus.pause:
                    UpdatePause(gameTime);
                    break;

                // Only one room file is loaded per Update. The loading screen can therefore redraw
                // between rooms and show progress instead of freezing.
                case GameStatus.loading:
                    UpdateLoadingScreen();
                    LoadRooms();
                    break;
                
                case GameStatus.inventory:
                    SpeedRun.Update();
                    UpdateInventory();
                    break;
            }
            // Counts down once per frame. The events run on the frame the counter reaches exactly
            // 0, and then the counter returns to -1.
            if(delayedEventsTimer >= 0)
            {
                this.delayedEventsTimer--;
                if(this.delayedEventsTimer == 0)
                {
                    EventManager.RunDelayedEvents();
                    this.delayedEventsTimer = -1;
                }
            }
            // Old input is copied only after all state logic has run, so "pressed" checks in this
            // frame compare against the previous frame.
            UpdateOldInput();
            FadeBlock.Update();
            // The fade advances every frame in every state. Event callbacks fired from it can
            // change GameState before the next Draw.
            Fade2Black();
            EventManager.RunEndOfFrameEvents();
            SteamManager.Update();
            base.Update(gameTime);
            if (measureUpdate)
            {
                StopWatchUpdate.Stop();
                updatems = StopWatchUpdate.ElapsedMilliseconds;
                measureUpdate = false;
            }
        }

        /// <summary>
        /// The splash hands over to the loading state, and room loading starts on the next Update.
        /// </summary>
        private void UpdateSplash()
        {
            SplashScreen.Update();
            if (SplashScreen.Finished)
            {
                GameState = GameStatus.loading;
            }
        }

        private void UpdateInventory()
        {
            Inventory.Update();
        }

        private void UpdateMenu(GameTime gameTime)
        {
            Menu.instance.Update();
        }


        private void UpdateGame(GameTime gameTime)
        {
            //Check the input controls to see if we should pause or not
            if (!GameManager.pause && !fadeToBlack && !fadeIn)
            {
                // Losing window focus also pauses the game. UpdateCurrentInput stops polling while
                // inactive, so gameplay would otherwise keep acting on frozen input.
                if (PlayerInput.start.pressed || PlayerInput.EscPressed() || !IsActive)
                {
                    GameState = GameStatus.pause;
                    Menu.instance.PlayMenuSound();
                }
            }
            //update
            RoomManager.instance.Update();
            // Room 37 is the only room that runs DreamDojo, and its training-dummy spawn points
            // are collected only for that room in SetEnemies.
            if(RoomManager.instance.currentRoom.roomID == 37)
            {
                DreamDojo.Update();
            }
            //dialogue
            Dialogue.instance.Update();
            DialogueBox.Update();

            UpdateFrameCounter(gameTime);
        }

        private void UpdatePause(GameTime gametime)
        {
            Menu.instance.Update();
        }

        private void UpdateCurrentInput()
        {
            // While the window is inactive, the current input keeps its last value. Together with
            // UpdateOldInput this makes any held key stop reading as newly pressed.
            if (!IsActive)
                return;
            PlayerInput.currentKey = Keyboard.GetState();
            PlayerInput.currentPad = GamePad.GetState(PlayerIndex.One);
            PlayerInput.currentMouse = Mouse.GetState();
            PlayerInput.Update();
        }

        private void UpdateOldInput()
        {
            if (Debug.debuggingEnabled)
            {
                // Debug shortcut: hold P and press 0. The 0 key is edge-triggered against the
                // previous frame, so holding both keys toggles only once.
                if (PlayerInput.currentKey.IsKeyDown(Keys.P) && PlayerInput.currentKey.IsKeyDown(Keys.D0) && PlayerInput.oldKey.IsKeyUp(Keys.D0))
                {
                    ToggleFPSLimit();
                }
            }
            PlayerInput.oldKey = PlayerInput.currentKey;
            PlayerInput.oldPad = PlayerInput.currentPad;
            PlayerInput.oldMouse = PlayerInput.currentMouse;
        }

        private void ToggleFPSLimit()
        {
        }

        /// <summary>
        /// Once more than one second has gathered, the count of drawn frames becomes the shown
        /// frame rate. Only one second is subtracted, so any extra time carries into the next
        /// window.
        /// </summary>
        private void UpdateFrameCounter(GameTime gameTime)
        {
            elapsedTime += gameTime.ElapsedGameTime;

            if (elapsedTime > TimeSpan.FromSeconds(1))
            {
                elapsedTime -= TimeSpan.FromSeconds(1);
                frameRate = frameCounter;
                frameCounter = 0;
            }
            frameCount++;
        }

        /// <summary>
        /// The fade is a state machine with three phases. First it waits waitFadeStartTime frames,
        /// then it darkens at fadeToBlackSpeed per frame. At alpha 1 it holds for waitFadeAfterTime
        /// frames, then it either stops or switches to brightening. Example: start 0, after 20,
        /// speed 0.01 takes about 1 + 100 + 20 frames to reach the end of the dark hold.
        /// </summary>
        private void Fade2Black()
        {
            if (fadeToBlack)
            {
                //increment the timer, to see if its time to fade yet
                if (waitTimer <= waitFadeStartTime)
                    waitTimer++;
                //if it IS time to fade...
                //go until fading is done
                //jos waitFadeStart on negaitivinen ei jämähdetä
                if (waitTimer > waitFadeStartTime)
                {
                    // Reaching full darkness sets GameManager.pause, which stops the pause menu
                    // from opening and lets other code know the screen is covered.
                    if (alpha <= 1)
                        alpha += fadeToBlackSpeed;
                    //if alpha is done fading...
                    if (alpha >= 1)
                    {
                        // waitTimer is reused here as the dark-hold counter. It does not restart
                        // from 0, so the hold ends once the total count passes waitFadeAfterTime.
                        waitTimer++;
                        alpha = 1;
                        //yes we ARE on the pause state
                        GameManager.pause = true;
                        //if we're waiting enough time...
                        if (waitTimer > waitFadeAfterTime)
                        {
                            //ja tein observerin
                            EventManager.RunEventsAfterFadingOut();

                            // RunEventsAfterFadingOut fires on the first frame the hold ends. The
                            // flags are then switched straight away, so it does not fire again.
                            if (!doFadeIn)
                                //stop it
                                StopFading();
                            else
                            {
                                //ei nyt voi lopuettaa koska ensin fadein
                                fadeToBlack = false;
                                fadeIn = true;
                            }
                        }
                    }
                }
            }
            else if (fadeIn)
            {
                // Brightening lowers alpha by the same per-frame speed and clamps it at 0. The
                // fade-in events then run once, before the flags are cleared.
                if (alpha >= 0)
                {
                    alpha -= fadeToBlackSpeed;
                    if (alpha <= 0)
                    {
                        alpha = 0;
                        EventManager.RunEventsAfterFadingIn();
                        //stop it
                        StopFading();
                    }
                }
            }

        }

        private void UpdateLoadingScreen()
        {
            // Holding G, O and D together during loading turns on god mode and debugging. It can
            // trigger only once, because Debug.god stays set.
            if (PlayerInput.currentKey.IsKeyDown(Keys.G) && PlayerInput.currentKey.IsKeyDown(Keys.O)
                && PlayerInput.currentKey.IsKeyDown(Keys.D) && !Debug.god)
            {
                Debug.god = true;
                Debug.debuggingEnabled = true;
                AudioManager.PlaySound("DebugEnabled");
            }
            // After all rooms are read, one room per frame has its Tiled layers built on the
            // GraphicsDevice. loadIndex walks RoomManager.rooms in order.
            if (doneLoading)
            {
                RoomManager.instance.rooms[loadIndex].InitializeTiledLayers(spriteBatch, GraphicsDevice);

                loadIndex++;
                //if we have checked all the rooms...
                if (loadIndex >= RoomManager.instance.rooms.Count)
                {
                    //do some manual gc
                    GC.Collect();
                    //start the game
                    alpha = 255;
                    this.StartFadeToBlack(waitBeforeFading: 0, waitAfterFading: 20, fadeSpeed: 0.01f, hasFadeIn: true);
                    AudioManager.UnMute();
                    AudioManager.PlayMusic("OST_Theme", true, 0.66f, 0.005f);
                    GameState = GameStatus.menu;
                }
            }
        }

        /// <summary>
        /// The loading screen is drawn in world coordinates around the camera and padded by 16
        /// pixels on each side.
        /// </summary>
        private void DrawLoadingScreen()
        {
            int clampLeft = (int)Camera.getScreenUpperLeftCorner().X - 16;
            int clampBottom = (int)Camera.getScreenUpperLeftCorner().Y - 16;
            int clampRight = (int)Camera.getScreenLowerRightCorner().X + 16;
            int clampTop = (int)Camera.getScreenLowerRightCorner().Y + 16;

            Rectangle borders = new Rectangle(clampLeft, clampBottom, clampRight, clampTop);

            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied, SamplerState.PointWrap, null, null, null, Camera.ScreenMatrix);
            string loadText = String.Format("{0:000}", loadProgress) + "%";
            spriteBatch.Draw(ContentBank.instance.pixel, borders, Color.Black);
            spriteBatch.Draw(ContentBank.instance.GetTexture("loadingscreen_without_eyes"), Camera.getScreenUpperLeftCorner(), Color.White);
            //test eyes
            int animPos = -1;
            // The loading-screen eyes use frames that are 71 pixels wide. loadProgress picks one
            // of 8 frames, for example 40% gives frame 3, which is the source rectangle x
            // 213..284.
            if (loadProgress < 13)
                animPos = 0;
            else if (loadProgress < 26)
                animPos = 1;
            else if (loadProgress < 39)
                animPos = 2;
            else if (loadProgress < 52)
                animPos = 3;
            else if (loadProgress < 65)
                animPos = 4;
            else if (loadProgress < 78)
                animPos = 5;
            else if (loadProgress < 81)
                animPos = 6;
            else if (loadProgress <= 100)
                animPos = 7;
            if (animPos >= 0)
                spriteBatch.Draw(ContentBank.instance.GetTexture("loadingscreen_cat_eyes"), Camera.getScreenUpperLeftCorner() + new Vector2(189, 77),
                    new Rectangle(71 * animPos, 0, 71, 17), Color.White);
            //test eyes
            Vector2 loadingTextPivot = Camera.CameraPosition;

            // The 54-point font is drawn at a quarter of its size, so the measurements are scaled
            // by 0.25 to match. The percentage is centred on the camera and placed 32 pixels
            // lower.
            origtextsize = ContentBank.instance.mainFont54.MeasureString(loadText) * 0.25f;
            Vector2 textsize = origtextsize;

            loadingTextPivot -= textsize * 0.5f;
            loadingTextPivot.Y += 32;

            FunctionDump.DrawTextWithOutline(spriteBatch, ContentBank.instance.mainFont54, loadText, loadingTextPivot, Menu.instance.drawColor, Color.Black, 1, 0.25f);

            loadText = loadDesc;

            // The description text starts at the percentage's centre, shifted by half its size and
            // 30 pixels down.
            FunctionDump.DrawTextWithOutline(spriteBatch, ContentBank.instance.mainFont54, loadText, loadingTextPivot + (origtextsize * 0.5f) + new Vector2(0, 30),
                Menu.instance.drawColor, Color.Black, 1, 0.25f, FontOffset.CenterLeft);

            Scanline.Draw(spriteBatch);

            spriteBatch.End();
        }
        
        /// <summary>
        /// This is called when the game should draw itself.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Draw(GameTime gameTime)
        {
            // The screen matrix is rebuilt every frame before any Begin call. Every batch below
            // uses it, and it follows the camera position.
            Camera.UpdateScreenMatrix();
            if (this.measureDraw)
            {
                StopWatchDraw.Reset();
                StopWatchDraw.Start();
            }
            //Draw

            Darkscreen.instance.CreateDarkEffect(this.spriteBatch);
            Resolution.BeginDraw();

            GraphicsDevice.Clear(Color.Black);

            //Draw the proper stuff
            switch (GameState)
            {
                case GameStatus.splash:
                {
                    spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied, SamplerState.PointClamp, null, null, null, Camera.ScreenMatrix);
                    SplashScreen.Draw(spriteBatch);
                    Scanline.Draw(spriteBatch);
                    spriteBatch.End();
                    break;
                }
                case GameStatus.loading:
                {
                    DrawLoadingScreen();
                    break;
                }
                // The default case covers menu, game, pause and inventory. DrawGame draws the
                // world only for game, pause and inventory, so the menu shows just the UI layer.
                default:
                {
                    DrawGame();
                    DrawGameUI();
                    break;
                }
            }
            base.Draw(gameTime);
            if (measureDraw)
            {
                StopWatchDraw.Stop();
                drawms = StopWatchDraw.ElapsedMilliseconds;
                measureDraw = false;
            }
        }

        /// <summary>
        /// The layer order is fixed: background layers, back rain, tiles, then objects sorted by
        /// depth, magma water, front rain and foreground, effects and particles, additive
        /// particles, and the dark overlay last.
        /// </summary>
        private void DrawGame()
        {
            //Draw the game
            if(GameState == GameStatus.game || GameState == GameStatus.pause || GameState == GameStatus.inventory)
            {
                spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied, SamplerState.PointWrap, null, null, null, Camera.ScreenMatrix);
                RoomManager.instance.currentRoom.DrawLayersBackground(spriteBatch, this);
                RoomManager.instance.currentRoom.DrawTiledBackground(spriteBatch, this);
                RoomManager.instance.currentRoom.DrawRain(spriteBatch, true);
                RoomManager.instance.currentRoom.DrawWrapped(spriteBatch);
                spriteBatch.End();
                spriteBatch.Begin(SpriteSortMode.BackToFront, BlendState.NonPremultiplied, SamplerState.PointClamp, null, null, null, Camera.ScreenMatrix);
                RoomManager.instance.Draw(spriteBatch);
                spriteBatch.End();
                if (RoomManager.instance.currentRoom != null)
                {
                    // Magma is drawn in its own depth-sorted batch after the room objects, so it
                    // covers them.
                    spriteBatch.Begin(SpriteSortMode.BackToFront, BlendState.NonPremultiplied, SamplerState.PointWrap, null, null, null, Camera.ScreenMatrix);
                    foreach (var b in RoomManager.instance.currentRoom.extraObjects.OfType<Water>())
                    {
                        b.DrawMagma(spriteBatch);
                    }
                    spriteBatch.End();
                }
                spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied, SamplerState.PointWrap, null, null, null, Camera.ScreenMatrix);
                RoomManager.instance.currentRoom.DrawRain(spriteBatch, false);
                RoomManager.instance.currentRoom.DrawTiledForeground(spriteBatch, this);
                RoomManager.instance.currentRoom.DrawLayersForeground(spriteBatch, this);
                spriteBatch.End();

                spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied, SamplerState.PointWrap, null, null, null, Camera.ScreenMatrix);
                // If any draw-layer-2 effect object was drawn this frame, the additive particle
                // pass and the room's alpha pass are both skipped.
                bool hasDrawnEffects = false;
                if (RoomManager.instance.currentRoom != null)
                {
                    foreach (var b in RoomManager.instance.currentRoom.extraObjects.OfType<EffectObject>())
                    {
                        if (b.GetDrawLayer() == 2)
                        {
                            b.Draw(spriteBatch);
                            hasDrawnEffects = true;
                        }
                    }
                }
                SimpleParticleSystem.Draw(spriteBatch);
                ParticleSystem.Get().DrawNormal(spriteBatch);
                spriteBatch.End();
                spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.Additive, SamplerState.PointWrap, null, null, null, Camera.ScreenMatrix);
                if (!hasDrawnEffects)
                {
                    ParticleSystem.Get().DrawAlpha(spriteBatch);
                    DrawAlpha();
                }
                spriteBatch.End();
                DrawDark();
            }
        }

        private void DrawDark()
        {
            // Only rooms with Darkness greater than 0 get the overlay. It is placed 16 pixels up
            // and left of the screen corner, to match the padded darkness texture.
            if (RoomManager.instance.currentRoom.roomIsDark)
            {
                spriteBatch.Begin(SpriteSortMode.Deferred, null, null, null, null, null, Camera.ScreenMatrix);
                spriteBatch.Draw(Darkscreen.instance.dark, Camera.getScreenUpperLeftCorner() - Vector2.One * 16, Color.White);
                spriteBatch.End();
            }
        }

        private void DrawGameUI()
        {
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied, SamplerState.PointClamp, null, null, null, Camera.ScreenMatrix);
            switch (GameState)
            {
                case GameStatus.game:
                {
                    DrawUI();
                    if (RoomManager.instance.currentRoom.roomID == 37)
                    {
                        DreamDojo.Draw(this.spriteBatch);
                    }
                    FadeBlock.Draw(this.spriteBatch);
                    // The debug text is drawn only in the game state, and this is also where the
                    // frame counter advances.
                    DrawDebugTexts();
                    Inventory.DrawMap(this.spriteBatch);
                    break;
                }
                case GameStatus.menu:
                case GameStatus.pause:
                {
                    FadeBlock.Draw(this.spriteBatch);
                    DrawMenu();
                    break;
                }
                case GameStatus.inventory:
                {
                    FadeBlock.Draw(this.spriteBatch);
                    Inventory.Draw(spriteBatch);
                    break;
                }
            }
            // The fade is drawn after the state UI, so it covers menus and the inventory too. The
            // speedrun timer and the scanlines are drawn over the fade.
            DrawFade();
            if (GameState != GameStatus.menu && GameState != GameStatus.pause)
            {
                SpeedRun.Draw(spriteBatch);
            }
            Scanline.Draw(this.spriteBatch);
            spriteBatch.End();
        }

        void DrawFade()
        {
            // The overlay is also drawn while doFadeIn is set. That keeps it showing through the
            // dark hold and the brightening phase until StopFading.
            if (fadeToBlack || doFadeIn)
            {
                // The overlay covers the virtual screen plus 16 pixels on each side, as a
                // stretched 1x1 pixel, so camera shake cannot show the edges.
                var upperleft = Camera.getScreenUpperLeftCorner() - Vector2.One * 16;
                var dimensions = Resolution.getVirtualScreenSize() + Vector2.One * 32;
                spriteBatch.Draw(
                    ContentBank.instance.pixel,
                    upperleft,
                    null,
                    new Color(fadeColor, alpha),
                    0f,
                    Vector2.Zero,
                    dimensions,
                    SpriteEffects.None,
                    0f
                    );
            }

        }

        private void DrawUI()
        {
            RoomManager.instance.DrawUI(spriteBatch);
            Dialogue.instance.Draw(spriteBatch);
            DialogueBox.Draw(spriteBatch);
            GameManager.GetGameUI().Draw(spriteBatch);
        }

        private void DrawMenu()
        {
            Menu.instance.Draw(spriteBatch);
        }

        private void DrawAlpha()
        {
            RoomManager.instance.DrawAlpha(spriteBatch);
        }

        private void DrawDebugTexts()
        {
            frameCounter++;
            if (Debug.showFPS || Debug.benchmark)
            {
                string fps = string.Format("fps: {0}  ", frameRate);
                //debugging 
                Vector2 fsize = ContentBank.instance.mainFont54.MeasureString(fps) * 0.25f;
                Vector2 pivot = Camera.CameraPosition;
                // The pivot is the top-right corner of the view, one text height down and 4 pixels
                // further right. MoveLeft then right-aligns the FPS text to it.
                pivot += new Vector2(Resolution.getVirtualScreenSize().X * 0.5f, -Resolution.getVirtualScreenSize().Y * 0.5f + fsize.Y);
                pivot.X += 4;
                FunctionDump.DrawTextWithOutline(spriteBatch, ContentBank.instance.mainFont54, fps, pivot, Color.White, Color.Black,
                    1f, 0.25f, FontOffset.MoveLeft);
                if (Debug.benchmark)
                {
                    string updell = string.Format("update: {0} ", updatems);
                    fsize = ContentBank.instance.mainFont54.MeasureString(updell) * .25f;
                    pivot.Y += fsize.Y;
                    // The fixed offsets 88 and 73 move the update and draw lines back inside the
                    // screen, below the FPS text.
                    FunctionDump.DrawTextWithOutline(spriteBatch, ContentBank.instance.mainFont54, updell, pivot - new Vector2(88, 16), Color.White, Color.Black, 1, 0.25f);

                    string drawall = string.Format("draw: {0} ", drawms);
                    fsize = ContentBank.instance.mainFont54.MeasureString(drawall) * .25f;
                    pivot.Y += fsize.Y;
                    FunctionDump.DrawTextWithOutline(spriteBatch, ContentBank.instance.mainFont54, drawall, pivot - new Vector2(73, 16), Color.White, Color.Black, 1, 0.25f);
                }
            }
            if (Debug.showRoomInfo)
            {
                string roomdebug = string.Format("RoomID: {0}", RoomManager.instance.currentRoom.roomID);
                Vector2 fsize = Camera.getScreenUpperLeftCorner() + new Vector2(140, 18);
                FunctionDump.DrawTextWithOutline(spriteBatch, ContentBank.instance.mainFont54, roomdebug, fsize, Color.White, Color.Black, 1, 0.25f);
            }
            if (Debug.showDebugInput)
            {
                string debuginput = PlayerInput.GetDebugInput();
                Vector2 fsize = Camera.getScreenUpperLeftCorner() + new Vector2(16, 36);
                FunctionDump.DrawTextWithOutline(spriteBatch, ContentBank.instance.mainFont54, debuginput, fsize, Color.White, Color.Black,
                    1, 0.25f);
            }
        }

        #region Loading game
        /// <summary>
        /// This runs once per Update while loading. The first call lists the .tmx files, sorted by
        /// name, and each call after that loads the room at roomLoadIndex. The final call also
        /// links the rooms together and sets the new-game room.
        /// </summary>
        void LoadRooms()
        {
            if (doneLoading)
                return;
            if (!gotfilestoload)
            {
                var mapFolder = Path.Combine(Content.RootDirectory, "Maps");
                Console.WriteLine("Accessing mapFolder in " + mapFolder);
                // Sorting the files makes file index + 1 a stable fallback room ID, and it decides
                // which room counts as rooms[0].
                files = Directory.GetFiles(mapFolder, "*.tmx").ToList();
                files.Sort();
                roomLoadIndex = 0;
                playerspawnset = false;
                gotfilestoload = true;
                pathToMapLoader = Path.Combine(Content.RootDirectory, "Maps", "MapLoader.txt");
                // If MapLoader.txt exists, only the files named in it are loaded. Each line must
                // match the bare file name once the Content/Maps path and the slashes are removed.
                if (File.Exists(pathToMapLoader))
                {
                    Debug.loadedOnlyPartOfMaps = true;
                    filenameswithoutbullshit = files.GetRange(0, files.Count);
                    onlyLoadThese = File.ReadAllLines(pathToMapLoader).ToList();
                    var pathtoMaps = Path.Combine("Content", "Maps");
                    //cleanup
                    for (int i = 0; i < filenameswithoutbullshit.Count; i++)
                    {
                        filenameswithoutbullshit[i] = FunctionDump.ReplacePattern(filenameswithoutbullshit[i], pathtoMaps, "");
                        filenameswithoutbullshit[i] = FunctionDump.ReplacePattern(filenameswithoutbullshit[i], "/", "");
                        filenameswithoutbullshit[i] = FunctionDump.ReplacePattern(filenameswithoutbullshit[i], "\\", "");
                    }
                }
            }
            // LoadRoom reads roomLoadIndex itself, and the counter is incremented only afterwards.
            // Loading stops once every listed file has had its turn.
            LoadRoom(roomLoadIndex);
            roomLoadIndex++;
            if (roomLoadIndex < files.Count)
                return;

            Console.WriteLine("Rooms loaded!");
            loadDesc = "Finishing...";

            loadProgress = 100;

            // InitializeRooms needs every room present first, because doors and levers look up
            // other rooms by ID.
            InitializeRooms();
            AreaMapHandler.Initialized = true;
            // The player is set to the new-game position that the maps decided, in the room the
            // maps decided, before the menu appears.
            GameManager.GetPlayer().Position = GameManager.NewGameStartPosition;
            RoomManager.instance.ChangeRoomTo(GameManager.NewGameRoomID, true);
            StatusEffect.InitIcons();

            DummyLoadingToMakeSureThatStaticShitIsLoadedAndStuffIsInitializedSoThatHopefullyThereWontBeTooManyLagSpikes();
            // Setting doneLoading hands control to UpdateLoadingScreen, which then builds each
            // room's layers one per frame.
            doneLoading = true;
        }

        /// <summary>
        /// This builds one Room from one .tmx file and adds it to RoomManager. Files that
        /// MapLoader.txt filters out are skipped without a room. Progress is the file index over
        /// the count plus one, so it stays below 100 until LoadRooms sets it.
        /// </summary>
        void LoadRoom(int index)
        {
            int f = roomLoadIndex;
            // The filter is used only when MapLoader.txt listed at least one name. With an empty
            // file, every map still loads.
            if (onlyLoadThese.Count > 0)
                if (!onlyLoadThese.Contains(filenameswithoutbullshit[f]))
                    return;
            if (loadProgress < 33)
                loadDesc = "Furnishing Rooms...";
            else if (loadProgress < 66)
                loadDesc = "Shaping Monsters...";
            else if (loadProgress < 99)
                loadDesc = "Feeding Cats...";
            else
                loadDesc = "Finishing...";
            Map map = Map.Load(files[f], Content);

            // A map without a RoomID property gets file index + 1. Room IDs are bytes, so a
            // fallback past 255 wraps around.
            byte roomID = FunctionDump.ByteFromTiledProperty(map, "RoomID", (byte)(f + 1));
            Console.WriteLine("^^is  " + roomID);

            List<Rect> layerCollision = new List<Rect>();
            List<Rect> collision = new List<Rect>();
            List<Rect> semiCollision = new List<Rect>();
            List<GameObject> roomObjects = new List<GameObject>();
            List<GameObject> extraObjects = new List<GameObject>();
            List<Door> doors = new List<Door>();
            List<RoomIMGLayer> imgLayers = new List<RoomIMGLayer>();
            List<InteractableObject> interactableObjects = new List<InteractableObject>();
            Song music = null;
            float musicVolume = 0.66f;
            float musicFadeSpeed = 0.05f;

            // The loaders below only append to these lists. Later groups add to the same lists, so
            // the order affects the object order within each list.
            List<CameraArea> cameraLimits = SetCameraLimits(map);

            SetDoors(map, ref doors);
            SetDoorways(map, ref interactableObjects);
            SetEnemies(map, ref roomObjects, roomID);
            SetBreakableFloors(map, ref extraObjects);
            SetInteractables(map, ref interactableObjects, roomID);
            SetTriggers(map, ref interactableObjects, ref extraObjects, roomID);
            SetPowerUpCollectibles(map, ref interactableObjects);
            SetCheckpoints(map, ref interactableObjects, ref extraObjects);
            SetExtraObjects(map, ref extraObjects);
            SetWater(map, ref extraObjects);
            SetProps(map, ref extraObjects);
            SetPickups(map, ref extraObjects);

            // Optimized collision is cached in a .col file next to each map. The cache is used
            // when its modified time of day as a string matches the .tmx one, or always when Steam
            // is running. Otherwise the collision is rebuilt from the map geometry and written
            // back.
            var colFilePath = FunctionDump.ReplacePattern(files[f], "tmx", "col");
            if (File.Exists(colFilePath))
            {
                string modifiedT = File.GetLastWriteTime(colFilePath).ToLongTimeString();
                string originalT = File.GetLastWriteTime(FunctionDump.ReplacePattern(colFilePath, ".col", ".tmx")).ToLongTimeString();
                if (originalT==modifiedT || SteamManager.IsSteamRunning)
                { 
                    Collision.ReadRects(colFilePath, ref collision, ref semiCollision);
                }
                else
                {
                    layerCollision.AddRange(map.GetGeometry());
                    for (int i = 0; i < layerCollision.Count; i++)
                    {
                        Rect r = layerCollision[i];
                        // Tile data 2-13 and 19-30 are one-way platforms and go to semiCollision.
                        // Every other value is solid.
                        if (r.Data >= 2 && r.Data <= 13)
                            semiCollision.Add(r);
                        else if (r.Data >= 19 && r.Data <= 30)
                            semiCollision.Add(r);
                        else
                            collision.Add(r);
                        //Collision rects
                    }
                    Collision.OptimizeRects(ref collision, ref semiCollision, colFilePath);
                    // This message is shown only when an existing cache had to be rebuilt.
                    loadDesc = "Reworking Room " + roomID;
                }
            }
            else
            {
                layerCollision.AddRange(map.GetGeometry());
                for (int i = 0; i < layerCollision.Count; i++)
                {
                    Rect r = layerCollision[i];
                    if (r.Data >= 2 && r.Data <= 13)
                        semiCollision.Add(r);
                    else if (r.Data >= 19 && r.Data <= 30)
                        semiCollision.Add(r);
                    else
                        collision.Add(r);
                    //Collision rects
                }
                Collision.OptimizeRects(ref collision, ref semiCollision, colFilePath);
            }

            var bgLayerTexturePath = FunctionDump.StringFromTiledProperty(map, "Background", "");
            float parallaxSpeed = FunctionDump.FloatFromTiledProperty(map, "BackgroundParallax", 1);
            var bgLayerColor = FunctionDump.ColorFromTiledProperty(map, "BackgroundColor");

            var gradientColor = FunctionDump.ColorFromTiledProperty(map, "Gradient");

            string musicfilename = FunctionDump.StringFromTiledProperty(map, "Music", "");

            musicVolume = FunctionDump.FloatFromTiledProperty(map, "MusicVolume", 0.66f);
            float musicfadespeed = FunctionDump.FloatFromTiledProperty(map, "MusicFadeSpeed", 0.05f);

            // Darkness 0 means the room is lit. Any other value marks roomIsDark, which DrawDark
            // checks.
            byte roomDarkness = FunctionDump.ByteFromTiledProperty(map, "Darkness", 0);

            music = ContentBank.instance.GetMusic(musicfilename);
            if (music == null) {
                music = ContentBank.instance.GetMusic("");
            }

            musicFadeSpeed = musicfadespeed;
            //check if empty
            if (!String.IsNullOrEmpty(bgLayerTexturePath))
            {
                // A background texture with no BackgroundColor property is tinted mid-grey
                // (128,128,128), not drawn untinted.
                if (bgLayerColor == default(Color))
                    bgLayerColor = new Color(128, 128, 128, 255);
                SetRoomIMGLayer(bgLayerTexturePath, ref imgLayers, parallaxSpeed, bgLayerColor);
            }
            // The gradient layer is added only when the Gradient color is not the default value,
            // and it never uses parallax.
            if (gradientColor != default(Color))
                SetRoomIMGLayer("gradient", ref imgLayers, 1f, gradientColor);


            //Final Evil boss at front door.
            if (roomID == 20)
            {
                EnemyBossFinal boss = new EnemyBossFinal(new Vector2(368, 423), 32, 58, hp: 60);
                boss.roomID = roomID;
                roomObjects.Add(boss);
            }
            else if (roomID == 53)
            {
                EnemyRidgeBoss boss = new EnemyRidgeBoss(new Vector2(288, 423), 32, 58, hp: 60);
                boss.roomID = roomID;
                roomObjects.Add(boss);
            }
            else if (roomID == 71)
            {
                EnemyMonasteryBoss boss = new EnemyMonasteryBoss(new Vector2(288, 423), 32, 58, hp: 60);
                boss.roomID = roomID;
                roomObjects.Add(boss);
            }
            else if (roomID == 35)
            {
                Shopkeeper skeep = new Shopkeeper(new Vector2(1121, 1335), ShopType.item);
                interactableObjects.Add(skeep);
                Shopkeeper skeep2 = new Shopkeeper(new Vector2(500, 1543), ShopType.ability);
                interactableObjects.Add(skeep2);
            }
            Room room = new Room(roomID, map, RoomType.hostile);
            room.areaID = FunctionDump.ByteFromTiledProperty(map, "AreaID", 255);
            room.areaRoomID = FunctionDump.ByteFromTiledProperty(map, "AreaRoomID", 255);

            // A checkpoint marks the room as a checkpoint room. Any boss found afterwards
            // overrides that with boss.
            foreach (Checkpoint c in interactableObjects.OfType<Checkpoint>())
                room.roomType = RoomType.checkpoint;
            foreach (EnemyBossCentaur c in roomObjects.OfType<EnemyBossCentaur>())
            {
                room.roomType = RoomType.boss;
                break;
            }
            foreach (EnemyRidgeBoss c in roomObjects.OfType<EnemyRidgeBoss>())
            {
                room.roomType = RoomType.boss;
                break;
            }
            foreach (EnemyMonasteryBoss c in roomObjects.OfType<EnemyMonasteryBoss>())
            {
                room.roomType = RoomType.boss;
                break;
            }
            foreach (EnemyBossFinal c in roomObjects.OfType<EnemyBossFinal>())
            {
                room.roomType = RoomType.boss;
                break;
            }

            room.cameraAreas = cameraLimits;

            // Objects must be in place before collision, layers and music are set.
            // InitializeAmbushes runs last among these, over the objects already placed.
            room.InitializeObjects(roomObjects, extraObjects, interactableObjects);
            room.InitializeCollision(collision, semiCollision, doors);
            room.InitializeLayers(imgLayers);
            //Music
            room.InitializeMusic(music, musicVolume, musicFadeSpeed);

            room.InitializeAmbushes();

            room.roomDarkness = roomDarkness;
            room.roomIsDark = roomDarkness > 0;


            SetRoomRain(map, room);
            SetAIHelpers(map, room);

            // Once any room has set a player spawn, the flag stays true. A later room that also
            // has a playerspawn still takes over the new-game room and position, so the last such
            // file in sorted order wins.
            bool playerspawned = playerspawnset;
            playerspawnset = SetStartRoomID(room.map, room.roomID);
            if (playerspawned && !playerspawnset) playerspawnset = playerspawned;

            RoomManager.instance.AddRoom(room);
            // Example: file index 9 of 19 gives 9 / 20 * 100 = 45%. Adding 0.5 rounds to the
            // nearest percent, and the result is capped at 100.
            float thefloat = ((float)f / (files.Count + 1)) * 100f;
            loadProgress = Math.Min(100, (int)(thefloat + 0.5f));
            GC.Collect();
        }

        /// <summary>
        /// This runs after all rooms are loaded. It counts checkpoint rooms for the save system,
        /// then handles each room in turn: it links doors, makes that room current, settles
        /// creatures onto the ground, marks hidden objects, attaches platforms to levers and resets
        /// the room.
        /// </summary>
        private void InitializeRooms()
        {
            GameManager.SaveRoomCount = RoomManager.instance.rooms.Count(r => r.roomType == RoomType.checkpoint);

            foreach (Room room in RoomManager.instance.rooms)
            {
                ConnectDoors(room);
                // Each room becomes current before its creatures are checked against the ground,
                // so those checks run against that room.
                RoomManager.instance.ChangeRoomTo(room.roomID, true);
                foreach (Creature c in room.roomObjects.OfType<Creature>())
                {
                    {
                        // Lamps and breakable floors keep exactly the position the map gave them.
                        if (c.Name != "Lamp" && c.Name != "BreakableFloor")
                        {
                            Rect ent = c.worldCollider;
                            Vector2 dir = new Vector2(0, 0);

                            // A creature overlapping the ground is pushed up onto it. A floating
                            // non-prop is dropped by up to twice its collider height. Platform
                            // Creepers use their own setup instead.
                            if (Collision.CollisionWithGround(ent, dir))
                            {
                                Collision.ShuntAboveGround(c);
                            }
                            else if (c.type != CreatureType.prop)
                            {
                                if (c.Name != "Platform Creeper")
                                    Collision.GroundCreature(c, c.worldCollider.getHeight * 2);
                                else
                                    c.CreatureSpecificInit();
                            }

                            // The settled position becomes the respawn, clean and previous
                            // position, so the first frame's movement starts from here.
                            c.startingPosition = c.cleanPos = c.oldPosition = c.Position;


                            if (c.Weight <= 0 && c.type != CreatureType.player)
                            {
                                Console.WriteLine("Not set Weight for " + c.Name + "!!!");
                            }

                            // Anything touching one of the map's secret areas starts hidden.
                            // starthidden lets the room reset hide it again.
                            foreach(Rect ar in room.map.SecretObjects)
                            {
                                if(Collision.Between(c.worldCollider, ar))
                                {
                                    c.hidden = c.starthidden = true;
                                    break;
                                }
                            }

                        }
                    }
                }
                foreach (Creature c in room.extraObjects.OfType<Creature>())
                {
                    {
                        if (c.Name != "Lamp" && c.Name != "BreakableFloor")
                        {
                            Rect ent = c.worldCollider;
                            Vector2 dir = new Vector2(0, 0);

                            if (Collision.CollisionWithGround(ent, dir))
                            {
                                Collision.ShuntAboveGround(c);
                            }
                            else if (c.type != CreatureType.prop)
                            {
                                if (c.Name != "Platform Creeper")
                                    Collision.GroundCreature(c, c.worldCollider.getHeight * 2);
                                else
                                    c.CreatureSpecificInit();
                            }

                            c.startingPosition = c.cleanPos = c.oldPosition = c.Position;

                            if (c.Weight <= 0 && c.type != CreatureType.player)
                            {
                                Console.WriteLine("Not set Weight for " + c.Name + "!!!");
                            }

                            foreach (Rect ar in room.map.SecretObjects)
                            {
                                if (Collision.Between(c.worldCollider, ar))
                                {
                                    c.hidden = c.starthidden = true;
                                    break;
                                }
                            }

                        }
                    }
                }
                foreach (MovingPlatform mop in room.extraObjects.OfType<MovingPlatform>())
                {
                    foreach (Rect ar in room.map.SecretObjects)
                    {
                        if (Collision.Between(mop.collider, ar))
                        {
                            mop.hidden = true;
                            break;

                        }
                    }
                    // A platform can have up to two levers, matched by ID in LeverRoom, which may
                    // be a different room. The Contains check stops the same platform being added
                    // twice when both lever IDs point at the same lever.
                    if (mop.LeverConnected)
                    {
                        Room r = RoomManager.instance.getRoomWithID(mop.LeverRoom);
                        if (r != null)
                        {
                            foreach (Lever l in r.extraObjects.OfType<Lever>())
                            {

                                if (l.ID == mop.LeverID)
                                {
                                    if (!l.movingplatforms.Contains(mop))
                                    {
                                        mop.Activated = l.toggledAtStart;
                                        mop.leverType = l.leverType;
                                        l.movingplatforms.Add(mop);
                                        mop.lever1 = l;
                                    }
                                }
                                else if (l.ID == mop.LeverID2)
                                {

                                    if (!l.movingplatforms.Contains(mop))
                                    {
                                        mop.Activated = l.toggledAtStart;
                                        mop.leverType = l.leverType;
                                        l.movingplatforms.Add(mop);
                                        mop.lever2 = l;
                                    }
                                }

                            }
                        }
                    }
                }
                foreach (UniquePickup io in room.extraObjects.OfType<UniquePickup>())
                {
                    foreach (Rect ar in room.map.SecretObjects)
                    {
                        if (Collision.Between(io.worldCollider, ar))
                        {
                            io.hidden = true;
                            break;
                        }
                    }
                    #region debug
                    Console.WriteLine("There is " + (io.givesHP ? "HP " : "STM") +
                        " Pickup in room" + room.roomID);
                    #endregion

                }
                foreach (InteractableObject io in room.interactableObjects)
                {
                    foreach (Rect ar in room.map.SecretObjects)
                    {
                        if (Collision.Between(io.collider, ar))
                        {
                            io.hidden = true;
                            break;
                        }
                    }
                }
                // The room resets and one Update run after setup, so every room starts in its
                // reset state before it is first entered.
                room.ResetRoomObjects();
                room.ResetRoomExtras();
                room.ResetInteractables();
                room.Update();
            }
            // If no map defined a playerspawn, the start falls back to the first door of a room,
            // or to the middle of its first camera area when it has no doors. Room 255 is used in
            // unit-testing mode when only some maps were loaded, and rooms[0] otherwise.
            if (!playerspawnset)
            {
                //UNIT TESTING: SPAWN ON THE ROOM OF UNIT TESTING
                Room unitTestingRoom = RoomManager.instance.getRoomWithID(255);
                if (Debug.loadedOnlyPartOfMaps && unitTestingRoom != null && RoomManager.UnitTestingMode)
                {
                    Debug.debuggingEnabled = true;
                    Debug.Omnipotent();
                    GameManager.NewGameRoomID = unitTestingRoom.roomID;
                    Vector2 pos;
                    if (unitTestingRoom.doors.Count <= 0)
                    {
                        // This assumes the room has at least one camera area. CameraMax * 0.5 is
                        // half of that vector, not the area's centre.
                        pos = unitTestingRoom.cameraAreas[0].CameraMax * 0.5f;
                        GameManager.NewGameStartPosition = pos;
                    }
                    else
                    {
                        pos = unitTestingRoom.doors[0].doorCollider.getCenter;
                        GameManager.NewGameStartPosition = pos;
                    }
                    GameManager.NewGameStartPosition = pos;
                }
                //NORMAL SPAWN
                else
                {
                    GameManager.NewGameRoomID = RoomManager.instance.rooms[0].roomID;
                    Vector2 pos;
                    if (RoomManager.instance.rooms[0].doors.Count <= 0)
                    {
                        pos = RoomManager.instance.rooms[0].cameraAreas[0].CameraMax * 0.5f;
                        GameManager.NewGameStartPosition = pos;
                    }
                    else
                    {
                        pos = RoomManager.instance.rooms[0].doors[0].doorCollider.getCenter;
                        GameManager.NewGameStartPosition = pos;
                    }
                    GameManager.NewGameStartPosition = pos;
                }
            }
        }

        /// <summary>
        /// Yeah, that's right, throw a dummy at the thing.
        /// </summary>
        private void DummyLoadingToMakeSureThatStaticShitIsLoadedAndStuffIsInitializedSoThatHopefullyThereWontBeTooManyLagSpikes()
        {
            // Each type is built once at (-1024,-1024), outside any room, and then dropped. This
            // runs each type's static setup and first content lookups here, not during play.
            new Boomerang(-1024 * Vector2.One, true, 0);
            new Boss1Shockwave(-1024 * Vector2.One, 1, 1, 1, true);
            new Boss1StoneThing(-1024 * Vector2.One, 1, 1, 1, true);
            new BreakableFloor(-1024 * Vector2.One, 1, 1);
            new Checkpoint(-1024 * Vector2.One, 1, 1, new DialogueBoxSentence[] { new DialogueBoxSentence("If you see this, something has gone wrong", ContentBank.instance.mainFont54, Color.White, 0.15f, null, default(Vector2)) });
            new EnemyBossFinal(-1024 * Vector2.One, 1, 1, 1, true);
            new EnemyMonasteryBoss(-1024 * Vector2.One, 1, 1, 1, true);
            EnemyRidgeBoss dummyBoss = new EnemyRidgeBoss(-1024 * Vector2.One, 1, 1, 1, true);
            new EnemyRidgeBoss_Part(-1024 * Vector2.One, 1, 1, 1, dummyBoss, true);
            new EnemyAxeThrower(-1024 * Vector2.One, 1, 1, 1, true);
            new EnemyBat(-1024 * Vector2.One, 1, 1, 1, true);
            new EnemyBearBig(-1024 * Vector2.One, 1, 1, 1, true);
            new EnemyBonehead(-1024 * Vector2.One, 1, 1, 1, true);
            new EnemyBossCentaur(-1024 * Vector2.One, 1, 1, 1, true);
            new EnemyBow(-1024 * Vector2.One, 1, 1, 1, true);
            new EnemyCreep(-1024 * Vector2.One, 1, 1, 1, true);
            new EnemyElk(-1024 * Vector2.One, 1, 1, 1, true);
            new EnemyEvilEye(-1024 * Vector2.One, 1, 1, 1, true);
            new EnemyFish(-1024 * Vector2.One, 1, 1, 1, true);
            new EnemyHeavy(-1024 * Vector2.One, 1, 1, 1, true);
            new EnemyHeavyHammer(-1024 * Vector2.One, 1, 1, 1, true);
            new EnemyHeavyRed(-1024 * Vector2.One, 1, 1, 1, true);
            new EnemyMageFire(-1024 * Vector2.One, 1, 1, 1, true);
            new EnemyMageIce(-1024 * Vector2.One, 1, 1, 1, true);
            new EnemyMagePoison(-1024 * Vector2.One, 1, 1, 1, true);
            new EnemyShort(-1024 * Vector2.One, 1, 1, 1, true);
            new EnemySpear(-1024 * Vector2.One, 1, 1, 1, true);
            new EnemySpider(-1024 * Vector2.One, 1, 1, 1, true);
            new EnemyTall(-1024 * Vector2.One, 1, 1, 1, true);
            new EnemyWorm(-1024 * Vector2.One, 1, 1, 1, true);
            new InteractableAltar(-1024 * Vector2.One, 1, 1, PowerupType.None, new DialogueBoxSentence[] { new DialogueBoxSentence("If you see this, something has gone wrong", ContentBank.instance.mainFont54, Color.White, 0.15f, null, default(Vector2)) });
            new InteractableBossChest(-1024 * Vector2.One, 1, 1, new DialogueBoxSentence[] { new DialogueBoxSentence("If you see this, something has gone wrong", ContentBank.instance.mainFont54, Color.White, 0.15f, null, default(Vector2)) }, 255);
            new InteractableChest(-1024 * Vector2.One, 1, 1, new DialogueBoxSentence[] { new DialogueBoxSentence("If you see this, something has gone wrong", ContentBank.instance.mainFont54, Color.White, 0.15f, null, default(Vector2)) }, ItemEnum.None, 1, 255);
            new InteractableDoor(255, "", "", -1024 * Vector2.One, 1, 1, 1, null);
            new InteractableSign(-1024 * Vector2.One, 1, 1, "", Color.White);
            KittyCat dummycat = new KittyCat(-1024 * Vector2.One, 1, 1, 1, true);
            new Lamp(ContentBank.instance.pixel, ContentBank.instance.pixel, Color.White, -1024 * Vector2.One, new Rectangle(0, 0, 1, 1), Vector2.One,0.02f,1,1,1,0,true, lampType.lamp);
            new LampProp(-1024 * Vector2.One, 1, 1, ContentBank.instance.pixel, Vector2.Zero, Color.White, 0.8f, 1, 0.005f);
            new Lantern(-1024 * Vector2.One, dummycat);
            new Lever(LeverType.Activate, -1024 * Vector2.One, 1, 1, 0, false, 0, 255);
            new Mine(-1024 * Vector2.One, MineType.Fire, 1, 1, ContentBank.instance.pixel, 32, 32, 3, 1);
            new MovingPlatform(-1024 * Vector2.One, 1, 1, 1, new List<Direction>(new Direction[] { new Direction() }),false,true,false, false, false);
            new Prop(-1024 * Vector2.One, 1, 1, PropType.barrel, "", "", 3, true, true, true, false, true, -1);
            new Rain(new Rect(0, 0, 32, 32), 30, 30, 0, Color.Transparent, Color.Transparent, 1, false);
            new Shopkeeper(-1024 * Vector2.One, ShopType.item);
            new Spear(-1024 * Vector2.One, Vector2.Zero, true);
            new Water(-1024 * Vector2.One, 1, 1, Color.White, true, false, false, LiquidType.water);
            new Pickup();

            new IceProjectile(Vector2.Zero, 1, 1, 999, true);
            new BigIceshard(Vector2.Zero, 1, 1, 999, true);
            new FireExplosion(Vector2.Zero, 1, 1, 999, true);
            new FireBoom(Vector2.Zero, 1, 1, 999, true);
            new _Vertical_Blast(null, 1, Vector2.Zero, 1, 1, 999, true, 0, 0, false);
            new _fb_Auraburst(Vector2.Zero, 1, 1, 999, true, 20);
            new _Resonant_Orb(Vector2.Zero, 1, 1, 999, true);
            new _Explosion_Orb(Vector2.Zero, 1, 1, 999, true);
            new PoisonCloud(-1024 * Vector2.One, 1, 1, 1, true, false);
            new Poison_Orb(-1024 * Vector2.One, 1, 1, 1, true);
            new PoisonExplosion(-1024 * Vector2.One, 1, 1, 1, true);
            new EnemyAxe(-1024 * Vector2.One, new Vector2(-1025*1), 0);
            new EnemyArrow(-1024 * Vector2.One, 1, 1, 1, true);

            //cache things
            GC.Collect();
        }

        /// <summary>
        /// Unique pickups are named hp1..hp29 and stm1..stm29 and are looked up by number. The
        /// initialized flag means each pickup is added to only one room, the first one that names
        /// it.
        /// </summary>
        private void SetPickups(Map map, ref List<GameObject> extras)
        {
            ObjectGroup group;
            if (map.ObjectGroups.TryGetValue("pickups", out group))
            {
                group = map.ObjectGroups["pickups"];
                foreach (Object o in group.Objects.Values)
                {
                    for (int p = 1; p < 30; p++)
                    {
                        //Health
                        string pickID = GetNameIDForTiledObject("hp", p);
                        if (o.Name == pickID)
                        {
                            UniquePickup up = GameManager.GetHealthPickupByID((byte)p);
                            if (up != null && !up.initialized)
                            {
                                // Tiled gives the object's bottom-left corner, so subtracting the
                                // height turns it into the top-left position the game uses. The
                                // same adjustment appears throughout this loader.
                                up.Position = new Vector2(o.X, o.Y - o.Height);
                                extras.Add(up);
                                up.initialized = true;
                            }
                        }

                        pickID = GetNameIDForTiledObject("stm", p);
                        if (o.Name == pickID)
                        {
                            UniquePickup up = GameManager.GetStaminaPickupByID((byte)p);
                            if (up != null && !up.initialized)
                            {
                                up.Position = new Vector2(o.X, o.Y - o.Height);
                                extras.Add(up);
                                up.initialized = true;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns true and overwrites the new-game room and position only when the "player" group
        /// contains an object named playerspawn.
        /// </summary>
        private bool SetStartRoomID(Map map, byte roomID)
        {
            ObjectGroup group;
            if (map.ObjectGroups.TryGetValue("player", out group))
            {
                group = map.ObjectGroups["player"];
                if (group.Objects.ContainsKey("playerspawn"))
                {
                    var playerspawn = group.Objects["playerspawn"];
                    Vector2 startposition = new Vector2(playerspawn.X, playerspawn.Y - playerspawn.Height);
                    GameManager.NewGameRoomID = roomID;
                    GameManager.NewGameStartPosition = startposition;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// An index of -1 means no number, so ("Right", -1) gives "Right" and ("Right", 3) gives
        /// "Right3".
        /// </summary>
        private string GetNameIDForTiledObject(string s, int i)
        {
            if (i != -1)
            {
                s += i;
            }
            return s;
        }

        /// <summary>
        /// A side door leads to a point beside the matching door in the other room, with the
        /// player's feet on that door's bottom edge. A vertical door leads to the partner door's
        /// left edge, raised by the player's full height for up doors or half of it for down doors.
        /// </summary>
        private void ConnectDoors(Room room)
        {
            //Room doorways are also doors.
            var PlayerW = GameManager.GetPlayer().worldCollider.getWidth;
            var PlayerH = GameManager.GetPlayer().worldCollider.getHeight;
            foreach (Door d in room.doors)
            {
                byte connectedRoomID = d.doorLeadsToRoomWithID;
                Room connectedRoom = RoomManager.instance.getRoomWithID(connectedRoomID);
                if (connectedRoom != null)
                {
                    foreach (Door dnew in connectedRoom.doors)
                    {
                        // Doors pair up by name. A LeftN door links to RightM and an UpN door to
                        // DownM, as built in SetDoor from ID and ConnectToDoor.
                        if (dnew.doorName == d.doorConnectName)
                        {
                            if (d.doorType == DoorType.left || d.doorType == DoorType.right)
                            {
                                Vector2 doorPosition = new Vector2(dnew.doorCollider.getCenter.X,
                                    dnew.doorCollider.getBottom);
                                //Y should BE the bottom edge, adjust so Player's feet are touching the bottom edge
                                doorPosition.Y -= GameManager.GetPlayer().worldCollider.getHeight;
                                //Adjust X, don't enter colliding the door and warping back and forth, please :)
                                if (dnew.doorType == DoorType.left)
                                    doorPosition.X += 1;
                                else
                                    doorPosition.X -= PlayerW + 1;
                                d.Init(doorPosition);
                            }
                            else if (d.doorType == DoorType.up || d.doorType == DoorType.down)
                            {
                                //coordinates are on top Left corner
                                Vector2 doorPosition = new Vector2(dnew.doorCollider.getLeft,
                                    dnew.doorCollider.getCenter.Y);
                                //adjust
                                if (d.doorType == DoorType.up)
                                    doorPosition.Y -= PlayerH;
                                else
                                    doorPosition.Y -= PlayerH / 2;
                                d.Init(doorPosition);
                            }
                        }
                    }
                }
            }
            //InteractableDoors:
            ConnectInteractableDoors(room);
        }

        /// <summary>
        /// The doorway pair is linked in both directions in a single pass, each side placed centred
        /// on the other's bottom edge. The initialized flags stop a pair being done again when the
        /// partner room is processed.
        /// </summary>
        private void ConnectInteractableDoors(Room room)
        {
            foreach (InteractableDoor i1 in room.interactableObjects.OfType<InteractableDoor>())
            {
                if (!i1.initialized)
                {
                    Room connectRoom = RoomManager.instance.getRoomWithID(i1.doorLeadsToRoomWithID);
                    if (connectRoom != null)
                    {
                        foreach (InteractableDoor i2 in connectRoom.interactableObjects.OfType<InteractableDoor>())
                        {
                            if (i2.doorName == i1.doorConnectName)
                            {
                                Vector2 doorPos1 = i2.collider.getCenter;
                                doorPos1.Y = i2.collider.getBottom;
                                doorPos1.X -= GameManager.GetPlayer().worldCollider.getWidth / 2;
                                doorPos1.Y -= GameManager.GetPlayer().worldCollider.getHeight;
                                i1.Initialize(doorPos1);

                                if (!i2.initialized)
                                {
                                    Vector2 doorPos2 = i1.collider.getCenter;
                                    doorPos2.Y = i1.collider.getBottom;
                                    doorPos2.X -= GameManager.GetPlayer().worldCollider.getWidth / 2;
                                    doorPos2.Y -= GameManager.GetPlayer().worldCollider.getHeight;
                                    i2.Initialize(doorPos2);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Doorways are named "Doorway" with no number, then Doorway0 up to Doorway&lt;object
        /// count&gt;. Higher numbers are never looked up.
        /// </summary>
        private void SetDoorways(Map map, ref List<InteractableObject> interactables)
        {
            ObjectGroup group;
            if (map.ObjectGroups.TryGetValue("doors", out group))
            {
                group = map.ObjectGroups["doors"];
                for (int i = -1; i <= group.Objects.Count; i++)
                {
                    string nameida = GetNameIDForTiledObject("Doorway", i);
                    if (group.Objects.ContainsKey(nameida))
                    {
                        Object door = group.Objects[nameida];

                        int connectedRoom = FunctionDump.IntFromTiledProperty(door, "ConnectToRoom", 666);
                        int connectedDoor = FunctionDump.IntFromTiledProperty(door, "ConnectToDoor", 1);
                        int ID = FunctionDump.IntFromTiledProperty(door, "ID", 1);
                        // A missing ConnectToRoom defaults to 666, so a doorway with no target is
                        // skipped. IDs up to 255 fit the byte cast.
                        if (connectedRoom <= 255) //illegal room
                        {
                            string doorname = "Doorway" + ID;
                            bool noDoor = FunctionDump.BoolFromTiledProperty(door, "NoDoor", false);
                            InteractableDoor d1 = new InteractableDoor((byte)connectedRoom, doorname, "Doorway" + connectedDoor, new Vector2(door.X, door.Y), 61, 85, 20, null, noDoor);
                            interactables.Add(d1);
                        }
                    }
                }
            }
        }

        private void SetDoors(Map map, ref List<Door> doors)
        {
            // Doors
            ObjectGroup group;
            if (map.ObjectGroups.TryGetValue("doors", out group))
            {
                group = map.ObjectGroups["doors"];
                string nameida = "";
                // Each index is tried with all four direction prefixes, so the object count limits
                // the numbers, not each direction separately.
                for (int i = -1; i <= group.Objects.Count; i++)
                {
                    //the basic doors
                    nameida = GetNameIDForTiledObject("Right", i);
                    if (group.Objects.ContainsKey(nameida))
                    {
                        Object door = group.Objects[nameida];
                        SetDoor(door, ref doors, DoorType.right, "Right");
                    }
                    nameida = GetNameIDForTiledObject("Left", i);
                    if (group.Objects.ContainsKey(nameida))
                    {
                        Object door = group.Objects[nameida];
                        SetDoor(door, ref doors, DoorType.left, "Left");
                    }
                    nameida = GetNameIDForTiledObject("Down", i);
                    if (group.Objects.ContainsKey(nameida))
                    {
                        Object door = group.Objects[nameida];
                        SetDoor(door, ref doors, DoorType.down, "Down");
                    }
                    nameida = GetNameIDForTiledObject("Up", i);
                    if (group.Objects.ContainsKey(nameida))
                    {
                        Object door = group.Objects[nameida];
                        SetDoor(door, ref doors, DoorType.up, "Up");
                    }
                }
            }
        }

        /// <summary>
        /// A door's link name is built from its own ID and the partner's ConnectToDoor. For example
        /// Left with ID 2 and ConnectToDoor 5 gives doorName "Left2" and connectedDoorName
        /// "Right5".
        /// </summary>
        private void SetDoor(Object door, ref List<Door> doors, DoorType doorType, string doorName)
        {
            int connectedRoom = FunctionDump.IntFromTiledProperty(door, "ConnectToRoom", 666);
            int connectedDoor = FunctionDump.IntFromTiledProperty(door, "ConnectToDoor", 1);
            int ID = FunctionDump.IntFromTiledProperty(door, "ID", 1);
            if (connectedRoom <= 255) //illegal room
            {
                Rect doorCollider = new Rect(door.X, door.Y, door.Width, door.Height);
                string connectedDoorName = "";
                switch (doorName)
                {
                    case "Left": connectedDoorName = "Right";
                        break;
                    case "Right": connectedDoorName = "Left";
                        break;
                    case "Up": connectedDoorName = "Down";
                        break;
                    case "Down": connectedDoorName = "Up";
                        break;
                }
                doorName += ID;
                connectedDoorName += connectedDoor;
                bool areaChange = FunctionDump.BoolFromTiledProperty(door, "AreaChange");
                doors.Add(new Door(doorCollider, (byte)connectedRoom, doorName, connectedDoorName, doorType, areaChange));
            }
        }

        private void SetWater(Map map, ref List<GameObject> extraObjects)
        {
            ObjectGroup group;

            if (map.ObjectGroups.TryGetValue("water", out group))
            {
                group = map.ObjectGroups["water"];
                foreach (Object o in group.Objects.Values)
                {
                    LiquidType type = LiquidType.water;
                    // The liquid type comes only from the object's name. Any name containing
                    // "lava", in any letter case, makes magma.
                    if (o.Name.ToLower().Contains("lava"))
                    {
                        type = LiquidType.magma;
                    }

                    Color drawColor = FunctionDump.ColorFromTiledProperty(o, new Color(Color.SkyBlue, 0.1f));
                    bool surface = FunctionDump.BoolFromTiledProperty(o, "Surface");
                    bool noTexture = FunctionDump.BoolFromTiledProperty(o, "NoTexture");
                    bool waterfall = FunctionDump.BoolFromTiledProperty(o, "Waterfall");
                    //TIlEd wont show the property with False or 0
                    //so assume false is no property exists 

                    Water water = new Water(new Vector2(o.X, o.Y), o.Width, o.Height, drawColor, surface, noTexture, waterfall, type);
                    extraObjects.Add(water);
                }
            }
        }

        private void SetProps(Map map, ref List<GameObject> extraObjects, byte roomID = 1)
        {
            ObjectGroup group;

            if (map.ObjectGroups.TryGetValue("props", out group))
            {
                group = map.ObjectGroups["props"];
                // The loop stops one short of the object count, so unlike most groups the number
                // equal to the count is not looked up.
                for (int i = -1; i < group.Objects.Count; i++)
                {
                    string nameida = GetNameIDForTiledObject("barrel", i);
                    if (group.Objects.ContainsKey(nameida))
                    {
                        Prop socks = GetProp(group.Objects[nameida], 20, 32, PropType.barrel, "prop_barrel.xml","prop_barrelbreak.xml");
                        socks.roomID = roomID;
                        extraObjects.Add(socks);
                    }
                    nameida = GetNameIDForTiledObject("box", i);
                    if (group.Objects.ContainsKey(nameida))
                    {
                        Prop socks = GetProp(group.Objects[nameida], 32, 32, PropType.box, "prop_box.xml");
                        socks.roomID = roomID;
                        extraObjects.Add(socks);
                    }
                    nameida = GetNameIDForTiledObject("secretwall", i);
                    if (group.Objects.ContainsKey(nameida))
                    {
                        Object socks = group.Objects[nameida];
                        // Secret walls use the object's own size and keep the Tiled Y position as
                        // it is, without the height adjustment.
                        Prop secret = GetProp(socks, socks.Width, socks.Height, PropType.secret, "", "", false);
                        secret.roomID = roomID;
                        extraObjects.Add(secret);
                    }

                }
            }
        }

        private Prop GetProp(Object propObject, int w, int h, PropType ptype, string animationName, string destroyName = "", bool posAdjust = true)
        {
            bool collision = FunctionDump.BoolFromTiledProperty(propObject, "Collision");
            bool damageable = FunctionDump.BoolFromTiledProperty(propObject, "Damageable");
            bool dropable = FunctionDump.BoolFromTiledProperty(propObject, "Dropable");
            bool walkthrough = FunctionDump.BoolFromTiledProperty(propObject, "Walkthrough");
            bool gravity = FunctionDump.BoolFromTiledProperty(propObject, "Gravity",true);
            float healthPoints = FunctionDump.FloatFromTiledProperty(propObject, "HP", 1);
            if(ptype == PropType.barrel)
            {
                // Barrels always get 0.5 HP, whatever the map's HP property says.
                healthPoints = 0.5f;
            }

            int adjust = posAdjust ? propObject.Height : 0;
            return new Prop(new Vector2(propObject.X, propObject.Y - adjust),
                            w, h, ptype, animationName, destroyName, healthPoints, 
                            collision, walkthrough, damageable, dropable, gravity);
        }

        private void SetRoomIMGLayer(string textureName, ref List<RoomIMGLayer> tempimgLayers, float parallaxSpeed, Color layerColor)
        {
            //DONT FORGET THAT Z COORDINATE IS TAKEN INTO ACCOUNT ELSEWHERE
            RoomIMGLayer bglayer = new RoomIMGLayer(ContentBank.instance.GetTexture(textureName),
                0, parallaxSpeed, layerColor, Vector2.Zero, Vector2.Zero);
            tempimgLayers.Add(bglayer);
        }

        private void SetRoomRain(Map map, Room room)
        {
            ObjectGroup group;
            List<Rain> rains = new List<Rain>();
            // The rain objects are rain, rain0 up to rain<count> in the "extras" group. The room
            // always gets a list, which can be empty.
            if (map.ObjectGroups.TryGetValue("extras", out group))
            {
                for (int i = -1; i <= group.Objects.Count; i++)
                {
                    string nameida = GetNameIDForTiledObject("rain", i);
                    if (group.Objects.ContainsKey(nameida))
                    {
                        Object socks = group.Objects[nameida];
                        Rect col = new Rect(socks.X, socks.Y, socks.Width, socks.Height);
                        int offT = FunctionDump.IntFromTiledProperty(socks, "OffTime", -1);
                        int onT = FunctionDump.IntFromTiledProperty(socks, "OnTime", -1);
                        Color CF = FunctionDump.ColorFromTiledProperty(socks, "ColorF");
                        Color CB = FunctionDump.ColorFromTiledProperty(socks, "ColorB");
                        float dps = FunctionDump.FloatFromTiledProperty(socks, "DPS", 0);
                        rains.Add(new Rain(col, onT, offT, dps, CF, CB, 1, false));
                    }
                }
            }
            room.roomRain = rains;
        }

        private void SetAIHelpers(Map map, Room room)
        {
            List<Rect> aihelpers = new List<Rect>();
            ObjectGroup group;
            if (map.ObjectGroups.TryGetValue("extras", out group))
            {
                for (int i = -1; i <= group.Objects.Count; i++)
                {
                    string nameida = GetNameIDForTiledObject("AIHelper", i);
                    if (group.Objects.ContainsKey(nameida))
                    {
                        Object socks = group.Objects[nameida];
                        Rect aihelper = new Rect(FunctionDump.IntFromTiledProperty(socks, "ID", -1), socks.X, socks.Y, socks.Width, socks.Height);
                        aihelpers.Add(aihelper);
                    }
                }
            }
            room.AIHelpers = aihelpers;
        }

        private void SetExtraObjects(Map map, ref List<GameObject> extraObjects)
        {
            // Lamps
            ObjectGroup group;
            if (map.ObjectGroups.TryGetValue("lamps", out group))
            {
                group = map.ObjectGroups["lamps"];
                for (int i = -1; i <= group.Objects.Count; i++)
                {
                    // lamp1/lamp2 and lamp01/lamp02 are separate names that build the same lamp
                    // types. lamp03 and up leave out the final constructor argument that the first
                    // two pass.
                    string nameida = "lamp1";
                    if (i != -1)
                    {
                        nameida += i;
                    }
                    if (group.Objects.ContainsKey(nameida))
                    {
                        Object lampObject = group.Objects[nameida];
                        LampProp mainLamp = new LampProp(new Vector2(lampObject.X, lampObject.Y - lampObject.Height), lampObject.Width, lampObject.Height, ContentBank.instance.GetTexture("lamp01"),
                            new Vector2(7, 26), FunctionDump.ColorFromTiledProperty(lampObject, new Color(200, 100, 0, 60)), 0.8f, 1f, 0.005f, true);
                        extraObjects.Add(mainLamp);
                    }
                    nameida = "lamp2";
                    if (i != -1)
                    {
                        nameida += i;
                    }
                    if (group.Objects.ContainsKey(nameida))
                    {
                        Object lampObject = group.Objects[nameida];
                        LampProp mainLamp = new LampProp(new Vector2(lampObject.X, lampObject.Y - lampObject.Height), lampObject.Width, lampObject.Height, ContentBank.instance.GetTexture("lamp02"),
                            new Vector2(6, 23), FunctionDump.ColorFromTiledProperty(lampObject, new Color(200, 100, 0, 60)), 0.8f, 1f, 0.005f, true);
                        extraObjects.Add(mainLamp);
                    }
                    //sorry for ctrl c ctrl v but i was in hurry
                    nameida = GetNameIDForTiledObject("lamp01", i);
                    if (group.Objects.ContainsKey(nameida))
                    {
                        Object lampObject = group.Objects[nameida];
                        LampProp mainLamp = new LampProp(new Vector2(lampObject.X, lampObject.Y - lampObject.Height),
                            lampObject.Width, lampObject.Height, ContentBank.instance.GetTexture("lamp01"),
                            new Vector2(7, 26), FunctionDump.ColorFromTiledProperty(lampObject, new Color(200, 100, 0, 60)), 0.8f, 1f, 0.005f, true);
                        extraObjects.Add(mainLamp);
                    }
                    nameida = GetNameIDForTiledObject("lamp02", i);
                    if (group.Objects.ContainsKey(nameida))
                    {
                        Object lampObject = group.Objects[nameida];
                        LampProp mainLamp = new LampProp(new Vector2(lampObject.X, lampObject.Y - lampObject.Height),
                            lampObject.Width, lampObject.Height, ContentBank.instance.GetTexture("lamp02"),
                            new Vector2(6, 23), FunctionDump.ColorFromTiledProperty(lampObject, new Color(200, 100, 0, 60)), 0.8f, 1f, 0.005f, true);
                        extraObjects.Add(mainLamp);
                    }
                    nameida = GetNameIDForTiledObject("lamp03", i);
                    if (group.Objects.ContainsKey(nameida))
                    {
                        Object lampObject = group.Objects[nameida];
                        LampProp mainLamp = new LampProp(new Vector2(lampObject.X,
                            lampObject.Y - lampObject.Height),
                            lampObject.Width, lampObject.Height, ContentBank.instance.GetTexture("lamp03"),
                            new Vector2(16, 20), FunctionDump.ColorFromTiledProperty(lampObject, new Color(200, 100, 0, 60)), 0.8f, 1f, 0.005f);
                        extraObjects.Add(mainLamp);
                    }
                    nameida = GetNameIDForTiledObject("lamp04", i);
                    if (group.Objects.ContainsKey(nameida))
                    {
                        Object lampObject = group.Objects[nameida];
                        LampProp mainLamp = new LampProp(new Vector2(lampObject.X,
                            lampObject.Y - lampObject.Height),
                            lampObject.Width, lampObject.Height, ContentBank.instance.GetTexture("lamp04"),
                            new Vector2(10, 20), FunctionDump.ColorFromTiledProperty(lampObject, new Color(200, 100, 0, 60)), 0.8f, 1f, 0.005f);
                        extraObjects.Add(mainLamp);
                    }
                    nameida = GetNameIDForTiledObject("lamp05", i);
                    if (group.Objects.ContainsKey(nameida))
                    {
                        Object lampObject = group.Objects[nameida];
                        LampProp mainLamp = new LampProp(new Vector2(lampObject.X,
                            lampObject.Y - lampObject.Height),
                            lampObject.Width, lampObject.Height, ContentBank.instance.GetTexture("lamp05"),
                            new Vector2(12, 13), FunctionDump.ColorFromTiledProperty(lampObject, new Color(200, 100, 0, 60)), 0.8f, 1f, 0.005f);
                        extraObjects.Add(mainLamp);
                    }

                }
            }

            //Spawner
            if (map.ObjectGroups.TryGetValue("extras", out group))
            {
                for (int i = -1; i <= group.Objects.Count; i++)
                {
                    string nameida = GetNameIDForTiledObject("siikaspawner", i);
                    if (group.Objects.ContainsKey(nameida))
                    {
                        Object socks = group.Objects[nameida];
                        bool spawnright = FunctionDump.BoolFromTiledProperty(socks, "SpawnRight", true);
                        // The spawn time defaults to 600 frames. The room width in pixels is
                        // passed so spawns can be kept within the map.
                        int spawnTime = FunctionDump.IntFromTiledProperty(socks, "SpawnTime", 10 * 60);
                        int spawnCount = FunctionDump.IntFromTiledProperty(socks, "SpawnCount", 6);
                        float radius = FunctionDump.FloatFromTiledProperty(socks, "SpawnRadius", 30);
                        Rect col = new Rect(socks.X, socks.Y, socks.Width, socks.Height);
                        extraObjects.Add(new SiikaSpawner(col, spawnright, spawnTime, spawnCount, radius, map.Width * map.TileWidth));
                    }

                    nameida = GetNameIDForTiledObject("boneheadspawner", i);
                    if (group.Objects.ContainsKey(nameida))
                    {
                        Object socks = group.Objects[nameida];
                        bool spawnright = FunctionDump.BoolFromTiledProperty(socks, "SpawnRight", true);
                        int spawnTime = FunctionDump.IntFromTiledProperty(socks, "SpawnTime", 10 * 60);
                        int spawnCount = FunctionDump.IntFromTiledProperty(socks, "SpawnCount", 6);
                        float radius = FunctionDump.FloatFromTiledProperty(socks, "SpawnRadius", 30);
                        Rect col = new Rect(socks.X, socks.Y, socks.Width, socks.Height);
                        extraObjects.Add(new BoneheadSpawner(col, spawnright, spawnTime, spawnCount, radius, map.Width * map.TileWidth));
                    }

                    nameida = GetNameIDForTiledObject("rapuspawner", i);
                    if (group.Objects.ContainsKey(nameida))
                    {
                        Object socks = group.Objects[nameida];
                        int spawnCount = FunctionDump.IntFromTiledProperty(socks, "SpawnCount", 1);
                        
                        Rect col = new Rect(socks.X, socks.Y, socks.Width, socks.Height);
                        extraObjects.Add(new RapuSpawner(col, spawnCount));
                    }
                }
            }
            //platforms
            if (map.ObjectGroups.TryGetValue("movingplatforms", out group))
            {
                for (int i = -1; i <= group.Objects.Count; i++)
                {
                    string nameida = GetNameIDForTiledObject("platform", i);
                    if (group.Objects.ContainsKey(nameida))
                    {
                        Object socks = group.Objects[nameida];
                        List<Direction> directions = new List<Direction>();
                        // Platform path steps are stored as properties named "0", "1", "2" and so
                        // on, each written as Dir.Distance. The step unit passed is 16, and
                        // numbers that are not contiguous are read up to the property count.
                        for (int d = 0; d <= socks.Properties.Count; d++)
                        {
                            string dIndex = d.ToString();
                            if (socks.Properties.ContainsKey(dIndex))
                            {
                                var property = socks.Properties[dIndex];
                                string[] dir = property.Split('.');
                                Dir typedir = (Dir)System.Enum.Parse(typeof(Dir), dir[0]);

                                int distance = (int)RNG.FloatFromString(dir[1]);

                                Direction directionstruct = new Direction();
                                directionstruct.SetupDirection(typedir, distance, 16);
                                directions.Add(directionstruct);
                            }
                        }
                        bool pausebetweenstages = FunctionDump.BoolFromTiledProperty(socks, "PauseBetweenStages", false);
                        bool Droppable = FunctionDump.BoolFromTiledProperty(socks, "Droppable", true);
                        bool Crushing = FunctionDump.BoolFromTiledProperty(socks, "Crushing", false);
                        bool Solid = FunctionDump.BoolFromTiledProperty(socks, "Solid", false);
                        bool DontReturn = FunctionDump.BoolFromTiledProperty(socks, "DontReturn", false);
                        int WaitTime = FunctionDump.IntFromTiledProperty(socks, "Wait", 100);

                        int lever1 = FunctionDump.IntFromTiledProperty(socks, "LeverID", -1);
                        int lever2 = FunctionDump.IntFromTiledProperty(socks, "LeverID2", -1);
                        int room = FunctionDump.IntFromTiledProperty(socks, "LeverRoom", -1);
                        MovingPlatform Mop = new MovingPlatform(new Vector2(socks.X, socks.Y), socks.Width, socks.Height, WaitTime, directions, pausebetweenstages, Droppable, Crushing, Solid, DontReturn);
                        // A lever link needs both LeverID of 0 or more and a LeverRoom from 0 to
                        // 255. LeverID2 is kept only when the first link is valid.
                        if (lever1 >= 0 && room >= 0 && room <= 255)
                        {
                            Mop.LeverID = lever1;
                            Mop.LeverRoom = (byte)room;
                            Mop.LeverConnected = true;
                            if (lever2 >= 0)
                            {
                                Mop.LeverID2 = lever2;
                            }
                        }
                        extraObjects.Add(Mop);
                    }
                }
            }

        }

        /// <summary>
        /// Each cameralimits object becomes a CameraArea. "max" is the top-left corner moved half a
        /// screen width right, and "min" is the bottom-right corner moved half a screen height up.
        /// A centerCamera property fixes both at the rectangle's centre.
        /// </summary>
        private List<CameraArea> SetCameraLimits(Map map)
        {
            List<CameraArea> cameraLimits = new List<CameraArea>();
            ObjectGroup group;
            if (map.ObjectGroups.TryGetValue("camera", out group))
            {
                group = map.ObjectGroups["camera"];
                string nameida = "";
                Vector2 max = Vector2.Zero;
                Vector2 min = Vector2.Zero;
                for (int i = -1; i <= group.Objects.Count; i++)
                {
                    nameida = GetNameIDForTiledObject("cameralimits", i);
                    max = Vector2.Zero;
                    min = Vector2.Zero;
                    if (group.Objects.ContainsKey(nameida))
                    {
                        Object limits = group.Objects[nameida];
                        max = new Vector2(limits.X + Resolution.getVirtualScreenSize().X / 2, limits.Y);

                        min = new Vector2(limits.X + limits.Width, limits.Y + limits.Height - Resolution.getVirtualScreenSize().Y / 2);

                        bool center = false;
                        if (limits.Properties.ContainsKey("centerCamera"))
                        {
                            max = new Vector2(limits.X + limits.Width / 2, limits.Y + limits.Height / 2);
                            min = new Vector2(limits.X + limits.Width / 2, limits.Y + limits.Height / 2);
                            center = true;
                        }

                        byte areaid = FunctionDump.ByteFromTiledProperty(limits, "AreaID", 255);
                        byte arearoomid = FunctionDump.ByteFromTiledProperty(limits, "AreaRoomID", 255);
                        CameraArea cam = new CameraArea(new Rect(limits.X, limits.Y, limits.Width, limits.Height), max, min, center, areaid, arearoomid);
                        cameraLimits.Add(cam);
                    }
                }
            }
            return cameraLimits;
        }

        /// <summary>
        /// Enemies are numbered instances of each name, from the bare name up to name&lt;count&gt;.
        /// HP, facing, respawn and ambush come from properties, with defaults for each type. An
        /// Ambush of -666 means the enemy is not part of an ambush.
        /// </summary>
        private void SetEnemies(Map map, ref List<GameObject> gameObjects, byte room)
        {
            ObjectGroup group;
            if (map.ObjectGroups.TryGetValue("enemies", out group))
            {
                group = map.ObjectGroups["enemies"];
                for (int i = -1; i <= group.Objects.Count; i++)
                {
                    string nameida = GetNameIDForTiledObject("npcKitty", i);
                    if (group.Objects.ContainsKey(nameida))
                    {
                        Object socks = group.Objects[nameida];
                        KittyCat kitty = new KittyCat(new Vector2(socks.X, socks.Y - socks.Height), 10, 10, hp: 999, faceRight: RNG.Coinflip());
                        gameObjects.Add(kitty);
                    }

                    nameida = GetNameIDForTiledObject("enemySimple", i);
                    if (group.Objects.ContainsKey(nameida))
                    {
                        Object socks = group.Objects[nameida];
                        bool facingRight = FunctionDump.BoolFromTiledProperty(socks, "FacingRight", true);
                        bool Guarding = FunctionDump.BoolFromTiledProperty(socks, "Guarding");
                        bool Patrolling = FunctionDump.BoolFromTiledProperty(socks, "Patrolling");
                        bool shouldRespawn = FunctionDump.BoolFromTiledProperty(socks, "Respawn", true);
                        float healthPoints = FunctionDump.FloatFromTiledProperty(socks, "HP", 6);
                        EnemyTall enemy = new EnemyTall(new Vector2(socks.X, socks.Y - socks.Height), 32, 63, hp: healthPoints, faceRight: facingRight);
                        enemy.shouldRespawn = shouldRespawn;
                        enemy.roomID = room;
                        enemy.Ambush = FunctionDump.IntFromTiledProperty(socks, "Ambush", -666);

                        // Patrolling wins over Guarding, and with neither set the enemy stands.
                        if (!Guarding && !Patrolling)
                            enemy.SetupAI(BaseAI.stand, false, 180);
                        else if (Patrolling)
                            enemy.SetupAI(BaseAI.patrol, false, 180);
                        else
                            enemy.SetupAI(BaseAI.guard, false, 180);
                        gameObjects.Add(enemy);
                    }

                    nameida = GetNameIDForTiledObject("enemySmall", i);
                    if (group.Objects.ContainsKey(nameida))
                    {
                        Object socks = group.Objects[nameida];
                        bool facingRight = FunctionDump.BoolFromTiledProperty(socks, "FacingRight", true);
                        bool Guarding = FunctionDump.BoolFromTiledProperty(socks, "Guarding");
                        bool Patrolling = FunctionDump.BoolFromTiledProperty(socks, "Patrolling");
                        bool shouldRespawn = FunctionDump.BoolFromTiledProperty(socks, "Respawn", true);
                        float healthPoints = FunctionDump.FloatFromTiledProperty(socks, "HP", 3);

                        EnemyShort enemy = new EnemyShort(new Vector2(socks.X,
                            socks.Y - socks.Height), 21, 42, hp: healthPoints,
                            faceRight: facingRight);
                        enemy.shouldRespawn = shouldRespawn;
                        enemy.roomID = room;
                        enemy.Ambush = FunctionDump.IntFromTiledProperty(socks, "Ambush", -666);
                        if (!Guarding && !Patrolling)
                            enemy.SetupAI(BaseAI.stand, false, 180);
                        else if (Patrolling)
                            enemy.SetupAI(BaseAI.patrol, false, 180);
                        else
                            enemy.SetupAI(BaseAI.guard, false, 180);

                        gameObjects.Add(enemy);
                    }

                    nameida = GetNameIDForTiledObject("enemyBow", i);
                    if (group.Objects.ContainsKey(nameida))
                    {
                        Object socks = group.Objects[nameida];
                        bool facingRight = FunctionDump.BoolFromTiledProperty(socks, "FacingRight", true);
                        bool shouldRespawn = FunctionDump.BoolFromTiledProperty(socks, "Respawn", true);
                        float healthPoints = FunctionDump.FloatFromTiledProperty(socks, "HP", 5);

                        EnemyBow enemy = new EnemyBow(new Vector2(socks.X,
                            socks.Y - socks.Height), 21, 34, hp: healthPoints,
                            faceRight: facingRight);
                        enemy.shouldRespawn = shouldRespawn;
                        enemy.roomID = room;
                        enemy.Ambush = FunctionDump.IntFromTiledProperty(socks, "Ambush", -666);
                        enemy.SetupAI(BaseAI.stand, false, 180);

                        gameObjects.Add(enemy);
                    }

                    nameida = GetNameIDForTiledObject("enemyAxe", i);
                    if (group.Objects.ContainsKey(nameida))
                    {
                        Object socks = group.Objects[nameida];
                        bool facingRight = FunctionDump.BoolFromTiledProperty(socks, "FacingRight", true);
                        bool shouldRespawn = FunctionDump.BoolFromTiledProperty(socks, "Respawn", true);
                        float healthPoints = FunctionDump.FloatFromTiledProperty(socks, "HP", 5);

                        EnemyAxeThrower enemy = new EnemyAxeThrower(new Vector2(socks.X,
                            socks.Y - socks.Height), 21, 34, hp: healthPoints,
                            faceRight: facingRight);
                        enemy.shouldRespawn = shouldRespawn;
                        enemy.roomID = room;
                        enemy.Ambush = FunctionDump.IntFromTiledProperty(socks, "Ambush", -666);
                        enemy.SetupAI(BaseAI.stand, false, 180);
                        bool nojump = FunctionDump.BoolFromTiledProperty(socks, "NoJumping");
                        enemy.allowJumping = !nojump;
                        gameObjects.Add(enemy);
                    }

                    nameida = GetNameIDForTiledObject("enemySpear", i);
                    if (group.Objects.ContainsKey(nameida))
                    {
                        Object socks = group.Objects[nameida];
                        bool facingRight = FunctionDump.BoolFromTiledProperty(socks, "FacingRight", true);
                        bool Guarding = FunctionDump.BoolFromTiledProperty(socks, "Guarding");
                        bool Patrolling = FunctionDump.BoolFromTiledProperty(socks, "Patrolling");
                        bool shouldRespawn = FunctionDump.BoolFromTiledProperty(socks, "Respawn", true);
                        float healthPoints = FunctionDump.FloatFromTiledProperty(socks, "HP", 9);

                        EnemySpear enemy = new EnemySpear(new Vector2(socks.X,
                            socks.Y - socks.Height), 21, 42, hp: healthPoints,
                            faceRight: facingRight);
                        enemy.shouldRespawn = shouldRespawn;
                        enemy.roomID = room;
                        enemy.Ambush = FunctionDump.IntFromTiledProperty(socks, "Ambush", -666);
                        if (!Guarding && !Patrolling)
                            enemy.SetupAI(BaseAI.stand, false, 180);
                        else
                        {
                            if (Patrolling) enemy.SetupAI(BaseAI.patrol, false, 180);
                            else enemy.SetupAI(BaseAI.guard, false, 180);
                        }
                        gameObjects.Add(enemy);
                    }

                    nameida = GetNameIDForTiledObject("enemySpidey", i);
                    if (group.Objects.ContainsKey(nameida))
                    {
                        Object socks = group.Objects[nameida];
                        bool facingRight = FunctionDump.BoolFromTiledProperty(socks, "FacingRight", true);
                        bool shouldRespawn = FunctionDump.BoolFromTiledProperty(socks, "Respawn", true);
                        float healthPoints = FunctionDump.FloatFromTiledProperty(socks, "HP", 3);

                        EnemySpider enemy = new EnemySpider(new Vector2(socks.X,
                            socks.Y - socks.Height), 30, 26, hp: healthPoints,
                            faceRight: facingRight);
                        enemy.shouldRespawn = shouldRespawn;
                        enemy.roomID = room;
                        enemy.Ambush = FunctionDump.IntFromTiledProperty(socks, "Ambush", -666);
                        enemy.SetupAI(BaseAI.stand, true, 180);
                        gameObjects.Add(enemy);
                    }

                    nameida = GetNameIDForTiledObject("enemyTonnikala", i);
                    if (group.Objects.ContainsKey(nameida))
                    {
                        Object socks = group.Objects[nameida];
                        bool facingRight = FunctionDump.BoolFromTiledProperty(socks, "FacingRight", true);
                        bool shouldRespawn = FunctionDump.BoolFromTiledProperty(socks, "Respawn", true);
                        float healthPoints = FunctionDump.FloatFromTiledProperty(socks, "HP", 1);
                        EnemyFish enemy = new EnemyFish( new Vector2(socks.X,
                            socks.Y - socks.Height), 32, 15, hp: healthPoints,
                            faceRight: facingRight);
                        enemy.shouldRespawn = shouldRespawn;
                        enemy.roomID = room;
                        enemy.Ambush = FunctionDump.IntFromTiledProperty(socks, "Ambush", -666);
                        enemy.SetupAI(BaseAI.stand, true, 180);
                        gameObjects.Add(enemy);
                    }

                    nameida = GetNameIDForTiledObject("enemyEvilEye", i);
                    if (group.Objects.ContainsKey(nameida))
                    {
                        Object socks = group.Objects[nameida];
                        bool shouldRespawn = FunctionDump.BoolFromTiledProperty(socks, "Respawn", true);
                        float healthPoints = FunctionDump.FloatFromTiledProperty(socks, "HP", 1);
                        EnemyEvilEye enemy = new EnemyEvilEye(new Vector2(socks.X,
                            socks.Y - socks.Height), 20, 20, hp: healthPoints,
                            faceRight: true);
                        enemy.shouldRespawn = shouldRespawn;
                        enemy.roomID = room;
                        enemy.Ambush = FunctionDump.IntFromTiledProperty(socks, "Ambush", -666);
                        enemy.SetupAI(BaseAI.stand, true, 180);
                        gameObjects.Add(enemy);
                    }

                    nameida = GetNameIDForTiledObject("enemyCreep", i);
                    if (group.Objects.ContainsKey(nameida))
                    {
                        Object socks = group.Objects[nameida];
                        bool shouldRespawn = FunctionDump.BoolFromTiledProperty(socks, "Respawn", true);
                        float healthPoints = FunctionDump.FloatFromTiledProperty(socks, "HP", 2);
                        bool facingRight = FunctionDump.BoolFromTiledProperty(socks, "FacingRight",true);
                        EnemyCreep enemy = new EnemyCreep(new Vector2(socks.X,
                            socks.Y - socks.Height), 16, 16, hp: healthPoints,
                            faceRight: facingRight);
                        enemy.shouldRespawn = shouldRespawn;
                        enemy.roomID = room;
                        enemy.Ambush = FunctionDump.IntFromTiledProperty(socks, "Ambush", -666);
                        enemy.SetupAI(BaseAI.stand, true, 180);
                        gameObjects.Add(enemy);
                    }

                    nameida = GetNameIDForTiledObject("enemyBonehead", i);
                    if (group.Objects.ContainsKey(nameida))
                    {
                        Object socks = group.Objects[nameida];
                        bool shouldRespawn = FunctionDump.BoolFromTiledProperty(socks, "Respawn", true);
                        float healthPoints = FunctionDump.FloatFromTiledProperty(socks, "HP", 2);
                        bool facingRight = FunctionDump.BoolFromTiledProperty(socks, "FacingRight", true);
                        EnemyBonehead enemy = new EnemyBonehead(new Vector2(socks.X,
                            socks.Y - socks.Height), 20, 20, hp: healthPoints,
                            faceRight: facingRight);
                        enemy.shouldRespawn = shouldRespawn;
                        enemy.roomID = room;
                        enemy.Ambush = FunctionDump.IntFromTiledProperty(socks, "Ambush", -666);
                        enemy.SetupAI(BaseAI.stand, true, 180);
                        gameObjects.Add(enemy);
                    }

                    nameida = GetNameIDForTiledObject("enemyBat", i);
                    if (group.Objects.ContainsKey(nameida))
                    {
                        Object socks = group.Objects[nameida];
                        bool shouldRespawn = FunctionDump.BoolFromTiledProperty(socks, "Respawn", true);
                        float healthPoints = FunctionDump.FloatFromTiledProperty(socks, "HP", 0.5f);
                        EnemyBat enemy = new EnemyBat(new Vector2(socks.X,
                            socks.Y - socks.Height), 20, 20, hp: healthPoints,
                            faceRight: true);
                        enemy.shouldRespawn = shouldRespawn;
                        enemy.roomID = room;
                        enemy.Ambush = FunctionDump.IntFromTiledProperty(socks, "Ambush", -666);
                        enemy.SetupAI(BaseAI.stand, true, 180);
                        gameObjects.Add(enemy);
                    }

                    nameida = GetNameIDForTiledObject("enemyWorm", i);
                    if (group.Objects.ContainsKey(nameida))
                    {
                        Object socks = group.Objects[nameida];
                        bool facingRight = FunctionDump.BoolFromTiledProperty(socks, "FacingRight", true);
                        bool shouldRespawn = FunctionDump.BoolFromTiledProperty(socks, "Respawn", true);
                        float healthPoints = FunctionDump.FloatFromTiledProperty(socks, "HP", 2);
                        EnemyWorm enemy = new EnemyWorm(new Vector2(socks.X,
                            socks.Y - socks.Height), 63, 31, hp: healthPoints,
                            faceRight: facingRight);
                        enemy.shouldRespawn = shouldRespawn;
                        enemy.roomID = room;
                        enemy.Ambush = FunctionDump.IntFromTiledProperty(socks, "Ambush", -666);
                        enemy.SetupAI(BaseAI.stand, false, 180);
                        gameObjects.Add(enemy);
                    }

                    nameida = GetNameIDForTiledObject("enemyMageFire", i);
                    if (group.Objects.ContainsKey(nameida))
                    {
                        Object socks = group.Objects[nameida];
                        bool facingRight = FunctionDump.BoolFromTiledProperty(socks, "FacingRight", true);
                        bool Guarding = FunctionDump.BoolFromTiledProperty(socks, "Guarding");
                        bool Patrolling = FunctionDump.BoolFromTiledProperty(socks, "Patrolling");
                        bool shouldRespawn = FunctionDump.BoolFromTiledProperty(socks, "Respawn", true);
                        float healthPoints = FunctionDump.FloatFromTiledProperty(socks, "HP", 10);

                        EnemyMageFire enemy = new EnemyMageFire(new Vector2(socks.X,
                            socks.Y - socks.Height), 32, 63, hp: healthPoints,
                            faceRight: facingRight);
                        enemy.shouldRespawn = shouldRespawn;
                        enemy.roomID = room;
                        enemy.Ambush = FunctionDump.IntFromTiledProperty(socks, "Ambush", -666);
                        if (!Guarding && !Patrolling)
                            enemy.SetupAI(BaseAI.stand, false, 180);
                        else if (Patrolling)
                            enemy.SetupAI(BaseAI.patrol, false, 180);
                        else
                            enemy.SetupAI(BaseAI.guard, false, 180);
                        gameObjects.Add(enemy);
                    }

                    nameida = GetNameIDForTiledObject("enemyMageIce", i);
                    if(group.Objects.ContainsKey(nameida))
                    {
                        Object socks = group.Objects[nameida];
                        bool facingRight = FunctionDump.BoolFromTiledProperty(socks, "FacingRight", true);
                        bool Guarding = FunctionDump.BoolFromTiledProperty(socks, "Guarding");
                        bool Patrolling = FunctionDump.BoolFromTiledProperty(socks, "Patrolling");
                        bool shouldRespawn = FunctionDump.BoolFromTiledProperty(socks, "Respawn", true);
                        float healthPoints = FunctionDump.FloatFromTiledProperty(socks, "HP", 10);

                        EnemyMageIce enemy = new EnemyMageIce(new Vector2(socks.X,
                            socks.Y - socks.Height), 32, 63, hp: healthPoints,
                            faceRight: facingRight);
                        enemy.shouldRespawn = shouldRespawn;
                        enemy.roomID = room;
                        enemy.Ambush = FunctionDump.IntFromTiledProperty(socks, "Ambush", -666);
                        if (!Guarding && !Patrolling)
                            enemy.SetupAI(BaseAI.stand, false, 180);
                        else if (Patrolling)
                            enemy.SetupAI(BaseAI.patrol, false, 180);
                        else
                            enemy.SetupAI(BaseAI.guard, false, 180);
                        gameObjects.Add(enemy);
                    }

                    nameida = GetNameIDForTiledObject("enemyMagePoison", i);
                    if(group.Objects.ContainsKey(nameida))
                    {
                        Object socks = group.Objects[nameida];
                        bool facingRight = FunctionDump.BoolFromTiledProperty(socks, "FacingRight", true);
                        bool Guarding = FunctionDump.BoolFromTiledProperty(socks, "Guarding");
                        bool Patrolling = FunctionDump.BoolFromTiledProperty(socks, "Patrolling");
                        bool shouldRespawn = FunctionDump.BoolFromTiledProperty(socks, "Respawn", true);
                        float healthPoints = FunctionDump.FloatFromTiledProperty(socks, "HP", 10);

                        EnemyMagePoison enemy = new EnemyMagePoison(new Vector2(socks.X,
                            socks.Y - socks.Height), 32, 63, hp: healthPoints,
                            faceRight: facingRight);
                        enemy.shouldRespawn = shouldRespawn;
                        enemy.roomID = room;
                        enemy.Ambush = FunctionDump.IntFromTiledProperty(socks, "Ambush", -666);
                        if (!Guarding && !Patrolling)
                            enemy.SetupAI(BaseAI.stand, false, 180);
                        else if (Patrolling)
                            enemy.SetupAI(BaseAI.patrol, false, 180);
                        else
                            enemy.SetupAI(BaseAI.guard, false, 180);
                        gameObjects.Add(enemy);
                    }

                    nameida = GetNameIDForTiledObject("enemyHard", i);
                    if (group.Objects.ContainsKey(nameida))
                    {
                        Object socks = group.Objects[nameida];
                        bool facingRight = FunctionDump.BoolFromTiledProperty(socks, "FacingRight", true);
                        bool Guarding = FunctionDump.BoolFromTiledProperty(socks, "Guarding");
                        bool Patrolling = FunctionDump.BoolFromTiledProperty(socks, "Patrolling");
                        bool shouldRespawn = FunctionDump.BoolFromTiledProperty(socks, "Respawn", true);
                        float healthPoints = FunctionDump.FloatFromTiledProperty(socks, "HP", 12);
                        // Heavy enemies never get more than 8 HP, even though the default is 12.
                        if (healthPoints > 8) healthPoints = 8;
                        EnemyHeavy enemy = new EnemyHeavy(new Vector2(socks.X,
                            socks.Y - socks.Height - 8), 32, 55, hp: healthPoints,
                            faceRight: facingRight);
                        enemy.shouldRespawn = shouldRespawn;
                        enemy.roomID = room;
                        enemy.Ambush = FunctionDump.IntFromTiledProperty(socks, "Ambush", -666);
                        if (!Guarding && !Patrolling)
                            enemy.SetupAI(BaseAI.stand, false, 180);
                        else if (Patrolling)
                            enemy.SetupAI(BaseAI.patrol, false, 180);
                        else
                            enemy.SetupAI(BaseAI.guard, false, 180);
                        gameObjects.Add(enemy);
                    }

                    nameida = GetNameIDForTiledObject("enemyRed", i);
                    if (group.Objects.ContainsKey(nameida))
                    {
                        Object socks = group.Objects[nameida];
                        bool facingRight = FunctionDump.BoolFromTiledProperty(socks, "FacingRight", true);
                        bool Guarding = FunctionDump.BoolFromTiledProperty(socks, "Guarding");
                        bool Patrolling = FunctionDump.BoolFromTiledProperty(socks, "Patrolling");
                        bool shouldRespawn = FunctionDump.BoolFromTiledProperty(socks, "Respawn", true);
                        float healthPoints = FunctionDump.FloatFromTiledProperty(socks, "HP", 12);

                        EnemyHeavyRed enemy = new EnemyHeavyRed(new Vector2(socks.X,
                            socks.Y - socks.Height - 8), 32, 55, hp: healthPoints,
                            faceRight: facingRight);
                        enemy.shouldRespawn = shouldRespawn;
                        enemy.roomID = room;
                        enemy.Ambush = FunctionDump.IntFromTiledProperty(socks, "Ambush", -666);
                        if (!Guarding && !Patrolling)
                            enemy.SetupAI(BaseAI.stand, false, 180);
                        else if (Patrolling)
                            enemy.SetupAI(BaseAI.patrol, false, 180);
                        else
                            enemy.SetupAI(BaseAI.guard, false, 180);
                        gameObjects.Add(enemy);
                    }

                    nameida = GetNameIDForTiledObject("enemyHammer", i);
                    if (group.Objects.ContainsKey(nameida))
                    {
                        Object socks = group.Objects[nameida];
                        bool facingRight = FunctionDump.BoolFromTiledProperty(socks, "FacingRight", true);
                        bool Guarding = FunctionDump.BoolFromTiledProperty(socks, "Guarding");
                        bool Patrolling = FunctionDump.BoolFromTiledProperty(socks, "Patrolling");
                        bool shouldRespawn = FunctionDump.BoolFromTiledProperty(socks, "Respawn", true);
                        float healthPoints = FunctionDump.FloatFromTiledProperty(socks, "HP", 12);

                        EnemyHeavyHammer enemy = new EnemyHeavyHammer(new Vector2(socks.X,
                            socks.Y - socks.Height - 8), 32, 55, hp: healthPoints,
                            faceRight: facingRight);
                        enemy.shouldRespawn = shouldRespawn;
                        enemy.roomID = room;
                        enemy.Ambush = FunctionDump.IntFromTiledProperty(socks, "Ambush", -666);
                        if (!Guarding && !Patrolling)
                            enemy.SetupAI(BaseAI.stand, false, 180);
                        else if (Patrolling)
                            enemy.SetupAI(BaseAI.patrol, false, 180);
                        else
                            enemy.SetupAI(BaseAI.guard, false, 180);
                        gameObjects.Add(enemy);
                    }

                    nameida = GetNameIDForTiledObject("enemyBear", i);
                    if (group.Objects.ContainsKey(nameida))
                    {
                        Object socks = group.Objects[nameida];
                        bool facingRight = FunctionDump.BoolFromTiledProperty(socks, "FacingRight", true);
                        bool Guarding = FunctionDump.BoolFromTiledProperty(socks, "Guarding");
                        bool Patrolling = FunctionDump.BoolFromTiledProperty(socks, "Patrolling");
                        bool shouldRespawn = FunctionDump.BoolFromTiledProperty(socks, "Respawn", true);
                        float healthPoints = FunctionDump.FloatFromTiledProperty(socks, "HP", 12);

                        EnemyBearBig enemy = new EnemyBearBig(new Vector2(socks.X+4,
                            socks.Y - socks.Height - 8), 28, 55, hp: healthPoints,
                            faceRight: facingRight);
                        enemy.shouldRespawn = shouldRespawn;
                        enemy.roomID = room;
                        enemy.Ambush = FunctionDump.IntFromTiledProperty(socks, "Ambush", -666);
                        if (!Guarding && !Patrolling)
                            enemy.SetupAI(BaseAI.stand, false, 180);
                        else if (Patrolling)
                            enemy.SetupAI(BaseAI.patrol, false, 180);
                        else
                            enemy.SetupAI(BaseAI.guard, false, 180);
                        gameObjects.Add(enemy);
                    }

                    nameida = GetNameIDForTiledObject("enemyElk", i);
                    if (group.Objects.ContainsKey(nameida))
                    {
                        Object socks = group.Objects[nameida];
                        bool facingRight = FunctionDump.BoolFromTiledProperty(socks, "FacingRight", true);
                        bool Guarding = FunctionDump.BoolFromTiledProperty(socks, "Guarding");
                        bool Patrolling = FunctionDump.BoolFromTiledProperty(socks, "Patrolling");
                        bool shouldRespawn = FunctionDump.BoolFromTiledProperty(socks, "Respawn", true);
                        float healthPoints = FunctionDump.FloatFromTiledProperty(socks, "HP", 12);

                        EnemyElk enemy = new EnemyElk(new Vector2(socks.X,
                            socks.Y - socks.Height + 11), 21, 31, hp: healthPoints,
                            faceRight: facingRight);
                        enemy.shouldRespawn = shouldRespawn;
                        enemy.roomID = room;
                        enemy.Ambush = FunctionDump.IntFromTiledProperty(socks, "Ambush", -666);
                        if (!Guarding && !Patrolling)
                            enemy.SetupAI(BaseAI.stand, false, 180);
                        else if (Patrolling)
                            enemy.SetupAI(BaseAI.patrol, false, 180);
                        else
                            enemy.SetupAI(BaseAI.guard, false, 180);
                        gameObjects.Add(enemy);
                    }

                    nameida = GetNameIDForTiledObject("hazard", i);
                    if (group.Objects.ContainsKey(nameida))
                    {
                        Object socks = group.Objects[nameida];

                        float Damage = FunctionDump.FloatFromTiledProperty(socks, "Damage", 1);
                        bool knockback = FunctionDump.BoolFromTiledProperty(socks, "Knockback");
                        bool noDMGonGround = FunctionDump.BoolFromTiledProperty(socks, "NoDamageGrounded");

                        // Hazard damage is capped at 3.
                        if (Damage > 3) Damage = 3;

                        Hazard enemy = new Hazard(
                            new Rect(socks.X, socks.Y,
                            socks.Width, socks.Height), Damage, knockback, noDMGonGround);

                        gameObjects.Add(enemy);
                    }

                    nameida = GetNameIDForTiledObject("mine", i);
                    if (group.Objects.ContainsKey(nameida))
                    {
                        Object socks = group.Objects[nameida];
                        string Type = FunctionDump.StringFromTiledProperty(socks, "Type", "fire");
                        MineType T = MineType.Fire;
                        // The mine type comes from the Type property in any letter case. Unknown
                        // values fall back to fire.
                        if (Type.ToLower() == "fire") T = MineType.Fire;
                        else if (Type.ToLower() == "ice") T = MineType.Ice;
                        else if (Type.ToLower() == "poison") T = MineType.Poison;
                        Mine enemy = new Mine(
                            new Vector2(socks.X, socks.Y - 9), T,
                            23, 17, ContentBank.instance.GetTexture("mine"), 23, 17, 3, 6);

                        gameObjects.Add(enemy);
                    }

                    // Bosses
                    if (i == -1)
                    {
                        nameida = "enemyBoss";
                        if (group.Objects.ContainsKey(nameida))
                        {
                            Object socks = group.Objects[nameida];
                            bool facingRight = FunctionDump.BoolFromTiledProperty(socks, "FacingRight", false);
                            bool Guarding = FunctionDump.BoolFromTiledProperty(socks, "Guarding");
                            bool Patrolling = FunctionDump.BoolFromTiledProperty(socks, "Patrolling");
                            bool shouldRespawn = FunctionDump.BoolFromTiledProperty(socks, "Respawn");
                            float healthPoints = FunctionDump.FloatFromTiledProperty(socks, "HP", 30);
                            if (healthPoints < 40) healthPoints = 40;

                            EnemyBossCentaur enemy = new EnemyBossCentaur(new Vector2(socks.X,
                                socks.Y - socks.Height), 144, 95, hp: healthPoints,
                                faceRight: facingRight);
                            gameObjects.Add(enemy);

                            enemy.shouldRespawn = shouldRespawn;
                            enemy.roomID = room;
                        }
                    }
                    //load training dummies
                    if( room == 37 )
                    {
                        nameida = GetNameIDForTiledObject("TrainingDummySpawn", i);
                        if (group.Objects.ContainsKey(nameida))
                        {
                            Object socks = group.Objects[nameida];
                            Vector2 spawnPosition = new Vector2( socks.X, socks.Y );

                            DreamDojo.SpawnPoints.Add( spawnPosition );
                        }
                    }
                }
            }
        }

        private void SetBreakableFloors(Map map, ref List<GameObject> extraObjects)
        {
            ObjectGroup group;
            if (map.ObjectGroups.TryGetValue("breakableFloor", out group))
            {
                group = map.ObjectGroups["breakableFloor"];
                for (int i = -1; i < group.Objects.Count; i++)
                {
                    string nameida = "breakableFloor";
                    if (i != -1)
                    {
                        nameida += i;
                    }
                    if (group.Objects.ContainsKey(nameida))
                    {
                        Object breakableFloorObject = group.Objects[nameida];
                        BreakableFloor breakableFloor = new BreakableFloor(new Vector2(breakableFloorObject.X, breakableFloorObject.Y - breakableFloorObject.Height),
                            breakableFloorObject.Width, breakableFloorObject.Height);
                        extraObjects.Add(breakableFloor);
                    }
                }
            }
        }

        private void SetTriggers(Map map, ref List<InteractableObject> interactableObjects, ref List<GameObject> extraObjects, byte vroomvroom)
        {
            ObjectGroup group;
            if (map.ObjectGroups.TryGetValue("triggers", out group))
            {
                group = map.ObjectGroups["triggers"];
                // Triggers, resets and levers share this loop and its index limit, which stops one
                // short of the object count.
                for (int i = -1; i < group.Objects.Count; i++)
                {
                    string nameida = GetNameIDForTiledObject("trigger", i);
                    if (group.Objects.ContainsKey(nameida))
                    {
                        Object socks = group.Objects[nameida];
                        bool lockRoom = FunctionDump.BoolFromTiledProperty(socks, "LockRoom");
                        DialogueBoxSentence[] sentences = FunctionDump.DialogueBoxFromTiledProperty(socks).ToArray();
                        DialogueBoxSentence[] extraSentences = null;
                        // Extra sentences are loaded only when extraSentence1 exists.
                        if (FunctionDump.HasProperty(socks, "extraSentence1"))
                        {
                            extraSentences = FunctionDump.DialogueBoxFromTiledProperty(socks, "extraSentence").ToArray();
                        }
                        if (FunctionDump.BoolFromTiledProperty(socks, "PlayerTalking", false))
                        {
                            foreach (DialogueBoxSentence s in sentences)
                            {
                                s.Image = ContentBank.instance.GetTexture("playahmockup");
                                s.ImageOffset = Resolution.getVirtualScreenSize() * 0.5f - new Vector2(s.Image.Width, s.Image.Height);
                            }
                            if (extraSentences != null)
                                foreach (DialogueBoxSentence s in extraSentences)
                                {
                                    s.Image = ContentBank.instance.GetTexture("playahmockup");
                                    s.ImageOffset = Resolution.getVirtualScreenSize() * 0.5f - new Vector2(s.Image.Width, s.Image.Height);
                                }
                        }
                        string _tMusic = FunctionDump.StringFromTiledProperty(socks, "Music", "");
                        InteractableObjectTrigger trigger = new InteractableObjectTrigger(new Vector2(socks.X, socks.Y),
                            socks.Width, socks.Height, sentences, extraSentences, vroomvroom, lockRoom, _tMusic);
                        // A trigger with no Ambush property gets -1337.
                        trigger.Ambush = FunctionDump.IntFromTiledProperty(socks, "Ambush", -1337);
                        interactableObjects.Add(trigger);
                    }
                    nameida = GetNameIDForTiledObject("Reset", i);
                    if (group.Objects.ContainsKey(nameida))
                    {
                        Object socks = group.Objects[nameida];
                        Color I_Find_It_Offensive_That_Americans_Actually_Believe_That_This_Is_Correct = FunctionDump.ColorFromTiledProperty(socks, "Color", Color.White);
                        InteractableObjectReset reset = new InteractableObjectReset(new Vector2(socks.X, socks.Y),
                            socks.Width, socks.Height,
                            I_Find_It_Offensive_That_Americans_Actually_Believe_That_This_Is_Correct);
                        interactableObjects.Add(reset);
                    }
                    nameida = GetNameIDForTiledObject("lever", i);
                    if (group.Objects.ContainsKey(nameida))
                    {
                        Object socks = group.Objects[nameida];
                        string toString = FunctionDump.StringFromTiledProperty(socks, "Type", "");
                        //Default lever, can't specify type.
                        LeverType T = LeverType.Activate;
                        //but generic abbreviations work.
                        if (toString.ToLower().Contains("togg")) { T = LeverType.Toggle; }
                        else if (toString.ToLower().Contains("tim")) { T = LeverType.Timed; }
                        // The lever Type is matched by substring, so "togg" gives Toggle and "tim"
                        // gives Timed. Anything else is Activate. A lever is created only when ID
                        // is 0 or more, and its room is the room being loaded.
                        int seconds = FunctionDump.IntFromTiledProperty(socks, "Time", 30);
                        int ID = FunctionDump.IntFromTiledProperty(socks, "ID", -1);
                        bool toggled = FunctionDump.BoolFromTiledProperty(socks, "Toggled", false);
                        byte connectedroom = vroomvroom;
                        if (ID >= 0)
                        {
                            Lever lever = new Lever(T, new Vector2(socks.X, socks.Y), socks.Width, socks.Height,
                                    seconds, toggled, ID, connectedroom);
                            extraObjects.Add(lever);
                        }
                    }
                }
            }
        }

        private void SetCheckpoints(Map map, ref List<InteractableObject> interactableObjects, ref List<GameObject> extraObjects)
        {
            ObjectGroup group;
            if (map.ObjectGroups.TryGetValue("checkpoint", out group))
            {
                group = map.ObjectGroups["checkpoint"];
                // Only one checkpoint per room is read, named catpoint. It is placed at an offset
                // of (+36,-48) from the object, with a fixed 80x48 size.
                if (group.Objects.ContainsKey("catpoint"))
                {
                    Object checkpoint = group.Objects["catpoint"];
                    List<DialogueBoxSentence> dialogue = FunctionDump.DialogueBoxFromTiledProperty(checkpoint);
                    Checkpoint cp = new Checkpoint(new Vector2(checkpoint.X + 36, checkpoint.Y - 48), 80, 48, dialogue.ToArray());
                    interactableObjects.Add(cp);
                }
            }
        }

        private void SetPowerUpCollectibles(Map map, ref List<InteractableObject> interactableObjects)
        {
            ObjectGroup group;
            if (map.ObjectGroups.TryGetValue("powerup", out group))
            {
                group = map.ObjectGroups["powerup"];
                for (int i = -1; i < group.Objects.Count; i++)
                {
                    string nameida = GetNameIDForTiledObject("powerup", i);
                    if (group.Objects.ContainsKey(nameida))
                    {
                        Object powerup = group.Objects[nameida];
                        List<DialogueBoxSentence> dialogue = FunctionDump.DialogueBoxFromTiledProperty(powerup);
                        PowerupType type = PowerUpFromTiledProperty(powerup);
                        // Altars and scrolls with an unknown or missing Powerup value are not
                        // created.
                        if (type != PowerupType.None)
                        {
                            InteractableAltar power = new InteractableAltar(new Vector2(powerup.X, powerup.Y - powerup.Height),
                            powerup.Width - 4, powerup.Height, type, dialogue.ToArray());
                            interactableObjects.Add(power);
                        }
                    }
                    nameida = GetNameIDForTiledObject("scroll", i);
                    if (group.Objects.ContainsKey(nameida))
                    {
                        Object scroll = group.Objects[nameida];
                        List<DialogueBoxSentence> dialogue = FunctionDump.DialogueBoxFromTiledProperty(scroll);
                        PowerupType type = PowerUpFromTiledProperty(scroll);
                        if(type != PowerupType.None)
                        {
                            InteractableScroll power = new InteractableScroll(new Vector2(scroll.X, scroll.Y - scroll.Height),
                            scroll.Width, scroll.Height, dialogue.ToArray(), type);
                            interactableObjects.Add(power);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The match ignores letter case. OMNIPOTENT maps to PowerupType.All, and anything
        /// unrecognized gives None.
        /// </summary>
        private PowerupType PowerUpFromTiledProperty(Object powerup)
        {
            if (powerup.Properties.ContainsKey("Powerup"))
            {
                switch (powerup.Properties["Powerup"].ToUpper())
                {
                    case "DASH":
                        return PowerupType.Dash;
                    case "AIRDASH":
                        return PowerupType.Airdash;
                    case "DASHULTRA":
                        return PowerupType.DashUltra;
                    case "DASHLIGHT":
                        return PowerupType.DashLight;
                    case "DASHHEAVY":
                        return PowerupType.DashHeavy;
                    case "DASHDODGE":
                        return PowerupType.DashDodge;
                    case "GROUNDPOUND":
                        return PowerupType.Groundpound;
                    case "DOUBLEJUMP":
                        return PowerupType.DoubleJump;
                    case "WATERWALK":
                        return PowerupType.WaterWalk;
                    case "WATERBREATH":
                        return PowerupType.WaterBreath;
                    case "HAMMER":
                        return PowerupType.Hammer;
                    case "HAMMERAIR":
                        return PowerupType.HammerAir;
                    case "HAMMERCOMBO":
                        return PowerupType.HammerCombo;
                    case "SPEAR":
                        return PowerupType.Spear;
                    case "SPEARREKKA":
                        return PowerupType.SpearRekka;
                    case "UPPERCUT":
                        return PowerupType.UpperCut;
                    case "UPPERSMASH":
                        return PowerupType.UpperSmash;
                    case "OMNIPOTENT":
                        return PowerupType.All;
                    case "DEMONEYES":
                        return PowerupType.DemonEyes;
                    default:
                        return PowerupType.None;
                }
            }
            return PowerupType.None;
        }

        private void SetInteractables(Map map, ref List<InteractableObject> interactableObjects, byte roomID)
        {
            ObjectGroup group;
            if (map.ObjectGroups.TryGetValue("signs", out group))
            {
                group = map.ObjectGroups["signs"];
                // Signs and chests share this loop over the "signs" group, from the bare name up
                // to the object count.
                for (int i = -1; i <= group.Objects.Count; i++)
                {
                    string nameida = "sign";
                    if (i != -1)
                    {
                        nameida += i;
                    }
                    if (group.Objects.ContainsKey(nameida))
                    {
                        Object signObject = group.Objects[nameida];
                        string dialogue = FunctionDump.DialogueFromTiledPropertyAsSingleString(signObject);
                        Color col = Color.White;
                        if (signObject.Properties.ContainsKey("Color"))
                            col = FunctionDump.ColorFromTiledProperty(signObject.Properties["Color"]);
                        InteractableSign sign = new InteractableSign(new Vector2(signObject.X, signObject.Y - signObject.Height),
                            signObject.Width, signObject.Height, dialogue, col);
                        interactableObjects.Add(sign);
                    }
                    nameida = "chest";
                    if (i != -1)
                    {
                        nameida += i;
                    }
                    if (group.Objects.ContainsKey(nameida))
                    {
                        Object chestObject = group.Objects[nameida];
                        List<DialogueBoxSentence> dialogue = FunctionDump.DialogueBoxFromTiledProperty(chestObject);
                        Color col = Color.White;
                        if (chestObject.Properties.ContainsKey("Color"))
                            FunctionDump.ColorFromTiledProperty(chestObject.Properties["Color"]);
                        string item = FunctionDump.StringFromTiledProperty(chestObject, "Item", "无");
                        ItemEnum itemenum = ItemEnum.None;
                        int goldCount = 0;
                        int itemcount = FunctionDump.IntFromTiledProperty(chestObject, "Count", 1);
                        // Any item name containing "Gold" makes a gold chest, with Count used as
                        // the amount. Otherwise "Big" is removed and the rest must name an
                        // ItemEnum, or the chest holds None.
                        if (item.Contains("Gold"))
                        {
                            goldCount = itemcount;
                        }
                        if (goldCount <= 0)
                        {
                            item = FunctionDump.ReplacePattern(item, "Big", "");
                            try
                            {
                                itemenum = (ItemEnum)Enum.Parse(typeof(ItemEnum), item);
                            }
                            catch
                            {
                                itemenum = ItemEnum.None;
                            }
                        }
                        InteractableChest chest = new InteractableChest(new Vector2(chestObject.X, chestObject.Y - chestObject.Height),
                                    chestObject.Width, chestObject.Height, dialogue.ToArray(), itemenum, itemcount, roomID);
                        if (goldCount > 0)
                        {
                            chest.InitGold(goldCount);
                        }
                        interactableObjects.Add(chest);
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// This restarts the fade from the start and resets waitTimer. The default color stands for
        /// black, so a caller cannot pick transparent black.
        /// </summary>
        public void StartFadeToBlack(float waitBeforeFading = 600f, float waitAfterFading = 750f, float fadeSpeed = 0.01f, bool hasFadeIn = false, Color fadeCol = default(Color))
        {
            if (fadeCol == default(Color))
            {
                this.fadeColor = Color.Black;
            }
            else
            {
                this.fadeColor = fadeCol;
            }

            this.fadeToBlackSpeed = fadeSpeed;
            this.fadeToBlack = true;
            //start counting again
            waitTimer = 0f;
            waitFadeStartTime = waitBeforeFading;
            waitFadeAfterTime = waitAfterFading;
            // fadeIn is cleared so that a fade started during the brightening phase begins with
            // darkening.
            doFadeIn = hasFadeIn;
            //aloitetaankaan alkutilanteessa ilman fade invia
            fadeIn = false;
        }

        /// <summary>
        /// This clears every fade flag and removes the overlay straight away by setting alpha to 0.
        /// </summary>
        public void StopFading()
        {
            alpha = 0;
            fadeToBlack = false;
            //black -> nothing -> fadein
            doFadeIn = false;
            fadeIn = false;
            waitTimer = 0f;
        }

        /// <summary>
        /// A value of 1 runs the events on the next Update. Any negative value cancels the pending
        /// run.
        /// </summary>
        public void SetDelayedEventsTimer(int framesBeforeRunninTheEvents)
        {
            this.delayedEventsTimer = framesBeforeRunninTheEvents;
        }

        public void PokeThings()
        {
            _Explosion_Orb.Poke();
            EnemyBossFinal.Poke();
            EnemyBossCentaur.Poke();
            EnemyHeavy.Poke();
            EnemyHeavyHammer.Poke();
            EnemyMageFire.Poke();
            EnemyTall.Poke();
            FireExplosion.Poke();
            IceProjectile.Poke();
            BigIceshard.Poke();
            EnemyWorm.Poke();
            Pickup.Poke();
        }

        /// <summary>
        /// Returns to the menu, or to the credits when GoToCredits is set. When no fade is already
        /// running, it starts fully black and fades in straight away.
        /// </summary>
        public void BigBadReset()
        {
            AudioManager.KillAllSounds();
            frameCount = 0;
            frameRate = 0;
            frameCounter = 0;
            elapsedTime = TimeSpan.Zero;
            GameState = GameStatus.menu;
            AudioManager.PlayMusic("OST_Theme", true, 0.66f, 10f);
            AudioManager.Update();
            // With a save file the menu cursor starts on entry 0, and with none it starts on entry
            // 1.
            Menu.instance.index = (SaveGame.instance.fileExists() ? 0 : 1);
            if (GameManager.GoToCredits)
            {
                // Input is locked for 300 frames so the credits are not skipped by a button still
                // held from gameplay.
                PlayerInput.LockInput = 300;
                GameManager.GoToCredits = false;
                Menu.instance.state = MenuState.credits;
                AudioManager.PlayMusic("OST_EpilogueCredits", false, 0.6f, 10f);
            }
            if (!this.fadeToBlack && !this.doFadeIn && !this.fadeIn)
            {
                this.alpha = 1f;
                this.StartFadeToBlack(waitBeforeFading: 0, waitAfterFading: 0, hasFadeIn: true);
            }
            Menu.instance.ResetIntro();
        }
    }
}
