using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using LanneRia.GameObjects;
using LanneRia.Colliders;

namespace LanneRia
{
	/// <summary>
	/// A short-lived hitbox holder: an active set of rects tied to one Attack for a set number of
	/// ticks.
	/// </summary>
	public class PseudoAttack
    {
        public bool
            active;

        public List <Rect>  
            rects;//this kind of attack tends to have more than one hitbox, 1-3. this defines how much
                   //actual area the damage will be inflicted on.

        public Attack
            attackData;//this holds the data, animation, and defines all the common nonsense about an attack

        public int lifeTime;
       
        public PseudoAttack()
		{
            active = false;
            rects = new List<Rect>();
            attackData = null;
            // -1 together with active false marks an unused holder.
            lifeTime = -1;
        }

        /// <summary>
        /// Counts down only while active and deactivates at zero or below, so a lifeTime of 1 stays
        /// active for one Tick. A lifeTime of 0 or less set while active ends on the next Tick.
        /// </summary>
        public void Tick() {
            if (active) {
                lifeTime--;
                if(lifeTime <= 0) {
                    active = false;
                }
            }
        }

        /// <summary>
        /// Clears the shared list in place, so any caller that passed that list to SetRects sees it
        /// emptied.
        /// </summary>
        public void Nuke() {
            rects.Clear();
            attackData = null;
            lifeTime = -1;
            active = false;

        }


        /// <summary>
        /// Null is ignored and the old rects are kept; the given list is stored by reference, not
        /// copied.
        /// </summary>
        public void SetRects(List<Rect> new_rects) {
            if (new_rects != null)
                this.rects = new_rects;
        }

        /// <summary>
        /// Null is ignored, so Nuke is the only way to clear attackData.
        /// </summary>
        public void SetPseudoData(Attack new_attackData) {
            if (new_attackData != null)
                this.attackData = new_attackData;
        }



    }
}
