/*
 * Runs a decorative lamp as an inert Enemy that does not move, has no collisions and shows no HP,
 * and draws a flickering glow over its sprite. Update moves LightScale back and forth between
 * LightMin and LightMax, and DrawAlpha uses that scale to size the light texture around the cached
 * lightPos. Either TakeDamage overload marks the lamp for removal; a killable lamp first runs
 * Killed, which records the destroyed prop, plays the break sound, emits particles and shards when
 * not in low quality, and throws pickups. Reset reapplies the invincibility frames and recomputes
 * lightPos before handing over to the base reset.
 */
using LanneRia.Colliders;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;


namespace LanneRia.GameObjects
{
    /// <summary>
    /// Decorative flickering lamp that is hit like a creature; only a killable lamp breaks with
    /// debris and a drop, but any hit removes it.
    /// </summary>
    class LampProp : Enemy
    {
        /// <summary>
        /// Added to Position to place the glow's centre; it is read again in Reset.
        /// </summary>
        public Vector2 LightOffset;
        public Vector2 lightPos, lightOrigin;
        public Texture2D Light;
        public Color LightColor;
        public float LightMin, LightMax, LightSpeed, LightScale;
        bool Killable, growing;

        public LampProp(Vector2 pos, int w, int h, Texture2D text, Vector2 lightOffset, Color lightColor, float lightMin = 0.8f, float lightMax = 1f, float lightSpeed = 0.005f, bool killable = false)
        {
            // This value is overwritten with 0 further down, so DrawAlpha draws the light at depth
            // 0.
            drawZ = 0.1f;
            // The current, previous, clean and starting positions all begin at the same spawn
            // point.
            Position = oldPosition = cleanPos = startingPosition = pos;
            Width = w;
            Height = h;
            // Tiny HP so any hit counts; the damage overrides remove it regardless.
            HP = startingHP = 0.01f;
            DontGetShakeFromAttack = true;
            gameobjType = GOType.monster;
            type = CreatureType.npc;
            Name = "Lamp";
            dontUseMove = true;
            drawHP = hitSparks = bleeds =  false;
            ignoreCreatureJumpOn = true;
            ignoreCreaturePushing = true;
            dontUseMove = true;
            NoCollisions = true;
            Weight = 999;
            Velocity = Vector2.Zero;
            fixedGold = RNG.GetI(0, 3);
            Grappleable = false;
            facingRight = true;
            this.texture = text;
            // The glow texture is fixed here and is not taken from a constructor argument.
            Light = ContentBank.instance.GetTexture("lamplight01");
            LightOffset = lightOffset;
            LightColor = lightColor;
            LightMin = lightMin;
            // Negative bounds clamp to 0 and reversed bounds swap, so LightMin <= LightMax always
            // holds after this.
            if(LightMin<0)
            {
                LightMin = 0;
            }
            LightMax = lightMax;
            if(LightMax <0)
            {
                LightMax = 0;
            }
            if(LightMin > LightMax)
            {
                float t = LightMax;
                LightMax = LightMin;
                LightMin = t;
            }
            LightSpeed = lightSpeed;
            // A non-positive speed would stop the flicker, so it is forced to a small positive
            // step.
            if(LightSpeed <= 0)
            {
                LightSpeed = 0.001f;
            }
            // Starts at full brightness and dims first, since growing is false.
            LightScale = LightMax;
            Killable = killable;
            growing = false;

            // This must come after the clamping and swapping above so that lightSource receives
            // the corrected bounds and speed.
            lightSource.Init(Light, true, LightMin, LightMax, LightSpeed);
            drawZ = 0;

            makeHitSound = false;
            hitSparks = false;

            // Non-killable lamps keep 3 invincibility frames.
            if (Killable == false)
            {
                invisFrames = 3;
            }else
            {
                invisFrames = 0;
            }

            // Cached once; a moved lamp only updates it on Reset.
            lightPos = Position + LightOffset;
            // The origin is at the texture's centre, so scaling by LightScale grows and shrinks
            // the glow around lightPos rather than its top-left corner.
            lightOrigin = new Vector2(Light.Width, Light.Height) * 0.5f;


            Player = GameManager.GetPlayer();
        }

