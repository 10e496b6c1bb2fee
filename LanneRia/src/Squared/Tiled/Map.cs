/*
 * Reads a Tiled map XML file into a Map in one forward pass of an XmlReader. The map's size,
 * tilesets, layers, non-empty object groups and properties are collected as it goes, and each
 * section is handed to its own loader through a subtree reader. Load then loads each tileset
 * texture through the ContentManager and walks the object groups to fill the light, background,
 * foreground, hidden and secret-wall lists. Last, it sorts the background and foreground lists by
 * drawOrder. The finished Map hands out collision rectangles, draws a named layer each frame, or
 * bakes one layer into a single texture; Load creates the lists those methods read.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;

namespace Squared.Tiled
{
    /// <summary>
    /// A complete Tiled Level Map
    /// </summary>
    public class Map
    {
        /// <summary>
        /// Map width in tiles
        /// </summary>
        public int Width;

        /// <summary>
        /// Map height in tiles
        /// </summary>
        public int Height;

        /// <summary>
        /// Tile width in pixels
        /// </summary>
        public int TileWidth;

        /// <summary>
        /// Tile height in pixels
        /// </summary>
        public int TileHeight;

        /// <summary>
        /// Tilesets, layers and object groups of the map
        /// </summary>
        public SortedList<string, Tileset> Tilesets = new SortedList<string, Tileset>();
        /// <summary>
        /// Layers and object groups are keyed by their Name; SortedList.Add throws on a duplicate
        /// key, so two layers or groups with the same name stop the load.
        /// </summary>
        public SortedList<string, Layer> Layers = new SortedList<string, Layer>();
        public SortedList<string, ObjectGroup> ObjectGroups = new SortedList<string, ObjectGroup>();

        /// <summary>
        /// Map properties
        /// </summary>
        public SortedList<string, string> Properties = new SortedList<string, string>();
        /// <summary>
        /// Load sets this to the file it read, and AddExtraObject prints it when an extra object's
        /// texture fails to load.
        /// </summary>
        public string filePath;

        /// <summary>
        /// These draw lists are created and filled only by Load, so they are null on a Map built
        /// any other way.
        /// </summary>
        public List<MapTexture> LightObjects;
        public List<MapTexture> BackgroundObjects;
        public List<MapTexture> ForegroundObjects;
        public List<MapTexture> HiddenObjects;
        /// <summary>
        /// Holds the bounds of every object named "secretwall".
        /// </summary>
        public List<LanneRia.Colliders.Rect> SecretObjects;

        /// <summary>
        /// Loads a map
        /// </summary>
        /// <param name="filename">Full path to the map file</param>
        /// <param name="content">Content manager</param>
        /// <returns></returns>
        public static Map Load(string filename, ContentManager content)
        {
            var result = new Map();

            // CloseInput closes the text stream when the reader is disposed, and parsing the DTD
            // lets the DocumentType node below be checked. With a null XmlResolver, no external
            // resources are resolved.
            XmlReaderSettings settings = new XmlReaderSettings();
            settings.CloseInput = true;
            settings.DtdProcessing = DtdProcessing.Parse;
            settings.XmlResolver = null;

            // The lists are created before parsing so the Add helpers below can append to them.
            result.LightObjects = new List<MapTexture>();
            result.BackgroundObjects = new List<MapTexture>();
            result.ForegroundObjects = new List<MapTexture>();
            result.HiddenObjects = new List<MapTexture>();
            result.SecretObjects = new List<LanneRia.Colliders.Rect>();

            // The invariant culture makes numeric attributes parse the same way under every system
            // locale.
            var culture = CultureInfo.InvariantCulture;

            using (var STREAM = File.OpenText(filename))
            using (XmlReader reader = XmlReader.Create(STREAM, settings))
                while (reader.Read())
                {
                    string id = reader.Name;
                    result.filePath = filename;

                    switch (reader.NodeType)
                    {
                        // For a DocumentType node, Name is the root name given in the DOCTYPE, so
                        // any DOCTYPE other than map is rejected; a file with no DOCTYPE passes
                        // this check.
                        case XmlNodeType.DocumentType:
                            if (id != "map")
                                throw new Exception("Invalid map format");
                            break;

                        case XmlNodeType.Element:
                            switch (id)
                            {
                                case "map":
                                    // TryParse leaves 0 when an attribute is missing or not an
                                    // integer, for example width="abc" gives Width 0.
                                    int.TryParse(reader.GetAttribute("width"), NumberStyles.Any, culture, out result.Width);
                                    int.TryParse(reader.GetAttribute("height"), NumberStyles.Any, culture, out result.Height);
                                    int.TryParse(reader.GetAttribute("tilewidth"), NumberStyles.Any, culture, out result.TileWidth);
                                    int.TryParse(reader.GetAttribute("tileheight"), NumberStyles.Any, culture, out result.TileHeight);
                                    break;

                                case "tileset":
                                    // ReadSubtree limits the loader to this element, and the first
                                    // Read puts it on the element itself so its attributes can be
                                    // read. Disposing the subtree moves the outer reader to the
                                    // element's end, so the loop resumes at the next sibling.
                                    using (var subtree = reader.ReadSubtree())
                                    {
                                        subtree.Read();
                                        Tileset tileset = Tileset.Load(subtree);
                                        result.Tilesets.Add(tileset.Name, tileset);
                                    }
                                    break;

                                case "layer":
                                    using (var subtree = reader.ReadSubtree())
                                    {
                                        subtree.Read();
                                        Layer layer = Layer.Load(subtree, filename);
                                        // A null layer from Layer.Load is skipped rather than
                                        // added.
                                        if (layer != null)
                                            result.Layers.Add(layer.Name, layer);
                                    }
                                    break;

                                case "objectgroup":
                                    using (var subtree = reader.ReadSubtree())
                                    {
                                        subtree.Read();
                                        ObjectGroup objectgroup = ObjectGroup.Load(subtree);
                                        // Groups with no objects are dropped here, so the object
                                        // pass below never sees them.
                                        if(objectgroup.Objects.Count > 0)
                                            result.ObjectGroups.Add(objectgroup.Name, objectgroup);
                                    }
                                    break;

                                case "properties":
                                    using (var subreader = reader.ReadSubtree())
                                    {
                                        // Walks every node of the properties block. A property
                                        // without a name is skipped, a missing value is stored as
                                        // null, and a repeated name throws from Add.
                                        while (!subreader.EOF)
                                        {
                                            switch (subreader.NodeType)
                                            {
                                                case XmlNodeType.Element:
                                                    if (subreader.Name == "property")
                                                        if (subreader.GetAttribute("name") != null)
                                                            result.Properties.Add(subreader.GetAttribute("name"), subreader.GetAttribute("value"));
                                                    break;
                                            }
                                            subreader.Read();
                                        }
                                    }
                                    break;
                            }
                            break;
                    }
                }

            //Load every tileset texture
            foreach (var tileset in result.Tilesets.Values)
            {
                // Builds the content asset path from "Maps", the image's directory and its file
                // name without extension, so an Image of "tiles/ground.png" becomes Maps, tiles,
                // ground joined with the platform's separator.
                var path = "Maps";
                path = Path.Combine(path, Path.Combine(Path.GetDirectoryName(tileset.Image),Path.GetFileNameWithoutExtension(tileset.Image)));
                tileset.Texture = content.Load<Texture2D>(path);
            }

            

            //Prepare the object layers for accurate draw-calling
            foreach (var objectGroup in result.ObjectGroups.Values)
            {
                foreach (var item in objectGroup.Objects.Values)
                {
                    // The three checks are independent, so one object can be handled by more than
                    // one helper, for example an object in "lights" whose name contains "extra".
                    if(objectGroup.Name == "lights")
                    {
                        AddLightObject(item,ref result, content);
                    }
                    if (item.Name.Contains("extra"))
                    {
                        AddExtraObject(item, ref result, content);
                    }
                    if (item.Name == "secretwall")
                    {
                        AddSecretWall(item, ref result, content);
                    }
                }
            }

            //Finally, we order the background/foreground objects
            //The order matters mostly for their intersections when there is a priority
            result.BackgroundObjects = result.BackgroundObjects.OrderBy(x => x.drawOrder).ToList();
            // OrderBy is stable, so objects with equal drawOrder keep their object-group order;
            // orders 2, 0, 2 become 0, 2, 2 with the two 2s unchanged.
            result.ForegroundObjects = result.ForegroundObjects.OrderBy(x => x.drawOrder).ToList();

            return result;
        }

        static void AddSecretWall(Object item, ref Map result, ContentManager content)
        {
            // Only the object's position and size are kept, with byte 0 as the last constructor
            // argument.
            var rect = new LanneRia.Colliders.Rect(item.X, item.Y, item.Width, item.Height, (byte)0);
            result.SecretObjects.Add(rect);
        }
        static void AddLightObject(Squared.Tiled.Object item, ref Map result, Microsoft.Xna.Framework.Content.ContentManager content)
        {
            //these steps aren't really necessary... But eh.
            //First, I try to get the current Room number
            string currentRoom = "?";
            if (result.Properties.ContainsKey("RoomID"))
            {
                result.Properties.TryGetValue("RoomID", out currentRoom);
            }

            //Then, I try to get the Color property
            Color lightColor = LanneRia.FunctionDump.ColorFromTiledProperty(item, default(Color));
            // ColorFromTiledProperty gets default(Color) as its fallback, so this comparison skips
            // objects without a usable color and adds no light for them.
            if (lightColor != default(Color))
            {
                //If that works, try to get the texture from the ContentBank
                Texture2D lightTex = LanneRia.ContentBank.instance.GetTexture(item.Name);
                //If not, load from file then add the texture into the ContentBank
                if (lightTex == null)
                {
                    // The texture comes from Maps//Lights// followed by the object name, and is
                    // cached under that name so later lookups through the ContentBank can find it.
                    lightTex = content.Load<Texture2D>("Maps//Lights//" + item.Name);
                    if (lightTex != null)
                    {
                        LanneRia.ContentBank.instance.TextureCache.Add(item.Name, lightTex);
                    }
                }
                //Finally, if all else succeeds, create the object and add it to the list of light objects
                if (lightTex != null)
                {
                    // The object's Y is taken as its bottom edge: X 64, Y 128, 32 by 32 gives a
                    // rectangle from (64, 96) to (96, 128).
                    var rect = new Rectangle(item.X, item.Y - item.Height, item.Width, item.Height);
                    // Passes true and 0 in the places where AddExtraObject passes its background
                    // flag and draw order.
                    var mapTex = new MapTexture(lightTex, rect, lightColor, true, 0);
                    result.LightObjects.Add(mapTex);
                }
            }
        }
        static void AddExtraObject(Squared.Tiled.Object item, ref Map result, Microsoft.Xna.Framework.Content.ContentManager content)
        {
            //These are also a bit unnecessary, but just in case
            Color extraColor = Color.White;
            bool isInBackground = true;
            int drawOrder = 0;
            if (item.Properties.ContainsKey("BackgroundObject"))
            {
                // The comparison ignores case, so "true" or "True" keeps the object in the
                // background and any other value moves it to the foreground; with no such key it
                // stays in the background.
                isInBackground = item.Properties["BackgroundObject"].ToUpper() == "TRUE";
            }
            if (item.Properties.ContainsKey("DrawOrder"))
            {
                // Without a DrawOrder property the order stays 0.
                drawOrder = LanneRia.RNG.ByteFromString(item.Properties["DrawOrder"]);
            }
            Texture2D extraTex = LanneRia.ContentBank.instance.GetTexture(item.Name);
            if (extraTex == null)
            {
                // If the load throws, the map path and object name are printed and the object is
                // dropped, while the rest of the map keeps loading.
                try { 
                    extraTex = content.Load<Texture2D>("Maps//Extras//" + item.Name);
                }
                catch
                {
                    Console.WriteLine("\n\nINVALID BACK/FOREGROUNDOBJECT IN " + result.filePath + ", object name: '" + item.Name + "'\n\n");
                    return;
                }
                
                // The texture is cached under the object name only after it loaded.
                LanneRia.ContentBank.instance.TextureCache.Add(item.Name, extraTex);
            }
            //last-resort / failsafe
            if(extraTex == null)
            {
                Console.WriteLine("Something Fucky");
                extraTex = LanneRia.ContentBank.instance.GetTexture(item.Name);
            }

            // Same bottom-edge rule as lights: the rectangle spans from Y minus Height up to Y.
            var rect = new Rectangle(item.X, item.Y - item.Height, item.Width, item.Height);
            var mapTex = new MapTexture(extraTex, rect, extraColor, isInBackground, drawOrder);
            // The Hidden property wins over the background flag: a hidden object goes only to
            // HiddenObjects, whatever BackgroundObject says.
            if (LanneRia.FunctionDump.BoolFromTiledProperty(item, "Hidden", false))
                result.HiddenObjects.Add(mapTex);
            else
            {
                if (isInBackground)
                    result.BackgroundObjects.Add(mapTex);
                else
                    result.ForegroundObjects.Add(mapTex);
            }
        }

        public List<LanneRia.Colliders.Rect> GetGeometry()
        {
            Layer col = null;
            // Without a "collision" layer this returns a new empty list rather than null.
            if (Layers.TryGetValue("collision", out col))
            {
                var r = col.GetGeometry(TileWidth, TileHeight);
                return r;
            }
            return new List<LanneRia.Colliders.Rect>();
        }

        public void Draw(SpriteBatch batch, Rectangle rectangle, Vector2 viewportPosition, bool drawUnder, Vector2 campos, string layerName)
        {
            Layer layer = null;
            // An unknown layer name draws nothing.
            if (Layers.TryGetValue(layerName, out layer))
            {
                layer.Draw(batch, Tilesets.Values, rectangle, viewportPosition, TileWidth, TileHeight, campos);
            }
        }

        /// <summary>
        /// Bakes a layer into one texture sized to the rectangle. When the layer exists but every
        /// tile is 0, it returns the shared pixel texture at once, even for "background3", so
        /// background objects are not drawn in that case.
        /// </summary>
        public Texture2D GetOneBigTextureFromLayer(SpriteBatch batch, Rectangle rectangle, GraphicsDevice gDevice, string layerName)
        {
            bool addedTiles = false;
            Layer layer = null;
            Layers.TryGetValue(layerName, out layer);
            if(layer != null)
            {
                bool lk = false;
                // Any nonzero tile id counts as content and ends the scan.
                for(int i = 0; i < layer.Tiles.Length; i++)
                {
                    if(layer.Tiles[i] != 0)
                    {
                        lk = true;
                        break;
                    }
                }
                if (!lk) return LanneRia.ContentBank.instance.pixel;
            }
            // The render target has the back buffer's format and the rectangle's size, and the
            // caller receives it when anything was drawn.
            var renderTarget = new RenderTarget2D(gDevice, rectangle.Width, rectangle.Height, false, gDevice.PresentationParameters.BackBufferFormat, DepthFormat.Depth24);
            gDevice.SetRenderTarget(renderTarget);
            // This depth state is left on the device after the method returns.
            gDevice.DepthStencilState = new DepthStencilState {DepthBufferEnable = true};
            gDevice.Clear(Color.Transparent);
            // PointClamp samples without blending neighboring texels, so tile edges stay sharp.
            batch.Begin(SpriteSortMode.Deferred, null, SamplerState.PointClamp, null, null, null);
            bool addedBackgroundObjects = false;
            // Only the "background3" bake includes the background objects; they are drawn before
            // the tiles, so tiles cover them in deferred mode.
            if (layerName == "background3")
            {
                if (BackgroundObjects.Count > 0)
                    addedBackgroundObjects = true;
                foreach (var e in BackgroundObjects)
                {
                    //it wasn't as easy as it seemed, of course not lol
                    batch.Draw(e.texture,e.drawRectangle,e.color);
                }
            }
            if(layer != null)
                addedTiles = layer.DrawAll(batch, Tilesets.Values, rectangle, Vector2.Zero, TileWidth, TileHeight, Vector2.Zero);
            batch.End();
            // Switches back to the back buffer so the target can be used as a texture.
            gDevice.SetRenderTarget(null);
            Texture2D resultTex = LanneRia.ContentBank.instance.pixel;
            // When nothing was drawn, the target is disposed and the shared pixel is returned
            // instead.
            if (addedTiles || addedBackgroundObjects)
                resultTex = renderTarget;
            else
                renderTarget.Dispose();
            return resultTex;
        }
    }
}
