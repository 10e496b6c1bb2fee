/*
 * Small ambient creatures that can be killed by the player's attacks and then fade away. The base
 * Critter checks the player's hitboxes while an attack is active, calls Die on overlap, and then
 * fades its tint over 35 updates before setting Remove for its owner to act on. Die scatters flame
 * particles over the collider's bounds. Rapu paces left and right inside a given area, and Siika
 * drifts sideways with a sine bob. Subclasses must call base.Update first and then return if Dead,
 * so that the fade runs but their movement stops.
 */
using LanneRia;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Collections.Generic;

namespace LanneRia.GameObjects {
  class Critter
  {
    /// <summary>
    /// Fade-out counter in updates, and the divisor for the dead alpha: at Vanish 25 the alpha is
    /// 25/35, about 0.71.
    /// </summary>
    public float Vanish = 35f;
    public int Fires = 2;
    public QuickAnimData critterAnim;
    public Vector2 Position;
    public bool FacingRight;
    public uint t;
    public bool Remove;
    public bool Dead;
    public LanneRia.Colliders.Rect Collider;

    public virtual void Update()
    {
      // A dead critter only fades, and at a grey tint. Remove becomes true on the 36th dead
      // update, when Vanish first drops below zero.
      if (Dead)
      {
        Vanish--;
        critterAnim.col = new Color(0.33f, 0.33f, 0.33f, Vanish / 35f);
        if (Vanish < 0f)
        {
          Vanish = 0f;
          Remove = true;
        }

        return;
      }

      if (GameManager.GetPlayer().attackProcessor.Active)
      {
        // The collider only follows Position while an attack is live, so it is re-centred from the
        // sprite's centering offset just before the overlap test.
        Collider.setPosition(Position - critterAnim.CenteringOffSet());
        List<Colliders.Rect> hitboxes = GameManager.GetPlayer().Hitboxes;

        for (int i = 0; i < hitboxes.Count; i++)
        {
          // Only hitboxes tagged with Data 2 or 4 can kill critters. Die ignores repeated hits
          // within the same frame because of its Dead guard.
          if (hitboxes[i].Data == 2 || hitboxes[i].Data == 4)
          {
            if (Colliders.Collision.Between(Collider, hitboxes[i]))
            {
              this.Die();
            }
          }
        }
      }
    }

    /// <summary>
    /// The Dead guard makes a second call a no-op, so flames spawn only once.
    /// </summary>
    public virtual void Die()
    {
      if (Dead)
        return;

      Dead = true;

      Texture2D fl = ContentBank.instance.GetTexture("smallflame");

      // The bound is re-rolled on every pass of the loop, so the flame count varies around Fires.
      for (int i = 0; i < (Fires + RNG.GetI(-1, 1)); i++)
      {
        int boost = 0;
        int sizex = 1;
        int sizey = 1;

        // Each roll of 1 to 4 picks one flame sheet and its frame size. Any other result keeps the
        // "smallflame" texture loaded above, with a 1x1 size and no boost.
        switch (RNG.GetI(1, 4))
        {
          case 1:
            fl = ContentBank.instance.GetTexture("smallflame1");
            boost = 5; sizex = 8; sizey = 15;
            break;
          case 2:
            fl = ContentBank.instance.GetTexture("smallflame2");
            boost = 5; sizex = 7; sizey = 17;
            break;
          case 3:
            fl = ContentBank.instance.GetTexture("smallflame3");
            boost = 5; sizex = 9; sizey = 16;
            break;
          case 4:
            fl = ContentBank.instance.GetTexture("smallflame");
            boost = 5; sizex = 13; sizey = 20;
            break;
        }

        // A random point inside the collider is shifted by half the frame size so the flame is
        // centred on it. For example, an 8x15 flame is moved 4 left and 7.5 up.
        Vector2 pos = new Vector2(RNG.GetF(Collider.getLeft, Collider.getRight) - (sizex * 0.5f), RNG.GetF(Collider.getTop, Collider.getBottom) - (sizey * 0.5f));
        // Flames drift upward at a random 0.25 to 0.75 per update and are mirrored at random.
        SimpleParticleSystem.CreateSimpleAnimatedParticle(fl, Color.White, pos, new Vector2(0f, RNG.GetF(-0.25f, -0.75f)), 30, 26, boost, sizex, sizey, 6, 0, false, RNG.Coinflip() ? SpriteEffects.None : SpriteEffects.FlipHorizontally, 0, false, false);
      }
    }