        /// <summary>
        /// Only the flicker and the frame counter t advance here; base.Update is not called.
        /// </summary>
        public override void Update()
        {
            // Flicker steps every 6 frames by 1 to 7 times LightSpeed, then reverses at either
            // bound.
            if (t % 6 == 0)
            {
                if (growing)
                {
                    LightScale += LightSpeed* RNG.GetI(1, 8);
                    if(LightScale>= LightMax)
                    {
                        // Clamping the overshoot keeps LightScale inside [LightMin, LightMax] even
                        // when a random step jumps past the bound.
                        LightScale = LightMax;
                        growing = false;
                    }
                }
                else
                {
                    // With the defaults 0.8, 1 and 0.005, each step removes 0.005 to 0.035.
                    // Reaching 0.8 from 1 therefore takes 6 to 40 steps, which is 36 to 240
                    // frames.
                    LightScale -= LightSpeed * RNG.GetI(1, 8);
                    if (LightScale <= LightMin)
                    {
                        LightScale = LightMin;
                        growing = true;
                    }
                }
            }



            t++;
        }

        /// <summary>
        /// This uses the same invisFrames rule as the constructor.
        /// </summary>
        public override void Reset()
        {
            if (Killable == false)
            {
                invisFrames = 3;
            }
            else
            {
                invisFrames = 0;
            }
            // lightPos is taken from Position as it stands before base.Reset runs.
            lightPos = Position + LightOffset;
            base.Reset();
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            // Draws the lamp body untinted at Position; the glow is drawn separately in DrawAlpha.
            spriteBatch.Draw(texture, Position, Color.White);
        }
        public override void DrawAlpha(SpriteBatch spriteBatch)
        {
            // Tinted by LightColor, centred on lightPos through lightOrigin, and scaled by the
            // current flicker value.
            spriteBatch.Draw(Light, lightPos, null, LightColor, 0, lightOrigin, LightScale, SpriteEffects.None, drawZ);
        }

