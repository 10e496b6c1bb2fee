/*
 * A one-off visual effect: a circle texture that grows and then fades. The texture and its 512x512
 * size and centre origin are static and loaded by the first instance only, so all instances share
 * them. Each Update computes the scale from t and the alpha from the remaining life before
 * deferring to EffectObject.Update. Draw scales by shape times scale, so a non-uniform shape gives
 * an ellipse.
 */
using LanneRia;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;

namespace LanneRia.GameObjects
{
  class EFF_expanding_circle : EffectObject
  {
    static Texture2D tex = null;
    static Vector2 origin = Vector2.Zero;
    static Vector2 texsize = Vector2.Zero;
    float speed;
    Vector2 shape;
    float rotation;
    float scale = 1f;

    public EFF_expanding_circle( Vector2 pos, float speed0 = 0.1f, int life0 = 8, Vector2 shape0 = default(Vector2), float rot = 0f) : base(pos, default( Color ))
    {
      life = dx = life0;
      // dx keeps the starting lifetime so Update can tell when the second half of the life has
      // begun.
      speed = speed0;
      if (tex == null)
      {
        tex = ContentBank.instance.GetTexture("effect_circle");
        texsize = new Vector2(512, 512);
        origin = texsize / 2;
      }
      rotation = rot;
      // A default (zero) shape means a round circle of scale one on both axes.
      shape = (shape0 == default(Vector2)) ? Vector2.One : shape0;
    }

    public override void Draw( SpriteBatch spriteBatch )
    {
      if (tex != null)
        spriteBatch.Draw(tex, Position, new Rectangle(0, 0, (int)texsize.X, (int)texsize.Y), drawColor, rotation, origin, (shape * scale), SpriteEffects.None, drawZ);
      else
      {
        Console.WriteLine("Missing effect texture in EFF_expanding_circle");
        Remove = true;
      }
    }

    public override void Update()
    {
      // Keeps the dx/2 divisor below from being zero.
      if (dx == 0)
        dx = 1;

      if (t > 0)
        scale = speed * (float)Math.Log(t + 1) * 4;
      else
        scale = 0f;

      // The effect is fully opaque for the first half of its life, then fades linearly. With dx 8
      // and life 2, mod is 2/4 = 0.5.
      float mod = ((life < (dx / 2f)) ? (float)life / ((float)dx / 2f) : 1f);
      drawColor = new Color(drawColor, mod);
      base.Update();
    }
  }
}
