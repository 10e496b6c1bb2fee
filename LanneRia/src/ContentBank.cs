/*
 * Loads and caches the game's textures, fonts, songs, sound effects and animations under short
 * string keys, on top of the game's ContentManager. Load fills the caches once from fixed asset
 * lists and from textures found by scanning content folders. Afterwards the Get methods return a
 * cached entry, or load a missing asset on demand and add it. The audio getters first consult
 * AudioManager.GetNoAudioHardware, which Load sets through SetNoAudioHardware(true) when
 * preloading audio throws. Unload and UnloadContent dispose cached assets and install a fresh
 * ContentManager, so later loads read from disk again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Content;
using System.IO;
namespace LanneRia
{
    /// <summary>
    /// Each instance holds its own set of caches. Textures, fonts and audio load through
    /// gameRef.Content, so those getters and every preload step depend on the Game passed to the
    /// constructor. The first instance built is also reachable through the static instance field.
    /// </summary>
    class ContentBank
    {
        /// <summary>
        /// Set by LoadTextures to the texture cached under "pixel", so it stays null until Load has
        /// run. After Unload it still refers to that texture, which Unload has disposed.
        /// </summary>
        public Texture2D pixel;
        /// <summary>
        /// Set by LoadFonts from the "font54" cache entry. It is null before Load and is left
        /// unchanged by Unload and UnloadContent.
        /// </summary>
        public SpriteFont mainFont54;
        /// <summary>
        /// Set by LoadFonts from the "font27" entry, with the same lifetime as mainFont54.
        /// </summary>
        public SpriteFont mainFont27;

        /// <summary>
        /// Texture cache. Keys are the short names chosen in LoadTextures, bare file names for the
        /// folder scans, and the request string cut at its first '.' for GetTexture. Dictionary.Add
        /// throws on a repeated key, so no two preload entries or scanned files may share a key.
        /// </summary>
        public Dictionary<string, Texture2D> TextureCache;
        /// <summary>
        /// Font cache keyed by the exact string passed to GetFont, with no extension stripping,
        /// plus the two keys preloaded by LoadFonts.
        /// </summary>
        public Dictionary<string, SpriteFont> FontCache;
        /// <summary>
        /// Song cache. Preloaded keys equal the asset file names, so GetMusic("OST_Hub") is a cache
        /// hit without touching the content pipeline.
        /// </summary>
        public Dictionary<string, Song> Music;
        /// <summary>
        /// Sound effect cache. Many preloaded keys differ from their file names, so a GetSFX call
        /// made with a file name does not reach the preloaded entry for that file.
        /// </summary>
        public Dictionary<string, SoundEffect> SFX;
        /// <summary>
        /// Animation cache keyed by the name given to GetAnim, without the ".xml" suffix that
        /// GetAnim appends when loading.
        /// </summary>
        public Dictionary<string, Animation> Animations;
        /// <summary>
        /// Game whose ContentManager and Services back the texture, font and audio loads. The
        /// getters check it for null, but Load and its helpers need it to be non-null.
        /// </summary>
        public Game gameRef;
        /// <summary>
        /// Guards Load so that preloading runs at most once per instance. It is set only at the end
        /// of Load and is never reset, not even by Unload or UnloadContent.
        /// </summary>
        bool loaded = false;

        // Static instance to stop loops in the texture load 
        public static ContentBank instance;

        /// <summary>
        /// Only stores the game and creates empty caches. Nothing is loaded until Load or one of
        /// the Get methods runs.
        /// </summary>
        public ContentBank(Game game)
        {
            gameRef = game;
            TextureCache = new Dictionary<string, Texture2D>();
            FontCache = new Dictionary<string, SpriteFont>();
            Music = new Dictionary<string, Song>();
            SFX = new Dictionary<string, SoundEffect>();
            Animations = new Dictionary<string, Animation>();

            // Stop loops 
            if (ContentBank.instance == null)
            {
                // Only the first ContentBank built becomes the shared instance. Constructing
                // another one leaves instance pointing at the first, whose caches are separate
                // from the new object's caches.
                ContentBank.instance = this;
            }       
            
        }

        /// <summary>
        /// Returns a texture by name. Everything from the first '.' onward is dropped, so
        /// "Textures//Misc//arrow.png" and "Textures//Misc//arrow" share one key. A cache hit
        /// returns at once; otherwise the stripped name is loaded relative to the content root and
        /// then cached. LoadTextures stores short keys such as "lever", so GetTexture("lever") hits
        /// the cache while it is filled. After Unload, however, the same call would try to load an
        /// asset named "lever" at the root.
        /// </summary>
        public Texture2D GetTexture(string hashName) 
        {
            Texture2D retTexture = null;
            // Split keeps only the text before the first '.', so "a.b.png" becomes "a". An empty
            // name yields one empty element. A null name throws here, before any other check.
            string[] removeType = hashName.Split('.');

            if (gameRef != null)
            {

                // The cache is checked first, so an asset is read from disk at most once per key
                // for as long as it stays cached.
                if (TextureCache.TryGetValue(removeType[0], out retTexture))
                    return retTexture;


                // Any exception from the content pipeline, such as a missing asset, is caught,
                // logged to the console and returned as null. Nothing is cached for that name, so
                // the next call tries the load again.
                try
                {
                    Texture2D temp = gameRef.Content.Load<Texture2D>(removeType[0]);
                    if (temp != null)
                    {
                        // The texture is cached under the stripped key, so later requests with or
                        // without the extension skip the content pipeline.
                        TextureCache.Add(removeType[0], temp);
                        retTexture = temp;
                    }


                }
                catch
                {
                    Console.WriteLine("Failed to load the texture '" + removeType[0] + "'!");
                    return null;
                }
            }
            else
            {
                // Without a game reference nothing can be loaded, so the method logs and returns
                // the null it started with.
                Console.WriteLine("ContentBank doesn't have game's reference!");
            }

            return retTexture;
        }

        /// <summary>
        /// Looks up a song the same way GetTexture looks up textures. The name is cut at the first
        /// '.', the cache is checked, and on a miss the asset is loaded from the Sounds//Music//
        /// folder first. Unlike GetTexture, this method does not catch load exceptions, so a
        /// missing asset throws to the caller. With no game reference it returns null.
        /// </summary>
        public Song GetMusic(string hashName) 
        {
            // Return null since no sound device should mean no point of loading music 
            if (AudioManager.GetNoAudioHardware)
            {
                return null;
            }

            Song retVal = null;
            string[] removeType = hashName.Split('.');

            if (gameRef != null)
            {

                if (Music.TryGetValue(removeType[0], out retVal))
                    return retVal;

                // The first attempt looks under Sounds//Music//. The root-level retry below runs
                // only if this call returns null rather than throwing. Either way the song is
                // cached under the stripped name, so "OST_Theme.ogg" resolves to the preloaded
                // "OST_Theme" entry.
                Song temp = gameRef.Content.Load<Song>("Sounds//Music//" + removeType[0]);
                if (temp != null)
                {
                    Music.Add(removeType[0], temp);
                    retVal = temp;
                }
                else
                {
                    temp = gameRef.Content.Load<Song>(removeType[0]);
                    if (temp != null)
                    {
                        Music.Add(removeType[0], temp);
                        retVal = temp;
                    }
                }

            }

            return retVal;


        }

        /// <summary>
        /// Same lookup as GetMusic, but for sound effects and with Sounds//SFX// as the first
        /// folder. The name is cut at the first '.', a cached entry is returned if present, and
        /// otherwise the effect is loaded, cached under the stripped key and returned. Load
        /// exceptions are not caught here either.
        /// </summary>
        public SoundEffect GetSFX(string hashName) 
        {
            // Return null since no sound device should mean no point of loading sounds effects 
            if (AudioManager.GetNoAudioHardware)
            {
                return null;
            }

            SoundEffect retVal = null;
            string[] removeType = hashName.Split('.');

            if (gameRef != null)
            {

                if (SFX.TryGetValue(removeType[0], out retVal))
                    return retVal;

                // Example: GetSFX("hurt1") hits the preloaded entry. GetSFX("Death") misses,
                // because LoadSFX stored that file under "PlayerDeath", so it loads
                // Sounds//SFX//Death again and caches it a second time under "Death".
                SoundEffect temp = gameRef.Content.Load<SoundEffect>("Sounds//SFX//" + removeType[0]);
                if (temp != null)
                {
                    SFX.Add(removeType[0], temp);
                    retVal = temp;
                }
                else
                {
                    temp = gameRef.Content.Load<SoundEffect>(removeType[0]);
                    if (temp != null)
                    {
                        SFX.Add(removeType[0], temp);
                        retVal = temp;
                    }
                }

            }

            return retVal;


        }

        /// <summary>
        /// Looks up a font by its exact name, with no '.' stripping. That name is both the cache
        /// key and the asset path under the content root. Load exceptions reach the caller, and
        /// with no game reference the method returns null.
        /// </summary>
        public SpriteFont GetFont(string hashName) 
        {
            SpriteFont retVal = null;

            if (gameRef != null)
            {

                if (FontCache.TryGetValue(hashName, out retVal))
                    return retVal;

                SpriteFont temp = gameRef.Content.Load<SpriteFont>(hashName);
                if (temp != null)
                {
                    FontCache.Add(hashName, temp);
                    retVal = temp;
                }
            }

            return retVal;

        }

        // Animations 

        public Animation GetAnim(string hashName) 
        {
            // Animations are read through Animation.Load from "Content//" plus the name plus
            // ".xml", not through the ContentManager. The folder is therefore fixed and does not
            // follow gameRef.Content.RootDirectory. The game reference is only checked here, not
            // used.
            Animation retTexture = null;

            if (gameRef != null)
            {

                if (Animations.TryGetValue(hashName, out retTexture))
                    return retTexture;


                // Whatever Animation.Load returns is cached as returned, null included. Every
                // later call for that name then hands back the same value.
                Animation temp = Animation.Load(hashName + ".xml", "Content//");
                Animations.Add(hashName, temp);
                retTexture = temp;

            }        
            return retTexture;

        }

        /// <summary>
        /// Preloads all fixed assets in this order: textures, animations, audio, fonts.
        /// LoadTextures sets pixel and Scanline.scanline from the cache it is filling. An exception
        /// from the texture, animation or font steps leaves this method with loaded still false. A
        /// second call would then repeat Dictionary.Add for keys already stored and throw.
        /// </summary>
        public void Load()
        {
            // Needed preloading
            if (!loaded)
            {
                LoadTextures();
                LoadAnimations();
                // Any exception while loading music or sound effects, including one missing file,
                // marks the game as having no audio hardware. Songs and effects added before the
                // failure stay in their caches. GetMusic and GetSFX consult that flag before
                // loading anything.
                try
                {
                    LoadMusic();
                    LoadSFX();
                }
                catch
                {
                    Console.WriteLine("No AudioHardware");
                    AudioManager.SetNoAudioHardware(true);
                }
                LoadFonts();
                // Set only after every step above has returned, so later calls do nothing.
                loaded = true;

            }

        }

        /// <summary>
        /// Releases textures only. Each cached texture is disposed, the cache is emptied, and a new
        /// ContentManager with the same services and root directory replaces the old one. Replacing
        /// it matters because the old manager's asset cache would otherwise hand back the disposed
        /// objects. Songs, sound effects, fonts and animations stay cached, and pixel and
        /// Scanline.scanline keep their old references. loaded stays true, so textures come back
        /// only through GetTexture and LoadAnimationTexture.
        /// </summary>
        public void Unload()
        {

            // This also disposes outline textures built by CreateOutlineTexture. They live in the
            // same cache, and no ContentManager owns them.
            foreach (Texture2D tex in TextureCache.Values)
            {
                tex.Dispose();
            }

            TextureCache.Clear();
            if (gameRef != null)
                gameRef.Content = new ContentManager(gameRef.Services, gameRef.Content.RootDirectory);
        }

        /// <summary>
        /// Fills TextureCache from fixed lists grouped by content folder, plus three folder scans
        /// (Blood, Maps/Lights, Splash) and several numbered loops. Every entry uses
        /// Dictionary.Add, so a key used twice, or a scanned file whose name equals an earlier key,
        /// throws and stops the rest of Load. Each Content.Load throws if its asset is missing, and
        /// nothing in this method catches that.
        /// </summary>
        private void LoadTextures()
        {
            //NEW TEXTURE LOAD
            string pathMisc = "Textures//Misc//";
            TextureCache.Add("arrowup", gameRef.Content.Load<Texture2D>(pathMisc + "arrow"));
            TextureCache.Add("pixel", gameRef.Content.Load<Texture2D>(pathMisc + "pixel"));
            // Read back through GetTexture right after the Add. This is a cache hit, so no second
            // load happens.
            pixel = GetTexture("pixel");
            TextureCache.Add("catEyes", gameRef.Content.Load<Texture2D>(pathMisc + "cat_eyes"));
            TextureCache.Add("catFace", gameRef.Content.Load<Texture2D>(pathMisc + "cat_face"));
            TextureCache.Add("catHole", gameRef.Content.Load<Texture2D>(pathMisc + "cat_hole"));
            TextureCache.Add("lighttest", gameRef.Content.Load<Texture2D>(pathMisc + "lighttest"));
            TextureCache.Add("lightlantern", gameRef.Content.Load<Texture2D>(pathMisc + "lightlantern"));
            TextureCache.Add("indicatorpoison", gameRef.Content.Load<Texture2D>(pathMisc + "indicatorpoison"));
            TextureCache.Add("chibipeak", gameRef.Content.Load<Texture2D>(pathMisc + "chibipeak"));
            TextureCache.Add("lever", gameRef.Content.Load<Texture2D>(pathMisc + "lever"));

            TextureCache.Add("scanline1", gameRef.Content.Load<Texture2D>(pathMisc + "scanline_1"));
            // Hands the first scanline texture to the static Scanline.scanline field. Of the six
            // scanline textures, this is the only one assigned there.
            Scanline.scanline = GetTexture("scanline1");
            TextureCache.Add("scanline2", gameRef.Content.Load<Texture2D>(pathMisc + "scanline_2"));
            TextureCache.Add("scanline3", gameRef.Content.Load<Texture2D>(pathMisc + "scanline_3"));
            TextureCache.Add("scanline4", gameRef.Content.Load<Texture2D>(pathMisc + "scanline_4"));
            TextureCache.Add("scanline5", gameRef.Content.Load<Texture2D>(pathMisc + "scanline_5"));
            TextureCache.Add("scanline6", gameRef.Content.Load<Texture2D>(pathMisc + "scanline_6"));

            // Shops
            string path = "Textures//Shop//";
            // Shop textures. Keys carry an item prefix that the asset names lack; for example,
            // "itemBoomerang" holds the crossbladeitem asset.
            TextureCache.Add("itemDefault", gameRef.Content.Load<Texture2D>(path + "erroritem"));
            TextureCache.Add("itemExit", gameRef.Content.Load<Texture2D>(path + "exit"));
            TextureCache.Add("itemPotionHPBig", gameRef.Content.Load<Texture2D>(path + "potionhpbig"));
            TextureCache.Add("itemPotionSTMBig", gameRef.Content.Load<Texture2D>(path + "potionstmbig"));
            TextureCache.Add("itemPotionAntidote", gameRef.Content.Load<Texture2D>(path + "potionantidote"));
            TextureCache.Add("itemPotionRevive", gameRef.Content.Load<Texture2D>(path + "potionrevive"));
            TextureCache.Add("itemShield", gameRef.Content.Load<Texture2D>(path + "shield"));
            TextureCache.Add("itemLantern", gameRef.Content.Load<Texture2D>(path + "lantern"));
            TextureCache.Add("itemAxe", gameRef.Content.Load<Texture2D>(path + "axe"));
            TextureCache.Add("itemBoomerang", gameRef.Content.Load<Texture2D>(path + "crossbladeitem"));
            TextureCache.Add("shopIndex", gameRef.Content.Load<Texture2D>(path + "shopIndex"));
            TextureCache.Add("notavailable", gameRef.Content.Load<Texture2D>(path + "notavailable"));
            TextureCache.Add("potionstore", gameRef.Content.Load<Texture2D>(path + "potionstore"));
            TextureCache.Add("skillstore", gameRef.Content.Load<Texture2D>(path + "skillstore"));

            // UI
            path = "Textures//UI//";
            TextureCache.Add("UI_Sub", gameRef.Content.Load<Texture2D>(path + "UI_Sub"));
            TextureCache.Add("UI_Healthbar", gameRef.Content.Load<Texture2D>(path + "UI_Healthbar"));
            TextureCache.Add("UI_Healthbar_end", gameRef.Content.Load<Texture2D>(path + "UI_Healthbar_end"));
            TextureCache.Add("UI_Staminabar", gameRef.Content.Load<Texture2D>(path + "UI_Staminabar"));
            TextureCache.Add("UI_Staminabar_end", gameRef.Content.Load<Texture2D>(path + "UI_Staminabar_end"));
            TextureCache.Add("UI_Bossbar", gameRef.Content.Load<Texture2D>(path + "UI_Bossbar"));
            TextureCache.Add("statusicons", gameRef.Content.Load<Texture2D>(path + "statusicons"));
            TextureCache.Add("counter", gameRef.Content.Load<Texture2D>(path + "counter"));
            TextureCache.Add("GoldCounter", gameRef.Content.Load<Texture2D>(path + "Gold_Counter"));

            // Backgrounds-stuff
            path = "Textures//Objects//";
            TextureCache.Add("lamp1", gameRef.Content.Load<Texture2D>(path + "lamp1"));
            TextureCache.Add("lamp2", gameRef.Content.Load<Texture2D>(path + "lamp2"));
            TextureCache.Add("lamp01", gameRef.Content.Load<Texture2D>(path + "lamp01"));
            TextureCache.Add("lamp02", gameRef.Content.Load<Texture2D>(path + "lamp02"));
            TextureCache.Add("lamp03", gameRef.Content.Load<Texture2D>(path + "lamp03"));
            TextureCache.Add("lamp04", gameRef.Content.Load<Texture2D>(path + "lamp04"));
            TextureCache.Add("lamp05", gameRef.Content.Load<Texture2D>(path + "lamp05"));
            TextureCache.Add("glowsign", gameRef.Content.Load<Texture2D>(path + "glowsign"));
            TextureCache.Add("breakablefloor_sheet", gameRef.Content.Load<Texture2D>(path + "breakablefloor_sheet"));
            TextureCache.Add("movingplatform", gameRef.Content.Load<Texture2D>(path + "movingplatform"));
            TextureCache.Add("movingdroppable", gameRef.Content.Load<Texture2D>(path + "movingdroppable"));
            TextureCache.Add("chest", gameRef.Content.Load<Texture2D>(path + "chest"));

            TextureCache.Add("altar", gameRef.Content.Load<Texture2D>(path + "altar"));
            TextureCache.Add("altartablet", gameRef.Content.Load<Texture2D>(path + "altartablet"));
            TextureCache.Add("altarbase", gameRef.Content.Load<Texture2D>(path + "altarbase"));
            TextureCache.Add("scroll", gameRef.Content.Load<Texture2D>(path + "scroll"));
            TextureCache.Add("doorwaytest", gameRef.Content.Load<Texture2D>(path + "doorwaytest"));
            TextureCache.Add("mine", gameRef.Content.Load<Texture2D>(path + "mine"));
            TextureCache.Add("catpoint_eyes", gameRef.Content.Load<Texture2D>(path + "catpoint_eyes"));
            TextureCache.Add("switch_active", gameRef.Content.Load<Texture2D>(path + "switch_active"));
            TextureCache.Add("switch_inactive", gameRef.Content.Load<Texture2D>(path + "switch_inactive"));
            TextureCache.Add("heartlantern", gameRef.Content.Load<Texture2D>(path + "heartlantern"));
            TextureCache.Add("sign", gameRef.Content.Load<Texture2D>(path + "sign"));

            path = "Textures//Backgrounds//";
            TextureCache.Add("Cave_BG", gameRef.Content.Load<Texture2D>(path + "Cave_BG"));
            TextureCache.Add("Checkpoint_BG", gameRef.Content.Load<Texture2D>(path + "Checkpoint_BG"));
            TextureCache.Add("Catacomb_BG", gameRef.Content.Load<Texture2D>(path + "Catacomb_BG"));
            TextureCache.Add("Boss_BG", gameRef.Content.Load<Texture2D>(path + "Boss_BG"));
            TextureCache.Add("gradient", gameRef.Content.Load<Texture2D>(path + "gradient"));
            TextureCache.Add("waterreflect", gameRef.Content.Load<Texture2D>(path + "waterreflect"));
            TextureCache.Add("waterreflect2", gameRef.Content.Load<Texture2D>(path + "waterreflect2"));
            TextureCache.Add("watersurface", gameRef.Content.Load<Texture2D>(path + "watersurface"));
            TextureCache.Add("magmasurface", gameRef.Content.Load<Texture2D>(path + "magmasurface"));

            // Particle textures
            path = "Textures//Particles//";
            // Particle keys mostly repeat their asset names. Where they differ, as with
            // "explosion" for explosionsheet or "waterpillar1" for Water_Pillar_Sheet, callers
            // must use the key.
            TextureCache.Add("bloodsplatter", gameRef.Content.Load<Texture2D>(path + "bloodsplatter"));
            TextureCache.Add("blockspark", gameRef.Content.Load<Texture2D>(path + "blockspark"));
            TextureCache.Add("perfectblockspark", gameRef.Content.Load<Texture2D>(path + "perfectblockspark"));
            TextureCache.Add("powerup", gameRef.Content.Load<Texture2D>(path + "powerupgetsheet"));
            TextureCache.Add("powerupget", gameRef.Content.Load<Texture2D>(path + "powerup_sheet"));
            TextureCache.Add("char_fireballhitwall", gameRef.Content.Load<Texture2D>(path + "char_fireballhitwall"));
            TextureCache.Add("explosion", gameRef.Content.Load<Texture2D>(path + "explosionsheet"));
            TextureCache.Add("bossflameparticle", gameRef.Content.Load<Texture2D>(path + "bossflameparticle"));
            TextureCache.Add("bossSmoke", gameRef.Content.Load<Texture2D>(path + "bossSmoke"));
            TextureCache.Add("crashcloud", gameRef.Content.Load<Texture2D>(path + "crashcloud"));
            TextureCache.Add("lampoverlay_1", gameRef.Content.Load<Texture2D>(path + "lampoverlay_1"));
            TextureCache.Add("ultra_flash", gameRef.Content.Load<Texture2D>(path + "ultra_flash"));
            TextureCache.Add("ultra_flash2", gameRef.Content.Load<Texture2D>(path + "ultra_flash2"));
            TextureCache.Add("icecast", gameRef.Content.Load<Texture2D>(path + "icecast"));
            TextureCache.Add("dirtparticles", gameRef.Content.Load<Texture2D>(path + "dirtparticles"));
            TextureCache.Add("smallflame", gameRef.Content.Load<Texture2D>(path + "smallflame"));
            TextureCache.Add("smallflame1", gameRef.Content.Load<Texture2D>(path + "smallflame1"));
            TextureCache.Add("smallflame2", gameRef.Content.Load<Texture2D>(path + "smallflame2"));
            TextureCache.Add("smallflame3", gameRef.Content.Load<Texture2D>(path + "smallflame3"));
            TextureCache.Add("lamplight01", gameRef.Content.Load<Texture2D>(path + "lamplight01"));
            TextureCache.Add("waterpillar1", gameRef.Content.Load<Texture2D>(path + "Water_Pillar_Sheet"));
            TextureCache.Add("bubble_giant", gameRef.Content.Load<Texture2D>(path + "bubble_giant"));
            TextureCache.Add("watersplash0", gameRef.Content.Load<Texture2D>(path + "watersplash0"));
            TextureCache.Add("watersplash1", gameRef.Content.Load<Texture2D>(path + "watersplash1"));
            TextureCache.Add("watersplash2", gameRef.Content.Load<Texture2D>(path + "watersplash2"));
            TextureCache.Add("watersplash3", gameRef.Content.Load<Texture2D>(path + "watersplash3"));
            TextureCache.Add("poisonparticle", gameRef.Content.Load<Texture2D>(path + "poisonparticle"));
            TextureCache.Add("lampbreak", gameRef.Content.Load<Texture2D>(path + "lampbreak"));
            TextureCache.Add("barrelbreak", gameRef.Content.Load<Texture2D>(path + "barrelbreak"));
            TextureCache.Add("breakablebreak", gameRef.Content.Load<Texture2D>(path + "breakablebreak"));
            TextureCache.Add("paralyzed", gameRef.Content.Load<Texture2D>(path + "paralyzed"));




            TextureCache.Add("hammersmoke", gameRef.Content.Load<Texture2D>(path + "hammersmoke"));
            TextureCache.Add("bosschestsmoke1", gameRef.Content.Load<Texture2D>(path + "bosschest_smoke1"));
            TextureCache.Add("bosschestsmoke2", gameRef.Content.Load<Texture2D>(path + "bosschest_smoke2"));
            TextureCache.Add("bosschestsmoke3", gameRef.Content.Load<Texture2D>(path + "bosschest_smoke3"));
            TextureCache.Add("bosschestsmoke4", gameRef.Content.Load<Texture2D>(path + "bosschest_smoke4"));

            // Loaded with a full literal path, so the shared path variable keeps pointing at
            // Textures//Particles//. The hspark loads that follow still depend on it.
            TextureCache.Add("bloodbeam", gameRef.Content.Load<Texture2D>("Textures//Enemy//FinalBoss//Blood_Beam"));
            TextureCache.Add("hspark1", gameRef.Content.Load<Texture2D>(path + "hspark1"));
            TextureCache.Add("hspark2", gameRef.Content.Load<Texture2D>(path + "hspark2"));
            TextureCache.Add("hspark3", gameRef.Content.Load<Texture2D>(path + "hspark3"));
            TextureCache.Add("hspark4", gameRef.Content.Load<Texture2D>(path + "hspark4"));
            TextureCache.Add("hspark5", gameRef.Content.Load<Texture2D>(path + "hspark5"));


            //Blood Stuff
            path = "Textures//Blood//";

            // Load every texture from Blood into content
            List<String> bloodFiles = System.IO.Directory.GetFiles(System.IO.Path.Combine(gameRef.Content.RootDirectory, "Textures", "Blood")).ToList();
            // The scan path is RootDirectory combined with Textures and Blood. When RootDirectory
            // is relative, it resolves against the process's current directory, and GetFiles
            // throws if the folder is missing. Only paths containing ".xnb" are kept. This is a
            // substring test, so a name like "x.xnb.bak" would also pass.
            bloodFiles.RemoveAll((a) =>
            {
                return !a.Contains(".xnb");
            });
            bloodFiles.TrimExcess();
            for (int i = 0; i < bloodFiles.Count; i++)
            {
                // Each entry is a full path from GetFiles. The path, ".xnb" and an empty string
                // are passed to FunctionDump.ReplacePattern. The result is then split on '\\', or
                // on '/' only when no backslash is present, and the last segment becomes both the
                // cache key and the asset name. For example, a path ending in \\Blood\\drop2 gives
                // "drop2", loaded from Textures//Blood//drop2.
                string file = FunctionDump.ReplacePattern(bloodFiles[i], ".xnb", "");
                if (file.Contains("\\"))
                {
                    String[] fileName = file.Split('\\');
                    file = fileName[fileName.Length - 1];
                }
                else if (file.Contains("/"))
                {
                    String[] fileName = file.Split('/');
                    file = fileName[fileName.Length - 1];
                }
                // GetFiles does not promise any order, but each file gets its own key, so order
                // does not change the result.
                TextureCache.Add(file, gameRef.Content.Load<Texture2D>(path + file));
            }




            // Pickups
            path = "Textures//Pickups//";
            // Pickup textures. "soul" is the key for the soulsprite asset, and the other keys
            // repeat their asset names.
            TextureCache.Add("soul", gameRef.Content.Load<Texture2D>(path + "soulsprite"));
            TextureCache.Add("HealthPickup", gameRef.Content.Load<Texture2D>(path + "HealthPickup"));
            TextureCache.Add("StaminaPickup", gameRef.Content.Load<Texture2D>(path + "StaminaPickup"));
            TextureCache.Add("HealthPickupGlow", gameRef.Content.Load<Texture2D>(path + "HealthPickupGlow"));
            TextureCache.Add("goldbit", gameRef.Content.Load<Texture2D>(path + "goldbit"));
            TextureCache.Add("food", gameRef.Content.Load<Texture2D>(path + "food"));
            TextureCache.Add("TailedPickup", gameRef.Content.Load<Texture2D>(path + "TailedPickup"));

            // NPC
            path = "Textures//NPC//";
            TextureCache.Add("siika", gameRef.Content.Load<Texture2D>(path + "siika"));
            TextureCache.Add("rapu", gameRef.Content.Load<Texture2D>(path + "rapu"));

            // Misc Textures
            path = "Textures//Effects//";
            TextureCache.Add("effect_circle", gameRef.Content.Load<Texture2D>(path + "effect_circle"));
            TextureCache.Add("railgun_bolt", gameRef.Content.Load<Texture2D>(path + "railgun_bolt"));

            //Avatars
            path = "Textures//Avatars//";
            TextureCache.Add("playahmockup", gameRef.Content.Load<Texture2D>(path + "mockup"));


            //BOSSES
            // RIDGECRAWLER-BOSS
            path = "Textures//Enemy//Ridgeboss//";
            // Only one Ridgeboss texture is preloaded. The key waterbeamStart names the
            // ridgebosswaterbeamorigin asset.
            TextureCache.Add("waterbeamStart", gameRef.Content.Load<Texture2D>(path + "ridgebosswaterbeamorigin"));

            // Extras textures for repeat-involved levels
            path = "Maps//Extras//";
            // i runs from 1 to 12, loading extra_BG1 to extra_BG12 and extra_FG1 to extra_FG12
            // from Maps//Extras//. That makes 24 textures, and every one of them must exist.
            for (int i = 1; i < 13; i++)
            {
                string loadstuffz = "extra_";
                loadstuffz += "BG" + i;
                TextureCache.Add(loadstuffz, gameRef.Content.Load<Texture2D>(path + loadstuffz));
                loadstuffz = "extra_";
                loadstuffz += "FG" + i;
                TextureCache.Add(loadstuffz, gameRef.Content.Load<Texture2D>(path + loadstuffz));
            }





            // Same with lights
            path = "Maps//Lights//";
            // Same scan-and-strip pattern as the Blood folder, applied to Maps/Lights. Every file
            // under it whose path contains ".xnb" is cached under its bare file name.
            List<String> lightsFiles = System.IO.Directory.GetFiles(System.IO.Path.Combine(gameRef.Content.RootDirectory, "Maps", "Lights")).ToList();
            lightsFiles.RemoveAll((a) =>
            {
                return !a.Contains(".xnb");
            });
            lightsFiles.TrimExcess();
            for (int i = 0; i < lightsFiles.Count; i++)
            {
                string file = FunctionDump.ReplacePattern(lightsFiles[i], ".xnb", "");
                if (file.Contains("\\"))
                {
                    String[] fileName = file.Split('\\');
                    file = fileName[fileName.Length - 1];
                }
                else if (file.Contains("/"))
                {
                    String[] fileName = file.Split('/');
                    file = fileName[fileName.Length - 1];
                }
                TextureCache.Add(file, gameRef.Content.Load<Texture2D>(path + file));
            }


            //Splash
            path = "Textures//Splash//";
            // The Splash scan only counts files. After keeping paths that contain lowercase
            // "splash" (a case-sensitive match on the whole path string), it loads splash1,
            // splash2 and so on up to that count, not the names it found. For example, three
            // matching files load splash1, splash2 and splash3, so each counted file must have a
            // matching numbered asset.
            List<String> splashFiles = System.IO.Directory.GetFiles(System.IO.Path.Combine(gameRef.Content.RootDirectory, "Textures", "Splash")).ToList();
            splashFiles.RemoveAll((a) =>
            {
                return !a.Contains("splash");
            });
            splashFiles.TrimExcess();
            for (int i = 0; i < splashFiles.Count; i++)
            {
                if (splashFiles[i].Contains("splash"))
                {
                    string loadstuffz = "splash" + (i + 1);
                    TextureCache.Add(loadstuffz, gameRef.Content.Load<Texture2D>(path + loadstuffz));
                }
            }

            // Loading screen textures
            TextureCache.Add("loadingscreen_without_eyes", gameRef.Content.Load<Texture2D>(path + "loadingscreen_without_eyes"));
            // Like the loadingscreen_without_eyes load, this reads from Textures//Splash//, the
            // path still set for the splash loop. Neither name contains "splash", so these files
            // are not counted by that scan.
            TextureCache.Add("loadingscreen_cat_eyes", gameRef.Content.Load<Texture2D>(path + "loadingscreen_cat_eyes"));

            // Smoke
            path = "Textures//Particles//";
            // Loads smokeparticle1 to smokeparticle4 from the particle folder, using each asset
            // name as its key.
            for (int i = 1; i <= 4; i++)
            {
                string TextureName = "smokeparticle" + i;
                string LoadPath = path + TextureName;
                TextureCache.Add(TextureName, gameRef.Content.Load<Texture2D>(LoadPath));
            }



            TextureCache.Add("bubblessmall", gameRef.Content.Load<Texture2D>(path + "bubblessmall"));
            TextureCache.Add("bubblesbig", gameRef.Content.Load<Texture2D>(path + "bubblesbig"));

            //Main menu assets
            path = "Textures//Menu//";
            // Loads TheCloud1 to TheCloud6, keyed by their asset names.
            for (int i = 1; i <= 6; i++)
            {
                string TextureName = "TheCloud" + i;
                string LoadPath = path + TextureName;
                TextureCache.Add(TextureName, gameRef.Content.Load<Texture2D>(LoadPath));
            }

            // The ThePeak keys map onto TheLanneRia asset names, so a lookup by asset name would
            // miss these entries.
            TextureCache.Add("ThePeak", gameRef.Content.Load<Texture2D>(path + "TheLanneRia"));
            TextureCache.Add("ThePeak1", gameRef.Content.Load<Texture2D>(path + "TheLanneRia1"));
            TextureCache.Add("ThePeak2", gameRef.Content.Load<Texture2D>(path + "TheLanneRia2"));
            TextureCache.Add("ThePeak3", gameRef.Content.Load<Texture2D>(path + "TheLanneRia3"));
            TextureCache.Add("ThePeak4", gameRef.Content.Load<Texture2D>(path + "TheLanneRia4"));
            TextureCache.Add("TheLogo", gameRef.Content.Load<Texture2D>(path + "TheLogo"));

            //Inventory textures for all screens
            path = "Textures//Inventory//";
            // Inventory textures. The group after these five maps underscore asset names, such as
            // Inventory_Subs_Base, onto keys without underscores.
            TextureCache.Add("InventorySelected", gameRef.Content.Load<Texture2D>(path + "InventorySelected"));
            TextureCache.Add("InventorySubs", gameRef.Content.Load<Texture2D>(path + "InventorySubs"));
            TextureCache.Add("InventoryAbility", gameRef.Content.Load<Texture2D>(path + "InventoryAbility"));
            TextureCache.Add("InventorySelectedA", gameRef.Content.Load<Texture2D>(path + "InventorySelectedA"));
            TextureCache.Add("Abilities", gameRef.Content.Load<Texture2D>(path + "Abilities"));


            TextureCache.Add("InventorySubsBase", gameRef.Content.Load<Texture2D>(path + "Inventory_Subs_Base"));
            TextureCache.Add("InventorySubsSelected", gameRef.Content.Load<Texture2D>(path + "Inventory_Subs_Selected"));
            TextureCache.Add("InventorySubsStatus", gameRef.Content.Load<Texture2D>(path + "Inventory_Subs_Status"));
            TextureCache.Add("InventorySubsBosses", gameRef.Content.Load<Texture2D>(path + "Inventory_Subs_Bosses"));
            TextureCache.Add("InventoryAbilityBase", gameRef.Content.Load<Texture2D>(path + "Inventory_Abilities_Base"));
            TextureCache.Add("InventoryAbilitySelected", gameRef.Content.Load<Texture2D>(path + "Inventory_Abilities_Selected"));
            TextureCache.Add("InventoryAbilitySkills", gameRef.Content.Load<Texture2D>(path + "Inventory_Abilities_Skills"));
            TextureCache.Add("InventoryBlank", gameRef.Content.Load<Texture2D>(path + "Inventory_Blank"));


        }

        /// <summary>
        /// Loads path plus name through the ContentManager, using the unmodified name. The texture
        /// is cached under the result of passing name and ".png" to FunctionDump.ReplacePattern. It
        /// is added only when neither that key nor the same texture object is already present.
        /// ContainsValue scans every cached texture, so each call takes time proportional to the
        /// cache size. A load exception reaches the caller, and the loaded texture is returned as
        /// is.
        /// </summary>
        public Texture2D LoadAnimationTexture(string name, string path)
        {
            //String and format
            string nameStr = name;
            nameStr = FunctionDump.ReplacePattern(nameStr, ".png", "");
            //Load
            Texture2D newTex = gameRef.Content.Load<Texture2D>(path + name);
            // The ContentManager hands back the same object for an asset it has already loaded.
            // The value check therefore stops one texture from being stored under a second key.
            if (!TextureCache.ContainsValue(newTex) && !TextureCache.ContainsKey(nameStr))
            {
                TextureCache.Add(nameStr, newTex);
            }
            if (newTex != null)
            {
                return newTex;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Builds a mask for a texture and caches it under outlineName, only once. An existing key
        /// is left as it is, even if it was made from a different texture. A null, disposed or
        /// fully transparent source adds nothing.
        /// </summary>
        public void LoadOutlineForTexture(Texture2D textureThatNeedsOutline, string outlineName)
        {
            if (textureThatNeedsOutline == null || textureThatNeedsOutline == null || textureThatNeedsOutline.IsDisposed)
                return;

            if (!TextureCache.ContainsKey(outlineName))
            {
                Texture2D outlineTex = CreateOutlineTexture(textureThatNeedsOutline);
                if (outlineTex != null)
                    TextureCache.Add(outlineName, outlineTex);
            }
        }
        /// <summary>
        /// Resolves the texture by name first. The name passes through FunctionDump.ReplacePattern
        /// with ".png" and is then cut at its first '.' by GetTexture. On a cache miss GetTexture
        /// loads from the content root and may return null, which the overload above ignores.
        /// </summary>
        public void LoadOutlineForTexture(string textureNameInTextureCache, string outlineName)
        {
            textureNameInTextureCache = FunctionDump.ReplacePattern(textureNameInTextureCache, ".png", "");


            LoadOutlineForTexture(GetTexture(textureNameInTextureCache), outlineName);
        }


        /// <summary>
        /// Returns a new texture of the same size in which each pixel with alpha above 100 becomes
        /// opaque white and every other pixel becomes transparent. The result is a filled
        /// silhouette of the source, and the source is only read. The caller owns the new texture;
        /// LoadOutlineForTexture stores it in TextureCache, where Unload and UnloadContent dispose
        /// it.
        /// </summary>
        public Texture2D CreateOutlineTexture(Texture2D sourceTexture)
        {
            // Check potentially empty textures
            if (sourceTexture == null || sourceTexture == null || sourceTexture.IsDisposed)
                return null;

            // Image too small to get an outline
            if (sourceTexture.Width < 5 && sourceTexture.Height < 5)
                return null;

            // Create the texture
            Texture2D OutlineTex = new Texture2D(sourceTexture.GraphicsDevice, sourceTexture.Width, sourceTexture.Height);
            // Get data from the provided source
            Color[] originalData = new Color[sourceTexture.Width * sourceTexture.Height];
            // GetData fills the array row by row, so it must hold exactly Width*Height elements,
            // as allocated above; a 32x16 texture gives 512 colors. The size guard returns null
            // only when both sides are under 5, so a 3x40 strip is still processed.
            sourceTexture.GetData(originalData);
            // Records whether any pixel passed the alpha test. If none did, the method returns
            // null instead of an all-transparent texture.
            bool somethingWasRendered = false;
            for (int i = 0; i < originalData.Length; i++)
            {
                // Arrange transparency
                if (originalData[i].A > 100)
                {
                    // The threshold applies to the 0-255 alpha byte: A = 101 turns white and A =
                    // 100 turns transparent. Every faint pixel up to 100 is dropped from the mask.
                    originalData[i] = Color.White;
                    somethingWasRendered = true;
                }
                else
                {
                    originalData[i] = Color.Transparent;
                }

            }
            // Data set
            OutlineTex.SetData(originalData);

            // Return
            if (somethingWasRendered)
                return OutlineTex;
            else
                return null; // Empty texture, return null
        }


        // Animation init go here
        private void LoadAnimations() 
        {
            // Preloads three animations from XML files with explicit folder paths, under keys
            // without the ".xml" suffix. GetAnim("char_spear") therefore finds its entry in the
            // cache instead of looking directly under Content//.
            Animation temp = Animation.Load("char_fireball.xml", "Content//Textures//Particles//");
            Animations.Add("char_fireball", temp);

            //Projectiles
            Animations.Add("char_spear", Animation.Load("char_spear.xml", "Content//Textures//Projectiles//"));
            Animations.Add("char_spearstuck", Animation.Load("char_spearstuck.xml", "Content//Textures//Projectiles//"));

        }

        /// <summary>
        /// Preloads 17 songs from Sounds//Music// under their asset names. No exception is caught
        /// here; Load's catch treats any failure as missing audio hardware, and songs added before
        /// the failure stay cached.
        /// </summary>
        private void LoadMusic() 
        {
            Music.Add("OST_Credits", gameRef.Content.Load<Song>("Sounds//Music//OST_Credits"));
            Music.Add("OST_EpilogueCredits", gameRef.Content.Load<Song>("Sounds//Music//OST_EpilogueCredits"));
            Music.Add("OST_Theme", gameRef.Content.Load<Song>("Sounds//Music//OST_Theme"));
            Music.Add("OST_Fading", gameRef.Content.Load<Song>("Sounds//Music//OST_Fading"));
            Music.Add("OST_Underworlds", gameRef.Content.Load<Song>("Sounds//Music//OST_Underworlds"));
            Music.Add("OST_ElevatorToPeak", gameRef.Content.Load<Song>("Sounds//Music//OST_ElevatorToPeak"));
            Music.Add("OST_DualityInOne", gameRef.Content.Load<Song>("Sounds//Music//OST_DualityInOne"));
            Music.Add("OST_DemonsPursuit", gameRef.Content.Load<Song>("Sounds//Music//OST_DemonsPursuit"));
            Music.Add("OST_DemonsStruggle", gameRef.Content.Load<Song>("Sounds//Music//OST_DemonsStruggle"));
            Music.Add("OST_Hub", gameRef.Content.Load<Song>("Sounds//Music//OST_Hub"));
            Music.Add("OST_MonasteryPart1", gameRef.Content.Load<Song>("Sounds//Music//OST_MonasteryPart1"));
            Music.Add("OST_MonasteryPart2", gameRef.Content.Load<Song>("Sounds//Music//OST_MonasteryPart2"));
            Music.Add("OST_MonasteryBoss", gameRef.Content.Load<Song>("Sounds//Music//OST_MonasteryBoss"));
            Music.Add("OST_Ridge", gameRef.Content.Load<Song>("Sounds//Music//OST_Ridge"));
            Music.Add("OST_RidgeBoss", gameRef.Content.Load<Song>("Sounds//Music//OST_RidgeBoss"));
            Music.Add("OST_Sunken", gameRef.Content.Load<Song>("Sounds//Music//OST_Sunken"));
            Music.Add("OST_Another", gameRef.Content.Load<Song>("Sounds//Music//OST_Another"));
        }

        /// <summary>
        /// Preloads the sound effects from Sounds//SFX// under gameplay names. Keys must be unique
        /// for Dictionary.Add, but one asset may appear under several keys, as underwater_move does
        /// for WalkUnderwater and UnderwaterMove. Load handles a failure here the same way as a
        /// music failure.
        /// </summary>
        private void LoadSFX()
        {
            SFX.Add("PlayerDeath", gameRef.Content.Load<SoundEffect>("Sounds//SFX//Death"));
            SFX.Add("BossDefeated", gameRef.Content.Load<SoundEffect>("Sounds//SFX//BossDefeated"));
            SFX.Add("Block1", gameRef.Content.Load<SoundEffect>("Sounds//SFX//block1"));
            SFX.Add("Block2", gameRef.Content.Load<SoundEffect>("Sounds//SFX//block2"));
            SFX.Add("Fireball", gameRef.Content.Load<SoundEffect>("Sounds//SFX//Fireball"));
            SFX.Add("Purring", gameRef.Content.Load<SoundEffect>("Sounds//SFX//Purring"));
            SFX.Add("Beep", gameRef.Content.Load<SoundEffect>("Sounds//SFX//Beep"));
            SFX.Add("boop", gameRef.Content.Load<SoundEffect>("Sounds//SFX//boop"));
            SFX.Add("hurt1", gameRef.Content.Load<SoundEffect>("Sounds//SFX//hurt1"));
            SFX.Add("hurt2", gameRef.Content.Load<SoundEffect>("Sounds//SFX//hurt2"));
            SFX.Add("hurt3", gameRef.Content.Load<SoundEffect>("Sounds//SFX//hurt3"));

            SFX.Add("boom1", gameRef.Content.Load<SoundEffect>("Sounds//SFX//boom1"));
            SFX.Add("bigboom1", gameRef.Content.Load<SoundEffect>("Sounds//SFX//bigboom1"));
            SFX.Add("guardbreakon", gameRef.Content.Load<SoundEffect>("Sounds//SFX//guardbreakon"));
            SFX.Add("playerhurt", gameRef.Content.Load<SoundEffect>("Sounds//SFX//playerhurt"));

            SFX.Add("dash", gameRef.Content.Load<SoundEffect>("Sounds//SFX//dash"));
            SFX.Add("airdash", gameRef.Content.Load<SoundEffect>("Sounds//SFX//airdash"));
            SFX.Add("invalid", gameRef.Content.Load<SoundEffect>("Sounds//SFX//invalid"));

            SFX.Add("monsterDie", gameRef.Content.Load<SoundEffect>("Sounds//SFX//monsterDie"));
            SFX.Add("PowerupGet", gameRef.Content.Load<SoundEffect>("Sounds//SFX//PowerupGet"));
            SFX.Add("AbilityGet", gameRef.Content.Load<SoundEffect>("Sounds//SFX//AbilityGet"));
            SFX.Add("DebugEnabled", gameRef.Content.Load<SoundEffect>("Sounds//SFX//DebugEnabled"));

            SFX.Add("Ambush", gameRef.Content.Load<SoundEffect>("Sounds//SFX//Ambush"));

            // Player attacks
            SFX.Add("AttackLight1", gameRef.Content.Load<SoundEffect>("Sounds//SFX//attack_lightcombo1"));
            SFX.Add("AttackLight2", gameRef.Content.Load<SoundEffect>("Sounds//SFX//attack_lightcombo2"));
            SFX.Add("AttackLight3", gameRef.Content.Load<SoundEffect>("Sounds//SFX//attack_lightcombo3"));
            SFX.Add("AttackLightAir1", gameRef.Content.Load<SoundEffect>("Sounds//SFX//attack_lightair1"));
            SFX.Add("AttackLightAir2", gameRef.Content.Load<SoundEffect>("Sounds//SFX//attack_lightair2"));

            SFX.Add("AttackCrouch1", gameRef.Content.Load<SoundEffect>("Sounds//SFX//attack_crouchcombo1"));
            SFX.Add("AttackCrouch2", gameRef.Content.Load<SoundEffect>("Sounds//SFX//attack_crouchcombo2"));
            SFX.Add("AttackCrouch3", gameRef.Content.Load<SoundEffect>("Sounds//SFX//attack_crouchcombo3"));

            SFX.Add("AttackDashHeavy", gameRef.Content.Load<SoundEffect>("Sounds//SFX//attack_dashheavy"));
            SFX.Add("AttackDashLight", gameRef.Content.Load<SoundEffect>("Sounds//SFX//attack_dashlight"));

            SFX.Add("AttackHeavyCharge1", gameRef.Content.Load<SoundEffect>("Sounds//SFX//attack_heavycharge1"));
            SFX.Add("AttackHeavyCharge2", gameRef.Content.Load<SoundEffect>("Sounds//SFX//attack_heavycharge2"));
            SFX.Add("AttackHeavyCombo1", gameRef.Content.Load<SoundEffect>("Sounds//SFX//attack_heavyCombo1"));
            SFX.Add("AttackHeavyCombo2", gameRef.Content.Load<SoundEffect>("Sounds//SFX//attack_heavyCombo2"));
            SFX.Add("AttackHeavyAir", gameRef.Content.Load<SoundEffect>("Sounds//SFX//attack_heavyair"));

            SFX.Add("AttackDiveKick", gameRef.Content.Load<SoundEffect>("Sounds//SFX//attack_downkick"));
            SFX.Add("AttackSpearCharge", gameRef.Content.Load<SoundEffect>("Sounds//SFX//attack_spearcharge"));
            SFX.Add("AttackSpearThrow", gameRef.Content.Load<SoundEffect>("Sounds//SFX//attack_spearthrow"));
            SFX.Add("AttackUppercut", gameRef.Content.Load<SoundEffect>("Sounds//SFX//attack_uppercut"));
            SFX.Add("AttackSpecial", gameRef.Content.Load<SoundEffect>("Sounds//SFX//attack_specialsound"));

            // Player movement
            SFX.Add("DashAir", gameRef.Content.Load<SoundEffect>("Sounds//SFX//dash_air"));
            SFX.Add("DashForward", gameRef.Content.Load<SoundEffect>("Sounds//SFX//dash_forward"));
            SFX.Add("DashBackward", gameRef.Content.Load<SoundEffect>("Sounds//SFX//dash_backward"));
            SFX.Add("GroundpoundDrop", gameRef.Content.Load<SoundEffect>("Sounds//SFX//groundpound_drop"));
            SFX.Add("GroundpoundLand", gameRef.Content.Load<SoundEffect>("Sounds//SFX//groundpound_land"));
            SFX.Add("Grabbed", gameRef.Content.Load<SoundEffect>("Sounds//SFX//grabbed"));
            SFX.Add("CharHurt", gameRef.Content.Load<SoundEffect>("Sounds//SFX//hurt"));

            SFX.Add("Jump1", gameRef.Content.Load<SoundEffect>("Sounds//SFX//jump1"));
            SFX.Add("Jump2", gameRef.Content.Load<SoundEffect>("Sounds//SFX//jump2"));
            SFX.Add("SpearDissolve", gameRef.Content.Load<SoundEffect>("Sounds//SFX//attack_spearthrow_dissolve"));
            SFX.Add("SpearHitWall", gameRef.Content.Load<SoundEffect>("Sounds//SFX//attack_spearthrow_hitwall"));
            SFX.Add("FloorBreak", gameRef.Content.Load<SoundEffect>("Sounds//SFX//groundpound_breakfloor"));
            SFX.Add("BarrelBreak", gameRef.Content.Load<SoundEffect>("Sounds//SFX//break_barrel"));
            SFX.Add("LampBreak", gameRef.Content.Load<SoundEffect>("Sounds//SFX//break_lantern"));

            // Hits
            SFX.Add("HitBluntFlesh1", gameRef.Content.Load<SoundEffect>("Sounds//SFX//hit_blunt_flesh1"));
            SFX.Add("HitBluntFlesh2", gameRef.Content.Load<SoundEffect>("Sounds//SFX//hit_blunt_flesh2"));
            SFX.Add("HitPierceFlesh1", gameRef.Content.Load<SoundEffect>("Sounds//SFX//hit_pierce_flesh1"));
            SFX.Add("HitPierceFlesh2", gameRef.Content.Load<SoundEffect>("Sounds//SFX//hit_pierce_flesh2"));
            SFX.Add("HitSlashFlesh1", gameRef.Content.Load<SoundEffect>("Sounds//SFX//hit_slash_flesh1"));
            SFX.Add("HitSlashFlesh2", gameRef.Content.Load<SoundEffect>("Sounds//SFX//hit_slash_flesh2"));
            SFX.Add("HitArmorHeavy1", gameRef.Content.Load<SoundEffect>("Sounds//SFX//hit_armorshieldheavy1"));
            SFX.Add("HitArmorHeavy2", gameRef.Content.Load<SoundEffect>("Sounds//SFX//hit_armorshieldheavy2"));
            SFX.Add("HitArmorLight1", gameRef.Content.Load<SoundEffect>("Sounds//SFX//hit_armorshieldlight1"));
            SFX.Add("HitArmorLight2", gameRef.Content.Load<SoundEffect>("Sounds//SFX//hit_armorshieldlight2"));

            SFX.Add("Landing1", gameRef.Content.Load<SoundEffect>("Sounds//SFX//landing1"));
            SFX.Add("Landing2", gameRef.Content.Load<SoundEffect>("Sounds//SFX//landing2"));
            SFX.Add("Landing3", gameRef.Content.Load<SoundEffect>("Sounds//SFX//landing3"));
            SFX.Add("Landing4", gameRef.Content.Load<SoundEffect>("Sounds//SFX//landing4"));

            // Keys describe use rather than file name; the savecat1 and savecat2 files are stored
            // as CatMeow and CatPurr.
            SFX.Add("CatMeow", gameRef.Content.Load<SoundEffect>("Sounds//SFX//savecat1"));
            SFX.Add("CatPurr", gameRef.Content.Load<SoundEffect>("Sounds//SFX//savecat2"));

            SFX.Add("WalkGround1", gameRef.Content.Load<SoundEffect>("Sounds//SFX//walk_ground1"));
            SFX.Add("WalkGround2", gameRef.Content.Load<SoundEffect>("Sounds//SFX//walk_ground2"));
            SFX.Add("WalkWater", gameRef.Content.Load<SoundEffect>("Sounds//SFX//walk_onliquid1"));
            SFX.Add("WalkUnderwater", gameRef.Content.Load<SoundEffect>("Sounds//SFX//underwater_move"));

            // Shield
            SFX.Add("ShieldRaise", gameRef.Content.Load<SoundEffect>("Sounds//SFX//shield_raise"));
            SFX.Add("ShieldHit", gameRef.Content.Load<SoundEffect>("Sounds//SFX//shield_hit"));
            SFX.Add("ShieldParry", gameRef.Content.Load<SoundEffect>("Sounds//SFX//shield_parry"));

            // All mines
            SFX.Add("MineActivate", gameRef.Content.Load<SoundEffect>("Sounds//SFX//landmine_activate"));

            // Menu
            SFX.Add("MenuNext", gameRef.Content.Load<SoundEffect>("Sounds//SFX//menu_next"));
            SFX.Add("MenuLast", gameRef.Content.Load<SoundEffect>("Sounds//SFX//menu_previous"));
            SFX.Add("MenuSelect", gameRef.Content.Load<SoundEffect>("Sounds//SFX//menu_select"));

            // Pickups
            SFX.Add("PickupCoin", gameRef.Content.Load<SoundEffect>("Sounds//SFX//pickup_coin"));
            SFX.Add("PickupHP", gameRef.Content.Load<SoundEffect>("Sounds//SFX//pickup_health"));
            SFX.Add("PickupES", gameRef.Content.Load<SoundEffect>("Sounds//SFX//pickup_stam"));

            SFX.Add("UsePotion", gameRef.Content.Load<SoundEffect>("Sounds//SFX/use_potion"));

            // Underwater
            SFX.Add("UnderwaterMove", gameRef.Content.Load<SoundEffect>("Sounds//SFX/underwater_move"));
            SFX.Add("UnderwaterDrown", gameRef.Content.Load<SoundEffect>("Sounds//SFX/underwater_drown"));
            SFX.Add("UnderwaterOutofBreath", gameRef.Content.Load<SoundEffect>("Sounds//SFX/underwater_outofbreath"));

            SFX.Add("HitSwitch", gameRef.Content.Load<SoundEffect>("Sounds//SFX/hit_switch"));

            // Big basic enemy
            SFX.Add("BearBite", gameRef.Content.Load<SoundEffect>("Sounds//SFX//enemy_basicbig_bite"));
            SFX.Add("BearDeath", gameRef.Content.Load<SoundEffect>("Sounds//SFX//enemy_basicbig_death"));
            SFX.Add("BearGrowl1", gameRef.Content.Load<SoundEffect>("Sounds//SFX//enemy_basicbig_growl1"));
            SFX.Add("BearGrowl2", gameRef.Content.Load<SoundEffect>("Sounds//SFX//enemy_basicbig_growl2"));
            SFX.Add("BearOverhead", gameRef.Content.Load<SoundEffect>("Sounds//SFX//enemy_basicbig_overhead"));
            SFX.Add("BearSlash1", gameRef.Content.Load<SoundEffect>("Sounds//SFX//enemy_basicbig_slash1"));
            SFX.Add("BearSlash2", gameRef.Content.Load<SoundEffect>("Sounds//SFX//enemy_basicbig_slash2"));

            // Small basic enemy
            SFX.Add("ElkDeath", gameRef.Content.Load<SoundEffect>("Sounds//SFX//enemy_basicsmall_death"));
            SFX.Add("ElkGrowl1", gameRef.Content.Load<SoundEffect>("Sounds//SFX//enemy_basicsmall_growl1"));
            SFX.Add("ElkGrowl2", gameRef.Content.Load<SoundEffect>("Sounds//SFX//enemy_basicsmall_growl2"));
            SFX.Add("ElkSlash1", gameRef.Content.Load<SoundEffect>("Sounds//SFX//enemy_basicsmall_slash1"));
            SFX.Add("ElkSlash2", gameRef.Content.Load<SoundEffect>("Sounds//SFX//enemy_basicsmall_slash2"));

            // Spear enemy
            SFX.Add("SpearDeath", gameRef.Content.Load<SoundEffect>("Sounds//SFX//enemy_spear_death"));
            SFX.Add("SpearGrumble1", gameRef.Content.Load<SoundEffect>("Sounds//SFX//enemy_spear_grumble1"));
            SFX.Add("SpearGrumble2", gameRef.Content.Load<SoundEffect>("Sounds//SFX//enemy_spear_grumble2"));
            SFX.Add("SpearStab1", gameRef.Content.Load<SoundEffect>("Sounds//SFX//enemy_spear_stab1"));
            SFX.Add("SpearStab2", gameRef.Content.Load<SoundEffect>("Sounds//SFX//enemy_spear_stab2"));

            SFX.Add("Explosion1", gameRef.Content.Load<SoundEffect>("Sounds//SFX//explosion1"));
            SFX.Add("Explosion2", gameRef.Content.Load<SoundEffect>("Sounds//SFX//explosion2"));

            // Ambient
            SFX.Add("Lamp", gameRef.Content.Load<SoundEffect>("Sounds//SFX//lantern_fire"));
            SFX.Add("Rain", gameRef.Content.Load<SoundEffect>("Sounds//SFX//rain"));
            SFX.Add("Lava", gameRef.Content.Load<SoundEffect>("Sounds//SFX//lava_bubbling"));

            // Bosses
            SFX.Add("CentaurClop", gameRef.Content.Load<SoundEffect>("Sounds//SFX//boss_centaur_clop"));

            SFX.Add("CentaurDeath", gameRef.Content.Load<SoundEffect>("Sounds//SFX//boss_centaur_death"));
            SFX.Add("CentaurLaugh", gameRef.Content.Load<SoundEffect>("Sounds//SFX//boss_centaur_laugh"));

            SFX.Add("CentaurCrash", gameRef.Content.Load<SoundEffect>("Sounds//SFX//centaur_wall_crash"));
            SFX.Add("CentaurCrashDeath", gameRef.Content.Load<SoundEffect>("Sounds//SFX//centaur_death_crash"));

            SFX.Add("CentaurSwing", gameRef.Content.Load<SoundEffect>("Sounds//SFX//centaur_swing"));
            SFX.Add("CentaurShockwave", gameRef.Content.Load<SoundEffect>("Sounds//SFX//centaur_shockwave"));

            SFX.Add("ShockwaveFlame", gameRef.Content.Load<SoundEffect>("Sounds//SFX//centaur_shockwave_flame"));
            SFX.Add("PillarBreak", gameRef.Content.Load<SoundEffect>("Sounds//SFX//centaur_pillar_break"));

            SFX.Add("SerpentDeath", gameRef.Content.Load<SoundEffect>("Sounds//SFX//serpent_death"));

            SFX.Add("SerpentBeam", gameRef.Content.Load<SoundEffect>("Sounds//SFX//serpent_beam"));

            SFX.Add("SerpentRoar1", gameRef.Content.Load<SoundEffect>("Sounds//SFX//serpent_roar1"));
            SFX.Add("SerpentRoar2", gameRef.Content.Load<SoundEffect>("Sounds//SFX//serpent_roar2"));
            SFX.Add("SerpentRoar3", gameRef.Content.Load<SoundEffect>("Sounds//SFX//serpent_roar3"));

            SFX.Add("SerpentSplash1", gameRef.Content.Load<SoundEffect>("Sounds//SFX//serpent_splash1"));
            SFX.Add("SerpentSplash2", gameRef.Content.Load<SoundEffect>("Sounds//SFX//serpent_splash2"));

            SFX.Add("FinalBossDeath", gameRef.Content.Load<SoundEffect>("Sounds//SFX//boss_final_death"));

            // Archer enemy
            SFX.Add("BowDeath", gameRef.Content.Load<SoundEffect>("Sounds//SFX//enemy_archer_death"));
            SFX.Add("BowFire", gameRef.Content.Load<SoundEffect>("Sounds//SFX//enemy_archer_fire"));
            SFX.Add("BowReady", gameRef.Content.Load<SoundEffect>("Sounds//SFX//enemy_archer_readybow"));
            SFX.Add("BowGrumble1", gameRef.Content.Load<SoundEffect>("Sounds//SFX//enemy_archer_grumble1"));
            SFX.Add("BowGrumble2", gameRef.Content.Load<SoundEffect>("Sounds//SFX//enemy_archer_grumble2"));

            // Axe-man throw and swoosh sounds
            SFX.Add("AxeDeath", gameRef.Content.Load<SoundEffect>("Sounds//SFX//enemy_axeman_death"));
            SFX.Add("AxeThrow1", gameRef.Content.Load<SoundEffect>("Sounds//SFX//enemy_axeman_throw"));
            SFX.Add("AxeThrow2", gameRef.Content.Load<SoundEffect>("Sounds//SFX//enemy_axeman_throwv"));
            SFX.Add("AxeSwoosh", gameRef.Content.Load<SoundEffect>("Sounds//SFX//enemy_axeman_swoosh"));
            SFX.Add("BoomerangSwoosh", gameRef.Content.Load<SoundEffect>("Sounds//SFX//boomerang_swoosh"));

            // Bat theme sounds
            SFX.Add("BatDeath", gameRef.Content.Load<SoundEffect>("Sounds//SFX//enemy_bat_death"));
            SFX.Add("BatScreech", gameRef.Content.Load<SoundEffect>("Sounds//SFX//enemy_bat_screech"));
            SFX.Add("BatFlap", gameRef.Content.Load<SoundEffect>("Sounds//SFX//enemy_bat_flap"));

            // Heavy enemy
            SFX.Add("HeavyDeath", gameRef.Content.Load<SoundEffect>("Sounds//SFX//enemy_heavybasic_death"));
            SFX.Add("HeavyShout1", gameRef.Content.Load<SoundEffect>("Sounds//SFX//enemy_heavybasic_shout1"));
            SFX.Add("HeavyShout2", gameRef.Content.Load<SoundEffect>("Sounds//SFX//enemy_heavybasic_shout2"));
            SFX.Add("HeavySlash1", gameRef.Content.Load<SoundEffect>("Sounds//SFX//enemy_heavybasic_slash1"));
            SFX.Add("HeavySlash2", gameRef.Content.Load<SoundEffect>("Sounds//SFX//enemy_heavybasic_slash2"));
            SFX.Add("HeavyWhirl", gameRef.Content.Load<SoundEffect>("Sounds//SFX//enemy_heavybasic_whirl"));

            // Heavy fat enemy with hammer
            SFX.Add("FatDeath", gameRef.Content.Load<SoundEffect>("Sounds//SFX//enemy_heavyfat_death"));
            SFX.Add("FatShout1", gameRef.Content.Load<SoundEffect>("Sounds//SFX//enemy_heavyfat_shout1"));
            SFX.Add("FatShout2", gameRef.Content.Load<SoundEffect>("Sounds//SFX//enemy_heavyfat_shout2"));
            SFX.Add("FatHammer1", gameRef.Content.Load<SoundEffect>("Sounds//SFX//enemy_heavyfat_hammerform"));
            SFX.Add("FatHammer2", gameRef.Content.Load<SoundEffect>("Sounds//SFX//enemy_heavyfat_hammerswing"));

            // Wallcrawler
            SFX.Add("CreeperCrawl", gameRef.Content.Load<SoundEffect>("Sounds//SFX//enemy_wallcrawler_scutter"));
            SFX.Add("CreeperDeath", gameRef.Content.Load<SoundEffect>("Sounds//SFX//enemy_wallcrawler_death"));
            // Spider
            SFX.Add("SpiderDeath", gameRef.Content.Load<SoundEffect>("Sounds//SFX//spider_death"));
            SFX.Add("SpiderIdle1", gameRef.Content.Load<SoundEffect>("Sounds//SFX//spider_idle1"));
            SFX.Add("SpiderIdle2", gameRef.Content.Load<SoundEffect>("Sounds//SFX//spider_idle2"));
            SFX.Add("SpiderIdle3", gameRef.Content.Load<SoundEffect>("Sounds//SFX//spider_idle3"));
            SFX.Add("SpiderIdle4", gameRef.Content.Load<SoundEffect>("Sounds//SFX//spider_idle4"));
            SFX.Add("SpiderJump", gameRef.Content.Load<SoundEffect>("Sounds//SFX//spider_jump"));
            SFX.Add("SpiderSwipe", gameRef.Content.Load<SoundEffect>("Sounds//SFX//spider_swipe"));

            // Mage
            SFX.Add("MageChant", gameRef.Content.Load<SoundEffect>("Sounds//SFX//mage_chant"));
            SFX.Add("MageDeath", gameRef.Content.Load<SoundEffect>("Sounds//SFX//mage_death"));

            SFX.Add("MageIdle1", gameRef.Content.Load<SoundEffect>("Sounds//SFX//mage_idle1"));
            SFX.Add("MageIdle2", gameRef.Content.Load<SoundEffect>("Sounds//SFX//mage_idle2"));
            SFX.Add("MageIdle3", gameRef.Content.Load<SoundEffect>("Sounds//SFX//mage_idle3"));

            SFX.Add("MageTeleport", gameRef.Content.Load<SoundEffect>("Sounds//SFX//mage_teleport"));

            // Hood
            SFX.Add("HoodIdle1", gameRef.Content.Load<SoundEffect>("Sounds//SFX//hood_idle1"));
            SFX.Add("HoodIdle2", gameRef.Content.Load<SoundEffect>("Sounds//SFX//hood_idle2"));

            SFX.Add("HoodDeath", gameRef.Content.Load<SoundEffect>("Sounds//SFX//hood_death"));

            SFX.Add("HoodSwing", gameRef.Content.Load<SoundEffect>("Sounds//SFX//hood_swing"));

            // Eye
            SFX.Add("EyeIdle1", gameRef.Content.Load<SoundEffect>("Sounds//SFX//eye_idle1"));
            SFX.Add("EyeIdle2", gameRef.Content.Load<SoundEffect>("Sounds//SFX//eye_idle2"));

            SFX.Add("EyeDeath1", gameRef.Content.Load<SoundEffect>("Sounds//SFX//eye_death1"));
            SFX.Add("EyeDeath2", gameRef.Content.Load<SoundEffect>("Sounds//SFX//eye_death2"));

            // Mage explosions
            SFX.Add("BigExplosion", gameRef.Content.Load<SoundEffect>("Sounds//SFX//mage_explosion")); // Big
            SFX.Add("SmallExplosion", gameRef.Content.Load<SoundEffect>("Sounds//SFX//mage_small_explosion")); // Small

            // Ice
            // Big
            SFX.Add("IceBigSpawn", gameRef.Content.Load<SoundEffect>("Sounds//SFX//mage_icebig_spawn"));
            SFX.Add("IceBigBreak", gameRef.Content.Load<SoundEffect>("Sounds//SFX//mage_icebig_break"));
            // Small
            SFX.Add("IceSpawn", gameRef.Content.Load<SoundEffect>("Sounds//SFX//mage_ice_spawn"));
            SFX.Add("IceBreak", gameRef.Content.Load<SoundEffect>("Sounds//SFX//mage_ice_break"));

            // Poison
            SFX.Add("PoisonOrbSpawn", gameRef.Content.Load<SoundEffect>("Sounds//SFX//mage_poison_orb_spawn"));
            SFX.Add("PoisonExplosion", gameRef.Content.Load<SoundEffect>("Sounds//SFX//mage_poison_explosion"));
            SFX.Add("PoisonCloud", gameRef.Content.Load<SoundEffect>("Sounds//SFX//poison_cloud"));

            // Items
            SFX.Add("ItemPickup", gameRef.Content.Load<SoundEffect>("Sounds//SFX//item"));
            SFX.Add("FoodPickup", gameRef.Content.Load<SoundEffect>("Sounds//SFX//food"));

            // Chests
            SFX.Add("ChestNormal", gameRef.Content.Load<SoundEffect>("Sounds//SFX//chest_normal_open"));
            SFX.Add("ChestDemon", gameRef.Content.Load<SoundEffect>("Sounds//SFX//chest_demonic_open"));

            // Final boss
            SFX.Add("FB_OrbExplode", gameRef.Content.Load<SoundEffect>("Sounds//SFX//fb_orb_explode"));
            SFX.Add("FB_OrbLoop", gameRef.Content.Load<SoundEffect>("Sounds//SFX//fb_orb_loop"));
            SFX.Add("FB_OrbSpawn", gameRef.Content.Load<SoundEffect>("Sounds//SFX//fb_orb_spawn"));
            SFX.Add("FB_SmallExplosion", gameRef.Content.Load<SoundEffect>("Sounds//SFX//fb_small_explosion"));
            SFX.Add("FB_SmallSpawn", gameRef.Content.Load<SoundEffect>("Sounds//SFX//fb_small_spawn"));
            SFX.Add("FB_TeleportIn", gameRef.Content.Load<SoundEffect>("Sounds//SFX//fb_teleport_in"));
            SFX.Add("FB_TeleportOut", gameRef.Content.Load<SoundEffect>("Sounds//SFX//fb_teleport_out"));
            SFX.Add("FB_Transform", gameRef.Content.Load<SoundEffect>("Sounds//SFX//fb_transform"));
            SFX.Add("FB_Phase1_BeamHoriz", gameRef.Content.Load<SoundEffect>("Sounds//SFX//fb_p1_beam_horiz"));
            SFX.Add("FB_Phase1_BeamVert", gameRef.Content.Load<SoundEffect>("Sounds//SFX//fb_p1_beam_vert"));
            SFX.Add("FB_Phase1_Laugh", gameRef.Content.Load<SoundEffect>("Sounds//SFX//fb_p1_laugh"));
            SFX.Add("FB_Phase2_BeamHoriz", gameRef.Content.Load<SoundEffect>("Sounds//SFX//fb_p2_beam_horiz"));
            SFX.Add("FB_Phase2_BeamVert", gameRef.Content.Load<SoundEffect>("Sounds//SFX//fb_p2_beam_vert"));
            SFX.Add("FB_Phase2_Grab", gameRef.Content.Load<SoundEffect>("Sounds//SFX//fb_p2_grab"));
            SFX.Add("FB_Phase2_Laugh", gameRef.Content.Load<SoundEffect>("Sounds//SFX//fb_p2_laugh"));
            SFX.Add("FB_Phase2_Punch", gameRef.Content.Load<SoundEffect>("Sounds//SFX//fb_p2_punch"));
            SFX.Add("FB_Phase2_Dash", gameRef.Content.Load<SoundEffect>("Sounds//SFX//fb_p2_dash"));
            SFX.Add("FB_Phase2_Tackle", gameRef.Content.Load<SoundEffect>("Sounds//SFX//fb_p2_tackle"));
            SFX.Add("FB_Phase2_Leap", gameRef.Content.Load<SoundEffect>("Sounds//SFX//fb_p2_leap"));

            // Abomination chants and heart
            SFX.Add("Monastery_Chant1", gameRef.Content.Load<SoundEffect>("Sounds//SFX//abomination_chant1"));
            SFX.Add("Monastery_Chant2", gameRef.Content.Load<SoundEffect>("Sounds//SFX//abomination_chant2"));
            SFX.Add("Monastery_Chant3", gameRef.Content.Load<SoundEffect>("Sounds//SFX//abomination_chant3"));
            SFX.Add("Monastery_Heart_Burst", gameRef.Content.Load<SoundEffect>("Sounds//SFX//abomination_heart_burst"));
            SFX.Add("Monastery_Heart_Idle", gameRef.Content.Load<SoundEffect>("Sounds//SFX//abomination_heart_idle"));

            SFX.Add("Shop1Aha", gameRef.Content.Load<SoundEffect>("Sounds//SFX//npc_shopkeep1_aha"));
            SFX.Add("Shop1Hmm", gameRef.Content.Load<SoundEffect>("Sounds//SFX//npc_shopkeep1_hmmm"));
            SFX.Add("Shop1No", gameRef.Content.Load<SoundEffect>("Sounds//SFX//npc_shopkeep1_no"));
            SFX.Add("Shop1Yes", gameRef.Content.Load<SoundEffect>("Sounds//SFX//npc_shopkeep1_yes"));
            SFX.Add("Shop1Pissed", gameRef.Content.Load<SoundEffect>("Sounds//SFX//npc_shopkeep1_pissedoff"));
            SFX.Add("Shop1Question", gameRef.Content.Load<SoundEffect>("Sounds//SFX//npc_shopkeep1_question"));
            SFX.Add("Shop2Aha", gameRef.Content.Load<SoundEffect>("Sounds//SFX//npc_shopkeep2_aha"));
            SFX.Add("Shop2Laugh", gameRef.Content.Load<SoundEffect>("Sounds//SFX//npc_shopkeep2_laugh"));
            SFX.Add("Shop2No", gameRef.Content.Load<SoundEffect>("Sounds//SFX//npc_shopkeep2_no"));
            SFX.Add("Shop2Yes", gameRef.Content.Load<SoundEffect>("Sounds//SFX//npc_shopkeep2_yes"));
            SFX.Add("Shop2Question", gameRef.Content.Load<SoundEffect>("Sounds//SFX//npc_shopkeep2_question"));
            SFX.Add("ShopBuy", gameRef.Content.Load<SoundEffect>("Sounds//SFX//itembuy"));

        }

        /// <summary>
        /// Preloads the two sprite fonts, then fills mainFont54 and mainFont27 through GetFont,
        /// which finds them in FontCache without another load.
        /// </summary>
        private void LoadFonts()
        {
            // Keys drop the underscore of the asset names, so font_54 becomes font54.
            FontCache.Add("font54", gameRef.Content.Load<SpriteFont>("font_54"));
            FontCache.Add("font27", gameRef.Content.Load<SpriteFont>("font_27"));

            mainFont54 = GetFont("font54");
            mainFont27 = GetFont("font27");
        }

        /// <summary>
        /// Works like Unload, but also disposes and clears every song and sound effect before
        /// replacing the ContentManager. Fonts and animations stay cached, loaded stays true, and
        /// AudioManager's flag is untouched. After this call assets come back only through the Get
        /// methods, which load each one again on first request.
        /// </summary>
        public void UnloadContent()
        {

            foreach (Texture2D tex in TextureCache.Values)
            {
                tex.Dispose();
            }
            TextureCache.Clear();

            foreach (Song song in Music.Values)
            {
                song.Dispose();
            }
            Music.Clear();

            foreach (SoundEffect sfx in SFX.Values)
            {
                sfx.Dispose();
            }
            SFX.Clear();
            // A fresh ContentManager with the same root is needed because the old one would return
            // its cached, now disposed, assets for the same names.
            if (gameRef != null)
                gameRef.Content = new ContentManager(gameRef.Services, gameRef.Content.RootDirectory);
        }
    }
}
