/*
 * Holds one animation frame: its source rectangle in the texture, its origin, how many extra ticks
 * it stays on screen, its texture names, and its hitboxes and event name and argument pairs.
 */
using Microsoft.Xna.Framework;
using LanneRia.Colliders;
using System.Collections.Generic;

namespace LanneRia
{
	public class Frame
	{
		public int ID;

		public int Origin_X;

		public int Origin_Y;

		public int OffSet_X;

		public int OffSet_Y;

		public int Width;

		public int Height;

		/// <summary>
		/// A frame stays for Duration + 1 Animate ticks, so the default 3 gives 4.
		/// </summary>
		public int Duration;

		public string TxName;

		public string TxNameWithoutExtension;

		public List<Rect> hitboxes;

		public List<string[]> events;

		/// <summary>
		/// The defaults describe a 64 by 64 cell at the texture's top left, with the origin at (32,
		/// 32), the middle of that cell.
		/// </summary>
		public Frame(int ID0, string TxName0 = "")
		{
			this.Duration = 3;
			this.Origin_X = 32;
			this.Origin_Y = 32;
			this.OffSet_X = 0;
			this.OffSet_Y = 0;
			this.Width = 64;
			this.Height = 64;
			this.TxName = TxName0;
			this.ID = ID0;
			this.hitboxes = new List<Rect>();
			this.events = new List<string[]>();
		}

		/// <summary>
		/// TxNameWithoutExtension is not copied and stays null.
		/// </summary>
		public Frame(int ID0, Frame f)
		{
			this.Duration = f.Duration;
			this.Origin_X = f.Origin_X;
			this.Origin_Y = f.Origin_Y;
			this.OffSet_X = f.OffSet_X;
			this.OffSet_Y = f.OffSet_Y;
			this.Width = f.Width;
			this.Height = f.Height;
			this.TxName = f.TxName;
			this.ID = ID0;
			this.hitboxes = new List<Rect>();
			this.events = new List<string[]>();
			foreach(Rect current in f.hitboxes)
			{
				// Each hitbox is copied with its own width and height. Events are not
				// copied.
				this.hitboxes.Add(new Rect(current.getData, current.getX, current.getY, current.getWidth, current.getHeight, 0));
			}
		}
	}
}
