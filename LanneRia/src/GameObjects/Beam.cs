/*
 * Models a straight beam that starts at Position and points along rotation. Each Update grows
 * length toward max_len and casts the ray against the current room's world rectangles to find
 * where it stops. It then tests the player (and, with friendly_fire, other room creatures) against
 * that segment and applies damage and knockback. Beamcast, RaycastAgainstRect and LinesIntersect
 * form the geometry chain, each keeping only the nearest edge crossing closer than length. Draw
 * reads length, Dir, EndPos and surfaceNormal from the last Update to tile the shaft and place the
 * base and end sprites. Lifetime is a countdown in life, which Refresh tops up and Fire replaces
 * with one animation's duration.
 */
using System;
using System.Collections.Generic;
using LanneRia.Colliders;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace LanneRia.GameObjects
{
    class Beam : GameObject
    {

        /// <summary>
        /// World point where the beam stops, recomputed each Charging or Normal Update from Dir and
        /// the cast distance, and possibly pulled back by a creature hit.
        /// </summary>
        private Vector2 EndPos;
        /// <summary>
        /// Unit vector (cos rotation, sin rotation), rebuilt every Charging or Normal Update;
        /// Beamcast and Draw read this field rather than recomputing it.
        /// </summary>
        private Vector2 Dir;
        private BeamState beamState;

        /// <summary>
        /// Axis normal of the nearest room edge struck, as chosen in RaycastAgainstRect; it is only
        /// replaced on a closer hit, and Draw uses it to turn the end sprite.
        /// </summary>
        private Vector2 surfaceNormal;

        public int startup;
        /// <summary>
        /// Number of Updates over which curWidth and the drawn shaft height shrink to zero; 0 means
        /// full size with no shrinking, which is what Fire sets.
        /// </summary>
        public int fadeout;
        /// <summary>
        /// Decremented once per Update in every state; the state becomes Dead once it drops below
        /// zero.
        /// </summary>
        public int life;

        /// <summary>
        /// Growth per Update in world units; zero or negative makes the beam reach max_len at once.
        /// </summary>
        public float speed;
        public float rotation;
        /// <summary>
        /// After each Charging or Normal Update this is the cast distance capped at max_len, and
        /// Draw tiles the texture over exactly this distance.
        /// </summary>
        public float length;
        public float max_len;

        /// <summary>
        /// Written by Draw for each tile: the length still left to cover from that tile's start.
        /// </summary>
        public float texLen;

        public float damage;
        public Vector2 knock;
        /// <summary>
        /// Invincibility frames given to the player on each hit; half of it, truncated to a ushort,
        /// is also passed to FudgeHit.
        /// </summary>
        public ushort invisframes;
        public int hspark;

        public float width = 16;
        /// <summary>
        /// Set from width scaled by life/fadeout each Update; it is the perpendicular reach for
        /// creature hits and the thickness of the fallback debug line.
        /// </summary>
        public float curWidth = 16;

        /// <summary>
        /// When false, Beamcast skips rectangles whose Data is 15, which it otherwise treats as
        /// water.
        /// </summary>
        public bool hit_water = true;
        public bool friendly_fire;

        /// <summary>
        /// Per-frame flag: a creature hit stops Draw from turning the end sprite to a wall normal.
        /// </summary>
        private bool hitCreature;
        /// <summary>
        /// Per-frame flag set by Beamcast when the nearest wall hit is a Data 15 rectangle.
        /// </summary>
        private bool hittingWater;

        public bool kill_on_animation_end = false;
        public bool enbbeam_normal_direction = true;
        public bool pushback_on_creature = true;

        public bool mona_hack;

        public AnimationHandler animator;
        public Animation shaftAnim;
        public QuickAnimData beamBase;
        public QuickAnimData beamEnd;
        public Particle particle;

        public Vector2 p_offset;
        public int particlerate;
        int old_bframe;

        /// <summary>
        /// Update tick counter that paces the water and FireBoom effects.
        /// </summary>
        int t;
        /// <summary>
        /// Init runs last and resets the tunable fields (fadeout 30, max_len 1024, damage 1 and
        /// others), so values a caller wants must be assigned after construction; an object
        /// initializer works because it runs after the constructor.
        /// </summary>
        public Beam(Animation bAnim = null, QuickAnimData bas = new QuickAnimData(), QuickAnimData endani = new QuickAnimData())
        {
            this.mona_hack = false;
            this.shaftAnim = bAnim;
            this.beamBase = bas;
            this.beamEnd = endani;
            Init();
        }

        /// <summary>
        /// Loads the shaft animation from anim under path; mona_hack keeps its default of false.
        /// </summary>
        public Beam(string anim, string path, QuickAnimData bas = new QuickAnimData(), QuickAnimData endani = new QuickAnimData())
        {
            this.shaftAnim = Animation.Load(anim, path);
            this.beamBase = bas;
            this.beamEnd = endani;
            Init();
        }

        /// <summary>
        /// Baseline hit values that Init applies; callers overwrite damage, invisframes and hspark
        /// afterwards.
        /// </summary>
        private void GetDefaultDamageValues()
        {
            damage = 1;
            invisframes = 30;
            hspark = 1;
        }

        /// <summary>
        /// Resets timing, geometry and damage fields and starts the looping shaft animation. life
        /// equals fadeout, so a beam that is never refreshed goes Dead on its 31st Update, when
        /// life reaches -1.
        /// </summary>
        public void Init()
        {
            animator = new AnimationHandler();
            EndPos = Vector2.Zero;
            Dir = Vector2.Zero;

            fadeout = 30;
            startup = 0;

            speed = 0;
            length = 0;
            max_len = 1024;

            beamState = BeamState.Charging;

            old_bframe = 0;

            life = fadeout;

            if (shaftAnim != null)
            {
                shaftAnim.Loop = true;
                animator.SetAnimation(shaftAnim, true, true, 0, false);
            }

            GetDefaultDamageValues();
        }

        /// <summary>
        /// Calling this every frame moves and aims the beam and restores life to fadeout, so
        /// curWidth stays near full. Once calls stop, the width shrinks linearly: with width 16 and
        /// fadeout 30, fifteen Updates later life is 15 and curWidth is 8. Passing Empty keeps the
        /// current state.
        /// </summary>
        public void Refresh(Vector2 pos, float rot, BeamState state = BeamState.Empty)
        {
            this.Position = pos;
            this.rotation = rot;
            if (state != BeamState.Empty)
            {
                this.beamState = state;
            }
            this.life = fadeout;
        }
        /// <summary>
        /// One-shot variant: life becomes the shaft animation's duration (1 if there is none) and
        /// fadeout becomes 0, so the beam is drawn at full width until life runs out and it goes
        /// Dead.
        /// </summary>
        public void Fire(Vector2 pos, float rot, BeamState state = BeamState.Empty)
        {
            this.Position = pos;
            this.rotation = rot;
            if (state != BeamState.Empty)
            {
                this.beamState = state;
            }
            life = shaftAnim != null ? shaftAnim.GetDuration() : 1;
            this.fadeout = 0;
            animator.SetAnimation(shaftAnim, true, true, 0, false);
        }

        public override void Update()
        {
            t++;
            life--;
            // Cleared here so that Beamcast and HandleBeamCollision only ever report this frame's
            // hits.
            hittingWater = false;
            hitCreature = false;
            switch (beamState)
            {
                case BeamState.Charging:
                case BeamState.Normal:
                    //Extend the beam till the length has reached max_len    
                    if (speed <= 0)
                    {
                        length = max_len;
                    }
                    else
                    {
                        length += speed;
                        if (length > max_len)
                        {
                            length = max_len;
                        }
                    }

                    Dir = new Vector2((float)Math.Cos(rotation), (float)Math.Sin(rotation));

                    // Beamcast always overwrites this through its out parameter, giving either the
                    // nearest wall hit closer than length or length itself.
                    float actualL = 9999;

                    // Beamcast returns true when any edge is crossed within max_len, even if no
                    // crossing is nearer than length; in that case actualL equals length and
                    // EndPos lands at the current length.
                    if (this.Beamcast(Dir, out actualL))
                    {
                        EndPos = Position + actualL * Dir;
                        // Every third tick while the nearest hit is water, spawns a splash sprite
                        // positioned from EndPos.
                        if (hittingWater && t % 3 == 0)
                        {
                            SimpleParticleSystem.CreateSimpleAnimatedParticle(ContentBank.instance.GetTexture("waterpillar1"), Color.White, EndPos - new Vector2(64, 176), Vector2.Zero, 999, 0, 4, 128, 176, 4, 2);
                        }
                        else if (this.mona_hack && t % 8 == 0)
                        {
                            // With mona_hack set, every eighth tick adds a FireBoom with doSound
                            // off at a random point within radius 10 of EndPos shifted by (-8,-8).
                            GameManager.AddExtraObject(new FireBoom(FunctionDump.RandomPointInsideCircle(EndPos - new Vector2(8, 8), 10), 16, 16, 999, RNG.Coinflip()) { doSound = false });
                        }
                    }
                    else
                    {
                        EndPos = Position + length * Dir;
                    }
                    if (fadeout == 0)
                    {
                        curWidth = width;
                    }
                    else
                    {
                        // Linear taper, for example width 16, fadeout 30 and life 15 give 8.
                        curWidth = ((( life) / (float)fadeout) * width);
                    }
                    // Stores the blocked distance as the new length, so the next frame's growth by
                    // speed starts from the wall rather than from the requested length.
                    length = Math.Min(actualL, max_len);
                    if (length < 0)
                    {
                        length = 0;
                    }

                    // Runs once the wall cast has fixed length and EndPos, so the creature tests
                    // use the blocked segment and can only shorten it further.
                    HandleBeamCollision();
                    break;
                // Fade, like Dead, leaves length, EndPos and collisions untouched; only life and
                // the animation advance.
                case BeamState.Fade:
                    break;
                default:
                    break;
            }
            //Run the animator... I think so
            if (!animator.playing)
            {
                // Restarts the shaft animation whenever it has stopped, so the shaft keeps
                // animating in every state.
                animator.SetAnimation(shaftAnim, true, true, 0, false);
            }
            animator.Animate();
            // The test is below zero, so a beam with life 0 still gets one more Update before
            // going Dead.
            if (this.life < 0)
            {
                this.beamState = BeamState.Dead;
            }
        }

        /// <summary>
        /// Finds the nearest room-rectangle edge hit along Dir and returns its distance in l,
        /// comparing squared distances. l starts at length squared, so only hits nearer than the
        /// current length replace it, and surfaceNormal and hittingWater follow that hit. Example:
        /// with length 200 and a wall edge 120 away, l goes 40000, then 14400, and comes back as
        /// 120; a wall at 300 still makes it return true, but l comes back as 200.
        /// </summary>
        public bool Beamcast(Vector2 dir, out float l)
        {
            bool hit = false;
            float dist;
            l = this.length * this.length; // square collisions check
            Vector2 surfN;
            Vector2 real_collision = Vector2.Zero;
            foreach (Rect r in RoomManager.instance.currentRoom.roomWorldRects)
            {
                // Water rectangles are skipped entirely while hit_water is false.
                if (r.Data == 15 && !hit_water)
                {
                    continue;
                }
                else if (RaycastAgainstRect(r, Position, Position + Dir * max_len, out real_collision, out surfN))
                {
                    hit = true;
                    dist = (real_collision - Position).LengthSquared();
                    // A zero normal means the edge was crossed only beyond length, so
                    // real_collision is not a usable point.
                    if (surfN != Vector2.Zero && dist < l)
                    {
                        l = dist;
                        this.surfaceNormal = surfN;
                        if (r.Data == 15)
                        {
                            hittingWater = true;
                        }
                    }
                }
            }
            if (l < 0)
            {
                l = 0;
            }
            // Converts the squared distance back to a distance.
            l = (float)Math.Sqrt(l);
            return hit;
        }

        /// <summary>
        /// Segment intersection in parametric form, P + tR = Q + uS, solving t and u with 2D cross
        /// products. Collinear and parallel pairs count as misses, and vec stays at v1s whenever it
        /// returns false. Example with the standard 2D cross product: (0,0)-(10,0) against
        /// (5,-5)-(5,5) gives R×S = 100 and t = u = 0.5, so vec is (5,0).
        /// </summary>
        public static bool LinesIntersect(Vector2 v1s, Vector2 v1e, Vector2 v2s, Vector2 v2e, out Vector2 vec)
        {
            vec = v1s;
            float epsilon = 0.0000001f;

            Vector2 P = v1s;
            Vector2 Q = v2s;

            Vector2 R = v1e - v1s;
            Vector2 S = v2e - v2s;

            Vector2 QpP = Q - P;

            float RxS = FunctionDump.CrossProduct(R, S);
            float QpPxR = FunctionDump.CrossProduct(QpP, R);


            // Both cross products near zero means the segments are collinear; any overlap is not
            // turned into a point and counts as no hit.
            if (Math.Abs(RxS) <= epsilon && Math.Abs(QpPxR) <= epsilon)
            {
                #region colinear
                return false;
                #endregion
            }
            else if (Math.Abs(RxS) <= epsilon && Math.Abs(QpPxR) > epsilon)
            {
                //Parrelel non intersecting
                return false;
            }



            float t = FunctionDump.CrossProduct(QpP, S) / RxS;
            float u = FunctionDump.CrossProduct(QpP, R) / RxS;
            // Both parameters must lie in [0,1], so the point lies on both segments and not merely
            // on their extended lines.
            if (Math.Abs(RxS) > epsilon && (0f <= t && t <= 1f) && (0f <= u && u <= 1f))
            {
                vec = v1s + t * R;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Tests the segment pos→end against the rect's four edges in order bottom, right, top and
        /// left (corner j to corner j+1), keeping the crossing nearest pos that is also within
        /// length. It returns true if any edge is crossed, even when every crossing is beyond
        /// length; callers detect that case because surfN stays zero and colRes stays at zero.
        /// </summary>
        public bool RaycastAgainstRect(Rect r, Vector2 pos, Vector2 end, out Vector2 colRes, out Vector2 surfN)
        {
            List<Vector2> ps = new List<Vector2>();
            colRes = Vector2.Zero;

            float l = this.length * this.length;
            surfN = Vector2.Zero;
            Vector2[] corners = new Vector2[] { r.getBottomLeftCorner, r.getBottomRightCorner, r.getTopRightCorner, r.getTopLeftCorner };
            Vector2 interCheck;
            for (int j = 0; j < corners.Length; j++)
            {
                // Wraps the last corner back to the first so the rectangle's outline is closed.
                int b = j + 1;
                if (b >= corners.Length)
                {
                    b = 0;
                }
                if (LinesIntersect(pos, end, corners[j], corners[b], out interCheck))
                {
                    ps.Add(interCheck);
                    float dist = (interCheck - pos).LengthSquared();
                    if (dist < l)
                    {
                        l = dist;
                        colRes = interCheck;
                        // The edge index picks an axis normal: bottom (0,1), right (1,0), top
                        // (0,-1), left (-1,0).
                        switch (j)
                        {
                            case 0:
                                surfN = new Vector2(0, 1);
                                break;
                            case 1:
                                surfN = new Vector2(1, 0);
                                break;
                            case 2:
                                surfN = new Vector2(0, -1);
                                break;
                            case 3:
                                surfN = new Vector2(-1, 0);
                                break;
                            default:
                                break;
                        }
                    }
                }
            }
            if (ps.Count == 0)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Tests creatures against the segment Position→EndPos after the wall cast. With
        /// pushback_on_creature, a hit pulls EndPos and length back to the hit distance, so Draw
        /// ends the shaft at the creature.
        /// </summary>
        public void HandleBeamCollision()
        {
            Player player = GameManager.GetPlayer();

            float outL = 0;

            // Every room object is taken as a Creature and the player is skipped. Each hit can
            // only keep or shorten length, because BeamToCreatureCollision never reports more than
            // the current length.
            if (friendly_fire)
            {
                Console.WriteLine("FRIENDLY FIRE NOT IMPLEMENTED YET");
                foreach (Creature c in RoomManager.instance.currentRoom.roomObjects)
                {
                    if (c.type == CreatureType.player)
                    {
                        continue;
                    }
                    if (this.BeamToCreatureCollision(c, this.Position, this.EndPos, out outL))
                    {
                        if (this.pushback_on_creature)
                        {
                            this.EndPos = this.Position + outL * Dir;
                            this.length = outL;
                        }
                        hitCreature = true;
                    }
                }
            }

            // The beam is only cut at the player while the player can take the hit (HP above zero
            // and no invincibility frames left); otherwise it passes through at its wall length.
            if (BeamToCreatureCollision(player, Position, EndPos, out outL))
            {
                Console.WriteLine("HURT PLAYER A LOT!!!!!!!!!!!");
                if (this.pushback_on_creature && player.HP > 0 && player.invisFrames <= 0)
                {
                    this.EndPos = this.Position + outL * Dir;
                    this.length = outL;
                }

                // Damage, knockback and fresh invincibility are applied only when invisFrames is
                // zero or below, so each further hit waits until the player's invisFrames is back
                // at zero or below.
                if (player.invisFrames <= 0)
                {
                    player.FudgeHit(this.damage, (ushort)(this.invisframes / 2), this.invisframes, AttackElement.Pierce, hspark, player.worldCollider.getCenter, false, 3, 0, AFlag.no_push);
                    Console.WriteLine("DIR: " + Dir + " KNOCK: " + this.knock);
                    if (knock != Vector2.Zero)
                    {
                        // Knockback X is mirrored when the beam points left: knock (4,-2) with
                        // Dir.X < 0 gives (-4,-2), and Y is kept.
                        player.QueueKnockback(Dir.X < 0 ? new Vector2(-knock.X, knock.Y) : new Vector2(knock.X, knock.Y));
                    }

                    player.invisFrames = invisframes;
                    hitCreature = true;
                }
            }

        }

        /// <summary>
        /// Reports whether any hitbox of c with Data 1 touches the beam, returning in out_l the
        /// smallest distance found, which starts at length and so never exceeds it. A hitbox counts
        /// if any corner is within curWidth of the beam by Dist_PointToVecPerpendicular, measured
        /// from Position to the box centre, or if the beam crosses one of its edges within length,
        /// measured to the crossing point.
        /// </summary>
        public bool BeamToCreatureCollision(Creature c, Vector2 bStart, Vector2 bEnd, out float out_l)
        {
            float dir = 0;
            bool hit = false;
            bool inTrCast = false;

            out_l = this.length;

            // Early reject: a creature whose Position measures over 300 from the beam is not
            // checked box by box.
            if (FunctionDump.Dist_PointToVecPerpendicular(bStart, bEnd, c.Position) > 300) // out of range to even bother
            {
                return false;
            }

            foreach (Rect r in c.Hitboxes)
            {
                if (r.Data == 1)
                {
                    inTrCast = false;
                    if (FunctionDump.Dist_PointToVecPerpendicular(bStart, bEnd, r.getBottomLeftCorner) <= curWidth)
                    {
                        inTrCast = true;
                    }
                    else if (FunctionDump.Dist_PointToVecPerpendicular(bStart, bEnd, r.getBottomRightCorner) <= curWidth)
                    {
                        inTrCast = true;
                    }
                    else if (FunctionDump.Dist_PointToVecPerpendicular(bStart, bEnd, r.getTopRightCorner) <= curWidth)
                    {
                        inTrCast = true;
                    }
                    else if (FunctionDump.Dist_PointToVecPerpendicular(bStart, bEnd, r.getTopLeftCorner) <= curWidth)
                    {
                        inTrCast = true;
                    }
                    if (inTrCast)
                    {
                        hit = true;
                        dir = (Position - r.getCenter).Length();
                        if (dir < out_l)
                        {
                            out_l = dir;
                        }
                    }
                    Vector2 rt;
                    Vector2 sn = Vector2.Zero;
                    // This raycast uses the Position and EndPos fields, not bStart and bEnd; a
                    // zero sn means the crossing lay beyond length.
                    if (this.RaycastAgainstRect(r, Position, EndPos, out rt, out sn) && sn != Vector2.Zero)
                    {
                        dir = (Position - rt).Length();
                        if (dir <= length)
                        {
                            if (dir < out_l)
                            {
                                out_l = dir;
                            }
                            hit = true;
                        }
                    }
                }
            }
            return hit;
        }

        public enum BeamType
        {
            Continuous,
            Instant
        }

        /// <summary>
        /// Empty means "keep the current state" in Refresh and Fire, and Dead makes Draw return
        /// immediately.
        /// </summary>
        public enum BeamState
        {
            Charging,
            Normal,
            Fade,
            Dead,
            Empty
        }

        /// <summary>
        /// Draws the shaft as repeated crops of the current frame along Dir, then the base sprite
        /// at Position and the end sprite at Position + Dir * length.
        /// </summary>
        public override void Draw(SpriteBatch spriteBatch)
        {
            if (this.beamState == BeamState.Dead)
            {
                return;
            }
            #region Draw the repeating texture bit
            const int MAX_TEX_REPS = 100;
            Texture2D texture = animator.GetTexture();
            Vector2 offset;
            Vector2 renderPosition;
            Rectangle rec = new Rectangle();
            float rotationToRender = 0;
            SpriteEffects effects = SpriteEffects.None;
            if (texture != null)
            {
                Frame frame = animator.GetFrame();
                float offPixel = 0;
                Vector2 opacityScaling;
                // The Y scale shrinks the shaft's height by life/fadeout, matching the taper of
                // curWidth; with fadeout 0 the shaft is drawn at full size.
                if (fadeout != 0)
                {
                    opacityScaling = new Vector2(1, life / (float)fadeout);
                }
                else
                {
                    opacityScaling = new Vector2(1, 1);
                }

                float lepTex = 0;

                offset = new Vector2(animator.GetOffset().X, animator.GetOffset().Y + offPixel);

                rotationToRender = this.rotation;

                if (frame != null)
                {
                    lepTex = animator.GetFrame().Width;
                }

                // Places frame-width tiles along the beam, cropping the last one to what remains,
                // up to 100 tiles. Example: length 100 with frame width 32 draws tiles at 0, 32,
                // 64 and 96 with widths 32, 32, 32 and 4, then stops when texLen becomes -28.
                for (int i = 0; i < MAX_TEX_REPS; i++)
                {
                    renderPosition = Position + Dir * lepTex * i;
                    texLen = length - i * lepTex;
                    if (texLen <= 0)
                    {
                        break;
                    }
                    rec = new Rectangle(animator.GetTextureRectangle().X, animator.GetTextureRectangle().Y, (int)Math.Min(animator.GetTextureRectangle().Width, texLen), animator.GetTextureRectangle().Height);
                    spriteBatch.Draw(texture, renderPosition, rec, Color.White, rotationToRender, offset, opacityScaling, effects, 0.95f);
                }
            }
            else
            {
                // Without a shaft texture, a crimson line of the current width is drawn instead.
                Debug.DrawLine(spriteBatch, Color.Crimson, Position, EndPos, curWidth);
            }
            #endregion
            #region Draw the base
            if (this.beamBase.tex != null)
            {
                if (this.animator.currentAnim != null)
                {
                    // Keeps the base sprite on the same frame index as the shaft animation.
                    this.beamBase.SetFrame(this.animator.GetFrameIndex);
                }
                renderPosition = Position;
                offset = beamBase.CenteringOffSet();
                rec = beamBase.GetRect();
                spriteBatch.Draw(beamBase.tex, renderPosition, rec, Color.White, rotationToRender, offset, Vector2.One, effects, 0.96f);
            }
            #endregion
            #region Draw the end
            if (this.beamEnd.tex != null)
            {
                renderPosition = Position + Dir * this.length;
                offset = this.beamEnd.CenteringOffSet();
                rec = beamEnd.GetRect();
                // The end sprite turns to the recorded wall normal when there is one and no
                // creature was hit this frame; for example, normal (0,-1) gives an angle of -π/2.
                // Otherwise it keeps the beam's rotation.
                if (this.surfaceNormal != Vector2.Zero && !this.hitCreature)
                {
                    rotationToRender = (float)Math.Atan2(this.surfaceNormal.Y, this.surfaceNormal.X);
                }
                spriteBatch.Draw(beamEnd.tex, renderPosition, rec, Color.White, rotationToRender, offset, Vector2.One, effects, 0.96f);
            }
            #endregion

        }
    }
}