    public virtual void Draw(SpriteBatch spriteBatch)
    {
      // Position is the sprite centre because the centering offset is used as the origin. The art
      // faces right, so it is flipped when FacingRight is false.
      spriteBatch.Draw(critterAnim.tex, Position, critterAnim.GetRect(), critterAnim.col, 0f, critterAnim.CenteringOffSet(), 1f, !FacingRight ? SpriteEffects.FlipHorizontally : SpriteEffects.None, 0.1f);
    }
  }

  class Rapu : Critter
  {
    /// <summary>
    /// The horizontal bounds the rapu walks between. Only its left and right edges are read.
    /// </summary>
    Colliders.Rect MoveArea;
    bool move;
    public Rapu(Vector2 position, bool faceRight, Colliders.Rect moveArea)
    {
      Position = position;
      FacingRight = faceRight;
      MoveArea = moveArea;
      critterAnim = new QuickAnimData(ContentBank.instance.GetTexture("rapu"), 34, 19, 9, 0, 4, 6, 0, true, false, new Color(RNG.GetF(0.8f, 1f), RNG.GetF(0.8f, 1f), RNG.GetF(0.8f, 1f)), -1, new Rectangle());
      critterAnim.SetFrame((byte)(RNG.GetI(0, 3)));
      Remove = false;
      Vanish = 35f;
      // A 34x19 collider centred on the spawn position, matching the frame size passed to
      // QuickAnimData.
      Collider = new LanneRia.Colliders.Rect(Position - new Vector2(34f, 19f) * 0.5f, Position - new Vector2(34f, 19f) * 0.5f + new Vector2(34f, 19f));
    }

    public override void Update()
    {
      base.Update();

      if (Dead)
        return;

      // About once every 200 updates, the rapu re-decides at random whether to walk.
      if (RNG.OneChanceIn(200))
        move = RNG.Coinflip();

      critterAnim.Animate();
      if (move)
      {
        if (FacingRight)
        {
          Position.X += 0.75f;
          // The 17 is half the 34-pixel width, so the rapu turns when its right edge reaches the
          // area edge. With getRight at 200, it turns at X 183 and may stop there.
          if (Position.X + 17f >= MoveArea.getRight)
          {
            FacingRight = !FacingRight;
            move = RNG.Coinflip();
          }
        }
        else
        {
          Position.X -= 0.75f;
          // The left-edge test uses 16 rather than 17, so the turn happens one pixel closer to the
          // centre on this side.
          if (Position.X - 16f <= MoveArea.getLeft)
          {
            FacingRight = !FacingRight;
            move = RNG.Coinflip();
          }
        }
      }
      else if (RNG.OneChanceIn(200))
        FacingRight = !FacingRight;
    }
  }

  class Siika : Critter
  {
    public Siika(Vector2 position, bool faceRight)
    {
      Position = position;
      // A random phase start so fish spawned together do not bob in step.
      t = (uint)RNG.GetI(0, 360);
      FacingRight = faceRight;
      critterAnim = new QuickAnimData(ContentBank.instance.GetTexture("siika"), 17, 9, 9, 0, 4, 6, 0, true, false, new Color(RNG.GetF(0.5f, 1f), RNG.GetF(0.5f, 1f), RNG.GetF(0.5f, 1f)), -1, new Rectangle());
      critterAnim.SetFrame((byte)(RNG.GetI(0, 3)));
      Remove = false;
      Collider = new LanneRia.Colliders.Rect(Position - new Vector2(17f, 9f) * 0.5f, Position - new Vector2(17f, 9f) * 0.5f + new Vector2(17f, 9f));
      Vanish = 35f;
    }

    public override void Update()
    {
      base.Update();

      if (Dead)
      {
        // Dead fish float upward while fading.
        Position.Y -= 0.15f;
        return;
      }

      critterAnim.Animate(); ;
      // Constant sideways drift with no bounds check. The fish keeps swimming in its spawn
      // direction.
      Position.X += FacingRight ? 0.6f : -0.6f;
      // The vertical bob has a period of 2π·25, about 157 updates, moving at most 0.13 per update.
      Position.Y += (float)Math.Sin(t / 25f) * 0.13f;
      t++;
    }
  }

}
