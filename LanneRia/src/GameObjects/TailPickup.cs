/*
 * A floating pickup that trails fading copies of itself, wobbles in one of four patterns, and
 * homes toward the player once nearby. Each Update first ages and prunes the trail, then spawns
 * new trail pieces, applies homing and wobble, tests for contact, and counts down its lifespan.
 * Contact runs the pickup action once. Running out of lifespan hides the pickup without running
 * the action. In both cases, Remove is set only after every trail piece has expired.
 */
using LanneRia.Colliders;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Collections.Generic;
using System.Linq;

namespace LanneRia.GameObjects {
  public class TailPickup : GameObject {

    private Action<Player> pickupAction;

    private Texture2D trail;
    
    private List<Tail> tails;
    
    private uint t;
    
    private Color startColor;
    
    private Color endColor;
    
    private Rectangle source;
    
    private Player player;
    
    private float accel;
    
    private Vector2 spriteOffset;

    private bool PickedUp;

    /// <summary>
    /// The homing radius in pixels. Update doubles it while the player's lantern is active.
    /// </summary>
    private float pickupDistance = 64;

    private int lifespan;

    private int floatType;

    //Homing
    private int homingDelay;
    private float acceleration;
    private float maxSpeed;

    /// <summary>
    /// A non-positive life gives a random lifespan of 360 or more updates.
    /// </summary>
    public TailPickup( Vector2 position, Color start, Color end, Action<Player> action, float depth, float pickDist = 64, int life = -1, int delay = 30, float accelSpeed = 0.001f, float speed = 0.5f ) {
      Position = position;
      startColor = start;
      endColor = end;
      pickupAction = action;
      trail = ContentBank.instance.GetTexture( "TailedPickup" );
      t = ( uint )RNG.GetI( 0, 360 );
      source = new Rectangle(0, 0, 7, 7);
      tails = new List<Tail>();
      spriteOffset = new Vector2( 3.5f, 3.5f );
      drawZ = depth;
      pickupDistance = pickDist;
      player = GameManager.GetPlayer();
      accel = 0;
      PickedUp = false;

      if ( life <= 0 )
        lifespan = 360 + RNG.GetI( 0, 100 );
      else
        lifespan = life;

      //Homing
      homingDelay = delay;
      acceleration = accelSpeed;
      maxSpeed = speed;


      floatType = RNG.GetI( 0, 3 );

    }

    public override void Update() {
      for ( int i = 0; i < tails.Count; ++i ) {
        tails[ i ].Update();
      }
      // Trail pieces are dropped once their lifeTime reaches -60.
      tails.RemoveAll( tail => tail.lifeTime <= -60f );

      // A collected or expired pickup only lets its trail die out.
      if ( PickedUp ) {
        if ( tails.Count <= 0 )
          Remove = true;
        return;
      }
      ++t;
      --homingDelay;
      // Low quality halves the trail density: a piece every 4 updates instead of every 2. Each new
      // piece sits 0.001 further below drawZ per existing piece.
      if (GameManager.instance.lowQ)
      {
        if (t % 4 == 0)
        {
            tails.Add(new Tail(Position, startColor, endColor, 30, trail, drawZ - 0.001f * (tails.Count() + 1)));
        }
      }
      else
        if ( t % 2 == 0 ) {
            tails.Add( new Tail( Position, startColor, endColor, 30, trail, drawZ - 0.001f * ( tails.Count() + 1 ) ) );
        }

      //Homing
      var tempDist = pickupDistance;
      if ( GameManager.GetPlayer().GetLantern().GetActive == true )
        tempDist *= 2;
      // With the default 64 and an active lantern, homing starts within 128 pixels, and only after
      // the delay has run out.
      if ( Vector2.Distance( player.worldCollider.getCenter, Position ) <= tempDist &&
               homingDelay <= 0 ) {
        // The pull ramps up by acceleration per update to maxSpeed, and down again out of range.
        // With the defaults 0.001 and 0.5, it takes 500 updates to reach full pull.
        accel += acceleration;
        if ( accel > maxSpeed )
          accel = maxSpeed;
      } else {
        accel -= acceleration;
        if ( accel <= 0f )
          accel = 0f;
      }

      if ( accel > 0f )
        Position += ( player.worldCollider.getCenter - Position ) * accel;

      // The four patterns differ in the X direction and the vertical period. Cases 0 and 1 use
      // t/30 for Y, cases 2 and 3 use t/20.
      switch ( floatType ) {
      case 0:
        Position.X += (float)Math.Cos( ( float )t / 20f ) * 0.2f;
        Position.Y += (float)Math.Sin( ( float )t / 30f ) * 0.25f;
        break;
      case 1:
        Position.X -= (float)Math.Cos( ( float )t / 20f ) * 0.2f;
        Position.Y += (float)Math.Sin( ( float )t / 30f ) * 0.25f;
        break;
      case 2:
        Position.X += (float)Math.Cos( ( float )t / 20f ) * 0.2f;
        Position.Y += (float)Math.Sin( ( float )t / 20f ) * 0.2f;
        break;
      case 3:
        Position.X -= (float)Math.Cos( ( float )t / 20f ) * 0.2f;
        Position.Y += (float)Math.Sin( ( float )t / 20f ) * 0.2f;
        break;
      }

      PickUp();

      // Expiry reuses PickedUp, so the pickup disappears without the action or particles.
      --lifespan;
      if ( lifespan <= 0 )
        PickedUp = true;

    }

    public void PickUp() {
      if ( !PickedUp ) {
        // The pickup counts as collected when its position point lies inside the player's
        // collider.
        if ( Collision.PointIsInside( Position, player.worldCollider ) ) {
          PickedUp = true;
          if ( pickupAction != null )
            pickupAction( player );

          if ( !GameManager.instance.lowQ )
            FunctionDump.EmitPixelParticles( RNG.GetI( 8, 12 ), Position, Color.Lerp( startColor, endColor, RNG.GetF( 0f, 1f ) ), 24, 32, -3f, 3f, -3f, 3f );
        }
      }
    }

    public override void Draw( SpriteBatch spriteBatch ) {
      // The trail is drawn newest first, and the pickup itself is drawn on top only while it has
      // not been picked up.
      if ( tails.Count > 0 )
        for ( int i = tails.Count - 1; i >= 0; --i )
          tails[ i ].Draw( spriteBatch );

      if ( !PickedUp )
        spriteBatch.Draw( trail, Position - spriteOffset, source, startColor, 0, Vector2.Zero, 1f, SpriteEffects.None, drawZ );
    }
  }
}
