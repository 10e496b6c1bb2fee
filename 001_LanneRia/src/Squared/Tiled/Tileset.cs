using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;

namespace Squared.Tiled
{
    /// <summary>
    /// A tileset embedded in the map, with its image and tile animations
    /// </summary>
    public class Tileset
    {
        public string Name;
        public string Image;
        public Texture2D Texture;
        public int FirstTileID;
        public int TileWidth;
        public int TileHeight;
        public int Spacing;
        public int Margin;
        public int ImageWidth;
        public int ImageHeight;

        /// <summary>
        /// Animated tiles, keyed by global tile id (FirstTileID + the tile's id in the tileset)
        /// </summary>
        public IDictionary<int, TileAnimation> TileAnimations = new Dictionary<int, TileAnimation>();

        private static int IntAttribute(XmlReader reader, string name)
        {
            int result;
            int.TryParse(reader.GetAttribute(name), NumberStyles.Any, CultureInfo.InvariantCulture, out result);
            return result;
        }

        /// <summary>
        /// Loads an embedded tileset; the reader covers only the tileset element. External .tsx
        /// tilesets are not supported, since no file path is given.
        /// </summary>
        internal static Tileset Load(XmlReader reader)
        {
            var result = new Tileset();
            result.Name = reader.GetAttribute("name");
            result.FirstTileID = IntAttribute(reader, "firstgid");
            result.TileWidth = IntAttribute(reader, "tilewidth");
            result.TileHeight = IntAttribute(reader, "tileheight");
            result.Spacing = IntAttribute(reader, "spacing");
            result.Margin = IntAttribute(reader, "margin");

            int currentTile = 0;
            while (reader.Read())
            {
                if (reader.NodeType != XmlNodeType.Element)
                    continue;
                switch (reader.Name)
                {
                    case "image":
                        result.Image = reader.GetAttribute("source");
                        result.ImageWidth = IntAttribute(reader, "width");
                        result.ImageHeight = IntAttribute(reader, "height");
                        break;
                    case "tile":
                        currentTile = IntAttribute(reader, "id");
                        break;
                    case "frame":
                        TileAnimation anim;
                        int key = result.FirstTileID + currentTile;
                        if (!result.TileAnimations.TryGetValue(key, out anim))
                        {
                            anim = new TileAnimation();
                            result.TileAnimations.Add(key, anim);
                        }
                        anim.frames.Add(new int[] { IntAttribute(reader, "tileid"), IntAttribute(reader, "duration") });
                        break;
                }
            }
            return result;
        }

        /// <summary>
        /// Source rectangle of a global tile id; false when the id is not in this tileset
        /// </summary>
        public bool MapTileToRect(int index, ref Rectangle rect)
        {
            int width = Texture != null ? Texture.Width : ImageWidth;
            int height = Texture != null ? Texture.Height : ImageHeight;
            int columns = (width - 2 * Margin + Spacing) / (TileWidth + Spacing);
            int rows = (height - 2 * Margin + Spacing) / (TileHeight + Spacing);
            int local = index - FirstTileID;
            if (local < 0 || local >= columns * rows)
                return false;

            rect = new Rectangle(Margin + (local % columns) * (TileWidth + Spacing),
                Margin + (local / columns) * (TileHeight + Spacing), TileWidth, TileHeight);
            return true;
        }
    }
}
