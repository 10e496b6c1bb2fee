/*
 * Runs a boss reward chest that rises out of the floor, opens when the player interacts, and then
 * throws out smoke, coins and random items. Rise() starts the climb. Update() advances the climb
 * and, once the opening animation reaches frame 9, spends the giveItems flag that Interaction()
 * set by calling Items(). Items() starts a coin rain that Update() pays out two coins per tick.
 * While the chest is rising, DrawExtra crops the sprite to the risen height. Reset() either rearms
 * the chest or restores its opened look when its id is already in GameManager.CollectedChests.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;

namespace LanneRia.GameObjects
{
    class InteractableBossChest : InteractableObject
    {
        /// <summary>
        /// Total rise height in pixels: Update clamps risen to this value, and DrawExtra crops the
        /// rows still below it.
        /// </summary>
        private float riseval = 45;
        public byte roomID;
        public string id = "";
        public bool goldChest;
        public int goldAmount;
        public bool noDialogue;
        private bool rainingGold;
        /// <summary>
        /// Coins thrown so far in the current rain, compared against goldAmount to stop it.
        /// </summary>
        private int rainedGold;

        /// <summary>
        /// Progress of the rise, from 0 up to riseval in steps of 0.5.
        /// </summary>
        private float risen;
        private float startY;
        private bool rising;
        private bool donerising;
        private int shakeX;

        private AnimationHandler animator;
        /// <summary>
        /// Static, so the first chest built loads bosschest.xml and every later boss chest shares
        /// that animation.
        /// </summary>
        private static Animation anim;

        public ItemEnum Item = ItemEnum.None;

        /// <summary>
        /// Set by Interaction and used up by Update once the animator reaches frame 9, so the loot
        /// appears with the opened lid.
        /// </summary>
        bool giveItems = false;

        public InteractableBossChest(Vector2 position, int width, int height, DialogueBoxSentence[] thingsToSay, byte room)
        {
            Position = position;
            Width = width;
            Height = height;
            sentences = thingsToSay;
            roomID = room;
            animation = new QuickAnimData(ContentBank.instance.GetTexture("chest"), 50, 34, 0, 0, 3, 4);
            noDialogue = false;
            // sentences needs at least one entry here. A first line reading "Something went wrong"
            // marks the chest as having no dialogue.
            if (sentences[0].Text == "Something went wrong")
                noDialogue = true;

            indicateThatPlayerCanInteract = false;
            arrowup = ContentBank.instance.GetTexture("arrowup");
            t = 0;
            objectType = InteractableObjectType.sign;
            interactionType = InteractionType.pressUp;
            gameobjType = GOType.interactable;
            this.rainingGold = false;
            this.goldChest = false;
            this.goldAmount = 0;
            this.rainedGold = 0;

            UpdateText();
            // Reset looks this id up in GameManager.CollectedChests. It joins the room number with
            // the position text, so two chests at the same spot in one room would share it.
            this.id = roomID + ":" + Position + ":Chest";
            drawZ = 0f;

            this.startY = Position.Y;
            risen = 0;
            riseval = 45;
            rising = false;
            donerising = false;
            shakeX = 0;

            MustBeInsideCollider = true;

            animator = new AnimationHandler();
            if(anim == null)
            {
                anim = Animation.Load("bosschest.xml", "Content//Textures//Objects//");
            }
            animator.SetAnimation(anim, true, true, 0);
    

            giveItems = false;
        }

        public void InitGold(int gold)
        {
            goldChest = true;
            goldAmount = gold;
            rainingGold = false;
            rainedGold = 0;
        }

        public override void Reset()
        {
            indicateThatPlayerCanInteract = false;
            animator.SetAnimation(anim, true, true, 0);
            shakeX = 0;
            giveItems = false;

            // Not yet collected: the rise state is cleared, so the chest stays cropped away until
            // Rise() is called again.
            if (!GameManager.CollectedChests.Contains(id))
            {
                rainingGold = false;
                rainedGold = 0;
                dontDrawArrow = false;
                risen = 0;
                rising = false;
                donerising = false;
                base.Reset();
            }
            else
            {
                // Already collected: the fully risen, opened look is restored. Frame 12 is past
                // the frame-9 gate, but rainingGold and giveItems are false, so nothing spawns.
                triggered = true;
                dontDrawArrow = true;
                animation.SetFrame(5);
                rainingGold = false;
                rainedGold = goldAmount;
                risen = riseval;
                rising = true;
                donerising = true;

                animator.SkipToFrame(12);
            }
        }

        public override void Update()
        {
            base.Update();
            // While closed, the animator loops frames 0 to 5. Once triggered, the sub-loop is
            // suspended so the opening frames play through.
            if(!triggered)
                animator.SetSubLoop((byte)0, (byte)5, 600000);
            else
                animator.SuspendSubLoop();

            // The rise only moves on ticks where t is even, 0.5 per step. From 0 it takes 90 steps
            // to reach 45, which is not greater than riseval. The 91st step gives 45.5, which is
            // clamped to 45 and ends the rise.
            if(rising && !donerising && t % 2 == 0)
            {
                // Random sideways jitter during the rise, set back to zero when the rise ends.
                shakeX = RNG.GetI(-1, 1);
                risen += 0.5f;
                if(risen> riseval)
                {
                    risen = riseval;
                    shakeX = 0;
                    donerising = true;
                }
            }



            // Coins and items both wait for frame 9; Interaction jumps the animator to frame 6
            // just before it.
            if(animator.GetFrameIndex >= 9)
            {
                #region raining gold
                if (rainingGold)
                {         
                    // Up to two coins per tick, each placed up to 6 pixels either side of the
                    // centre. With goldAmount 45 the rain lasts 23 ticks: 22 full pairs make 44,
                    // and the first coin of the next tick reaches 45 and breaks out.
                    for (int i = 0; i < 2; i++)
                    {
                        Vector2 pos = collider.getCenter;
                        pos.X += RNG.GetF(-6, 6);
                        Pickup.ThrowPickup(PickupT.Coin, pos, 26);
                        rainedGold++;

                        if (rainedGold >= goldAmount)
                        {
                            rainingGold = false;
                            break;
                        }
                    }
                }
                #endregion

                if(giveItems)
                    Items();
            }

            // The QuickAnimData animation is advanced alongside the animator, though DrawExtra
            // draws only the animator's frame.
            animation.Animate();
            animator.Animate();
        }

        /// <summary>
        /// Starts the rise only for a closed chest that is not already rising, so repeated calls
        /// don't restart the climb.
        /// </summary>
        public void Rise()
        {
            if(!triggered)
            {
                if(!rising)
                {
                    rising = true;
                    risen = 0;
                }
            }
        }

        private void Items()
        {
            // Cleared first so the payout happens once per opening, even though Update keeps
            // passing the frame-9 gate every tick afterwards.
            giveItems = false;

            #region smoke
            int amount = RNG.GetI(4, 7);

            for (int i = 0; i < amount; i++)
            {
                byte frame = (byte)RNG.GetI(0, 3);
                // Each smoke frame's width matches the width given to its particle below: 28 for
                // frame 2, 30 for frame 3, 29 otherwise. The left edge is picked so the puff stays
                // inside the collider horizontally, in a 4-pixel band at its top.
                int smokeWidth = frame == 2 ? 28 : (frame == 3 ? 30 : 29);
                Vector2 pos = new Vector2(RNG.GetF(collider.getLeft, collider.getRight - smokeWidth), RNG.GetF(collider.getTop, collider.getTop + 4));
                // Negative Y velocity makes the smoke drift upward with a slight sideways spread.
                Vector2 vel = new Vector2(RNG.GetF(-0.66f, 0.66f), RNG.GetF(-0.5f, -0.2f));
                
                switch(frame)
                {
                    case 0:
                        SimpleParticleSystem.AddSimpleParticle(new SimpleParticle(ContentBank.instance.GetTexture("bosschestsmoke1"), Color.White, pos, vel, 32, 26, 4, 29, 30, 4, 2, false, SpriteEffects.None, 6, false, false));
                        break;

                    case 1:
                        SimpleParticleSystem.AddSimpleParticle(new SimpleParticle(ContentBank.instance.GetTexture("bosschestsmoke2"), Color.White, pos, vel, 32, 26, 4, 29, 28, 4, 2, false, SpriteEffects.None, 6, false, false));
                        break;

                    case 2:
                        SimpleParticleSystem.AddSimpleParticle(new SimpleParticle(ContentBank.instance.GetTexture("bosschestsmoke3"), Color.White, pos, vel, 32, 26, 4, 28, 28, 4, 2, false, SpriteEffects.None, 6, false, false));
                        break;

                    case 3:
                        SimpleParticleSystem.AddSimpleParticle(new SimpleParticle(ContentBank.instance.GetTexture("bosschestsmoke4"), Color.White, pos, vel, 32, 26, 4, 30, 28, 4, 2, false, SpriteEffects.None, 6, false, false));
                        break;
                }
            }
            #endregion
            #region coins
            goldChest = true;
            // Replaces any amount set by InitGold with a fresh RNG.GetI(40, 50) roll and starts
            // the rain that Update pays out.
            goldAmount = RNG.GetI(40, 50);
            if (goldChest && goldAmount > 0)
            {
                rainingGold = true;
            }
            #endregion

            #region items
            int count = RNG.GetI(2, 3);
            for (int i = 0; i < count; i++)
            {
                Vector2 position = collider.getCenter;
                position.X += RNG.GetF(-6, 6);

                ItemEnum item = ItemEnum.None;

                // The checks run in order: antidote is only tried when revive fails, and the coin
                // flip chooses stamina or health only when both fail.
                if (RNG.OneChanceIn(6))
                    item = ItemEnum.PotionRevive;
                else if (RNG.OneChanceIn(5))
                    item = ItemEnum.PotionAntidote;
                else if (RNG.Coinflip())
                    item = ItemEnum.PotionStamina;
                else
                    item = ItemEnum.PotionHealth;

                Pickup.ThrowPickupItem(item, position, 32);
            }           

            // When only two potions were thrown, a boomerang or an axe is added, so that roll
            // still yields three pickups.
            if (count <= 2)
            {
                Vector2 position = collider.getCenter;
                position.X += RNG.GetF(-6, 6);
                if (RNG.Coinflip())
                    Pickup.ThrowPickupItem(ItemEnum.Boomerang, position, 32);
                else
                    Pickup.ThrowPickupItem(ItemEnum.Axe, position, 32);
            }
            #endregion
        }

        /// <summary>
        /// Adds one to the player's matching subweapon, capped at countMax, and selects it when no
        /// subweapon is chosen yet. Only the first match is changed.
        /// </summary>
        private void ThrowItem(ItemEnum Item)
        {
            for (int i = 0; i < GameManager.GetPlayer().subweapons.Count; i++)
            {
                SubWeapon sb = GameManager.GetPlayer().subweapons[i];
                if(sb.sub == Item)
                {
                    if (sb.count + 1 >= sb.countMax)
                        sb.count = sb.countMax;
                    else
                        sb.count++;

                    if (GameManager.GetPlayer().curSubweapon.sub == ItemEnum.None)
                        GameManager.GetPlayer().curSubweapon = sb;

                    break;
                }
            }
        }

        /// <summary>
        /// Opening needs a finished rise and no enemies on camera. With enemies on camera, an
        /// "invalid" sound plays and the chest stays closed.
        /// </summary>
        protected override void Interaction()
        {
            //if the chest isnt triggered yet, trigger it
            if (!triggered && donerising)
            {
                if (FunctionDump.EnemiesInsideCamera())
                {
                    AudioManager.PlaySound("invalid", RNG.GetF(0.8f, 1f), RNG.GetF(0.8f, 1f));
                }
                else
                {
                    triggered = true;
                    AudioManager.PlaySound("ChestDemon", RNG.GetF(0.9f, 1), RNG.GetF(-0.1f, 0.1f));
                    dontDrawArrow = true;

                    // Jumps into the opening frames; the loot gate at frame 9 follows a few frames
                    // later.
                    animator.SkipToFrame(6);

                    giveItems = true;
                }
            }
        }

        private void ItemParticle()
        {
            // Adds one emitter showing the texture for Item, 4 pixels below the collider's top
            // centre. Its particles rise at 0.2 pixels per tick with life 60 and fadeOut 57.
            Texture2D item = FunctionDump.GetItemTextureBasedOnItem(Item);
            ParticleSystem.Get().emitters.Add(new Emitter(
                  item,
                  collider.getTopCenter + new Vector2(0, 4),
                  20,
                  item.Width,
                  item.Height,
                  1,
                  true,
                  1,
                  0,
                  0,
                  new Emission((Emission obj) =>
                  {
                      obj.color = Color.White;
                      obj.velocity = new Vector2(0, -0.2f);
                      obj.maxAmount = 0;
                      obj.life = 60;
                      obj.fadeOut = obj.life - 3;
                      obj.scale = 1;
                      obj.scaleOverLifeTime = false;
                      obj.Fire();
                  })));
        }

        protected override void DrawExtra(SpriteBatch spriteBatch)
        {
            if (drawColor.A > 0)
            {
                // shakeX is subtracted from X, so the jitter moves the sprite left or right.
                Vector2 pos = Position - new Vector2(shakeX, 0);

                Rectangle frame = animator.GetTextureRectangle();
                // While rising, the source rectangle loses riseval - risen rows from the bottom
                // and the sprite moves down by the same amount, so its bottom edge stays put and
                // it seems to come out of the floor. At risen 20, 25 rows are cut and the sprite
                // is drawn 24 pixels lower after the extra 1-pixel lift.
                if(rising && !donerising)
                {
                    int value = (int)(riseval - risen);
                    frame.Height -= value;
                    pos.Y += value;
                    pos.Y -= 1;
                }

                spriteBatch.Draw(animator.GetTexture(), pos, frame, drawColor, 0, Origin(), 1, SpriteEffects.None, 0);
            }
        }

        private Vector2 Origin()
        {
            // Recomputed on every draw from the animator's current frame rectangle and offset,
            // lining each frame up against the chest's Width and Height.
            return new Vector2(animator.GetTextureRectangle().Width - animator.GetOffset().X - Width / 2, animator.GetOffset().Y - Height);
        }
    }
}
