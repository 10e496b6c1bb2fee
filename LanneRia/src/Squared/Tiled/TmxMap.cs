/*
 * Loads and draws tile layers in the Tiled TMX format and turns them into collision rectangles.
 * Layer.Load reads one layer's attributes, its tile data in base64 (optionally gzip) or per-tile
 * XML form, and its properties into row-major arrays of tile ids, splitting off flip flags in the
 * base64 case. Drawing first builds a cache, kept across calls, that maps each tile id to its
 * tileset and source rectangle. It then walks the grid and issues one SpriteBatch draw per
 * non-animated tile. GetGeometry instead converts tile ids into Rect objects in pixel space,
 * carrying the id minus one as Data.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.IO;
using System.Xml;
using System.Globalization;
using LanneRia;
using LanneRia.Colliders;

namespace Squared.Tiled {
	/// <summary>
	/// Holds animation frames and playback state; both drawing methods here skip any tile whose
	/// cache entry has one attached.
	/// </summary>
	public class TileAnimation
	{
		public List<int[]> frames;
		public int curFrame;
		public int remainingDelay;
	
		public TileAnimation()
		{
			frames = new List<int[]>();
			curFrame = 0;
			remainingDelay = 0;
		}
	}
	
	public struct MapTexture
	{
		public Texture2D texture;
		public Rectangle drawRectangle;
		public Color color;
		public bool backgroundObject;
		public int drawOrder;
		public MapTexture(Texture2D text2D, Rectangle drawRect = new Rectangle(), Color drawColor = new Color(), bool isBackgroundObject = true, int drawingOrder = 0)
		{
			texture = text2D;
			// A default Color, with all channels zero, is treated as not given and replaced with
			// white.
			color = drawColor == new Color()? Color.White : drawColor;
				backgroundObject = isBackgroundObject;
			drawRectangle = drawRect;
			drawOrder = drawingOrder;
		}
	}
	
	public class Layer
	{
		/// <summary>
		/// The top three bits of a 32-bit TMX tile id mark horizontal, vertical and diagonal flips.
		/// Load strips them from the id and stores them in FlipAndRotate as the 1, 2 and 4 draw
		/// flags.
		/// </summary>
		const uint FlippedHorizontallyFlag = 0x80000000;
		const uint FlippedVerticallyFlag = 0x40000000;
		const uint FlippedDiagonallyFlag = 0x20000000;
		internal const byte HorizontalFlipDrawFlag = 1;
		internal const byte VerticalFlipDrawFlag = 2;
		internal const byte DiagonallyFlipDrawFlag = 4;
		
		public string                  Name;
		public bool                    Drawn;
		public int                     Width;
		public int                     Height;
		/// <summary>
		/// Both arrays are row-major with index y * Width + x, and a Tiles value of 0 draws
		/// nothing.
		/// </summary>
		public int[]                   Tiles;
		public byte[]                  FlipAndRotate;
		/// <summary>
		/// Built lazily on the first Draw or DrawAll and then reused, indexed by tile id minus one.
		/// It is not rebuilt if later calls pass different tilesets.
		/// </summary>
		internal TileInfo[]            _TileInfoCache = null;
		public SortedList<string, string> Properties = new SortedList<string, string>();
		public float Opacity                           = 1;
	
		internal struct TileInfo
		{
			public Tileset TileSet;
			public Rectangle Rect;
			public TileAnimation Anim;
		}
		
		/// <summary>
		/// Attributes are parsed with the invariant culture. A value that fails to parse is set to
		/// 0 by TryParse, which for opacity makes every tile draw with a zero colour multiplier.
		/// </summary>
		internal static Layer Load (XmlReader reader, string fileName)
		{
			CultureInfo ci = CultureInfo.InvariantCulture;
				
			Layer result = new Layer();
			if (reader.GetAttribute("name") != null)
				result.Name = reader.GetAttribute("name");
				
			if (reader.GetAttribute("width") != null) {
				int.TryParse(
					reader.GetAttribute("width"),
					NumberStyles.Any,
					ci,
					out result.Width
				);
			}
			
			if (reader.GetAttribute("height") != null) {
				int.TryParse(
					reader.GetAttribute("height"),
					NumberStyles.Any,
					ci,
					out result.Height
				);
			}
			
			if (reader.GetAttribute("opacity") != null) {
				float.TryParse(
					reader.GetAttribute("opacity"),
					NumberStyles.Any,
					ci,
					out result.Opacity
				);
			}
			
			// Sizing happens before any data is read, so width and height must be on the element
			// the reader sits on. A missing size leaves both arrays empty, and the tile loops then
			// do nothing.
			result.Tiles = new int[result.Width * result.Height];
			result.FlipAndRotate = new byte[result.Width * result.Height];
			// A layer named collision is loaded but marked as not drawn.
			result.Drawn = result.Name != "collision";
			
			// Reads until the reader's EOF, handling every data and properties element it passes.
			while (!(reader.EOF)) {
				String name = reader.Name;
				
				switch (reader.NodeType) {
					case XmlNodeType.Element:
					switch (name) {
						case "data":
							if (reader.GetAttribute("encoding") != null) {
								if (reader.GetAttribute("encoding") == "base64") {
									String compression = reader.GetAttribute("compression");
									
									// Allows four bytes per tile plus 1024 spare; the read fills
									// at most this many bytes.
									int expected = result.Width * result.Height * 4 + (1024);
									
									byte[] rawData = new byte[expected];
									reader.ReadElementContentAsBase64(rawData, 0, expected);

									Stream stream = new MemoryStream(
										rawData, false
									);
									
									// Only gzip is unwrapped; any other compression value is read
									// as if the bytes were raw.
									if (compression == "gzip") {
                                        stream = new System.IO.Compression.GZipStream(
											stream, 
                                            System.IO.Compression.CompressionMode.Decompress,
											false
										);
									}
									
									using (stream)
									using (BinaryReader adata = new BinaryReader(stream)) {
										// Each tile is a 32-bit little-endian value read by
										// BinaryReader; flags are recorded first and then cleared
										// so only the id remains.
										for (int i = 0; i < result.Tiles.Length; i++) {
											uint decoded = adata.ReadUInt32();
											
											byte dontKnowWhatToCallThis = 0x0;
											if ((decoded & FlippedHorizontallyFlag) == FlippedHorizontallyFlag) {
												dontKnowWhatToCallThis |= HorizontalFlipDrawFlag;
											}
											
											if ((decoded & FlippedVerticallyFlag) == FlippedVerticallyFlag) {
												dontKnowWhatToCallThis |= VerticalFlipDrawFlag;
											}

											if ((decoded & FlippedDiagonallyFlag) == FlippedDiagonallyFlag) {
												dontKnowWhatToCallThis |= DiagonallyFlipDrawFlag;
											}
											
											result.FlipAndRotate[i] = dontKnowWhatToCallThis;
											
											decoded &=
												~(
													FlippedHorizontallyFlag |
													FlippedVerticallyFlag |
													FlippedDiagonallyFlag
												);
												
											result.Tiles[i] = (int)decoded;
										}
									}

									// continue goes back to the loop test without running the
									// reader.Read() at the bottom.
									continue;
								} else {
									// Encodings other than base64, such as csv, throw here.
									throw new Exception("Unrecognized encoding.");
								}
							} else {
								/* Uncompressed layer data is stored as a bunch
								 * of tile elements, and the collection doesn't
								 * actually start out as a tile, sigh.
								 */
								using (XmlReader subtree = reader.ReadSubtree()) {
									// In this form ids are taken as written. Tiles past
									// Tiles.Length are ignored, a missing gid becomes 0, and
									// FlipAndRotate stays 0 because no flag bits are split off.
									int pos = 0;
									while (!subtree.EOF) {
										switch (subtree.NodeType) {
											case XmlNodeType.Element:
											switch (subtree.Name) {
												case "tile":
													if (pos >= result.Tiles.Length)
														break;
													int.TryParse(
														subtree.GetAttribute("gid"),
														NumberStyles.Any,
														ci,
														out result.Tiles[pos]
													);

													pos += 1;
												break;
											}
											break;
										}
											
										subtree.Read();
									}
								}
							}
							break;
                        case "properties":
                            // SortedList.Add throws on a repeated property name, and a property
                            // with no value attribute is stored with a null value.
                            using(XmlReader sub = reader.ReadSubtree())
                            {
                                while(!sub.EOF)
                                {
                                    switch(sub.NodeType)
                                    {
                                        case XmlNodeType.Element:
                                            if(sub.Name == "property" && sub.GetAttribute("name") != null)
                                                result.Properties.Add(sub.GetAttribute("name"), sub.GetAttribute("value"));
                                        break;
                                    }
                                    sub.Read();
                                }
                            }
                            break;
					}
					break;
				}
				
				reader.Read();
			}
			
			return result;
		}
		
		/// <summary>
		/// Row-major lookup; coordinates outside the layer throw rather than return 0.
		/// </summary>
		public int GetTile (int x, int y) {
			if ((x < 0) || (y < 0) || (x >= Width) || (y >= Height))
				throw new InvalidOperationException();
			
			int offset = ( y * Width ) + x;
			int result = Tiles[offset];
			
			return result;
		}
		
		/// <summary>
		/// Returns the tile's column and a one-based row. With Width 10 and i 23, row is 3 and X is
		/// 10 + 23 - 30 = 3, which is column 3 of the third row.
		/// </summary>
		public Vector2 GetTPos (int i) {
			if ((i < 0) || (i >= Tiles.Length))
				throw new InvalidOperationException();
			
			int column = 0;
			int row    = Math.DivRem(i, Width, out column) + 1;
			
			return new Vector2 (
				Width + i - row * Width,
				row
			);
		}
		/// <summary>
		/// Every tile id above 1 becomes a tileWidth by tileHeight Rect at its pixel position, with
		/// id minus one in Data; ids 0 and 1 produce nothing. The one-based row from GetTPos is
		/// reduced by one, so i 23 on a width-10 layer with 16-pixel tiles lands at (48, 32).
		/// </summary>
		public List<Rect> GetGeometry(int tileWidth, int tileHeight)
		{
			List<Rect> geom = new List<Rect>();
			int d = 0;
			for (int i = 0; i < Tiles.Length; i++)
			{
				if (Tiles[i] > 1)
				{
					Vector2 TPos = GetTPos(i);
					geom.Add(new Rect(
					Tiles[i] - 1 - d,
					(int)TPos.X * tileWidth,
					((int)TPos.Y - 1) * tileHeight,
					tileWidth, tileHeight));
				}
			}
			return geom;
		}
		
		/// <summary>
		/// Walks tile ids upward from 1 and gives each to the first tileset whose MapTileToRect
		/// accepts it. It stops at the first id that no tileset maps, so the cache covers only the
		/// unbroken run of ids from 1, and entry k describes id k + 1.
		/// </summary>
		protected void BuildTileInfoCache (IList<Tileset> tilesets) {
			Rectangle rect = new Rectangle();
			var ci = new List<TileInfo>();
			int i = 1;
			
			while (true) {
				bool found = false;
				for (int j = 0; j < tilesets.Count; j++) {
					if (!tilesets[j].MapTileToRect(i, ref rect))
						continue;
					
					var info = new TileInfo();
					info.TileSet = tilesets[j];
					info.Rect    = rect;
					
					TileAnimation anim;
					if (tilesets[j].TileAnimations.TryGetValue(i, out anim))
						info.Anim = anim;
					else
						info.Anim = null;
					
					ci.Add(info);
					
					i += 1;
					found = true;
					break;
				}
				
				if (!found)
					break;
			}
			
			_TileInfoCache = ci.ToArray();
		}
		
		public void Update()
		{
		}
		/// <summary>
		/// Draws only the tiles covering the viewport. With viewport X 40, tile width 16 and
		/// rectangle width 100, columns 2 through 9 are drawn (floor of 2.5, ceiling of 8.75),
		/// clamped to the layer.
		/// </summary>
		public void Draw(SpriteBatch batch, IList<Tileset> tilesets, Rectangle rectangle, Vector2 viewportPosition, int tileWidth, int tileHeight, Vector2 campos) {
            int i=0;
			var drawPosition = new Vector2(rectangle.Left, rectangle.Top);
			var subTilePosition = viewportPosition;
			int startColumn = (int)Math.Floor(viewportPosition.X / tileWidth);
			int startRow = (int)Math.Floor(viewportPosition.Y / tileHeight);
			int endColumn = (int)Math.Ceiling((rectangle.Width + viewportPosition.X) / tileWidth);
			int endRow = (int)Math.Ceiling((rectangle.Height + viewportPosition.Y) / tileHeight);

			if (startColumn < 0)
				startColumn = 0;
			if (startRow < 0)
				startRow = 0;
			if (endColumn >= Width)
				endColumn = Width - 1;
			if (endRow >= Height)
				endRow = Height - 1;
			
			// The sub-tile offset shifts every tile by the part of the viewport position inside
			// one tile: 40 with 16-pixel tiles gives 8. Zero or negative positions are only
			// floored.
			if (subTilePosition.X > 0)
				subTilePosition.X = (int)(Math.Floor(subTilePosition.X)) % tileWidth;
			else
				subTilePosition.X = (int)(Math.Floor(subTilePosition.X));

			if (subTilePosition.Y > 0)
				subTilePosition.Y = (int)(Math.Floor(subTilePosition.Y)) % tileHeight;
			else
				subTilePosition.Y = (int)(Math.Floor(subTilePosition.Y));
			
			TileInfo info = new TileInfo();
		
			if (_TileInfoCache == null)
				BuildTileInfoCache(tilesets);
			
			// Positions are tile centres, half a tile in from the rectangle corner, because each
			// draw uses the tile centre as its origin.
			drawPosition.Y += tileHeight * .5f;
			
			for (var y = startRow; y <= endRow; y++) {
				drawPosition.X = rectangle.Left + tileWidth * .5f;
				
				for (var x = startColumn; x <= endColumn; x++) {
					i = y * Width + x;
					// Ids are one-based, so subtracting one gives the cache index. Id 0 gives -1
					// and is skipped, as are ids beyond the cache.
					int tile = Tiles[i] - 1;
					
					Rectangle tileRect = new Rectangle();
					
					if (tile >= 0 && tile < _TileInfoCache.Length)
					{
						info = _TileInfoCache[tile];
						
						var _pos = drawPosition - subTilePosition;
						var pos = _pos - campos;
						// Tiles whose position minus campos falls outside the fixed box from -16
						// to 464 across and -16 to 268 down are not drawn.
						if (pos.X >= -16 && pos.X <= 464 && pos.Y >= -16 && pos.Y <= 268)
						if (info.Anim == null)
						{
							tileRect = info.Rect;

							Vector2 origin = new Vector2(tileWidth, tileHeight) * .5f;
						 	// Flip flags are not applied: every tile draws with
						 	// SpriteEffects.None, unrotated, at scale 1, tinted by Opacity.
						 	batch.Draw(info.TileSet.Texture, _pos, tileRect, Color.White * Opacity, 0, origin, 1, SpriteEffects.None, 0);
						}
						
                    }
					drawPosition.X += tileWidth;
						
				}
                drawPosition.Y += tileHeight;
			}
		}

		/// <summary>
		/// Draws every tile of the layer with no viewport window, sub-tile offset or culling box,
		/// and returns true when at least one tile was drawn.
		/// </summary>
		public bool DrawAll(SpriteBatch batch, IList<Tileset> tilesets, Rectangle rectangle, Vector2 viewportPosition, int tileWidth, int tileHeight, Vector2 campos) {
			int i = 0;
			int tilesets_drawn = 0;
			var drawPosition = new Vector2(rectangle.Left, rectangle.Top);
			var subTilePosition = Vector2.Zero;
			
			var _pos = new Vector2();
			Vector2 pos;
			
			int startColumn = -1;
			int startRow = -1;
			int endColumn = Width;
			int endRow = Height; 

			if (startColumn < 0)
				startColumn = 0;
			if (startRow < 0)
				startRow = 0;
			if (endColumn >= Width)
				endColumn = Width - 1;
			if (endRow >= Height)
				endRow = Height - 1;
			
			TileInfo info = new TileInfo();
		
			if (_TileInfoCache == null)
				BuildTileInfoCache(tilesets);
			
			drawPosition.Y += tileHeight * .5f;
			
			for (var y = startRow; y <= endRow; y++) {
				drawPosition.X = rectangle.Left + tileWidth * .5f;
				
				for (var x = startColumn; x <= endColumn; x++) {
					i = y * Width + x;
					int tile = Tiles[i] - 1;
					
					Rectangle tileRect = new Rectangle();
					
					if (tile >= 0 && tile < _TileInfoCache.Length)
					{
						info = _TileInfoCache[tile];
						
						_pos = drawPosition - subTilePosition;
						pos = _pos - campos;
						if(info.Anim == null)
						{
							tileRect = info.Rect;

							Vector2 origin = new Vector2(tileWidth, tileHeight) * .5f;
						 	batch.Draw(info.TileSet.Texture, _pos, tileRect, Color.White*Opacity, 0, origin, 1, SpriteEffects.None, 0);
							tilesets_drawn += 1;
						}
						
                    }
					drawPosition.X += tileWidth;
						
				}
                drawPosition.Y += tileHeight;
			}
			return tilesets_drawn > 0;
		}
	}
}
