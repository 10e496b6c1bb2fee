using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using System.Xml.Serialization;

namespace Squared.Tiled
{
    /// <summary>
    /// A named object with properties
    /// </summary>
    public class Object
    {
        public string Name;
        public string Image;

        //this is how big we want to draw the given Image,
        //which may or may not be the actual size of the Texture
        public int Width;
        public int Height;
        public int X;
        public int Y;

        /// <summary>
        /// Private counterparts of properties
        /// </summary>
        protected Texture2D _Texture;
        protected int _TexWidth;
        protected int _TexHeight;

        /// <summary>
        /// Gets or sets the image
        /// </summary>
        public Texture2D Texture
        {
            get
            {
                return _Texture;
            }
            // Must be given a non-null texture, because its width and height are cached in
            // _TexWidth and _TexHeight.
            set
            {
                _Texture = value;
                _TexWidth = value.Width;
                _TexHeight = value.Height;
            }
        }

        public SortedList<string, string> Properties = new SortedList<string, string>();

        /// <summary>
        /// Tries invariant, en-US and then the current culture, and falls back to 0 when all fail.
        /// A missing (null) attribute therefore reads as 0.
        /// </summary>
        private static float FloatFromString(string floatFromString)
        {
            double result;
            /*I need to so this because I don't know beforehand what localization the end user will be using
             * TryParse() is finnicky unless you make sure everything is perfect
             */
            var culture = CultureInfo.InvariantCulture;
            if (!double.TryParse(floatFromString, NumberStyles.Any, culture, out result) &&
                !double.TryParse(floatFromString, NumberStyles.Any, CultureInfo.GetCultureInfo("en-US"), out result) &&
                !double.TryParse(floatFromString, NumberStyles.Any, CultureInfo.InvariantCulture, out result) &&
                !double.TryParse(floatFromString, NumberStyles.Any, CultureInfo.CurrentCulture, out result))
            {
                result = 0;
            }
            return (float)result;
        }

        /// <summary>
        /// Loads an object
        /// </summary>
        /// <param name="reader"></param>
        /// <returns></returns>
        internal static Object Load(XmlReader reader)
        {
            var result = new Object();

            result.Name = reader.GetAttribute("name");
            // Tiled may write fractional coordinates. The cast truncates toward zero, so "12.7"
            // becomes 12 and "-3.9" becomes -3.
            result.X = (int)FloatFromString(reader.GetAttribute("x"));
            result.Y = (int)FloatFromString(reader.GetAttribute("y"));
            result.Width = (int)FloatFromString(reader.GetAttribute("width"));
            result.Height = (int)FloatFromString(reader.GetAttribute("height"));

            // Reads to the reader's end, so the reader passed in should cover only this object's
            // element.
            while (!reader.EOF)
            {
                switch (reader.NodeType)
                {
                    case XmlNodeType.Element:
                        if (reader.Name == "properties")
                            using (var subreader = reader.ReadSubtree())
                            {
                                while (!subreader.EOF)
                                {
                                    switch (subreader.NodeType)
                                    {
                                        case XmlNodeType.Element:
                                            // Unnamed properties are skipped and a missing value
                                            // is stored as null. A repeated name makes Add throw.
                                            if (subreader.Name == "property")
                                                if (subreader.GetAttribute("name") != null)
                                                    result.Properties.Add(subreader.GetAttribute("name"), subreader.GetAttribute("value"));
                                            break;
                                    }
                                    subreader.Read();
                                }
                            }
                        // If more than one image element appears, the last source wins.
                        if (reader.Name == "image")
                        {
                            result.Image = reader.GetAttribute("source");
                        }
                        break;
                }
                reader.Read();
            }

            return result;
        }

        

        /// <summary>
        /// Texture must be set before this is called, because drawing uses _Texture directly.
        /// </summary>
        public void Draw(SpriteBatch batch, Rectangle rectangle, Vector2 offset, Vector2 viewportPosition, float opacity)
        {
            //Draw the object if we even need to
            int left = (int)Math.Floor(viewportPosition.X);
            int top = (int)Math.Floor(viewportPosition.Y);
            int right = (int)Math.Ceiling(rectangle.Width + viewportPosition.X);
            int bottom = (int)Math.Ceiling(rectangle.Height + viewportPosition.Y);
            // Skips objects wholly outside the viewport. With viewport X 100.5 and width 320, the
            // visible span is 100 to 421. An object at X 90 with Width 16 and no offset has its
            // right edge at 106, so it is drawn.
            if (X + offset.X + Width > left && X + offset.X < right && Y + offset.Y + Height > top && Y + offset.Y < bottom)
            {
                var pos = new Vector2((int)(X + offset.X - viewportPosition.X), (int)(Y + offset.Y - viewportPosition.Y));
                // The whole texture is stretched to Width by Height, and opacity scales the white
                // tint.
                batch.Draw(_Texture, new Rectangle((int)pos.X, (int)pos.Y, Width, Height), new Rectangle(0, 0, _Texture.Width, _Texture.Height), Color.White * opacity);
            }
            
        }
    }
}
