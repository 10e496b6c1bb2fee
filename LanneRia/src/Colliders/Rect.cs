/*
 * Axis-aligned integer rectangle built on Shape, holding a width and height plus an int Data value
 * and a free string arg. Constructors either take a position and size, passing position and layer
 * to the base, or take two corner vectors and normalise them into a left edge, a top edge and a
 * positive size. Read-only properties then derive edges, corners, centres and third points from
 * those values, and Enlarge grows or shrinks the rectangle about its middle.
 */
using System;
using Microsoft.Xna;
using Microsoft.Xna.Framework;


namespace LanneRia.Colliders
{
    public class Rect : Shape
    {
        /// <summary>
        /// Width and Height are not checked for sign, so the setters and Enlarge can leave them
        /// zero or negative.
        /// </summary>
        protected int Width;
        protected int Height;

        public int Data;

        public string arg;

        /// <summary>
        /// Default is a 16 by 16 rectangle with Data 0, and its position is whatever the
        /// parameterless base constructor leaves.
        /// </summary>
        public Rect()
            : base()
        {
            Width = Height = 16;
            Data = 0;
        }


        /// <summary>
        /// Corners may come in any order. The X swap makes topLeft the left corner, Y takes the
        /// smaller of the two, and sizes are absolute differences truncated to int. For example,
        /// (10.2, 2) and (3.7, 10) swap to give X 3, Y 2, Width 6 (from 6.5) and Height 8.
        /// </summary>
        public Rect(Vector2 topLeft, Vector2 bottomRight, byte data = 0)
        {
            if (topLeft.X > bottomRight.X)
            {
                Vector2 temp = topLeft;
                topLeft = bottomRight;
                bottomRight = temp;
            }
            X = (int)topLeft.X;
            Y = (int)Math.Min(topLeft.Y, bottomRight.Y);
            Width = (int)Math.Abs(topLeft.X - bottomRight.X);
            Height = (int)Math.Abs(topLeft.Y - bottomRight.Y);
            Data = data;
        }

        public Rect(int x, int y, int width, int height, byte layer = 0)
            : base(x,y, layer)
        {
            Width = width;
            Height = height;
            Data = 0;
        }

        public Rect(Vector2 pos, int width, int height, byte layer = 0)
            : base((int)pos.X, (int)pos.Y, layer)
        {
            Width = width;
            Height = height;
            Data = 0;
        }

        /// <summary>
        /// The leading int sets Data, which the other explicit-size constructors leave at 0.
        /// </summary>
        public Rect(int data0, int x, int y, int width, int height, byte layer = 0)
            : this(x, y, width, height, layer)
        {
            Data = data0;
        }

        public Rect(int data0, Vector2 pos, int width, int height, byte layer = 0)
            : this((int)pos.X, (int)pos.Y, width, height, layer)
        {
            Data = data0;
        }

        public int setWidth
        {
            set { Width = value; }
        }

        public int setHeight
        {
            set { Height = value; }
        }

        /// <summary>
        /// These write X or Y directly without touching Width or Height, so the rectangle moves
        /// rather than resizes.
        /// </summary>
        public int SetXRaw {
            set { X = value; }
        }
        public int SetYRaw {
            set { Y = value; }
        }

        /// <summary>
        /// Resizes about the current middle. A positive amount moves the edge back by half and adds
        /// the whole amount, and a negative one does the reverse. Integer halving puts an odd
        /// leftover on the right: X 10, Width 16 with xAmount 5 gives X 8, Width 21. Left at its
        /// default of -1, yAmount shrinks Height by 1 and leaves Y unchanged, since 1 / 2 is 0.
        /// </summary>
        public void Enlarge(int xAmount, int yAmount = -1)
        {
            if (xAmount > 0)
            {
                X -= xAmount / 2;
                Width += xAmount;
            }
            else if (xAmount < 0)
            {
                X += Math.Abs(xAmount) / 2;
                Width -= Math.Abs(xAmount);
            }
            if (yAmount > 0)
            {
                Y -= yAmount / 2;
                Height += yAmount;
            }
            else if (yAmount < 0)
            {
                Y += Math.Abs(yAmount) / 2;
                Height -= Math.Abs(yAmount);
            }
        }

        public int getData
        {
            get { return Data; }
        }

        public int getWidth
        {
            get { return Width; }
        }
        public int getHeight
        {
            get { return Height; }
        }

        /// <summary>
        /// Edge values read the base getX and getY, whereas the Vector2 points below use the X and
        /// Y fields directly.
        /// </summary>
        public int getBottom
        {
            get { return getY + Height; }
        }

        public int getTop
        {
            get { return getY; }
        }

        public int getRight
        {
            get { return getX + Width; }
        }

        public int getLeft
        {
            get { return getX; }
        }

        /// <summary>
        /// Height / 3 is integer division, so a height of 16 gives offsets 5 and 10 for the
        /// one-third and two-third lines.
        /// </summary>
        public int getOneThird
        {
            get { return getY + Height / 3; }
        }

        public int getTwoThird
        {
            get { return getY + (Height / 3)*2; }
        }

        /// <summary>
        /// Halves are taken in int before the Vector2 is built, so an odd size rounds the centre
        /// down; X 0 and Width 15 give 7.
        /// </summary>
        public Vector2 getCenter
        {
            get
            {
                return new Vector2(X + Width / 2, Y + Height / 2);
            }
        }
        public Vector2 getTopLeftCorner
        {
            get
            {
                return new Vector2(X, Y);
            }
        }
        public Vector2 getTopRightCorner
        {
            get
            {
                return new Vector2(X + Width, Y);
            }
        }
        public Vector2 getBottomLeftCorner
        {
            get
            {
                return new Vector2(X, Y + Height);
            }
        }
        public Vector2 getBottomRightCorner
        {
            get
            {
                return new Vector2(X + Width, Y + Height);
            }
        }
        public Vector2 getTopCenter
        {
            get
            {
                return new Vector2(X + Width / 2, Y);
            }
        }
        public Vector2 getBottomCenter
        {
            get
            {
                return new Vector2(X + Width / 2, Y + Height);
            }
        }
        public Vector2 getLeftCenter
        {
            get
            {
                return new Vector2(X, Y + Height / 2);
            }
        }
        public Vector2 getRightCenter
        {
            get
            {
                return new Vector2(X + Width, Y + Height/2);
            }
        }
        /// <summary>
        /// Side third points use the same truncated Height / 3 step as getOneThird.
        /// </summary>
        public Vector2 getRightOneThird
        {
            get
            {
                return new Vector2(X + Width, Y + Height / 3);
            }
        }
        public Vector2 getRightTwoThird
        {
            get
            {
                return new Vector2(X + Width, Y + (Height / 3)*2);
            }
        }
        public Vector2 getLeftOneThird
        {
            get
            {
                return new Vector2(X, Y + Height / 3);
            }
        }
        public Vector2 getLeftTwoThird
        {
            get
            {
                return new Vector2(X, Y + (Height / 3) * 2);
            }
        }
    }
}