        /// <summary>
        /// The attack's contents are ignored and HP is never lowered, so any hit that reaches this
        /// method removes the lamp, killable or not.
        /// </summary>
        public override void TakeDamage(Attack atk, bool right, AFlag flags)
        {
            // Only killable lamps show debris and drop pickups.
            if (Killable)
                Killed();
            Remove = true;
        }
        /// <summary>
        /// Does the same as the Attack overload, and the damage amount is unused.
        /// </summary>
        public override void TakeDamage(float damage, bool right, AFlag flags)
        {
            if (Killable)
                Killed();
            Remove = true;
        }
        void Killed()
        {
            // Only lamps built with killable set to true reach this, so only those are counted as
            // destroyed props.
            GameManager.PropDestroyed();
            Texture2D s = ContentBank.instance.GetTexture("lampbreak");
            // The shard cell in the lampbreak sheet is 14 by 16. The same size puts the pickup
            // throw origin at Position plus (7, 8).
            int w = 14, h = 16;
            // The volume and pitch are randomised a little so that repeated breaks do not sound
            // identical.
            AudioManager.PlaySound("LampBreak", RNG.GetF(0.8f, 0.9f), RNG.GetF(0.0f, 0.2f), 0);

            
            if (GameManager.instance.lowQ == false)
            {
                // Two pixels are trimmed off each side so particles come from the glass, not the
                // frame.
                Rect r = new Rect(worldCollider.getX + 2, worldCollider.getY, Width - 4, Height);
                // Particle count and alpha are random, and velYMin and velYMax give every particle
                // an upward start.
                FunctionDump.EmitPixelParticles(RNG.GetI(16, 24), r, new Color(LightColor, RNG.GetF(0.4f, 0.8f)), 30, 40, 0, 0, velYMin: -1, velYMax: -0.34f);
            }

            if (GameManager.instance.lowQ == false)
            {
                // Sprite width picks the debris row: width 15 uses row 0 of the break sheet, width
                // 14 uses row 1; other widths get no shards.
                if (texture.Width == 15)
                {
                    // w / 2 is integer division, which gives 7, so this shard starts at Position.X
                    // + 0.5. Each of the seven shards takes the next 14-pixel cell along row 0 (x
                    // = w * k for k from 0 to 6) and gets its own launch direction.
                    SimpleParticleSystem.CreateSimpleParticle(s, Color.White, new Vector2(Position.X + 7.5f - w / 2, Position.Y - 4), new Vector2(RNG.GetF(-1, 1), RNG.GetF(-4, -2)), 30, 20, SpriteEffects.None, true, new Rectangle(0, 0, w, h));
                    SimpleParticleSystem.CreateSimpleParticle(s, Color.White, new Vector2(Position.X - 1, Position.Y + 4), new Vector2(RNG.GetF(-3, -1), RNG.GetF(-3, -1)), 30, 20, SpriteEffects.None, true, new Rectangle(w, 0, w, h));
                    SimpleParticleSystem.CreateSimpleParticle(s, Color.White, new Vector2(Position.X + 12f - w / 2 - 2, Position.Y + 4), new Vector2(RNG.GetF(1, 3), RNG.GetF(-4, -2)), 30, 20, SpriteEffects.None, true, new Rectangle(w * 2, 0, w, h));
                    SimpleParticleSystem.CreateSimpleParticle(s, Color.White, new Vector2(Position.X + 3f - w / 2, Position.Y + h - 3), new Vector2(RNG.GetF(-3, -1), RNG.GetF(-3, -1)), 30, 20, SpriteEffects.None, true, new Rectangle(w * 3, 0, w, h));
                    SimpleParticleSystem.CreateSimpleParticle(s, Color.White, new Vector2(Position.X + 12 - w / 2, Position.Y + h - 3), new Vector2(RNG.GetF(1, 3), RNG.GetF(-3, -1)), 30, 20, SpriteEffects.None, true, new Rectangle(w * 4, 0, w, h));
                    SimpleParticleSystem.CreateSimpleParticle(s, Color.White, new Vector2(Position.X + 3 - w / 2, Position.Y + 36 - h / 2 - 4), new Vector2(RNG.GetF(-3, -1), RNG.GetF(-2, 1)), 30, 20, SpriteEffects.None, true, new Rectangle(w * 5, 0, w, h));
                    SimpleParticleSystem.CreateSimpleParticle(s, Color.White, new Vector2(Position.X + 12f - w / 2, Position.Y + 36 - h / 2 - 2), new Vector2(RNG.GetF(1, 3), RNG.GetF(-2, 1)), 30, 20, SpriteEffects.None, true, new Rectangle(w * 6, 0, w, h));
                }
                else if (texture.Width == 14)
                {
                    // This uses the same seven-cell layout, shifted down by h into row 1, with
                    // offsets that fit the narrower sprite.
                    SimpleParticleSystem.CreateSimpleParticle(s, Color.White, new Vector2(Position.X + 7.5f - w / 2, Position.Y - 4), new Vector2(RNG.GetF(-1, 1), RNG.GetF(-4, -2)), 30, 20, SpriteEffects.None, true, new Rectangle(0, h, w, h));
                    SimpleParticleSystem.CreateSimpleParticle(s, Color.White, new Vector2(Position.X + 7.5f - w / 2, Position.Y + 3), new Vector2(RNG.GetF(-1, 1), RNG.GetF(-4, -2)), 30, 20, SpriteEffects.None, true, new Rectangle(w, h, w, h));
                    SimpleParticleSystem.CreateSimpleParticle(s, Color.White, new Vector2(Position.X + 2f - w / 2, Position.Y + h - 3), new Vector2(RNG.GetF(-3, -1), RNG.GetF(-4, -2)), 30, 20, SpriteEffects.None, true, new Rectangle(w * 2, h, w, h));
                    SimpleParticleSystem.CreateSimpleParticle(s, Color.White, new Vector2(Position.X + 12f - w / 2 - 2, Position.Y + 11), new Vector2(RNG.GetF(1, 3), RNG.GetF(-4, -2)), 30, 20, SpriteEffects.None, true, new Rectangle(w * 3, h, w, h));
                    SimpleParticleSystem.CreateSimpleParticle(s, Color.White, new Vector2(Position.X - 4, Position.Y + h + 6), new Vector2(RNG.GetF(-3, -1), RNG.GetF(-2, -0.5f)), 30, 20, SpriteEffects.None, true, new Rectangle(w * 4, h, w, h));
                    SimpleParticleSystem.CreateSimpleParticle(s, Color.White, new Vector2(Position.X + 4, Position.Y + 22), new Vector2(RNG.GetF(1, 3), RNG.GetF(-2, -0.5f)), 30, 20, SpriteEffects.None, true, new Rectangle(w * 5, h, w, h));
                    SimpleParticleSystem.CreateSimpleParticle(s, Color.White, new Vector2(Position.X - 2, Position.Y + 36 - h / 2 - 2), new Vector2(RNG.GetF(-2, -0.5f), RNG.GetF(-0.5f, 1)), 30, 20, SpriteEffects.None, true, new Rectangle(w * 6, h, w, h));
                }
            }

            // 1 in 5 drops food; otherwise a coin flip for 0 to 2 coins, assuming GetI excludes
            // its upper bound.
            if (RNG.OneChanceIn(5))
                Pickup.ThrowPickup(PickupT.Food, Position + (new Vector2(w, h) / 2), 16);
            else if (RNG.Coinflip())
            {
                // Even after the coin flip succeeds, n can be 0 and the loop then throws nothing.
                int n = RNG.GetI(0, 3);
                for (int i = 0; i < n; i++)
                    Pickup.ThrowPickup(PickupT.Coin, Position + (new Vector2(w, h) / 2), 16);
            }


        }
    }
}
