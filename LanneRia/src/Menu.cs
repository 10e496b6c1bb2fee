/*
 * Runs the title screen, pause menu, settings screens, key rebinding, credits and new-game intro
 * as one state machine. Update reads menu input and dispatches on the MenuState field to one
 * Update* method, and Draw switches on the same field to the matching Draw* method, so a change
 * made in Update shows on the next Draw. The public index field is the highlighted row of
 * whichever list is active and is reset to 0 on most transitions. Initialize must run first: it
 * loads textures, resolves the resolution list position and reads, then rewrites, the settings
 * XML. Confirmation prompts go through the question state and EventManager yes/no handlers, and
 * game starts are queued as fade-to-black callbacks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System.IO;
using Microsoft.Xna.Framework.Audio;
using LanneRia.GameObjects;

namespace LanneRia
{
    /// <summary>
    /// Holds both the menu data and the live settings plumbing. Row positions in the string arrays
    /// below are matched by number in the Update* and Draw* switches, so reordering an array
    /// changes what its rows do.
    /// </summary>
    class Menu
    {
        /// <summary>
        /// Owning game, assigned in Initialize and used for GameState, the fade-to-black, the
        /// window border and exiting. It is null until Initialize runs, so calling Update before
        /// that throws a NullReferenceException.
        /// </summary>
        private Game1 game;

        /// <summary>
        /// Rows 0 to 2 select save slots 1 to 3 in UpdateChooseSave, and row 3 returns to the main
        /// menu. DrawChooseSave appends a suffix to any slot row whose file is missing.
        /// </summary>
        private string[] SelectSave = { "存档1", "存档2", "存档3", "返回菜单" };
        /// <summary>
        /// Row order is the contract with NormalMenu's switch. Rows 0 and 1 both open the save
        /// list, with loadSave true and false respectively. Row 2 opens options, row 3 opens the
        /// scrolling credits and row 4 opens the quit prompt.
        /// </summary>
        private string[] MainMenu = { "继续", "新游戏", "选项", "游侠网汉化", "退出" };
        /// <summary>
        /// Shown instead of MainMenu while the game is paused. PauseMenu maps row 0 to resume, row
        /// 1 to options and row 2 to a prompt whose yes answer runs game.BigBadReset.
        /// </summary>
        private string[] MainMenuPaused = {"继续", "选项", "退出至菜单" };
        /// <summary>
        /// Indices are matched by number in UpdateOptions and DrawOptions. Rows 2 and 3 are the
        /// music and sound sliders, 4 the dash toggle, 6 the UI toggle and 7 save-and-return. Row
        /// 4's stored text is never drawn, because DrawOptions replaces it with the current dash
        /// mode.
        /// </summary>
        private string[] Options = { "画面设置", "键位", "音乐音量", "音效音量", "DashSetting", "快速切换设置", "切换UI", "返回菜单" };
        /// <summary>
        /// Rows 0 to 11 are rebindable actions, and their order must match the case numbers in
        /// UpdateControls, GetKeyInput, GetPadInput and GetMouseInput. Rows 12 and 13 are the reset
        /// and back entries, which DrawControls lays out apart from the binding table by testing i
        /// &lt;= 11.
        /// </summary>
        private string[] Controls = { "上/互动", "下/蹲伏", "Left", "Right", "跳", "普通攻击", "重击", "左冲", "右冲", "副武器", "开始", "地图/物品栏", "重置键位", "返回至选项" };
        /// <summary>
        /// Rows 0 to 3 apply the four PlayerInput layout presets and then go back to the controls
        /// list. Row 4 goes to options.
        /// </summary>
        private string[] ResetControls = { "Preset 1", "Preset 2", "Preset 3", "Preset 4", "返回至选项" };
        /// <summary>
        /// Entry 1 is overwritten on every DrawVideoSettings call with the selected resolution
        /// string. Entries 1 and 4 are then replaced by composed labels, so their placeholder text
        /// is never shown.
        /// </summary>
        private string[] VideoSettings = { "切换全屏", "Dummy", "切换为无边框窗口", "屏幕滤光", "Effects: Dummy", "返回至选项" };
        /// <summary>
        /// DrawScanline replaces entries 0 to 4 with the live R, G, B, A and type values. Only
        /// entry 5's text is drawn as stored.
        /// </summary>
        private string[] ScanlineSettings = { "RDummy", "GDummy", "BDummy", "ADummy", "TypeDummy", "返回画面设置" };
        /// <summary>
        /// DrawQuickSwap redraws entry 0 with the current style number and entry 1 with a
        /// description chosen by style. Entry 2 saves the layout and settings and returns to
        /// options.
        /// </summary>
        private string[] QuickSwapping = { "风格：1", "Description", "返回键位" };
        /// <summary>
        /// Drawn in order, 16 units apart. A line containing exactly two asterisks is a heading: it
        /// is drawn with the asterisks stripped, in the title color and at a larger scale. Empty
        /// strings leave a blank gap. The array length also decides when UpdateCredits ends the
        /// scroll.
        /// </summary>
        private string[] Credits =
        {
            "*Programming / Gameplay Design*", "Alex Morrow", "Sam Rivers", "",
            "*Level Design*", "Lee Carter", "",
            "*Artists*", "Jordan Vale", "Casey Holt", "Robin Ash", "",
            "*Producer*", "Taylor Quinn", "",
            "*Music & SFX*", "Morgan Blake", "https://music.example/morganblake", "",
            "*Engine*", "Custom Engine using MonoGame framework", "by Alex Morrow & Sam Rivers", "",
            "Levels designed with Tiled Map Editor", "",
            "*Special Thanks*", "Drew Blake and Pat Stone for helping with the voicework",
            "Those who tested the game & gave us feedback",
            "Friends, family and school for supporting us", 
            "Chris Field and Dana Reed for MonoKickstart",
            "MonoGame & its Community", "", 
            "...and You, thanks for playing! :)", "",
            "Other assets are credited in", "LanneRiaCredits and License -files"
        };
        /// <summary>
        /// Entry 0 is the prompt text, set by whichever code opens the prompt, and entry 1 is a
        /// blank spacer row. Entries 2 and 3 are the yes and no rows. That is why UpdateQuestion
        /// keeps index within 2..3, and why each opener sets index to 3 so the cursor starts on the
        /// no row.
        /// </summary>
        private string[] Question = { "Question", "", "是", "No" };
        /// <summary>
        /// Windowed sizes for the video settings, stored as "WxH" strings. This lets them be
        /// compared with Resolution's size string and split on 'x' when applied. resolutionIndex is
        /// a byte, so this list must stay under 256 entries.
        /// </summary>
        private string[] resolutions = {
            "448x252", "640x360", "768x432", "1152x648",
            "1280x720", "1366x768", "1920x1080", "2048x1152",
            "2176x1224", "2304x1296", "2560x1440", "2688x1512",
            "2816x1584", "3200x1800", "3328x1872", "3456x1944",
            "3584x2016", "3712x2088", "3840x2160"};

        /// <summary>
        /// Pages of the new-game intro, shown one at a time by UpdateIntro. The "\n" sequences
        /// break a page into lines inside a single draw call.
        /// </summary>
        private string[] IntroText =
{
            "在遥远的天际，有一座山——\n那是这个世界上所有恶魔的诞生地。",
            "在那里，恶魔与恐怖胁迫着\n人类。",
            "不可计数的灵魂被抓去那座山峰，\n然后被惨无人道地杀害。",
            "据说每个人类灵魂，\n都存在这黑暗的对应面——\n那也是恶魔所要无情吞噬的部分。",
            "似乎一切都完了，然而这世上还有一些勇者，\n他们爬上山峰——去找寻\n毁灭这一切罪恶的方法。",
            "其中就有一位冷酷的战士——\n身着一套古代盔甲，面覆\n笑脸狰狞的恶魔面具。",
            "他们急速攀升，仿佛\n山峰在呼唤他们……"
        };

        /// <summary>
        /// Constructed by the static initializer, so instance is non-null before anything else
        /// runs. Initialize still has to be called on it, because the game reference, textures and
        /// arrays are only set there.
        /// </summary>
        public static Menu instance = new Menu();

        /// <summary>
        /// index is the highlighted row of the active list and is shared by every state. oldIndex
        /// keeps it while a question prompt is open, so answering or cancelling restores the
        /// cursor.
        /// </summary>
        public int index, oldIndex;

        /// <summary>
        /// drawColor is used for ordinary rows and highlightColor for the selected row. On the
        /// title screen, save list and intro they are combined with TextAlpha so the text can fade.
        /// </summary>
        public Color drawColor = Color.Orange, highlightColor = new Color(215, 100,0,255);
        /// <summary>
        /// Only used in the save list when continuing, for slots with no file. A selected disabled
        /// row is blended halfway toward highlightColor instead of taking it fully.
        /// </summary>
        public Color disabledColor = new Color(93, 35, 0, 255);

        /// <summary>
        /// Position in resolutions of the chosen windowed size. It is set from the live size in
        /// Initialize, from the settings file in LoadSettings, or in NewSetup. When no entry
        /// matches, it keeps its previous value, which is 0 at first.
        /// </summary>
        private byte resolutionIndex;
        /// <summary>
        /// Scanline overlay type. UpdateScanline cycles it through 1..6, LoadSettings restores it,
        /// and it is written to the settings file.
        /// </summary>
        private int scanlineType;

        /// <summary>
        /// Current screen. Update, Draw and the back-button handling all switch on it.
        /// </summary>
        public MenuState state;
        /// <summary>
        /// State to return to when a question prompt is answered or cancelled. It is set together
        /// with oldIndex by every prompt opener.
        /// </summary>
        private MenuState stateOld;

        /// <summary>
        /// Binding being captured while in the settingKey state. UpdateSettingKey treats null as
        /// capture finished and returns to the controls list.
        /// </summary>
        private Button buttonToChange;

        /// <summary>
        /// Frames spent waiting in settingKey. Input is ignored until the count passes 30, so the
        /// accept press that opened capture is not taken as the new binding. StopSettingButton
        /// restarts it after each capture.
        /// </summary>
        private int settingcooldown;

        /// <summary>
        /// Vertical offset of the first credits line from the camera center. It starts 160 units
        /// below and shrinks each frame while the credits scroll.
        /// </summary>
        private float creditsY = 160f;

        /// <summary>
        /// Distance between menu rows in world units. The credits use 0.8 of it and the controls
        /// table uses 0.66 of it.
        /// </summary>
        private int fontSpacing = 20;

        /// <summary>
        /// Horizontal bob added to the selection arrow, recomputed each Update as 2*sin(t*pi*0.1).
        /// It therefore swings between -2 and 2 with a 20-frame period.
        /// </summary>
        private float floating;
        /// <summary>
        /// Frames that left or right has been held on a slider. After 30 frames the value changes
        /// every frame. The volume sliders and ChangeColor share this counter, and each resets it
        /// when neither direction is held.
        /// </summary>
        private float heldTimer;

        /// <summary>
        /// Font used by every menu row. The 0.25 scale applies to all of them, with the credits and
        /// controls table scaling it down further.
        /// </summary>
        private SpriteFont fontUsed;
        private float fontScale = 0.25f;

        /// <summary>
        /// Menu select sound, fetched from ContentBank on the first PlayMenuSound call and reused
        /// afterwards.
        /// </summary>
        private SoundEffect boop;

        /// <summary>
        /// Frames up or down has been held in a list. When it reaches 15 the cursor steps and the
        /// counter restarts, which gives the auto-repeat in MoveInMenu.
        /// </summary>
        private int MenuUpDownTimer;

        /// <summary>
        /// True when the save list was opened through continue and false when opened through new
        /// game. It decides the save list title, whether empty slots are dimmed, and what accepting
        /// a slot does.
        /// </summary>
        private bool loadSave;

        /// <summary>
        /// Rotation of each of the six cloud layers in radians. Update changes it each menu frame
        /// and wraps it to the 0..2π range.
        /// </summary>
        private float[] CloudRots;
        private Texture2D[] Clouds;

        /// <summary>
        /// Animated logo sprite. Update freezes it on row 10, frame 4 for a random number of frames
        /// before letting it play through again.
        /// </summary>
        private QuickAnimData Logo;

        private Texture2D Peak1;
        private Texture2D Peak2;
        private Texture2D Peak3;
        private Texture2D Peak4;

        /// <summary>
        /// Offsets added to the Y of the four mountain layers in Draw. While MovePeak is set they
        /// grow by their PeakSpeed every frame, and ResetIntro puts them back to 0.
        /// </summary>
        private float PeakAdjust1 = 0, PeakAdjust4 = 0, PeakAdjust2 = 0, PeakAdjust3 = 0;

        /// <summary>
        /// Per-frame growth of the matching PeakAdjust. Peak4 moves fastest at 0.65 and Peak1
        /// slowest at 0.15. PeakSpeed1 is also the base speed for the cloud offsets.
        /// </summary>
        private float PeakSpeed1 = 0.15f, PeakSpeed4 = 0.65f, PeakSpeed2 = 0.3f, PeakSpeed3 = 0.45f;

        /// <summary>
        /// Vertical offsets of the six clouds, subtracted from their Y in Draw while MovePeak is
        /// set. ResetIntro zeroes them, so they must exist before it is called.
        /// </summary>
        private float[] CloudAdjusts;

        /// <summary>
        /// The settings path is built with Path.Combine from these two parts. WriteSettings creates
        /// the directory when it is missing, but LoadSettings does nothing at all when the
        /// directory is absent.
        /// </summary>
        private static String saveName = "LanneRiaSettings.data";
        private static String savePath = "Content/Data";

        /// <summary>
        /// Toggled by a motion sequence on the title menu. In this mode the clouds turn at 150
        /// instead of 4 times the base step, the logo frame delay drops to 2, and logo holds
        /// shorten to RNG.GetI(20, 60).
        /// </summary>
        public bool Secret;

        /// <summary>
        /// Frame counter advanced on every Update and used only to compute floating.
        /// </summary>
        int t = 0;

        /// <summary>
        /// Frames left to hold the logo on row 10, frame 4. Initialize sets it to 180 for the first
        /// hold.
        /// </summary>
        int LogoHold = 0;

        /// <summary>
        /// TextAlpha fades menu and intro text in and out. LogoAlpha fades the logo, which is set
        /// to 0 when the intro ends and back to 1 once the game state leaves the menu.
        /// </summary>
        float TextAlpha = 1;
        float LogoAlpha = 1;
        /// <summary>
        /// Set by StartNewGameEvent. While it is true, Update fades the menu text out, runs
        /// UpdateIntro instead of menu input, and skips all menu handling.
        /// </summary>
        bool DoingIntro = false;

        /// <summary>
        /// True while the current intro page is fading out. UpdateIntro clears it when the next
        /// page is chosen or the intro ends.
        /// </summary>
        bool ChangeIntroText = false;
        /// <summary>
        /// When true, Draw slides the mountain and cloud layers every frame. It is set on the last
        /// intro page and when continuing a save.
        /// </summary>
        bool MovePeak = false;

        /// <summary>
        /// Page of IntroText currently shown. UpdateIntro advances it after each fade-out, and
        /// DrawIntro reads it.
        /// </summary>
        int IntroIndex = 0;

        /// <summary>
        /// Frames left at full opacity before the current intro page starts fading out.
        /// </summary>
        int IntroDelay = 0;

        /// <summary>
        /// Frames the intro text stays invisible before fading in: 80 before the first page and 60
        /// between pages. Pressing start sets it to 0.
        /// </summary>
        int IntroStayHid = 60;

        /// <summary>
        /// Selection arrow texture, loaded on the first Draw call. DrawArrow relies on it, so the
        /// Draw* methods expect Draw to have run at least once.
        /// </summary>
        Texture2D arrow;
        #region Start
        /// <summary>
        /// Must run before Update or Draw. It resolves resolutionIndex from the live resolution,
        /// loads the cloud, logo and peak textures, and resets animation and intro state. It then
        /// loads the settings and immediately writes them back, so the file reflects what was
        /// applied, including defaults chosen by NewSetup.
        /// </summary>
        public void Initialize(Game1 Game)
        {
            if (instance == null)
            {
                instance = this;
            }
            game = Game;
            index = 0;
            // Built in the same "WxH" form as the resolutions entries, so a 1280 by 720 window
            // matches index 4. If no entry matches, resolutionIndex is left unchanged.
            string str = Resolution.getWidth + "x" + Resolution.getHeight;
            for (byte i = 0; i < resolutions.Length; i++)
            {
                if (resolutions[i] == str)
                {
                    resolutionIndex = i;
                    break;
                }
            }
            Clouds = new Texture2D[6];
            CloudRots = new float[6];
            CloudAdjusts = new float[6];
            // Texture names run from TheCloud1 to TheCloud6 while the arrays are zero-based, hence
            // the i - 1.
            for (int i = 1; i <= 6; i++)
            {
                string name = "TheCloud" + i;
                Clouds[i - 1] = ContentBank.instance.GetTexture(name);
                // Each cloud starts at its own random angle, so the layers are not aligned when
                // the menu first appears.
                CloudRots[i - 1] = RNG.GetF(0, 6.2731853f);
            }

            // The 395 by 124 frame size matches the origin (197.5, 62) used when Draw renders the
            // logo, which centers it on its position.
            Logo = new QuickAnimData(ContentBank.instance.GetTexture("TheLogo"), 395, 124, 5, 0, 5,6, 0, true);
            Logo.InitializeRows(0, 10, 0);
            // Starts on row 10, frame 4, the frame Update freezes on, with a 180-frame hold before
            // the first play.
            Logo.row = 10;
            Logo.cFrame = 4;
            LogoHold = 180;
            Peak1 = ContentBank.instance.GetTexture("ThePeak1");
            Peak2 = ContentBank.instance.GetTexture("ThePeak2");
            Peak3 = ContentBank.instance.GetTexture("ThePeak3");
            Peak4 = ContentBank.instance.GetTexture("ThePeak4");
            t = 0;

            floating = 0;
            creditsY = 160f;
            fontUsed = ContentBank.instance.mainFont54;

            fontScale = 0.25f;
            // Default before LoadSettings, which overwrites it when a settings file exists.
            scanlineType = 1;

            Secret = false;

            LogoAlpha = 1;
            TextAlpha = 1;
            DoingIntro = false;
            ChangeIntroText = false;
            MovePeak = false;

            IntroIndex = 0;

            // The first page's hold is four frames per character. For example, a 30-character page
            // stays fully visible for 120 frames.
            IntroDelay = IntroText[0].Length * 4;

            IntroStayHid = 80;
            // LoadSettings applies the file, or NewSetup's defaults when the file is missing.
            // WriteSettings then saves the applied values, which creates the file on first run.
            LoadSettings();
            WriteSettings();
        }

        /// <summary>
        /// Rewinds the intro and the mountain and cloud slide without reloading anything. It must
        /// not be called before Initialize, because CloudAdjusts is only allocated there.
        /// </summary>
        public void ResetIntro()
        {
            LogoAlpha = 1;
            TextAlpha = 1;
            DoingIntro = false;
            ChangeIntroText = false;
            MovePeak = false;

            IntroIndex = 0;

            IntroDelay = IntroText[0].Length * 4;

            IntroStayHid = 80;


            PeakAdjust1 = 0; PeakAdjust4 = 0; PeakAdjust2 = 0; PeakAdjust3 = 0;

            for (int i = 0; i < CloudAdjusts.Length; i++)
                CloudAdjusts[i] = 0;
        }

        /// <summary>
        /// Reads the XML settings and pushes each value directly into Resolution, AudioManager, the
        /// player, Scanline and GameManager. If the directory is missing, nothing is applied, not
        /// even defaults. If the directory exists but the file does not, NewSetup picks defaults
        /// instead.
        /// </summary>
        private void LoadSettings()
        {
            if (Directory.Exists(savePath))
            {
                string path = Path.Combine(savePath, saveName);
                if (File.Exists(path))
                {
                    Settings d = new Settings();
                    XMLHandler.XMLLoad<Settings> xmlLoader = new XMLHandler.XMLLoad<Settings>();
                    d = xmlLoader.LoadData(path);

                    // Matches the saved windowed size against the list. A size that is not listed
                    // leaves resolutionIndex at the value Initialize found.
                    for (byte i = 0; i < resolutions.Length; i++)
                    {
                        if (resolutions[i] == d.resolutionWidth + "x" + d.resolutionHeight)
                        {
                            resolutionIndex = i;
                            break;
                        }
                    }

                    // In fullscreen the display uses the monitor's current mode. The saved
                    // windowed size is still passed to SetupWindowed, so leaving fullscreen later
                    // returns to it.
                    int w = (d.fullScreen) ? GraphicsAdapter.DefaultAdapter.CurrentDisplayMode.Width : d.resolutionWidth;
                    int h = (d.fullScreen) ? GraphicsAdapter.DefaultAdapter.CurrentDisplayMode.Height : d.resolutionHeight;
                    Resolution.SetResolution(w, h, d.fullScreen);
                    Resolution.SetupWindowed(d.resolutionWidth, d.resolutionHeight);
                    // The window border is applied only through game.Window.
                    // Resolution.BorderlessWindow keeps the flag so WriteSettings can store it
                    // again.
                    Resolution.BorderlessWindow = d.borderlessWindow;
                    game.Window.IsBorderless = Resolution.BorderlessWindow;

                    // Music goes through a setter, while sound is assigned directly. SetVolumes
                    // then applies both.
                    AudioManager.SetMasterMusicVolume(d.musicVolume);
                    AudioManager.MasterSound = d.soundVolume;
                    AudioManager.SetVolumes();

                    // The file field relativeDashing carries the player's absoluteDashing flag.
                    // WriteSettings writes it the same way, so the value round-trips unchanged.
                    GameManager.GetPlayer().absoluteDashing = d.relativeDashing;

                    // Scanline color channels are stored as separate R, G, B and A values and
                    // rebuilt into one Color here. The type is then applied through SetType.
                    Scanline.color = new Color(d.scanlineR, d.scanlineG, d.scanlineB, d.scanlineA);
                    scanlineType = d.scanlineType;
                    Scanline.SetType(scanlineType);
                    GameManager.showTime = d.speedrunUI;
                    // The file field effectsNormal carries GameManager's lowQ flag, mirrored by
                    // WriteSettings.
                    GameManager.instance.lowQ = d.effectsNormal;
                    GameManager.instance.QuickSwapStyle = d.quickswap;
                    // Only styles 1 to 3 are handled by the quick-swap screens. Any other stored
                    // value, such as 0 or 7, falls back to 1.
                    if (GameManager.instance.QuickSwapStyle <= 0 || GameManager.instance.QuickSwapStyle >= 4) GameManager.instance.QuickSwapStyle = 1;
                }
                else
                {
                    NewSetup();
                }
            }
        }

        /// <summary>
        /// First-run defaults: music 0.3, sound 0.6, absolute dashing, quick-swap style 1, and a
        /// window size chosen from the monitor width.
        /// </summary>
        private void NewSetup()
        {
            AudioManager.MasterMusic = 0.3f;
            AudioManager.MasterSound = 0.6f;
            GameManager.GetPlayer().absoluteDashing = true;
            GameManager.instance.QuickSwapStyle = 1;

            // Displays 2600 or more wide fall through every test below and keep this 1280x720
            // starting size.
            int w = 1280,
                h = 720;
            // Worked case: a 1600-wide display fails the first three tests and takes the
            // under-2000 branch, giving 1280x720. A 2400-wide display gets 1920x1080.
            if (GraphicsAdapter.DefaultAdapter.CurrentDisplayMode.Width < 700)
            {
                // 384x216 and 1024x576 are not in resolutions. For these two branches the lookup
                // below finds nothing, and resolutionIndex keeps its earlier value.
                w = 384;
                h = 216;
            }
            else if (GraphicsAdapter.DefaultAdapter.CurrentDisplayMode.Width < 1050)
            {
                w = 768;
                h = 432;
            }
            else if (GraphicsAdapter.DefaultAdapter.CurrentDisplayMode.Width < 1300)
            {
                w = 1024;
                h = 576;
            }
            else if (GraphicsAdapter.DefaultAdapter.CurrentDisplayMode.Width < 2000)
            {
                w = 1280;
                h = 720;
            }
            else if (GraphicsAdapter.DefaultAdapter.CurrentDisplayMode.Width < 2600)
            {
                w = 1920;
                h = 1080;
            }

            for (byte i = 0; i < resolutions.Length; i++)
            {
                if (resolutions[i] == w + "x" + h)
                {
                    resolutionIndex = i;
                    break;
                }
            }
            // Whether the game starts fullscreen depends on SteamManager.IsSteamRunning. The same
            // size is also recorded as the windowed size.
            Resolution.SetResolution(w, h, SteamManager.IsSteamRunning);
            Resolution.SetupWindowed(w, h);
        }

        /// <summary>
        /// Snapshots the live settings into a Settings object and saves it as XML, creating the
        /// directory when needed. It runs after Initialize and when leaving options, the save list
        /// or the quick-swap screen.
        /// </summary>
        private void WriteSettings()
        {
            if (!Directory.Exists(savePath))
            {
                Directory.CreateDirectory(savePath);
            }

            Settings d = new Settings();
            // The windowed size is stored rather than the current size, so saving while fullscreen
            // does not replace the saved window size with the monitor size.
            d.resolutionWidth = Resolution.getWidthWindowed;
            d.resolutionHeight = Resolution.getHeightWindowed;
            d.fullScreen = Resolution.getFullScreen;
            d.borderlessWindow = Resolution.BorderlessWindow;

            d.musicVolume = AudioManager.MasterMusic;
            d.soundVolume = AudioManager.MasterSound;

            d.relativeDashing = GameManager.GetPlayer().absoluteDashing;

            d.scanlineR = Scanline.color.R;
            d.scanlineG = Scanline.color.G;
            d.scanlineB = Scanline.color.B;
            d.scanlineA = Scanline.color.A;
            d.scanlineType = scanlineType;
            d.speedrunUI = GameManager.showTime;
            d.effectsNormal = GameManager.instance.lowQ;
            d.quickswap = GameManager.instance.QuickSwapStyle;

            var settingsFile = Path.Combine(savePath, saveName);
            XMLHandler.XMLSave.SaveData(d, settingsFile);
        }
        #endregion

        #region Update
        /// <summary>
        /// Per-frame driver. It advances the cloud and logo animations and handles the intro and
        /// text fades. Then, unless a fade-to-black or the intro is running, it processes the
        /// shared back button and dispatches to the current state's update method.
        /// </summary>
        public void Update()
        {

            t++;
            // With t counting frames, t*pi*0.1 completes a full sine cycle every 20 frames, scaled
            // to ±2 units.
            floating = 2f * (float)Math.Sin(t * Math.PI * 0.1f);
            if (game.GameState == GameStatus.menu)
            {
                for (int i = 0; i < CloudRots.Length; i++)
                {
                    // s scales every cloud's step. Normally cloud 0 turns 0.0004 radians per
                    // frame, and in Secret mode it turns 0.015.
                    int s = (Secret) ? 150 : 4;
                    // Clouds 0, 3 and 4 turn one way and 1, 2 and 5 the other. Pairs 0-1, 2-3 and
                    // 4-5 use one, two and three times the base step.
                    switch (i)
                    {
                        case 0:
                            CloudRots[i] += 0.0001f * s;
                            break;
                        case 1:
                            CloudRots[i] -= 0.0001f * s;
                            break;
                        case 2:
                            CloudRots[i] -= 0.0002f * s;
                            break;
                        case 3:
                            CloudRots[i] += 0.0002f * s;
                            break;
                        case 4:
                            CloudRots[i] += 0.0003f * s;
                            break;
                        default:
                            CloudRots[i] -= 0.0003f * s;
                            break;
                    }

                    // Values past either end wrap to the opposite end. Since 0 and 2π are the same
                    // orientation, the clouds do not visibly jump.
                    if (CloudRots[i] > Math.PI * 2)
                    {
                        CloudRots[i] = 0;
                    }
                    else if (CloudRots[i] < 0)
                    {
                        CloudRots[i] = MathHelper.TwoPi;
                    }
                }
            }

            // The logo only animates on the title screen and in the pause menu.
            if (game.GameState == GameStatus.pause || game.GameState == GameStatus.menu)
            {
                // When the animation arrives at row 10, frame 3 with no hold left, a new hold of
                // RNG.GetI(120, 180) frames is queued, or RNG.GetI(20, 60) in Secret mode. It
                // starts counting down once frame 4 is shown.
                if (LogoHold <= 0 && Logo.row == 10 && Logo.cFrame == 3)
                {
                    LogoHold = RNG.GetI(120,180);
                    if (Secret)
                        LogoHold = RNG.GetI(20, 60);
                }

                // On row 10, frame 4 the animation stays frozen until the hold runs out. On any
                // other frame it advances normally.
                if (Logo.row == 10 && Logo.cFrame == 4)
                {
                    LogoHold--;
                    if (LogoHold <= 0)
                        Logo.Animate();
                }
                else
                Logo.Animate();
            }

            // Starting the intro first fades the menu text out at 0.034 per frame, which takes
            // about 30 frames from full. It then switches to the intro state and hands each later
            // frame to UpdateIntro.
            if (DoingIntro)
            {
                if (state != MenuState.intro)
                {
                    TextAlpha -= 0.034f;
                    if (TextAlpha <= 0)
                    {
                        TextAlpha = 0;
                        state = MenuState.intro;
                    }
                }
                else
                {
                    UpdateIntro();
                }
            }
            else if (GameManager.GameState != GameStatus.menu)
            {
                LogoAlpha = TextAlpha = 1;
            }
            else if (!game.fadeToBlack && state != MenuState.credits)
            {
                TextAlpha += 0.034f;
                if (TextAlpha > 1)
                {
                    TextAlpha = 1;
                }
            }

            // No menu input is read while a fade-to-black or the intro runs. A press during that
            // time therefore cannot change state or add further EventManager handlers.
            if (game.fadeToBlack || DoingIntro)
            {
                return;
            }

            // Every accept press plays the select sound here, whatever the state, before the
            // state's own handler acts on it.
            if (PlayerInput.MenuAcceptPressed()) PlayMenuSound();

            // Back is handled before the state dispatch, and the new state's handler first runs on
            // the next frame. The settingKey, question and intro states are not listed, so back
            // does nothing in them here; question handles back itself.
            if (PlayerInput.MenuBackPressed())
            {
                switch (state)
                {
                    // On the title screen back does nothing in the main menu. In the pause menu it
                    // resumes the game and resets the cursor.
                    case MenuState.mainMenu:
                        if (game.GameState == GameStatus.pause)
                        {
                            game.GameState = GameStatus.game;
                            index = 0;
                        }
                        break;
                    // Leaving the save list or options this way writes the settings file.
                    case MenuState.loadsave:
                    case MenuState.options:
                        WriteSettings();
                        state = MenuState.mainMenu;
                        index = 0;
                        break;
                    case MenuState.credits:
                        state = MenuState.mainMenu;
                        index = 0;
                        break;
                    // These sub-screens save the key layout, not the settings file, and go back to
                    // options. Video setting changes are written when options is left later.
                    case MenuState.controls:
                    case MenuState.resetControls:
                    case MenuState.settingResolution:
                    case MenuState.quickswap:
                        PlayerInput.WriteLayout();
                        index = 0;
                        state = MenuState.options;
                        break;
                    // The scanline screen is nested inside video settings, so back returns there
                    // rather than to options.
                    case MenuState.scanline:
                        index = 0;
                        state = MenuState.settingResolution;
                        break;
                }
            }

            // The intro has no case here because UpdateIntro is driven from the DoingIntro branch
            // above, which returns before this point.
            switch (state)
            {
                case MenuState.mainMenu:
                    UpdateMainMenu();
                    break;
                case MenuState.options:
                    UpdateOptions();
                    break;
                case MenuState.controls:

                    UpdateControls();
                    break;
                case MenuState.resetControls:
                    UpdateResetControls();
                    break;
                case MenuState.settingKey:
                    UpdateSettingKey();
                    break;
                case MenuState.settingResolution:
                    UpdateVideoSettings();
                    break;
                case MenuState.credits:
                    UpdateCredits();
                    break;
                case MenuState.question:
                    UpdateQuestion();
                    break;
                case MenuState.scanline:
                    UpdateScanline();
                    break;
                case MenuState.loadsave:
                    UpdateChooseSave();
                    break;
                case MenuState.quickswap:
                    UpdateQuickSwap();
                    break;
            }
        }
        #endregion

        #region Updates

        /// <summary>
        /// The same mainMenu state serves both the title menu and the pause menu. game.GameState
        /// decides which handler runs.
        /// </summary>
        private void UpdateMainMenu()
        {
            if (game.GameState == GameStatus.pause)
            {
                PauseMenu();
                return;
            }
            NormalMenu();
        }

        private void NormalMenu()
        {
            MoveInMenu(MainMenu.Length);
            if (PlayerInput.MenuAcceptPressed())
            {

                switch (index)
                {
                    // Continue and new game open the same save list. loadSave records which one
                    // was chosen for UpdateChooseSave and DrawChooseSave.
                    case 0:
                        index = 0;
                        state = MenuState.loadsave;
                        loadSave = true;
                        break;
                    case 1:
                        index = 0;
                        state = MenuState.loadsave;
                        loadSave = false;
                        break;
                    case 2:
                        index = 0;
                        state = MenuState.options;
                        break;
                    case 3:
                        index = 0;
                        // Credits restart from the bottom each time. Text alpha is zeroed so the
                        // Update fade-in stays off while they scroll.
                        creditsY = 160f;
                        TextAlpha = 0;
                        state = MenuState.credits;
                        break;
                    // Every prompt is opened the same way: remember index and state, put the
                    // cursor on row 3, set the prompt text, then subscribe the yes handler and
                    // clear stale no handlers.
                    case 4:
                        oldIndex = index;
                        index = 3;
                        stateOld = state;
                        state = MenuState.question;
                        Question[0] = "确定退出？";
                        EventManager.yesAnswerEvents += QuitTheGame;
                        EventManager.ClearNoAnswerEvents();
                        break;
                }
            }
            // The two motion sequences toggle hidden modes. The first flips
            // GameManager.CartoonLook. The second flips Secret and switches the logo frame delay
            // between 2 and 6.
            if (PlayerInput.GetMotion("UUDDUDUDLRLRUD"))
            {
                AudioManager.PlaySound("DebugEnabled", 0.5f, 0, 0);
                GameManager.CartoonLook = !GameManager.CartoonLook;
            }
            else if (PlayerInput.GetMotion("UDUDUDUDUDUDUDUDUDUD"))
            {
                AudioManager.PlaySound("DebugEnabled", 0.5f, 0, 0);
                Secret = !Secret;
                if (Secret)
                {
                    Logo.delay = 2;
                }
                else
                    Logo.delay = 6;
            }
        }

        /// <summary>
        /// Each page goes through a cycle: wait IntroStayHid frames, fade in at 0.025 per frame (40
        /// frames), hold IntroDelay frames at full opacity, then fade out at the same rate and
        /// advance. Pressing start skips the wait and the hold of the current page, but not its
        /// fades.
        /// </summary>
        private void UpdateIntro()
        {
            // Start is ignored while a page is fading out, so a press cannot cut into the next
            // page's wait before it begins.
            if (PlayerInput.start.pressed && !ChangeIntroText)
            {
                IntroDelay = 0;
                IntroStayHid = 0;
            }

            if (ChangeIntroText)
            {
                TextAlpha -= 0.025f;

                if (TextAlpha <= 0)
                {
                    TextAlpha = 0;
                    // The page advances only once it is fully transparent, so DrawIntro never
                    // switches text while it is visible.
                    IntroIndex++;
                    // After the last page the game start is queued behind the fade. The menu is
                    // reset to the main menu with the logo hidden, and DoingIntro is cleared so
                    // normal Update handling resumes.
                    if (IntroIndex >= IntroText.Length)
                    {
                        JustStartIt();

                        state = MenuState.mainMenu;
                        index = 0;
                        LogoAlpha = 0;
                        ChangeIntroText = false;
                        DoingIntro = false;
                    }
                    else
                    {
                        ChangeIntroText = false;
                        // Later pages wait 60 frames invisible, instead of the 80 used before the
                        // first page.
                        IntroStayHid = 60;
                    }
                }
            }
            else
            {
                if (IntroStayHid > 0)
                {
                    IntroStayHid--;
                    return;
                }
                TextAlpha += 0.025f;

                if (TextAlpha >= 1)
                {
                    TextAlpha = 1;

                    IntroDelay--;

                    if (IntroDelay <= 0)
                    {
                        // The delay is computed here from the page just shown, because IntroIndex
                        // advances only after the fade-out. For example, a 25-character page sets
                        // the next hold to 100 frames.
                        IntroDelay = IntroText[IntroIndex].Length * 4;
                        ChangeIntroText = true;

                        // IntroIndex - 1 equals Length - 2 only when IntroIndex is the last page,
                        // which is 6 for the seven pages here. The music call and MovePeak
                        // therefore start as the final page begins to fade out.
                        if (IntroIndex - 1 == IntroText.Length - 2)
                        {
                            AudioManager.PlayMusic(AudioManager.getPlayingSong, true, 0, 0.001f, false);
                            MovePeak = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Yes handler of the title-screen quit prompt.
        /// </summary>
        public void QuitTheGame()
        {
            game.Exit();
        }

        /// <summary>
        /// Yes handler for the new-game prompts, and called directly when a new game goes into an
        /// empty slot. It only sets DoingIntro; Update then runs the intro, whose end calls
        /// JustStartIt.
        /// </summary>
        public void StartNewGameEvent()
        {
            DoingIntro = true;
        }

        /// <summary>
        /// Queues StartNewGame to run after the fade-out. It subscribes with +=, so each call adds
        /// another handler to EventsAfterFadeOut.
        /// </summary>
        public void JustStartIt()
        {
            game.StartFadeToBlack(0f, 75, 0.01f, true);
            EventManager.EventsAfterFadeOut += StartNewGame;
        }

        /// <summary>
        /// Builds a fresh run. It resets global progress and all boss flags, moves to the new-game
        /// room, and writes the save at the start position so the selected slot has a file. It then
        /// resets every room's objects, extras and interactables.
        /// </summary>
        public void StartNewGame()
        {
            index = 0;
            state = MenuState.mainMenu;
            ResetPlayerDataAndStuff();

            GameManager.BossFinalKilled = GameManager.BossMonasteryKilled = GameManager.BossRidgeKilled = GameManager.BossCentaurKilled = false;
            GameManager.BossFinalNoDamage = GameManager.BossMonasteryNoDamage = GameManager.BossRidgeNoDamage = GameManager.BossCentaurNoDamage = false;

            RoomManager.instance.ChangeRoomTo(GameManager.NewGameRoomID, true, true, false);
            SaveGame.instance.WriteData(GameManager.NewGameStartPosition);
            game.GameState = GameStatus.game;
            foreach (Room r in RoomManager.instance.rooms)
            {
                r.ResetRoomObjects();
                r.ResetRoomExtras();
                r.ResetInteractables();
            }
            ShowText.StopText();
            // Shows the area title in orange, then starts a color lerp toward red.
            ShowText.SetText("恶魔峰", 0.4f, Color.MonoGameOrange, Vector2.Zero, 210, 120);
            ShowText.SetColorLerp(Color.Red, 105, 0.01f);
        }

        /// <summary>
        /// Fade-out handler for continuing. It resets global state, then, if the selected slot's
        /// file exists, reads and applies it and enters the game. The room checks below run even
        /// when no file was found.
        /// </summary>
        private void SaveGameStuff()
        {
            index = 0;
            index = 0;
            state = MenuState.mainMenu;
            ResetPlayerDataAndStuff();

            if (SaveGame.instance.fileExists())
            {
                RoomManager.forceShow = true;
                SaveGame.instance.ReadData();
                SaveGame.instance.LoadSave();
                game.GameState = GameStatus.game;
            }
            // For rooms 25 and 28, and only while FirstTimeAtCentral is set, room 25 shows the
            // area title and room 28 only stops any text on screen.
            if (RoomManager.instance.currentRoom.roomID == 25)
            {
                if (GameManager.FirstTimeAtCentral)
                {
                    ShowText.StopText();
                    ShowText.SetText("恶魔峰", 0.4f, Color.MonoGameOrange, Vector2.Zero, 210, 120);
                    ShowText.SetColorLerp(Color.Red, 105, 0.01f);
                }
            }
            else if (RoomManager.instance.currentRoom.roomID == 28)
            {
                if (GameManager.FirstTimeAtCentral)
                {
                    ShowText.StopText();
                }
            }
        }

        /// <summary>
        /// Yes handler of the New Game+ prompt. It calls the music and fade, then queues
        /// NewGamePlus after the fade-out.
        /// </summary>
        public void NewGamePlusEvent()
        {
            AudioManager.PlayMusic(AudioManager.getPlayingSong, true, 0, 0.005f,false);
            game.StartFadeToBlack(0f, 75, 0.02f, true);
            EventManager.EventsAfterFadeOut += NewGamePlus;
        }

        /// <summary>
        /// Starts a new run that carries over parts of the selected save. Power-ups, sub-weapon
        /// counts and visibility, the current sub-weapon, pickups, map, time, counters and gold are
        /// kept. Levers, unique kills, triggers, chests and boss flags are cleared, and the save is
        /// rewritten at the new-game start position.
        /// </summary>
        public void NewGamePlus()
        {
            index = 0;
            state = MenuState.mainMenu;
            ResetPlayerDataAndStuff();

            GameManager.BossFinalKilled = GameManager.BossMonasteryKilled = GameManager.BossRidgeKilled = GameManager.BossCentaurKilled = false;
            GameManager.BossFinalNoDamage = GameManager.BossMonasteryNoDamage = GameManager.BossRidgeNoDamage = GameManager.BossCentaurNoDamage = false;

            RoomManager.instance.ChangeRoomTo(GameManager.NewGameRoomID, true, true, false);
            SaveGame.SaveData d = SaveGame.instance.GetData();
            Player p = GameManager.GetPlayer();
            p.Position = GameManager.NewGameStartPosition;
            p.HP = GameManager.GetPlayer().maxHP;
            p.powerups.Init(d.PowerUps);
            p.facingRight = true;
            // Each entry has the form "name:count:visible", where "1" means visible. A count above
            // the weapon's countMax is clamped, so a stored 12 with a maximum of 10 becomes 10.
            for (int i = 0; i < d.Subs.Count; i++)
            {
                string info = d.Subs[i];
                string subName = info.Split(':')[0];
                string subCount = info.Split(':')[1];
                bool subVisible = info.Split(':')[2] == "1";

                // Enum.Parse throws when the name is not an ItemEnum member. First throws when no
                // player sub-weapon matches that item.
                ItemEnum subie = (ItemEnum)Enum.Parse(typeof(ItemEnum), subName);
                int count = RNG.IntFromString(subCount, 0);
                SubWeapon s = GameManager.GetPlayer().subweapons.First(item => item.sub == subie);
                if (s != null)
                {
                    s.count = count;
                    s.visibleInInventory = subVisible;
                    if (s.count > s.countMax)
                        s.count = s.countMax;
                }
            }
            // A current sub-weapon of None leaves curSubweapon as GameManager.Reset left it.
            ItemEnum ie = (ItemEnum)Enum.Parse(typeof(ItemEnum), d.CurrentSub);
            if (ie != ItemEnum.None)
            {
                GameManager.GetPlayer().curSubweapon = GameManager.GetPlayer().subweapons.First(item => item.sub == ie);
            }
            // These lists are emptied in the loaded data before being handed to GameManager and
            // LoadLeverData below, so the new run starts with none of them.
            d.Levers.Clear();
            d.KilledUniqueEnemies.Clear();
            d.TriggeredTriggers.Clear();
            d.CollectedChests.Clear();
            SaveGame.instance.LoadPickupData(d.Pickups);
            SaveGame.instance.LoadLeverData(d.Levers);
            // Time data is carried over, so the play timer continues from the old save.
            SaveGame.instance.LoadTimeData(d.Time);
            AreaMapHandler.LoadMapData(d.MapData);
            GameManager.KillCount = d.KillCount;
            GameManager.KilledEnemies = d.KilledEnemies;
            GameManager.KilledUniqueEnemies = d.KilledUniqueEnemies;
            GameManager.TriggeredUniqueTriggers = d.TriggeredTriggers;
            GameManager.CollectedChests = d.CollectedChests;
            GameManager.TimesSaved = d.TimesSaved;
            GameManager.TimesDied = d.TimesDied;
            GameManager.SetGold(d.Gold);
            GameManager.GoldSpend = d.GoldSpend;
            GameManager.GoldAllTime = d.GoldAllTime;
            GameManager.GetGameUI().Reset();
            GameManager.PropsDestroyed = d.PropsDestroyed;
            GameManager.VisitedSaveRooms = d.VisitedSaveRooms;
            // Forced true so the first-visit behaviour in SaveGameStuff's room checks can happen
            // again in the new run.
            GameManager.FirstTimeAtCentral = true;
            GameManager.TalkedToAbilityShop = d.TalkedToAbilityShop;
            GameManager.TalkedToItemShop = d.TalkedToItemShop;
            GameManager.BossFinalKilled = GameManager.BossMonasteryKilled = GameManager.BossRidgeKilled = GameManager.BossCentaurKilled = false;
            GameManager.BossFinalNoDamage = GameManager.BossMonasteryNoDamage = GameManager.BossRidgeNoDamage = GameManager.BossCentaurNoDamage = false;

            foreach (Room r in RoomManager.instance.rooms)
            {
                r.ResetRoomObjects();
                r.ResetRoomExtras();
                r.ResetInteractables();
            }

            // Rewrites the slot at the new-game start position, so continuing later resumes the
            // New Game+ run instead of the finished save.
            SaveGame.instance.WriteData(GameManager.NewGameStartPosition);
            game.GameState = GameStatus.game;
            ShowText.StopText();
            ShowText.SetText("恶魔峰", 0.4f, Color.MonoGameOrange, Vector2.Zero, 210, 120);
            ShowText.SetColorLerp(Color.Red, 105, 0.01f);
        }

        /// <summary>
        /// Common reset used by all three start paths. In debug god mode, or when only some maps
        /// were loaded, Debug.Omnipotent is applied after the reset.
        /// </summary>
        public void ResetPlayerDataAndStuff()
        {
            AreaMapHandler.ResetMapData();
            SpeedRun.Reset();
            GameManager.Reset();
            if ((Debug.god || Debug.loadedOnlyPartOfMaps))
            {
                Debug.Omnipotent();
            }
        }

        /// <summary>
        /// The sound is fetched once and cached in boop. Two of the PlaySound arguments are
        /// randomized on each press.
        /// </summary>
        public void PlayMenuSound()
        {
            if (boop == null)
            {
                boop = ContentBank.instance.GetSFX("menu_select");
            }
            AudioManager.PlaySound(boop, RNG.GetF(0.1F, 0.2F), RNG.GetF(-0.1F, 0.1F), 0);
        }

        /// <summary>
        /// Shared cursor mover for list screens. A press moves one row at once with a sound,
        /// holding repeats every 15 frames silently, and both ends wrap. With length 5, down from
        /// row 4 goes to 0 and up from 0 goes to 4.
        /// </summary>
        private void MoveInMenu(int length)
        {
            if (PlayerInput.MenuDownHeld())
            {
                // The held branch runs first. On the frame an auto-repeat step fires it returns
                // early, so the same frame cannot also count as a press.
                MenuUpDownTimer++;
                if (MenuUpDownTimer >= 15)
                {
                    if (index + 1 > length - 1)
                    {
                        index = 0;
                    }
                    else
                    {
                        index += 1;
                    }
                    MenuUpDownTimer = 0;
                    return;
                }
            }
            else if (PlayerInput.MenuUpHeld())
            {
                MenuUpDownTimer++;
                if (MenuUpDownTimer >= 15)
                {
                    if (index - 1 < 0)
                    {
                        index = length - 1;
                    }
                    else
                    {
                        index -= 1;
                    }
                    MenuUpDownTimer = 0;
                    return;
                }
            }
            else
            {
                // Releasing both directions restarts the repeat delay.
                MenuUpDownTimer = 0;
            }

            // A fresh press resets the repeat counter, so the first auto-repeat comes a full 15
            // frames after the press.
            if (PlayerInput.MenuDownPressed())
            {
                PlayMenuSound();
                if (index + 1 > length - 1)
                {
                    index = 0;
                }
                else
                {
                    index += 1;
                }
                MenuUpDownTimer = 0;
            }
            else if (PlayerInput.MenuUpPressed())
            {
                PlayMenuSound();
                if (index - 1 < 0)
                {
                    index = length - 1;
                }
                else
                {
                    index -= 1;
                }
                MenuUpDownTimer = 0;
            }
        }

        /// <summary>
        /// Pause-menu rows share the main menu state. Only the row count and actions differ from
        /// NormalMenu.
        /// </summary>
        private void PauseMenu()
        {
            MoveInMenu(MainMenuPaused.Length);

            if (PlayerInput.MenuAcceptPressed())
            {
                switch (index)
                {
                    // Resuming leaves index unchanged, so the next pause starts on the row used
                    // last. Back resets it to 0 instead.
                    case 0:
                        game.GameState = GameStatus.game;
                        break;
                    case 1:
                        index = 0;
                        state = MenuState.options;
                        break;
                    // Quitting to the menu asks first. A yes answer runs game.BigBadReset.
                    case 2:
                        oldIndex = index;
                        index = 3;
                        stateOld = state;
                        state = MenuState.question;
                        Question[0] = "确定退出？";
                        EventManager.yesAnswerEvents += game.BigBadReset;
                        EventManager.ClearNoAnswerEvents();
                        break;
                }
            }
        }

        /// <summary>
        /// Credits scroll at 0.3 per frame, or 1 per frame while light attack or jump is held. They
        /// end on start or when creditsY reaches 19 units per line below zero. With the 36 lines
        /// here that is -684, about 2814 frames at the slow rate from 160.
        /// </summary>
        private void UpdateCredits()
        {
            if (PlayerInput.attackLight.held || PlayerInput.jump.held)
            {
                creditsY -= 1f;
            }
            else
            {
                creditsY -= 0.3f;
            }
            if (PlayerInput.start.pressed || creditsY <= -(Credits.Length * 19))
            {
                index = 0;
                state = MenuState.mainMenu;
            }
        }

        /// <summary>
        /// The cursor moves only between rows 2 and 3, wrapping. Accepting runs that answer's
        /// handlers and clears the other list, while back clears both. State and index are restored
        /// before the handlers run, so a handler that sets its own state wins.
        /// </summary>
        private void UpdateQuestion()
        {
            if (PlayerInput.MenuDownPressed())
            {
                if (index >= 3)
                {
                    index = 2;
                }
                else
                {
                    index++;
                }
            }
            else if (PlayerInput.MenuUpPressed())
            {
                if (index <= 2)
                {
                    index = 3;
                }
                else
                {
                    index--;
                }
            }
            // The yes list is run by EventManager. Clearing the no list afterwards keeps its
            // handlers from firing on a later prompt.
            if (index == 2 && PlayerInput.MenuAcceptPressed())
            {
                index = oldIndex;
                state = stateOld;
                EventManager.RunYesAnswerEvents();
                EventManager.ClearNoAnswerEvents();
                return;
            }
            else if (index == 3 && PlayerInput.MenuAcceptPressed())
            {
                index = oldIndex;
                state = stateOld;
                EventManager.RunNoAnswerEvents();
                EventManager.ClearYesAnswerEvents();
                return;
            }
            else if (PlayerInput.MenuBackPressed())
            {
                index = oldIndex;
                state = stateOld;
                EventManager.ClearYesAnswerEvents();
                EventManager.ClearNoAnswerEvents();
            }
        }

        /// <summary>
        /// Left and right adjust the highlighted option in place, while accept enters sub-screens
        /// or toggles. Volumes step 0.01 on each press and, after 30 held frames, 0.01 every frame.
        /// Holding right for 40 frames therefore gives 1 plus 10 steps, or 0.11.
        /// </summary>
        private void UpdateOptions()
        {
            MoveInMenu(Options.Length);
            if (index == 2)
            {
                if (PlayerInput.MenuRightPressed())
                {
                    AudioManager.AdjustMasterMusicVolume(0.01f);
                }
                else if (PlayerInput.MenuLeftPressed())
                {
                    AudioManager.AdjustMasterMusicVolume(-0.01f);
                }
                if (PlayerInput.MenuRightHeld())
                {
                    heldTimer++;
                    if (heldTimer > 30)
                    {
                        AudioManager.AdjustMasterMusicVolume(0.01f);
                    }
                }
                else if (PlayerInput.MenuLeftHeld())
                {
                    heldTimer++;
                    if (heldTimer > 30)
                    {
                        AudioManager.AdjustMasterMusicVolume(-0.01f);
                    }
                }
                else
                {
                    heldTimer = 0;
                }
            }
            else if (index == 3)
            {
                if (PlayerInput.MenuRightPressed())
                {
                    AudioManager.AdjustMasterSoundVolume(0.01f);
                }
                else if (PlayerInput.MenuLeftPressed())
                {
                    AudioManager.AdjustMasterSoundVolume(-0.01f);
                }
                if (PlayerInput.MenuRightHeld())
                {
                    heldTimer++;
                    if (heldTimer > 30)
                    {
                        AudioManager.AdjustMasterSoundVolume(0.01f);
                    }
                }
                else if (PlayerInput.MenuLeftHeld())
                {
                    heldTimer++;
                    if (heldTimer > 30)
                    {
                        AudioManager.AdjustMasterSoundVolume(-0.01f);
                    }
                }
                else
                {
                    heldTimer = 0;
                }
            }
            else if (index == 4)
            {
                // The dash mode has only two values, so either direction flips it.
                if (PlayerInput.MenuRightPressed() || PlayerInput.MenuLeftPressed())
                {
                    GameManager.GetPlayer().absoluteDashing = !GameManager.GetPlayer().absoluteDashing;
                }
            }
            else if (index == 6)
            {
                if (PlayerInput.MenuRightPressed() || PlayerInput.MenuLeftPressed())
                {
                    GameManager.showTime = !GameManager.showTime;
                }
            }
            if (PlayerInput.MenuAcceptPressed())
            {
                switch (index)
                {
                    case 0:
                        index = 0;
                        state = MenuState.settingResolution;
                        break;
                    case 1:
                        index = 0;
                        state = MenuState.controls;
                        break;
                    // Accept flips the same toggles as left and right on rows 4 and 6.
                    case 4:
                        GameManager.GetPlayer().absoluteDashing = !GameManager.GetPlayer().absoluteDashing;
                        break;
                    case 5:
                        index = 0;
                        state = MenuState.quickswap;
                        break;
                    case 6:
                        GameManager.showTime = !GameManager.showTime;
                        break;
                    // Row 7 writes the settings file before returning, like back does.
                    case 7:
                        WriteSettings();
                        index = 0;
                        state = MenuState.mainMenu;
                        break;
                }
            }
        }

        /// <summary>
        /// Accept on rows 0 to 11 chooses the PlayerInput binding to capture and enters settingKey.
        /// index is left alone, so the cursor is on the same row when capture returns here.
        /// </summary>
        private void UpdateControls()
        {
            MoveInMenu(Controls.Length);

            if (PlayerInput.MenuAcceptPressed())
            {
                switch (index)
                {
                    case 0:
                        buttonToChange = PlayerInput.up;
                        state = MenuState.settingKey;
                        break;
                    case 1:
                        buttonToChange = PlayerInput.down;
                        state = MenuState.settingKey;
                        break;
                    case 2:
                        buttonToChange = PlayerInput.left;
                        state = MenuState.settingKey;
                        break;
                    case 3:
                        buttonToChange = PlayerInput.right;
                        state = MenuState.settingKey;
                        break;
                    case 4:
                        buttonToChange = PlayerInput.jump;
                        state = MenuState.settingKey;
                        break;
                    case 5:
                        buttonToChange = PlayerInput.attackLight;
                        state = MenuState.settingKey;
                        break;
                    case 6:
                        buttonToChange = PlayerInput.attackHeavy;
                        state = MenuState.settingKey;
                        break;
                    case 7:
                        buttonToChange = PlayerInput.dashL;
                        state = MenuState.settingKey;
                        break;
                    case 8:
                        buttonToChange = PlayerInput.dashR;
                        state = MenuState.settingKey;
                        break;
                    case 9:
                        buttonToChange = PlayerInput.sub;
                        state = MenuState.settingKey;
                        break;
                    case 10:
                        buttonToChange = PlayerInput.start;
                        state = MenuState.settingKey;
                        break;
                    case 11:
                        buttonToChange = PlayerInput.select;
                        state = MenuState.settingKey;
                        break;
                    case 12:
                        index = 0;
                        state = MenuState.resetControls;
                        break;
                    case 13: // Back to Options
                        PlayerInput.WriteLayout();
                        index = 0;
                        state = MenuState.options;
                        break;
                }
            }
        }

        /// <summary>
        /// After a preset is applied the screen returns to the controls list. The layout file is
        /// saved only when the controls screens are left.
        /// </summary>
        public void UpdateResetControls()
        {
            MoveInMenu(ResetControls.Length);

            if (PlayerInput.MenuAcceptPressed())
            {
                switch (index)
                {
                    case 0:
                        index = 0;
                        PlayerInput.SetLayOutPresetOne();
                        state = MenuState.controls;
                        break;
                    case 1:
                        index = 0;
                        PlayerInput.SetLayOutPresetTwo();
                        state = MenuState.controls;
                        break;
                    case 2:
                        index = 0;
                        PlayerInput.SetLayOutPresetThree();
                        state = MenuState.controls;
                        break;
                    case 3:
                        index = 0;
                        PlayerInput.SetLayOutPresetFour();
                        state = MenuState.controls;
                        break;
                    case 4: // Back to Options
                        index = 0;
                        state = MenuState.options;
                        break;
                }
            }
        }

        /// <summary>
        /// Left and right on row 1 only move resolutionIndex, wrapping over the list. The size is
        /// applied when accept is pressed on that row, and only in windowed mode.
        /// </summary>
        public void UpdateVideoSettings()
        {
            MoveInMenu(VideoSettings.Length);
            if (index == 1)
            {
                if (PlayerInput.MenuRightPressed())
                {
                    // The increment wraps at the list length, so the byte never gets near its 255
                    // limit.
                    resolutionIndex++;
                    if (resolutionIndex >= resolutions.Length)
                    {
                        resolutionIndex = 0;
                    }
                }
                else if (PlayerInput.MenuLeftPressed())
                {
                    // resolutionIndex - 1 is computed as an int. At 0 it gives -1 and wraps to the
                    // last entry, rather than the byte decrement turning into 255.
                    if (resolutionIndex - 1 < 0)
                    {
                        resolutionIndex = (byte)(resolutions.Length - 1);
                    }
                    else
                    {
                        resolutionIndex--;
                    }
                }
            }
            else if (index == 4)
            {
                if (PlayerInput.MenuRightPressed() || PlayerInput.MenuLeftPressed())
                {
                    GameManager.instance.lowQ = !GameManager.instance.lowQ;
                }
            }

            if (PlayerInput.MenuAcceptPressed())
            {
                int i = index;
                switch (i)
                {
                    // Entering fullscreen keeps the current size. Leaving it restores the stored
                    // windowed size.
                    case 0:
                        if (!Resolution.getFullScreen)
                        {
                            Resolution.SetResolution(Resolution.getWidth, Resolution.getHeight, true);
                        }
                        else
                        {
                            Resolution.SetResolution(Resolution.getWidthWindowed, Resolution.getHeightWindowed, false);
                        }
                        break;
                    // The selected string is split at 'x', so "1920x1080" becomes "1920" and
                    // "1080". Each part is parsed as a float and cast to int.
                    case 1:
                        if (!Resolution.getFullScreen)
                        {
                            string[] resample = resolutions[resolutionIndex].Split('x');
                            Resolution.SetResolution((int)RNG.FloatFromString(resample[0]),
                                (int)RNG.FloatFromString(resample[1]),
                                Resolution.getFullScreen);
                        }
                        break;
                    // The border can only be toggled in windowed mode. The flag is stored in
                    // Resolution and applied to the window at once.
                    case 2:
                        if (!Resolution.getFullScreen)
                        {
                            Resolution.BorderlessWindow = !Resolution.BorderlessWindow;
                            game.Window.IsBorderless = Resolution.BorderlessWindow;
                        }
                        break;
                    case 3:
                        index = 0;
                        state = MenuState.scanline;
                        break;
                    case 4:
                        GameManager.instance.lowQ = !GameManager.instance.lowQ;
                        break;
                    case 5:
                        index = 0;
                        state = MenuState.options;
                        break;
                }
            }
        }

        /// <summary>
        /// Rows 0 to 2 select slot 1 to 3 first, so the fileExists and ReadData calls below refer
        /// to the chosen slot.
        /// </summary>
        public void UpdateChooseSave()
        {
            MoveInMenu(SelectSave.Length);
            if (PlayerInput.MenuAcceptPressed())
            {
                if (index == 0)
                {
                    SaveGame.instance.SetSaveSlot(1);
                }
                else if (index == 1)
                {
                    SaveGame.instance.SetSaveSlot(2);
                }
                else if (index == 2)
                {
                    SaveGame.instance.SetSaveSlot(3);
                }

                switch (index)
                {
                    case 0:
                    case 1:
                    case 2:
                        if (loadSave)
                        {
                            if (SaveGame.instance.fileExists())
                            {
                                bool newGamePlus = false;
                                SaveGame.instance.ReadData();
                                // New Game+ is offered when the save has at least four boss
                                // entries and the fourth is true. A yes answer starts New Game+
                                // and a no answer continues normally.
                                if (SaveGame.instance.data.BossData.Count >= 4)
                                {
                                    if (SaveGame.instance.data.BossData[3]) newGamePlus = true;
                                }

                                if (newGamePlus)
                                {
                                    oldIndex = index;
                                    index = 3;
                                    stateOld = state;
                                    state = MenuState.question;
                                    EventManager.yesAnswerEvents += NewGamePlusEvent;
                                    // Unlike the other prompts, this one subscribes a no handler
                                    // instead of clearing the no list.
                                    EventManager.noAnswerEvents += ContinueGame;
                                    Question[0] = "确定开始新游戏+？";
                                }
                                else
                                    ContinueGame();
                            }
                            else
                            {
                                oldIndex = index;
                                index = 3;
                                stateOld = state;
                                state = MenuState.question;
                                EventManager.yesAnswerEvents += StartNewGameEvent;
                                EventManager.ClearNoAnswerEvents();
                                Question[0] = "确定开始新游戏？";
                            }
                        }
                        else
                        {
                            if (SaveGame.instance.fileExists())
                            {
                                oldIndex = index;
                                index = 3;
                                stateOld = state;
                                state = MenuState.question;
                                EventManager.yesAnswerEvents += StartNewGameEvent;
                                EventManager.ClearNoAnswerEvents();
                                Question[0] = "确定覆盖之前的存档？";
                            }
                            else
                            {
                                StartNewGameEvent();
                            }
                        }
                        break;
                    case 3:
                        index = 0;
                        state = MenuState.mainMenu;
                        break;
                }
            }
        }

        /// <summary>
        /// Used directly and as the no answer of the New Game+ prompt. It starts the mountain slide
        /// and the fade, and SaveGameStuff loads the slot once the fade-out ends.
        /// </summary>
        public void ContinueGame()
        {
            MovePeak = true;
            AudioManager.PlayMusic(AudioManager.getPlayingSong, true, 0, 0.001f, false);
            game.StartFadeToBlack(0f, 75, 0.01f, true);
            EventManager.EventsAfterFadeOut += SaveGameStuff;
        }

        /// <summary>
        /// Rows 0 to 3 each edit one scanline channel through ChangeColor. Row 4 cycles the type
        /// through 1..6 and applies it at once, and row 5 returns to video settings. These changes
        /// reach the file only when the settings are next written.
        /// </summary>
        public void UpdateScanline()
        {
            MoveInMenu(ScanlineSettings.Length);
            if (index == 0)
            {
                // Assigning a channel in place compiles only because Scanline.color is a field:
                // Color is a struct, so a property would return a copy.
                Scanline.color.R = ChangeColor(Scanline.color.R); return;
            }
            else if (index == 1)
            {
                Scanline.color.G = ChangeColor(Scanline.color.G); return;
            }
            else if (index == 2)
            {
                Scanline.color.B = ChangeColor(Scanline.color.B); return;
            }
            else if (index == 3)
            {
                Scanline.color.A = ChangeColor(Scanline.color.A); return;
            }
            else if (index == 4)
            {
                if (PlayerInput.MenuRightPressed())
                {
                    scanlineType++;
                    if (scanlineType > 6)
                    {
                        scanlineType = 1;
                    }
                    Scanline.SetType(scanlineType);
                    return;
                }
                else if (PlayerInput.MenuLeftPressed())
                {
                    scanlineType--;
                    if (scanlineType < 1)
                    {
                        scanlineType = 6;
                    }
                    Scanline.SetType(scanlineType);
                    return;
                }
            }
            else if (index == 5)
            {
                if (PlayerInput.MenuAcceptPressed())
                {
                    index = 0;
                    state = MenuState.settingResolution;
                }
            }
        }

        /// <summary>
        /// Uses the same press-then-repeat scheme as the volume sliders, but wraps: 255 plus one
        /// gives 0 and 0 minus one gives 255. The tests use int arithmetic, so the wrap is caught
        /// before the byte would overflow.
        /// </summary>
        private byte ChangeColor(byte colorByte)
        {
            if (PlayerInput.MenuRightPressed())
            {
                if (colorByte + 1 > 255)
                {
                    colorByte = 0;
                }
                else
                {
                    colorByte++;
                }
            }
            else if (PlayerInput.MenuLeftPressed())
            {
                if (colorByte - 1 < 0)
                {
                    colorByte = 255;
                }
                else
                {
                    colorByte--;
                }
            }
            // After 30 held frames the channel moves one step per frame, so holding for a second
            // at 60 frames per second moves it about 31 steps.
            if (PlayerInput.MenuRightHeld())
            {
                heldTimer++;
                if (heldTimer > 30)
                {
                    if (colorByte + 1 > 255)
                    {
                        colorByte = 0;
                    }
                    else
                    {
                        colorByte++;
                    }
                }
            }
            else if (PlayerInput.MenuLeftHeld())
            {
                heldTimer++;
                if (heldTimer > 30)
                {
                    if (colorByte - 1 < 0)
                    {
                        colorByte = 255;
                    }
                    else
                    {
                        colorByte--;
                    }
                }
            }
            else
            {
                heldTimer = 0;
            }
            return colorByte;
        }

        /// <summary>
        /// The style cycles through 1..3 with left, right or accept. Row 1 starts a capture only
        /// for style 2, which takes swapL and then swapR in turn through StopSettingButton.
        /// </summary>
        public void UpdateQuickSwap()
        {
            MoveInMenu(QuickSwapping.Length);
            if (index == 0)
            {
                if (PlayerInput.MenuLeftPressed())
                {
                    GameManager.instance.QuickSwapStyle--;
                    if (GameManager.instance.QuickSwapStyle <= 0) GameManager.instance.QuickSwapStyle = 3;
                }
                else if (PlayerInput.MenuRightPressed())
                {
                    GameManager.instance.QuickSwapStyle++;
                    if (GameManager.instance.QuickSwapStyle >= 4) GameManager.instance.QuickSwapStyle = 1;
                }
            }
            if(PlayerInput.MenuAcceptPressed())
            {
                switch(index)
                {
                    case 0:
                        GameManager.instance.QuickSwapStyle++;
                        if (GameManager.instance.QuickSwapStyle >= 4) GameManager.instance.QuickSwapStyle = 1;
                        break;
                    case 1:
                        if (GameManager.instance.QuickSwapStyle == 2)
                        {
                            buttonToChange = PlayerInput.swapL;
                            state = MenuState.settingKey;
                        }
                        break;
                    case 2:
                        PlayerInput.WriteLayout();
                        WriteSettings();
                        index = 0;
                        state = MenuState.options;
                        break;
                }
            }
        }

        /// <summary>
        /// Waits 30 frames, then takes the first input found in this order: keyboard, pad, mouse.
        /// Each successful capture goes through StopSettingButton, which may clear buttonToChange.
        /// The null checks then skip the remaining devices once capture has ended.
        /// </summary>
        public void UpdateSettingKey()
        {
            settingcooldown++;
            if (settingcooldown > 30)
            {
                if (buttonToChange != null)
                {
                    if (PlayerInput.currentKey.GetPressedKeys().Length > 0)
                    {
                        // Escape is never bound. Pressing it clears both the key and the mouse
                        // binding of the action instead.
                        if (PlayerInput.currentKey.GetPressedKeys()[0] == Keys.Escape)
                        {
                            buttonToChange.Key = Keys.None;
                            buttonToChange.MouseInput.MouseButton = MouseButtons.None;
                        }
                        else
                        {
                            // When several keys are down, only the first entry of GetPressedKeys
                            // is used.
                            buttonToChange.Key = PlayerInput.currentKey.GetPressedKeys()[0];
                        }
                        StopSettingButton();
                    }
                    // A pad capture is tried when player one's button state differs from player
                    // four's, or when PlayerInput reports a held analog direction or trigger.
                    if (buttonToChange != null && ((GamePad.GetState(PlayerIndex.One).Buttons != GamePad.GetState(PlayerIndex.Four).Buttons) || PlayerInput.CheckIfAnyFloatWorkingPadButtonIsHeld()))
                    {
                        SetPadButton();
                    }
                    if (buttonToChange != null)
                    {
                        CheckMouseButton();
                    }
                }
                // Reached once StopSettingButton has cleared the binding. The cooldown restarts,
                // the controls list returns and the layout is saved.
                if (buttonToChange == null)
                {
                    settingcooldown = 0;
                    state = MenuState.controls;
                    PlayerInput.WriteLayout();
                }
            }
        }

        /// <summary>
        /// Ends one capture. After swapL it moves on to swapR and stays in settingKey. After swapR
        /// it returns to the quick-swap screen with buttonToChange still set. Any other binding
        /// clears buttonToChange and returns to controls. The cooldown restarts and the layout is
        /// saved each time.
        /// </summary>
        private void StopSettingButton()
        {
            if (buttonToChange == PlayerInput.swapL)
            {
                buttonToChange = PlayerInput.swapR;
                state = MenuState.settingKey;
            }
            else if (buttonToChange == PlayerInput.swapR)
            {
                state = MenuState.quickswap;
            }
            else
            {
                buttonToChange = null;
                state = MenuState.controls;
            }
            settingcooldown = 0;
            PlayerInput.WriteLayout();
        }

        /// <summary>
        /// Checks pad inputs in a fixed priority and binds the first one down: face buttons, Back
        /// and Start, then the D-pad, the left stick directions, shoulders and stick clicks, the
        /// right stick directions, and finally the triggers.
        /// </summary>
        private void SetPadButton()
        {
            if (buttonToChange != null)
            {
                if (GamePad.GetState(PlayerIndex.One).IsButtonDown(Buttons.A))
                {
                    buttonToChange.PadButton = Buttons.A;
                    StopSettingButton();
                }
                else if (GamePad.GetState(PlayerIndex.One).IsButtonDown(Buttons.B))
                {
                    buttonToChange.PadButton = Buttons.B;
                    StopSettingButton();
                }
                else if (GamePad.GetState(PlayerIndex.One).IsButtonDown(Buttons.X))
                {
                    buttonToChange.PadButton = Buttons.X;
                    StopSettingButton();
                }
                else if (GamePad.GetState(PlayerIndex.One).IsButtonDown(Buttons.Y))
                {
                    buttonToChange.PadButton = Buttons.Y;
                    StopSettingButton();
                }
                else if (GamePad.GetState(PlayerIndex.One).IsButtonDown(Buttons.Back))
                {
                    buttonToChange.PadButton = Buttons.Back;
                    StopSettingButton();
                }
                else if (GamePad.GetState(PlayerIndex.One).IsButtonDown(Buttons.Start))
                {
                    buttonToChange.PadButton = Buttons.Start;
                    StopSettingButton();
                }
                else if (PlayerInput.DpadDownHeld())
                {
                    buttonToChange.PadButton = Buttons.DPadDown;
                    StopSettingButton();
                }
                else if (PlayerInput.DpadLeftHeld())
                {
                    buttonToChange.PadButton = Buttons.DPadLeft;
                    StopSettingButton();
                }
                else if (PlayerInput.DpadRightHeld())
                {
                    buttonToChange.PadButton = Buttons.DPadRight;
                    StopSettingButton();
                }
                else if (PlayerInput.DpadUpHeld())
                {
                    buttonToChange.PadButton = Buttons.DPadUp;
                    StopSettingButton();
                }
                else if (PlayerInput.LSDownHeld())
                {
                    buttonToChange.PadButton = Buttons.LeftThumbstickDown;
                    StopSettingButton();
                }
                else if (PlayerInput.LSLeftHeld())
                {
                    buttonToChange.PadButton = Buttons.LeftThumbstickLeft;
                    StopSettingButton();
                }
                else if (PlayerInput.LSRightHeld())
                {
                    buttonToChange.PadButton = Buttons.LeftThumbstickRight;
                    StopSettingButton();
                }
                else if (PlayerInput.LSUpHeld())
                {
                    buttonToChange.PadButton = Buttons.LeftThumbstickUp;
                    StopSettingButton();
                }
                else if (GamePad.GetState(PlayerIndex.One).IsButtonDown(Buttons.LeftShoulder))
                {
                    buttonToChange.PadButton = Buttons.LeftShoulder;
                    StopSettingButton();
                }
                else if (GamePad.GetState(PlayerIndex.One).IsButtonDown(Buttons.LeftStick))
                {
                    buttonToChange.PadButton = Buttons.LeftStick;
                    StopSettingButton();
                }
                else if (GamePad.GetState(PlayerIndex.One).IsButtonDown(Buttons.RightShoulder))
                {
                    buttonToChange.PadButton = Buttons.RightShoulder;
                    StopSettingButton();
                }
                else if (GamePad.GetState(PlayerIndex.One).IsButtonDown(Buttons.RightStick))
                {
                    buttonToChange.PadButton = Buttons.RightStick;
                    StopSettingButton();
                } //rightthumb
                else if (PlayerInput.RSDownHeld())
                {
                    buttonToChange.PadButton = Buttons.RightThumbstickDown;
                    StopSettingButton();
                }
                else if (PlayerInput.RSLeftHeld())
                {
                    buttonToChange.PadButton = Buttons.RightThumbstickLeft;
                    StopSettingButton();
                }
                else if (PlayerInput.RSRightHeld())
                {
                    buttonToChange.PadButton = Buttons.RightThumbstickRight;
                    StopSettingButton();
                }
                else if (PlayerInput.RSUpHeld())
                {
                    buttonToChange.PadButton = Buttons.RightThumbstickUp;
                    StopSettingButton();
                }
                else if (PlayerInput.LTHeld())
                {
                    buttonToChange.PadButton = Buttons.LeftTrigger;
                    StopSettingButton();
                }
                else if (PlayerInput.RTHeld())
                {
                    buttonToChange.PadButton = Buttons.RightTrigger;
                    StopSettingButton();
                }
            }
            else
            {
                settingcooldown = 0;
                state = MenuState.controls;
            }
        }

        /// <summary>
        /// Binds the first pressed mouse button in the order left, right, middle, XButton1 as Back,
        /// and XButton2 as Forward.
        /// </summary>
        private void CheckMouseButton()
        {
            MouseState ms = Mouse.GetState();
            if (ms.LeftButton == ButtonState.Pressed)
            {
                buttonToChange.MouseInput.MouseButton = MouseButtons.Left;
                StopSettingButton();
            }
            else if (ms.RightButton == ButtonState.Pressed)
            {
                buttonToChange.MouseInput.MouseButton = MouseButtons.Right;
                StopSettingButton();
            }
            else if (ms.MiddleButton == ButtonState.Pressed)
            {
                buttonToChange.MouseInput.MouseButton = MouseButtons.Middle;
                StopSettingButton();
            }
            else if (ms.XButton1 == ButtonState.Pressed)
            {
                buttonToChange.MouseInput.MouseButton = MouseButtons.Back;
                StopSettingButton();
            }
            else if (ms.XButton2 == ButtonState.Pressed)
            {
                buttonToChange.MouseInput.MouseButton = MouseButtons.Forward;
                StopSettingButton();
            }
        }
        #endregion

        #region Draw
        /// <summary>
        /// Draws the backdrop for the current game state, then the active screen, then the logo and
        /// version text. The peak and cloud offsets advance here rather than in Update, so the
        /// slide moves once per Draw call.
        /// </summary>
        public void Draw(SpriteBatch spriteBatch)
        {
            if (arrow == null)
            {
                arrow = ContentBank.instance.GetTexture("arrowup");
            }

            if (game.GameState == GameStatus.menu)
            {
                Vector2 start = Camera.getScreenUpperLeftCorner();
                // Solid background fill from 16 units beyond the upper-left corner, covering the
                // virtual screen behind the clouds and peaks.
                spriteBatch.Draw(ContentBank.instance.pixel, new Rectangle((int)start.X - 16, (int)start.Y - 16, Resolution.getVirtualWidth + 16, Resolution.getVirtualHeight + 16), new Color(76, 252, 216));

                if (MovePeak)
                {
                    PeakAdjust1 += PeakSpeed1;
                    PeakAdjust2 += PeakSpeed2;
                    PeakAdjust3 += PeakSpeed3;
                    PeakAdjust4 += PeakSpeed4;

                    float mult = 0.4f;
                    // Starting from the last cloud, the last two clouds' offsets shrink by 0.06
                    // per frame. The others grow, with the factor rising 0.15 per layer: cloud 3
                    // by 0.06, cloud 2 by 0.0825, cloud 1 by 0.105 and cloud 0 by 0.1275. Since
                    // the offset is subtracted from Y, the first four rise and the last two sink.
                    for (int i = Clouds.Length - 1; i >= 0; i--)
                    {
                        if (i >= Clouds.Length - 2)
                        {
                            CloudAdjusts[i] -= PeakSpeed1 * mult;
                        }
                        else
                        {
                            CloudAdjusts[i] += PeakSpeed1 * mult;
                            mult += 0.15f;
                        }
                    }
                }

                // Clouds are drawn from the last index to the first, each rotated about its own
                // center.
                for (int i = Clouds.Length - 1; i >= 0; i--)
                {
                    spriteBatch.Draw(Clouds[i], Camera.CameraPosition - new Vector2(8, Resolution.getVirtualHeight * 0.5f - 12 - 16 + CloudAdjusts[i]), null, Color.White, CloudRots[i], Clouds[i].Bounds.Size.ToVector2() * 0.5f, 1f, SpriteEffects.None, 0);
                }
                // The peaks are drawn after the clouds, in order 1 to 4, each centered on its
                // texture. PeakAdjust is added to Y, so they sink while MovePeak is set.
                spriteBatch.Draw(Peak1, Camera.CameraPosition + new Vector2(0, 12 + PeakAdjust1), null, Color.White, 0, Peak1.Bounds.Size.ToVector2() * 0.5f, 1f, SpriteEffects.None, 0);
                spriteBatch.Draw(Peak2, Camera.CameraPosition + new Vector2(0, 0 + PeakAdjust2), null, Color.White, 0, Peak2.Bounds.Size.ToVector2() * 0.5f, 1f, SpriteEffects.None, 0);
                spriteBatch.Draw(Peak3, Camera.CameraPosition + new Vector2(0, -6 + PeakAdjust3), null, Color.White, 0, Peak3.Bounds.Size.ToVector2() * 0.5f, 1f, SpriteEffects.None, 0);
                spriteBatch.Draw(Peak4, Camera.CameraPosition + new Vector2(0,  -12 + PeakAdjust4), null, Color.White, 0, Peak4.Bounds.Size.ToVector2() * 0.5f, 1f, SpriteEffects.None, 0);
            }
            else if (game.GameState == GameStatus.pause)
            {
                // Darkens the game behind the pause menu with black at a quarter alpha, covering
                // the virtual screen centered on the camera.
                Vector2 cameraPos = Camera.CameraPosition;
                cameraPos -= (Resolution.getVirtualScreenSize() * 0.5f);
                var rect = new Rectangle((int)cameraPos.X, (int)cameraPos.Y, (int)Resolution.getVirtualScreenSize().X, (int)Resolution.getVirtualScreenSize().Y);
                spriteBatch.Draw(ContentBank.instance.pixel, rect, new Color(0, 0, 0, 0.25f));
            }

            switch (state)
            {
                case MenuState.mainMenu:
                    if (game.GameState == GameStatus.pause)
                    {
                        DrawMenuPaused(spriteBatch);
                    }
                    else
                    {
                        DrawMenu(spriteBatch);
                    }
                    break;
                case MenuState.options:
                    DrawOptions(spriteBatch);
                    break;
                case MenuState.controls:
                    DrawControls(spriteBatch);
                    break;
                case MenuState.resetControls:
                    DrawResetControls(spriteBatch);
                    break;
                case MenuState.settingKey:
                    DrawSettingKey(spriteBatch);
                    break;
                case MenuState.settingResolution:
                    DrawVideoSettings(spriteBatch);
                    break;
                case MenuState.credits:
                    DrawCredits(spriteBatch);
                    break;
                case MenuState.question:
                    DrawQuestion(spriteBatch);
                    break;
                case MenuState.scanline:
                    DrawScanline(spriteBatch);
                    break;
                case MenuState.loadsave:
                    DrawChooseSave(spriteBatch);
                    break;
                case MenuState.quickswap:
                    DrawQuickSwap(spriteBatch);
                    break;
                case MenuState.intro:
                    DrawIntro(spriteBatch);
                    break;
            }

            // The logo shows only on the main menu and credits screens, at LogoAlpha, which is 0
            // after the intro.
            if (state == MenuState.mainMenu || state == MenuState.credits)
            {
                spriteBatch.Draw(Logo.tex, Camera.CameraPosition + new Vector2(0, -75), Logo.GetRect(), new Color(Color.White,LogoAlpha), 0, new Vector2(197.5f, 62), 1, SpriteEffects.None, 0);
            }
            if (state == MenuState.mainMenu)
                FunctionDump.DrawTextWithOutline(spriteBatch, ContentBank.instance.mainFont54, Program.VersionNum, Camera.getScreenLowerRightCorner() - new Vector2(3), Color.MonoGameOrange, Color.Black, 0.6f, 0.125f, FontOffset.MoveLeft);
        }

        /// <summary>
        /// Rows stack from a point moved up by ((length - 1) / 2) * 16, using integer division, and
        /// then down 32. For five rows that is 32 up and 32 down, so the first row sits at the
        /// camera center. The outline's alpha is halved while the text is fading.
        /// </summary>
        public void DrawMenu(SpriteBatch spriteBatch)
        {
            Vector2 Position = Camera.CameraPosition;
            Position.Y -= ((MainMenu.Length - 1) / 2) * 16;
            Position.Y += 32;
            for (int i = 0; i < MainMenu.Length; i++)
            {
                Color d = drawColor;
                if (i == index)
                {
                    d = highlightColor;
                }
                FunctionDump.DrawTextWithOutline(spriteBatch, fontUsed, MainMenu[i], Position, new Color(d,TextAlpha), new Color(Color.Black,TextAlpha < 1 ? TextAlpha * 0.5f : TextAlpha), 1, fontScale, FontOffset.CenterLeft);
                if (index == i)
                {
                    DrawArrow(spriteBatch, Position - (fontUsed.MeasureString(MainMenu[i]) * 0.5f * fontScale));
                }
                Position.Y += fontSpacing;
            }
            Position = Camera.getScreenLowerRightCorner();
            Position -= Vector2.One * 8;
        }

        /// <summary>
        /// Draws the current page centered on the camera at TextAlpha. Multi-line pages rely on the
        /// "\n" breaks in IntroText.
        /// </summary>
        public void DrawIntro(SpriteBatch spriteBatch)
        {
            FunctionDump.DrawTextWithOutline(spriteBatch, fontUsed, IntroText[IntroIndex], Camera.CameraPosition, new Color(drawColor,TextAlpha), new Color(Color.Black, TextAlpha < 1 ? TextAlpha * 0.5f : TextAlpha), 1, fontScale, FontOffset.CenterLeft);
        }

        /// <summary>
        /// The arrow is drawn a quarter turn from its texture orientation, about its top-left
        /// corner. It is placed just left of the text's left edge, then shifted sideways by
        /// floating.
        /// </summary>
        private void DrawArrow(SpriteBatch spriteBatch, Vector2 ArrowPos)
        {
            ArrowPos += new Vector2(-arrow.Width + 6, 2.5f);
            ArrowPos.X = ArrowPos.X + floating;
            float rotation = (float)(Math.PI / 2f);
            spriteBatch.Draw(arrow, new Rectangle((int)ArrowPos.X, (int)ArrowPos.Y, (int)arrow.Width, (int)arrow.Height), null, new Color(Color.White, TextAlpha), rotation, Vector2.Zero, SpriteEffects.None, 0);
        }

        /// <summary>
        /// The title sits 24 units above the first row. Row 1 shows either the fullscreen notice or
        /// the selected size; the size is applied only by accept in UpdateVideoSettings.
        /// </summary>
        public void DrawVideoSettings(SpriteBatch spriteBatch)
        {
            Vector2 Position = Camera.CameraPosition;
            Position.Y -= 48;
            FunctionDump.DrawTextWithOutline(spriteBatch, fontUsed, "画面设置", Position - new Vector2(0, 24), Color.MonoGameOrange, Color.Black, 1, fontScale, FontOffset.CenterLeft);
            VideoSettings[1] = resolutions[resolutionIndex];
            for (int i = 0; i < VideoSettings.Length; i++)
            {
                Color d = drawColor;
                if (i == index)
                {
                    d = highlightColor;
                }
                string val = "";
                // In fullscreen the size row shows a notice instead of a size, matching
                // UpdateVideoSettings, which ignores accept on that row in fullscreen.
                if (Resolution.getFullScreen && i == 1)
                {
                    val = "全屏将自动设置分辨率";
                    FunctionDump.DrawTextWithOutline(spriteBatch, fontUsed, val, Position, d, Color.Black, 1, fontScale, FontOffset.CenterLeft);
                }
                else
                {
                    if (i == 1)
                    {
                        // The scale label is the list position plus one, so index 4 shows "Scale
                        // x5 (1280x720)".
                        val = "Scale x" + (resolutionIndex + 1) + " (" + VideoSettings[1] + ")";
                    }
                    else if (i == 4)
                    {
                        val = "效果：" + (GameManager.instance.lowQ ? "低" : "普通");
                    }
                    else
                    {
                        val = VideoSettings[i];
                    }
                    FunctionDump.DrawTextWithOutline(spriteBatch, fontUsed, val, Position, d, Color.Black, 1, fontScale, FontOffset.CenterLeft);
                }
                if (index == i)
                {
                    DrawArrow(spriteBatch, Position - (fontUsed.MeasureString(val) * 0.5f * fontScale));
                }
                Position.Y += fontSpacing;
            }
        }

        /// <summary>
        /// The block starts (4 / 2) * 16 = 32 units above the camera. The prompt and spacer rows
        /// are never highlighted because index is only 2 or 3 in this state.
        /// </summary>
        public void DrawQuestion(SpriteBatch spriteBatch)
        {
            Vector2 Position = Camera.CameraPosition;
            Position.Y -= ((Question.Length) / 2) * 16;
            for (int i = 0; i < Question.Length; i++)
            {
                Color d = drawColor;
                if (i == index)
                {
                    d = highlightColor;
                }
                Vector2 size = fontUsed.MeasureString(Question[i]);
                FunctionDump.DrawTextWithOutline(spriteBatch, fontUsed, Question[i], Position, d, Color.Black, 1, fontScale, FontOffset.CenterLeft);
                if (index == i)
                {
                    DrawArrow(spriteBatch, Position - (size * 0.5f * fontScale));
                }
                Position.Y += fontSpacing;
            }
        }

        /// <summary>
        /// Starts (3 / 2) * 16 = 16 units up and then 20 down, so the first row sits 4 units below
        /// the camera center.
        /// </summary>
        public void DrawMenuPaused(SpriteBatch spriteBatch)
        {
            Vector2 Position = Camera.CameraPosition;
            Position.Y -= ((MainMenuPaused.Length) / 2) * 16;
            Position.Y += 20;

            for (int i = 0; i < MainMenuPaused.Length; i++)
            {
                Color d = drawColor;
                if (i == index)
                {
                    d = highlightColor;
                }
                Vector2 size = fontUsed.MeasureString(MainMenuPaused[i]);
                FunctionDump.DrawTextWithOutline(spriteBatch, fontUsed, MainMenuPaused[i], Position, d, Color.Black, 1, fontScale, FontOffset.CenterLeft);
                if (index == i)
                {
                    DrawArrow(spriteBatch, Position - (size * 0.5f * fontScale));
                }
                Position.Y += fontSpacing;
            }
        }

        /// <summary>
        /// The block starts 16 + 31 = 47 units above the camera, with the title 24 above that.
        /// </summary>
        public void DrawQuickSwap(SpriteBatch spriteBatch)
        {
            Vector2 Position = Camera.CameraPosition;
            Position.Y -= ((QuickSwapping.Length) / 2) * 16;
            Position.Y -= 31;
            FunctionDump.DrawTextWithOutline(spriteBatch, fontUsed, "快速切换设置", Position - new Vector2(0, 24), Color.MonoGameOrange, Color.Black, 1, fontScale, FontOffset.CenterLeft);

            for (int i = 0; i < QuickSwapping.Length; i++)
            {
                string val = QuickSwapping[i];
                switch(i)
                {
                    case 0:
                        val = "风格：" + GameManager.instance.QuickSwapStyle;
                        break;
                    case 1:
                        switch(GameManager.instance.QuickSwapStyle)
                        {
                            case 1:
                                val = "按住Up并按冲刺键";
                                break;
                            case 2:
                                // Style 2 lists the swapL and swapR bindings for whichever device
                                // is in use. 15 and 16 are the cases GetKeyInput and GetPadInput
                                // reserve for them.
                                val = $"切换为{ (PlayerInput.IsUsingGamepad ? GetPadInput(15) : GetKeyInput(15)) } & { (PlayerInput.IsUsingGamepad ? GetPadInput(16) : GetKeyInput(16)) }（选择更改）";
                                break;
                            case 3:
                                val = "关闭";
                                break;
                            default:
                                break;

                        }break;
                }
                    
                

                Color d = drawColor;
                if (i == index)
                {
                    d = highlightColor;
                }
                Vector2 size = fontUsed.MeasureString(val);
                FunctionDump.DrawTextWithOutline(spriteBatch, fontUsed, val, Position, d, Color.Black, 1, fontScale, FontOffset.CenterLeft);
                if (index == i)
                {
                    DrawArrow(spriteBatch, Position - (size * 0.5f * fontScale));
                }
                Position.Y += fontSpacing;
            }
        }

        public void DrawCredits(SpriteBatch spriteBatch)
        {
            Vector2 Position = Camera.CameraPosition;
            float cameraCentreY = Position.Y - 8;
            Position.Y = Camera.CameraPosition.Y + creditsY;
            for (int i = 0; i < Credits.Length; i++)
            {
                byte hmm = 255;
                float valf = 1;
                if ((Position.Y) < (cameraCentreY))
                {
                    float distance = Math.Abs(Position.Y - cameraCentreY);
                    valf = 1 - (distance / 40);
                    if (valf > 1)
                        valf = 1;
                    if (valf < 0)
                        valf = 0;
                    hmm = (byte)(255f * valf);
                }
                Vector2 size = fontUsed.MeasureString(Credits[i]);
                Color d = drawColor;
                Color s = Color.Black;
                string val = Credits[i];
                float extra = 0.8f;
                // A heading needs exactly two asterisks. It is drawn at 0.9 instead of 0.8 of the
                // font scale and takes a slightly larger gap below it.
                if (val.Count<char>((c) => c == '*') == 2)
                {
                    val = val.ReplacePattern("*", "");
                    d = Color.MonoGameOrange;
                    extra = 0.9f;
                }
                d.A = hmm;
                s.A = hmm;
                FunctionDump.DrawTextWithOutline(spriteBatch, fontUsed, val, Position, d, s, 1, fontScale*extra, FontOffset.CenterLeft);
                // Normal lines are 20 * 0.8 = 16 units apart. UpdateCredits ends the scroll after
                // 19 units per line, which leaves room for the last lines to pass the fade.
                Position.Y += fontSpacing * extra;
            }
        }

        /// <summary>
        /// Volumes are multiplied by 100 and formatted with "000", so a music volume of 0.3 shows
        /// as 030.
        /// </summary>
        public void DrawOptions(SpriteBatch spriteBatch)
        {
            Vector2 Position = Camera.CameraPosition;
            Position.Y -= 48;
            FunctionDump.DrawTextWithOutline(spriteBatch, fontUsed, "选项", Position - new Vector2(0, 24), Color.MonoGameOrange, Color.Black, 1, fontScale, FontOffset.CenterLeft);
            for (int i = 0; i < Options.Length; i++)
            {
                Color d = drawColor;
                if (i == index)
                {
                    d = highlightColor;
                }
                string val = Options[i];
                if (i == 2)
                {
                    val = val + " " + String.Format("{0:000}", AudioManager.MasterMusic * 100);
                }
                else if (i == 3)
                {
                    val = val + " " + String.Format("{0:000}", AudioManager.MasterSound * 100);
                }
                else if (i == 4)
                {
                    val = (GameManager.GetPlayer().absoluteDashing) ? "绝对冲刺" : "相对冲刺";
                }
                else if (i == 6)
                {
                    val += (GameManager.showTime) ? ": 是" : ": 否";
                }
                Vector2 size = fontUsed.MeasureString(val);
                FunctionDump.DrawTextWithOutline(spriteBatch, fontUsed, val, Position, d, Color.Black, 1, fontScale, FontOffset.CenterLeft);
                if (index == i)
                {
                    DrawArrow(spriteBatch, Position - (size * 0.5f * fontScale));
                }
                Position.Y += fontSpacing;
            }
        }

        /// <summary>
        /// Every slot without a file gets the suffix. The dim color is used only when continuing,
        /// because a new game can start in an empty slot.
        /// </summary>
        public void DrawChooseSave(SpriteBatch spriteBatch)
        {
            Vector2 Position = Camera.CameraPosition;

            Position.Y -= 48;
            FunctionDump.DrawTextWithOutline(spriteBatch, fontUsed, loadSave ? "选择存档以继续" : "选择新游戏", Position - new Vector2(0, 24), new Color(Color.MonoGameOrange, TextAlpha), new Color(Color.Black,TextAlpha < 1 ? TextAlpha * 0.5f : TextAlpha), 1, fontScale, FontOffset.CenterLeft);

            for (int i = 0; i < SelectSave.Length; i++)
            {
                Color d = drawColor;
                string val = SelectSave[i];
                if (i == 0 && !SaveGame.instance.fileExists(1))
                {
                        val += "（空）";
                }
                else if (i == 1 && !SaveGame.instance.fileExists(2))
                {
                        val += "（空）";
                }
                else if (i == 2 && !SaveGame.instance.fileExists(3))
                {
                        val += "（空）";
                }
                

                if (loadSave)
                {
                    if (i == 0 && !SaveGame.instance.fileExists(1))
                    {
                        d = disabledColor;
                    }
                    else if (i == 1 && !SaveGame.instance.fileExists(2))
                    {
                        d = disabledColor;
                    }
                    else if (i == 2 && !SaveGame.instance.fileExists(3))
                    {
                        d = disabledColor;
                    }                        
                }
                if (i == index)
                {
                    // A selected empty slot blends halfway between the dim and highlight colors,
                    // so the cursor is still visible on it.
                    if (d == disabledColor)
                    {
                        d = Color.Lerp(disabledColor, highlightColor, 0.5f);
                    }
                    else
                    {
                        d = highlightColor;
                    }
                }
                FunctionDump.DrawTextWithOutline(spriteBatch, fontUsed, val, Position, new Color(d,TextAlpha), new Color(Color.Black, TextAlpha < 1 ? TextAlpha * 0.5f : TextAlpha), 1, fontScale, FontOffset.CenterLeft);
                if (index == i)
                {
                    Vector2 size = fontUsed.MeasureString(val);
                    DrawArrow(spriteBatch, Position - (size * 0.5f * fontScale));
                }
                Position.Y += fontSpacing;
            }
        }

        /// <summary>
        /// The title is drawn 24 units above the rows. The channels are shown as three-digit values
        /// so the row width stays steady while editing.
        /// </summary>
        public void DrawScanline(SpriteBatch spriteBatch)
        {
            Vector2 Position = Camera.CameraPosition;
            Position.Y -= 48;
            FunctionDump.DrawTextWithOutline(spriteBatch, fontUsed, "屏幕滤光", Position - new Vector2(0, 24), Color.MonoGameOrange, Color.Black, 1, fontScale, FontOffset.CenterLeft);
            for (int i = 0; i < ScanlineSettings.Length; i++)
            {
                Color d = drawColor;
                if (i == index)
                {
                    d = highlightColor;
                }
                string val = ScanlineSettings[i];
                switch (i)
                {
                    case 0:
                        val = "红: " + String.Format("{0:000}", Scanline.color.R);
                        break;
                    case 1:
                        val = "绿: " + String.Format("{0:000}", Scanline.color.G);
                        break;
                    case 2:
                        val = "蓝: " + String.Format("{0:000}", Scanline.color.B);
                        break;
                    case 3:
                        val = "透明度: " + String.Format("{0:000}", Scanline.color.A);
                        break;
                    case 4:
                        val = "类型: " + scanlineType;
                        break;
                }
                FunctionDump.DrawTextWithOutline(spriteBatch, fontUsed, val, Position, d, Color.Black, 1, fontScale, FontOffset.CenterLeft);
                if (index == i)
                {
                    Vector2 size = fontUsed.MeasureString(val);
                    DrawArrow(spriteBatch, Position - (size * 0.5f * fontScale));
                }
                Position.Y += fontSpacing;
            }
        }

        /// <summary>
        /// Four-column table of action name, key, mouse and pad, with headers above. Rows are 20 *
        /// 0.66 = 13.2 units apart, and rows 12 and 13 get one extra row of offset to separate them
        /// from the bindings. A binding shared with another action turns the row red, or dark red
        /// when selected.
        /// </summary>
        public void DrawControls(SpriteBatch spriteBatch)
        {
            float hmmZoom = 0.66f;
            Vector2 startPos = Camera.CameraPosition;
            startPos.Y -= 80;
            Vector2 Position = startPos;
            // The headers start 35 percent of the screen width left of center and 24 units above
            // the first row. The key, mouse and pad headers are placed 80, 152 and 240 units
            // further right.
            Position.X -= Resolution.getVirtualScreenSize().X * 0.35f;
            Position.Y -= 24;
            Position.X += 16; //X of all that are not main/correct

            FunctionDump.DrawTextWithOutline(spriteBatch, fontUsed, "动作", Position, Color.MonoGameOrange, Color.Black, 1, fontScale * hmmZoom, FontOffset.CenterYUp);
            Position.X += 40;

            FunctionDump.DrawTextWithOutline(spriteBatch, fontUsed, "键", Position + new Vector2(80, 0), Color.MonoGameOrange, Color.Black, 1, fontScale * hmmZoom, FontOffset.CenterYUp);

            FunctionDump.DrawTextWithOutline(spriteBatch, fontUsed, "鼠标", Position + new Vector2(152, 0), Color.MonoGameOrange, Color.Black, 1, fontScale * hmmZoom, FontOffset.CenterYUp);

            FunctionDump.DrawTextWithOutline(spriteBatch, fontUsed, "平板", Position + new Vector2(240, 0), Color.MonoGameOrange, Color.Black, 1, fontScale * hmmZoom, FontOffset.CenterYUp);

            // Half-widths of the header labels, used below to line each column's entries up with
            // its header.
            float hX = fontUsed.MeasureString("动作").X * fontScale * hmmZoom / 2;
            float gHX = fontUsed.MeasureString("键").X * fontScale * hmmZoom / 2;
            float bHX = fontUsed.MeasureString("平板").X * fontScale * hmmZoom / 2;
            float mHX = fontUsed.MeasureString("鼠标").X * fontScale * hmmZoom / 2;

            var keys = GetUsedKeys();
            var buttons = GetUsedButtons();
            var mouses = GetUsedMouseButtons();

            for (int i = 0; i < Controls.Length; i++)
            {
                Color d = drawColor;
                // Only binding rows are tested. A row is flagged when any of its key, pad or mouse
                // names appears in the duplicate lists.
                if (i <= 11)
                    if (keys.Contains(GetKeyInput(i)) || buttons.Contains(GetPadInput(i)) || mouses.Contains(GetMouseInput(i))) d = Color.Red;
                if (i == index)
                {
                    d = highlightColor;
                    if (i <= 11)
                        if (keys.Contains(GetKeyInput(i)) || buttons.Contains(GetPadInput(i)) || mouses.Contains(GetMouseInput(i))) d = Color.DarkRed;

                    Vector2 s = fontUsed.MeasureString(Controls[i]) * fontScale * hmmZoom;
                    Vector2 k = startPos;
                    k.X -= Resolution.getVirtualScreenSize().X * 0.35f;
                    k.X += 16;
                    k.Y -= 3;
                    // Rows 12 and 13 are drawn one extra row lower, so the arrow is moved down by
                    // the same amount.
                    if (index > 11)
                    {
                       k.Y += fontSpacing * hmmZoom;
                    }
                    DrawArrow(spriteBatch, k - (s * 0.5f) + new Vector2(hX, 0));
                }
                // kk is the left edge of the table for this row. Binding rows add the three input
                // columns, and the last two rows draw only their label, indented by 16.
                Vector2 kk = startPos;
                kk.X -= Resolution.getVirtualScreenSize().X * 0.35f;
                if (i <= 11)
                {
                    kk.X += 16; //X of main/correct
                    FunctionDump.DrawTextWithOutline(spriteBatch, fontUsed, Controls[i], kk + new Vector2(hX, 0), d, Color.Black, 1, fontScale * hmmZoom, FontOffset.CenterLeft);
                    Vector2 Pos = startPos;
                    Pos.X -= Resolution.getVirtualScreenSize().X * 0.35f;
                    Pos.X += 56;
                    //key
                    Pos.X += 80;
                    FunctionDump.DrawTextWithOutline(spriteBatch, fontUsed, GetKeyInput(i), Pos + new Vector2(gHX, 0), d, Color.Black, 1, fontScale * hmmZoom, FontOffset.CenterLeft);
                    Pos.X += 80;
                    FunctionDump.DrawTextWithOutline(spriteBatch, fontUsed, GetMouseInput(i), Pos + new Vector2(mHX - 8, 0), d, Color.Black, 1, fontScale * hmmZoom, FontOffset.CenterLeft);
                    Pos.X += 80;
                    FunctionDump.DrawTextWithOutline(spriteBatch, fontUsed, GetPadInput(i), Pos + new Vector2(bHX, 0), d, Color.Black, 1, fontScale * hmmZoom, FontOffset.CenterLeft);
                }
                else
                    FunctionDump.DrawTextWithOutline(spriteBatch, fontUsed, Controls[i], kk + new Vector2(16 + hX, fontSpacing * hmmZoom), d, Color.Black, 1, fontScale * hmmZoom, FontOffset.CenterLeft);
                startPos.Y += fontSpacing * hmmZoom;
            }
        }

        /// <summary>
        /// Returns key names bound to more than one action, ignoring None. A name is added each
        /// time it appears again, so a key used by three actions appears twice in the result.
        /// </summary>
        private List<string> GetUsedKeys()
        {
            List<string> allKeys = new List<string>();
            List<string> same = new List<string>();
            for (int i = 0; i < Controls.Length; i++)
            {
                if (GetKeyInput(i) != Keys.None.ToString())
                {
                    allKeys.Add(GetKeyInput(i));
                    if (allKeys.Count<string>(x => x == GetKeyInput(i)) > 1) same.Add(GetKeyInput(i));
                }
            }
            return same;
        }

        /// <summary>
        /// Returns pad button names that appear more than once, using the same add-on-repeat rule
        /// as GetUsedKeys. No value is excluded before comparing.
        /// </summary>
        private List<string> GetUsedButtons()
        {
            List<string> allButtons = new List<string>();
            List<string> same = new List<string>();
            for (int i = 0; i < Controls.Length; i++)
            {
                allButtons.Add(GetPadInput(i));
                if (allButtons.Count<string>(x => x == GetPadInput(i)) > 1) same.Add(GetPadInput(i));
            }
            return same;
        }

        /// <summary>
        /// Mouse names come straight from the enum with no text replacement, so comparing against
        /// MouseButtons.None.ToString() matches unbound actions exactly.
        /// </summary>
        private List<string> GetUsedMouseButtons()
        {
            List<string> allButtons = new List<string>();
            List<string> same = new List<string>();
            for (int i = 0; i < Controls.Length; i++)
            {
                if(GetMouseInput(i) != MouseButtons.None.ToString())
                {
                    allButtons.Add(GetMouseInput(i));
                    if (allButtons.Count<string>(x => x == GetMouseInput(i)) > 1) same.Add(GetMouseInput(i));
                }
            }
            return same;
        }

        public void DrawResetControls(SpriteBatch spriteBatch)
        {
            Vector2 Position = Camera.CameraPosition;
            Position.Y -= 48;
            FunctionDump.DrawTextWithOutline(spriteBatch, fontUsed, "重置键位", Position - new Vector2(0, 24), Color.MonoGameOrange, Color.Black, 1, fontScale, FontOffset.CenterLeft);
            for (int i = 0; i < ResetControls.Length; i++)
            {
                Color d = drawColor;
                if (i == index)
                {
                    d = highlightColor;
                }
                Vector2 size = fontUsed.MeasureString(ResetControls[i]);
                FunctionDump.DrawTextWithOutline(spriteBatch, fontUsed, ResetControls[i], Position, d, Color.Black, 1, fontScale, FontOffset.CenterLeft);
                if (index == i)
                {
                    DrawArrow(spriteBatch, Position - (size * 0.5f * fontScale));
                }
                Position.Y += fontSpacing;
            }
        }
        /// <summary>
        /// Shows the name of the binding being captured, or a fallback label when none is set.
        /// </summary>
        public void DrawSettingKey(SpriteBatch spriteBatch)
        {
            Vector2 Position = Camera.CameraPosition;
            Color d = highlightColor;
            string val = "Set " + ((buttonToChange != null) ? buttonToChange.name : "键") + ":";
            Vector2 size = fontUsed.MeasureString(val);
            FunctionDump.DrawTextWithOutline(spriteBatch, fontUsed, val, Position, d, Color.Black, 1, fontScale, FontOffset.CenterLeft);
        }

        /// <summary>
        /// Case numbers match Controls rows 0 to 11, plus 15 and 16 for swapL and swapR used by
        /// DrawQuickSwap. Any other number starts from an empty string before the keyboard name
        /// replacement.
        /// </summary>
        public string GetKeyInput(int i)
        {
            string ret = "";
            switch (i)
            {
                case 0:
                    ret = PlayerInput.up.Key.ToString();
                    break;
                case 1:
                    ret = PlayerInput.down.Key.ToString();
                    break;
                case 2:
                    ret = PlayerInput.left.Key.ToString();
                    break;
                case 3:
                    ret = PlayerInput.right.Key.ToString();
                    break;
                case 4:
                    ret = PlayerInput.jump.Key.ToString();
                    break;
                case 5:
                    ret = PlayerInput.attackLight.Key.ToString();
                    break;
                case 6:
                    ret = PlayerInput.attackHeavy.Key.ToString();
                    break;
                case 7:
                    ret = PlayerInput.dashL.Key.ToString();
                    break;
                case 8:
                    ret = PlayerInput.dashR.Key.ToString();
                    break;
                case 9:
                    ret = PlayerInput.sub.Key.ToString();
                    break;
                case 10:
                    ret = PlayerInput.start.Key.ToString();
                    break;
                case 11:
                    ret = PlayerInput.select.Key.ToString();
                    break;
                case 15:
                    ret = PlayerInput.swapL.Key.ToString();
                    break;
                case 16:
                    ret = PlayerInput.swapR.Key.ToString();
                    break;
            }
            return ret.ReplaceInputPatternKeyboard();
        }

        /// <summary>
        /// Uses the same numbering as GetKeyInput, and runs the pad name replacement on the raw
        /// Buttons enum name.
        /// </summary>
        public string GetPadInput(int i)
        {
            string ret = "";
            switch (i)
            {
                case 0:
                    ret = PlayerInput.up.PadButton.ToString();
                    break;
                case 1:
                    ret = PlayerInput.down.PadButton.ToString();
                    break;
                case 2:
                    ret = PlayerInput.left.PadButton.ToString();
                    break;
                case 3:
                    ret = PlayerInput.right.PadButton.ToString();
                    break;
                case 4:
                    ret = PlayerInput.jump.PadButton.ToString();
                    break;
                case 5:
                    ret = PlayerInput.attackLight.PadButton.ToString();
                    break;
                case 6:
                    ret = PlayerInput.attackHeavy.PadButton.ToString();
                    break;
                case 7:
                    ret = PlayerInput.dashL.PadButton.ToString();
                    break;
                case 8:
                    ret = PlayerInput.dashR.PadButton.ToString();
                    break;
                case 9:
                    ret = PlayerInput.sub.PadButton.ToString();
                    break;
                case 10:
                    ret = PlayerInput.start.PadButton.ToString();
                    break;
                case 11:
                    ret = PlayerInput.select.PadButton.ToString();
                    break;
                case 15:
                    ret = PlayerInput.swapL.PadButton.ToString();
                    break;
                case 16:
                    ret = PlayerInput.swapR.PadButton.ToString();
                    break;
            }
            return ret.ReplaceInputPatternPad();
        }

        /// <summary>
        /// Covers only rows 0 to 11 and returns the raw MouseButtons name with no replacement. Any
        /// other number returns an empty string.
        /// </summary>
        public string GetMouseInput(int i)
        {
            string ret = "";
            switch (i)
            {
                case 0:
                    ret = PlayerInput.up.MouseInput.MouseButton.ToString();
                    break;
                case 1:
                    ret = PlayerInput.down.MouseInput.MouseButton.ToString();
                    break;
                case 2:
                    ret = PlayerInput.left.MouseInput.MouseButton.ToString();
                    break;
                case 3:
                    ret = PlayerInput.right.MouseInput.MouseButton.ToString();
                    break;
                case 4:
                    ret = PlayerInput.jump.MouseInput.MouseButton.ToString();
                    break;
                case 5:
                    ret = PlayerInput.attackLight.MouseInput.MouseButton.ToString();
                    break;
                case 6:
                    ret = PlayerInput.attackHeavy.MouseInput.MouseButton.ToString();
                    break;
                case 7:
                    ret = PlayerInput.dashL.MouseInput.MouseButton.ToString();
                    break;
                case 8:
                    ret = PlayerInput.dashR.MouseInput.MouseButton.ToString();
                    break;
                case 9:
                    ret = PlayerInput.sub.MouseInput.MouseButton.ToString();
                    break;
                case 10:
                    ret = PlayerInput.start.MouseInput.MouseButton.ToString();
                    break;
                case 11:
                    ret = PlayerInput.select.MouseInput.MouseButton.ToString();
                    break;
            }
            return ret;
        }
        #endregion

        /// <summary>
        /// Returns the size to use: the current size in fullscreen, otherwise the selected
        /// resolutions entry parsed into width and height. The split runs in both cases, so
        /// resolutionIndex must be within the list.
        /// </summary>
        public Vector2 ResetResolution(bool fullscreen)
        {
            string[] resample = resolutions[resolutionIndex].Split('x');
            if (fullscreen)
                return new Vector2(Resolution.getWidth,Resolution.getHeight);
            else
                return new Vector2((int)RNG.FloatFromString(resample[0]),
                (int)RNG.FloatFromString(resample[1]));

        }
    }
}
