/*
 * A value-type sprite animator over a grid spritesheet. cFrame picks the column and row picks the
 * row, each cell being w×h. Animate counts tLeft down and steps one frame every delay calls,
 * forward or backward. At the end it wraps if loop is set, otherwise it stops with Finished. When
 * endRow is set, each wrap can also step through rows startRow to endRow. A non-default
 * textureFromBigTexture switches to a fixed sub-rectangle that Animate and SetFrame ignore. Being
 * a struct, animating a copy leaves the stored value unchanged.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace LanneRia.GameObjects {
	public struct QuickAnimData {

		public Texture2D tex; //spritesheet
        /// <summary>
        /// In forward play cFrame runs from start up to end exclusive.
        /// </summary>
        public int w, h, n, delay, start, end, cFrame, tLeft, row;
        public bool loop;
        public Color col;
		public bool playBackwards;
		public bool Finished;
		public int startRow;
		public int endRow;

		bool UseOnlyPartOfTextureInsteadOfAnimationSystem;
		Rectangle OnePartOfBiggerTexture;
		
		
		public QuickAnimData(Texture2D tex0, Rectangle textureFromBigTexture, Color col0) {
			tex = tex0;
			
			OnePartOfBiggerTexture = textureFromBigTexture;
			UseOnlyPartOfTextureInsteadOfAnimationSystem = true;
			
			w = OnePartOfBiggerTexture.Width;
			h = OnePartOfBiggerTexture.Height;
			
			start = end = n = delay = row = cFrame = tLeft = 0;
			loop = playBackwards = false;
			col = col0;
			// endRow -1 turns off row cycling in Animate.
			endRow = -1;
			startRow = this.row;
			Finished = false;
		}
		
		void InitializeForOneTextureOnly()
		{
			UseOnlyPartOfTextureInsteadOfAnimationSystem = true;
			
			w = OnePartOfBiggerTexture.Width;
			h = OnePartOfBiggerTexture.Height;
			
			start = end = n = delay = row = cFrame = tLeft = 0;
			loop = playBackwards = false;
        }
		
        public QuickAnimData(Texture2D tex0, int w0, int h0, int n0, int start0 = 0, int end0 = -1, int delay0 = 4, int row0 = 0, bool loop0 = true, bool backwards = false, Color col0 = default(Color), int stF = -1, Rectangle textureFromBigTexture = default(Rectangle)) {
			UseOnlyPartOfTextureInsteadOfAnimationSystem = false;
			
            this.w = w0;
            this.h = h0;
            this.start = start0;
            this.n = n0;
			
            this.cFrame = start;
            // A negative end0, the default, makes end equal the frame count n.
            if(end0 >= 0) this.end = end0;
			else this.end = n;
			
            this.delay = delay0;
            this.loop = loop0;
            this.tex = tex0;
            this.tLeft = 0;
            this.row = row0;
			this.playBackwards = backwards;
			this.col = col0;
			
			if(playBackwards) cFrame = end;
			
			// A starting frame is applied only if it is 0 or more and below end, and it overrides
			// the backward start.
			if(stF >= 0 && stF < end) cFrame = stF;
			
			endRow = -1;

			startRow = row0;

			Finished = false;
			
			OnePartOfBiggerTexture = textureFromBigTexture;
			// A non-default rectangle switches to fixed-rectangle mode and zeroes the frame fields
			// set above, keeping w and h from the rectangle.
			if(OnePartOfBiggerTexture != default(Rectangle)) {
				InitializeForOneTextureOnly();
			}
        }
		
		public void InitializeRows(int start, int end, int current = -1)
		{
			startRow = start;
			endRow = end;
			
			if(current >= 0) row = current;
		}

        public void Animate() {
			
			if(UseOnlyPartOfTextureInsteadOfAnimationSystem) {
				return;
			}
			
			
			// Non-looping animations hold past end; Animate also sets Finished and holds the
			// last shown frame when play runs out in either direction.
			if(cFrame > end && !loop) {
				Finished = true;
				return;
			}

            // tLeft starts at 0, so the first Animate call advances at once. Example: start 0, end
            // 3, looping, shows frames 1, 2, 0, 1, and so on.
            tLeft--;
            if(tLeft <= 0) {
				if(!playBackwards) {
					cFrame++;
					if(cFrame >= end && loop) {
						cFrame = start;
						
						if(endRow >= 0) {
							row++;
							if(row > endRow) row = startRow;
						}
					}
					else if(cFrame >= end) {
						cFrame--;
						Finished = true;
					}
				}
				else {
					cFrame--;
					if(cFrame < 0 && loop) {
						// Going backward, end itself is shown after wrapping, capped at the last frame.
						cFrame = end < n ? end : n - 1;
						
						if(endRow >= 0) {
							row--;
							if(row < startRow) row = endRow;
						}
					}
					else if(cFrame < 0) {
						cFrame = 0;
						Finished = true;
					}
				}
                tLeft = delay;
            }

        }
		
		public void SetFrame(int frame)
		{
			if(UseOnlyPartOfTextureInsteadOfAnimationSystem) {
				return;
			}
		
			cFrame = frame;
            tLeft = delay;

            // Any frame at or past end wraps to start, and a negative frame becomes 0.
            if(cFrame >= end) {
                cFrame = start;
            }
			
			if(cFrame < 0) cFrame = 0;
		}
		
		public Rectangle GetRect() {
			if(UseOnlyPartOfTextureInsteadOfAnimationSystem) {
				return OnePartOfBiggerTexture;
			}
			// Example: cFrame 2, row 1, with 25×26 cells, gives the rectangle (50, 26, 25, 26).
			return new Rectangle(cFrame * w, row * h, w, h);
		}
		
		public Vector2 CenteringOffSet()
		{
			// Half the cell size, for drawing a frame centred on a point.
			return new Vector2(this.w, this.h) * 0.5f;
		}
		
		public Vector2 WidthAndHeightAsVector2()
		{
			return new Vector2(this.w, this.h);
		}
		
	}
}
