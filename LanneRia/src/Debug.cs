/*
 * Static debug helpers: switch fields, outline drawing for colliders, and cheat routines that
 * change the player and the game state. Every drawing method ends in a SpriteBatch.Draw of
 * ContentBank's one-pixel texture, either stretched and rotated through DrawLine or placed as
 * axis-aligned strips. Each call must therefore come between the caller's Begin and End on the
 * given SpriteBatch. DrawSlopeBorders picks a polygon from the rect's Data value and hands it to
 * DrawPolygon, which closes the polygon with DrawLine. Omnipotent chains Powerups, Subs and
 * Pickups, then sets the gold.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using LanneRia.Colliders;
using LanneRia.GameObjects;

namespace LanneRia
{
	static class Debug
	{

		public static bool debuggingEnabled = false;

		public static bool showFPS = false;
		public static bool showWorldColliders = false;
		public static bool showGroundColliders = false;
		public static bool showCreatureColliders = false;
		public static bool showInteractableColliders = false;
		public static bool showRoomInfo = false;
		public static bool showDebugInput = false;

		public static bool god = false;
		public static bool loadedOnlyPartOfMaps = false;
		public static bool benchmark = false;


		/// <summary>
		/// Outlines the rect with four rotated lines from DrawLine, corner to corner around it. The
		/// int thickness becomes DrawLine's float width, so a thick border straddles the edges
		/// rather than staying inside them. A null rect draws nothing.
		/// </summary>
		public static void DrawBorder(SpriteBatch spriteBatch, Rect rect, int thicknessOfBorder, Color borderColor)
		{
			if (rect == null) return;
			// Draw top line
			DrawLine(spriteBatch, borderColor, rect.getBottomLeftCorner, rect.getBottomRightCorner, thicknessOfBorder);
			// Draw right line
			DrawLine(spriteBatch, borderColor, rect.getBottomRightCorner, rect.getTopRightCorner, thicknessOfBorder);
			// Draw bottom line
			DrawLine(spriteBatch, borderColor, rect.getTopRightCorner, rect.getTopLeftCorner, thicknessOfBorder);
			// Draw left line
			DrawLine(spriteBatch, borderColor, rect.getTopLeftCorner, rect.getBottomLeftCorner, thicknessOfBorder);
		}

		/// <summary>
		/// Draws the outline as four axis-aligned strips that stay inside the rect: the right and
		/// bottom strips start one thickness before the far edge. For example, x 10, width 20 and
		/// thickness 2 put the right strip at x 28 to 30. A null rect draws nothing.
		/// </summary>
		public static void DrawBorderRect(SpriteBatch spriteBatch, Rect rect, int thicknessOfBorder, Color borderColor)
		{
			if (rect == null) return;
			// Draw top line
			spriteBatch.Draw(ContentBank.instance.pixel, new Rectangle(rect.getX, rect.getY, rect.getWidth, thicknessOfBorder), borderColor);
			// Draw left line
			spriteBatch.Draw(ContentBank.instance.pixel, new Rectangle(rect.getX, rect.getY, thicknessOfBorder, rect.getHeight), borderColor);
			// Draw right line
			spriteBatch.Draw(ContentBank.instance.pixel, new Rectangle(rect.getX + rect.getWidth - thicknessOfBorder,
																	   rect.getY,
																	   thicknessOfBorder,
																	   rect.getHeight), borderColor);
			// Draw bottom line
			spriteBatch.Draw(ContentBank.instance.pixel, new Rectangle(rect.getX,
																	   rect.getY + rect.getHeight - thicknessOfBorder,
																	   rect.getWidth,
																	   thicknessOfBorder), borderColor);
		}


		/// <summary>
		/// Picks an outline shape from rect.Data and draws it in yellow through DrawPolygon, so
		/// each line is one pixel wide. There is no null check here, unlike the border methods, so
		/// rect must not be null.
		/// </summary>
		public static void DrawSlopeBorders(SpriteBatch spriteBatch, Rect rect, int thicknessOfBorder, Color borderColor)
		{
			switch (rect.Data)
			{
				// Cases 2 to 13 each include both bottom corners, so these shapes keep the rect's
				// bottom edge and vary the top.
				case 2:
					DrawPolygon(spriteBatch, Color.Yellow, new Vector2[] { rect.getBottomLeftCorner, rect.getTopRightCorner, rect.getBottomRightCorner });
					break;
				case 3:
					DrawPolygon(spriteBatch, Color.Yellow, new Vector2[] { rect.getTopLeftCorner, rect.getBottomRightCorner, rect.getBottomLeftCorner });
					break;
				case 4:
					DrawPolygon(spriteBatch, Color.Yellow, new Vector2[] { rect.getBottomLeftCorner, rect.getRightCenter, rect.getBottomRightCorner });
					break;
				case 5:
					DrawPolygon(spriteBatch, Color.Yellow, new Vector2[] { rect.getLeftCenter, rect.getTopRightCorner, rect.getBottomRightCorner, rect.getBottomLeftCorner });
					break;
				case 6:
					DrawPolygon(spriteBatch, Color.Yellow, new Vector2[] { rect.getTopLeftCorner, rect.getRightCenter, rect.getBottomRightCorner, rect.getBottomLeftCorner });
					break;
				case 7:
					DrawPolygon(spriteBatch, Color.Yellow, new Vector2[] { rect.getLeftCenter, rect.getBottomRightCorner, rect.getBottomLeftCorner });
					break;
				case 8:
					DrawPolygon(spriteBatch, Color.Yellow, new Vector2[] { rect.getBottomLeftCorner, rect.getRightTwoThird, rect.getBottomRightCorner });
					break;
				case 9:
					DrawPolygon(spriteBatch, Color.Yellow, new Vector2[] { rect.getLeftTwoThird, rect.getRightOneThird, rect.getBottomRightCorner, rect.getBottomLeftCorner });
					break;
				case 10:
					DrawPolygon(spriteBatch, Color.Yellow, new Vector2[] { rect.getLeftOneThird, rect.getTopRightCorner, rect.getBottomRightCorner, rect.getBottomLeftCorner });
					break;
				case 11:
					DrawPolygon(spriteBatch, Color.Yellow, new Vector2[] { rect.getTopLeftCorner, rect.getRightOneThird, rect.getBottomRightCorner, rect.getBottomLeftCorner });
					break;
				case 12:
					DrawPolygon(spriteBatch, Color.Yellow, new Vector2[] { rect.getLeftOneThird, rect.getRightTwoThird, rect.getBottomRightCorner, rect.getBottomLeftCorner });
					break;
				case 13:
					DrawPolygon(spriteBatch, Color.Yellow, new Vector2[] { rect.getLeftTwoThird, rect.getBottomRightCorner, rect.getBottomLeftCorner });
					break;
				// Cases 19 to 30 each begin with both top corners, so these shapes keep the top
				// edge and vary the bottom.
				case 30:
					DrawPolygon(spriteBatch, Color.Yellow, new Vector2[] { rect.getTopLeftCorner, rect.getTopRightCorner, rect.getLeftOneThird });
					break;
				case 19:
					DrawPolygon(spriteBatch, Color.Yellow, new Vector2[] { rect.getTopLeftCorner, rect.getTopRightCorner, rect.getBottomRightCorner });
					break;
				case 20:
					DrawPolygon(spriteBatch, Color.Yellow, new Vector2[] { rect.getTopLeftCorner, rect.getTopRightCorner, rect.getBottomLeftCorner });
					break;
				case 21:
					DrawPolygon(spriteBatch, Color.Yellow, new Vector2[] { rect.getTopLeftCorner, rect.getTopRightCorner, rect.getRightTwoThird });
					break;
				case 22:
					DrawPolygon(spriteBatch, Color.Yellow, new Vector2[] { rect.getTopLeftCorner, rect.getTopRightCorner, rect.getBottomRightCorner, rect.getLeftTwoThird });
					break;
				case 23:
					DrawPolygon(spriteBatch, Color.Yellow, new Vector2[] { rect.getTopLeftCorner, rect.getTopRightCorner, rect.getRightTwoThird, rect.getBottomLeftCorner });
					break;
				case 24:
					DrawPolygon(spriteBatch, Color.Yellow, new Vector2[] { rect.getTopLeftCorner, rect.getTopRightCorner, rect.getLeftTwoThird });
					break;
				case 25:
					DrawPolygon(spriteBatch, Color.Yellow, new Vector2[] { rect.getTopLeftCorner, rect.getTopRightCorner, rect.getRightOneThird });
					break;
				case 26:
					DrawPolygon(spriteBatch, Color.Yellow, new Vector2[] { rect.getTopLeftCorner, rect.getTopRightCorner, rect.getRightTwoThird, rect.getLeftOneThird });
					break;
				case 27:
					DrawPolygon(spriteBatch, Color.Yellow, new Vector2[] { rect.getTopLeftCorner, rect.getTopRightCorner, rect.getBottomRightCorner, rect.getLeftTwoThird });
					break;
				case 28:
					DrawPolygon(spriteBatch, Color.Yellow, new Vector2[] { rect.getTopLeftCorner, rect.getTopRightCorner, rect.getRightTwoThird, rect.getBottomLeftCorner });
					break;
				case 29:
					DrawPolygon(spriteBatch, Color.Yellow, new Vector2[] { rect.getTopLeftCorner, rect.getTopRightCorner, rect.getRightOneThird, rect.getLeftTwoThird });
					break;
				// Any other Data value, 14 to 18 included, draws nothing.
				default: break;
			}
		}

		/// <summary>
		/// Joins each point to the next and the last point back to the first, so three points give
		/// three lines and a closed outline. An empty array draws nothing, and a single point draws
		/// one zero-length line.
		/// </summary>
		public static void DrawPolygon(
			SpriteBatch spriteBatch,
			Color color,
			Vector2[] points
		)
		{
			for (int i = 0; i < points.Length; i++)
			{
				// The last point wraps to points[0] to close the shape.
				if (i + 1 >= points.Length)
				{
					DrawLine(
						spriteBatch,
						color,
						points[i],
						points[0],
						1f
					);
				}
				else
				{
					DrawLine(
						spriteBatch,
						color,
						points[i],
						points[i + 1],
						1f
					);
				}
			}
		}

		/// <summary>
		/// Stretches the one-pixel texture to length by width and rotates it by the segment's Atan2
		/// angle around its own top-left corner, so the strip runs from point1 toward point2.
		/// </summary>
		public static void DrawLine(
			SpriteBatch spriteBatch,
			Color color,
			Vector2 point1,
			Vector2 point2,
			float width = 1f
		)
		{
			var angle = (float)Math.Atan2(point2.Y - point1.Y, point2.X - point1.X);
			var length = (point2 - point1).Length();
			// A thick line is moved back by half its width, rotated to match the line, so it
			// straddles the segment. With width 4 and angle 0 the origin is (2,2): the strip
			// starts 2 pixels before point1 and reaches 2 pixels to either side of it.
			var origin = width > 1f ? new Vector2(width / 2f) : Vector2.Zero;
			if (width > 1f) origin = FunctionDump.RotateVector(origin, angle);
			spriteBatch.Draw(
				ContentBank.instance.pixel,
				point1 - origin,
				null,
				color,
				angle,
				Vector2.Zero,
				new Vector2(length, width),
				SpriteEffects.None,
				1f
			);
		}

		/// <summary>
		/// Grants every powerup, fills all subweapons, collects the pickups and sets gold to 9999,
		/// in that order.
		/// </summary>
		public static void Omnipotent()
		{
			Powerups();
			Subs();
			Pickups();
			GameManager.SetGold(9999);
		}

		/// <summary>
		/// Sets all 21 powerup flags to settrue. Passing false strips them all, including the Dash
		/// and DashDodge that PlayerPowerups.Reset leaves on.
		/// </summary>
		public static void Powerups(bool settrue = true)
		{
			Player player = GameManager.GetPlayer();
			player.powerups.Dash = settrue;
			player.powerups.AirDash = settrue;
			player.powerups.DoubleJump = settrue;
			player.powerups.GroundPound = settrue;
			player.powerups.Spear = settrue;
			player.powerups.WaterBreath = settrue;
			player.powerups.WaterWalk = settrue;
			player.powerups.Hammer = settrue;
			player.powerups.DemonEyes = settrue;

			player.powerups.DashUltra = settrue;
			player.powerups.DashLight = settrue;
			player.powerups.DashHeavy = settrue;
			player.powerups.DashDodge = settrue;
			player.powerups.SpearRekka = settrue;
			player.powerups.Uppercut = settrue;
			player.powerups.UpperSmash = settrue;
			player.powerups.HammerAir = settrue;
			player.powerups.HammerCombo = settrue;
			player.powerups.SecretGrab = settrue;
			player.powerups.DiveKick = settrue;
			player.powerups.DiveKickUber = settrue;
		}

		/// <summary>
		/// Fills each subweapon to its countMax and shows it in the inventory. If nothing is
		/// selected, it selects the first subweapon, which needs the list to hold at least one
		/// entry.
		/// </summary>
		public static void Subs()
		{
			var p = GameManager.GetPlayer();
			for (int i = 0; i < p.subweapons.Count; i++)
			{
				p.subweapons[i].count = p.subweapons[i].countMax;
				p.subweapons[i].visibleInInventory = true;
			}
			if (p.curSubweapon.sub == ItemEnum.None) p.curSubweapon = p.subweapons[0];
		}

		/// <summary>
		/// Walks IDs from 0 to the pickup count minus one and calls Collect(false, false) on any
		/// health or stamina pickup found with that ID.
		/// </summary>
		public static void Pickups()
		{
			for (byte i = 0; i < GameManager.instance.pickups.Count; i++)
			{
				var pickupH = GameManager.GetHealthPickupByID(i);
				if (pickupH != null) pickupH.Collect(false, false);
				var pickupS = GameManager.GetStaminaPickupByID(i);
				if (pickupS != null) pickupS.Collect(false, false);
			}
		}

	}
}
