/*
 * Holds an integer position plus a one-byte collision layer. The float and Vector2 setters cast
 * each component to int, which drops the fraction toward zero, so setOffset(1.7f, -1.7f) moves by
 * 1 and -1.
 */
using Microsoft.Xna.Framework;

namespace LanneRia.Colliders
{
	public class Shape
	{
		/// <summary>
		/// Builds a new Vector2 on each read.
		/// </summary>
		public Microsoft.Xna.Framework.Vector2 Pos
		{
			get
			{
				return new Microsoft.Xna.Framework.Vector2((float)this.X, (float)this.Y);
			}
		}
		public int getX
		{
			get
			{
				return this.X;
			}
		}
		public int getY
		{
			get
			{
				return this.Y;
			}
		}

		public byte Layer
		{
			get
			{
				return this.CollisionLayer;
			}
			set
			{
				this.CollisionLayer = value;
			}
		}

		public Shape()
		{
			this.X = (this.Y = 0);
		}

		public Shape(int x, int y, byte layer = 0)
		{
			this.X = x;
			this.Y = y;
			this.CollisionLayer = layer;
		}

		public void setOffset(int x, int y)
		{
			this.X += x;
			this.Y += y;
		}

		public void setOffset(float x, float y)
		{
			this.X += (int)x;
			this.Y += (int)y;
		}

		public void setOffset(Vector2 offset)
		{
			this.X += (int)offset.X;
			this.Y += (int)offset.Y;
		}

		public void setPosition(int x, int y)
		{
			this.X = x;
			this.Y = y;
		}

		public void setPosition(float x, float y)
		{
			this.X = (int)x;
			this.Y = (int)y;
		}

		public void setPosition(Vector2 pos)
		{
			this.X = (int)pos.X;
			this.Y = (int)pos.Y;
		}

		protected int X;
		protected int Y;

		/// <summary>
		/// Stays 0 when the parameterless constructor is used.
		/// </summary>
		private byte CollisionLayer;
	}
}
