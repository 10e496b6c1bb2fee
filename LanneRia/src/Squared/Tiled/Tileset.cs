using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using LanneRia;
using System.Collections.Generic;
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

        /// <summary>
        /// Loads an embedded tileset; the reader covers only the tileset element. External .tsx
        /// tilesets are not supported, since no file path is given.
        /// </summary>
        internal static Tileset Load(XmlReader reader)
        {
            var result = new Tileset();
            result.Name = reader.GetAttribute("name");
            result.FirstTileID = RNG.IntFromString(reader.GetAttribute("firstgid"));
            result.TileWidth = RNG.IntFromString(reader.GetAttribute("tilewidth"));
            result.TileHeight = RNG.IntFromString(reader.GetAttribute("tileheight"));
            result.Spacing = RNG.IntFromString(reader.GetAttribute("spacing"));
            result.Margin = RNG.IntFromString(reader.GetAttribute("margin"));

            int currentTile = 0;
            while (reader.Read())
            {
                if (reader.NodeType != XmlNodeType.Element)
                    continue;
                switch (reader.Name)
                {
                    case "image":
                        result.Image = reader.GetAttribute("source");
                        result.ImageWidth = RNG.IntFromString(reader.GetAttribute("width"));
                        result.ImageHeight = RNG.IntFromString(reader.GetAttribute("height"));
                        break;
                    case "tile":
                        currentTile = RNG.IntFromString(reader.GetAttribute("id"));
                        break;
                    case "frame":
                        TileAnimation anim;
                        int key = result.FirstTileID + currentTile;
                        if (!result.TileAnimations.TryGetValue(key, out anim))
                        {
                            anim = new TileAnimation();
                            result.TileAnimations.Add(key, anim);
                        }
                        anim.frames.Add(new int[] { RNG.IntFromString(reader.GetAttribute("tileid")), RNG.IntFromString(reader.GetAttribute("duration")) });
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
