/*
 * Runs a boss enemy that stands idle until the player comes near or hits it, then plays an
 * entrance, chases the player and picks attacks. Attacking and Timers set movement and lock flags,
 * CheckAttacks and CheckMovelist choose an attack, and AttackMoves drives each attack frame by
 * frame. While the player is in range it uses normal attacks (a swing or a shockwave). Each time
 * strongAttackTime frames pass outside a stun, it uses a strong attack (a charge or a pillar
 * summon). A charge that hits a wall leaves it stunned for vulnerableTime frames. On death it
 * turns left and runs into the left wall, and that crash ends the fight, clears the room and
 * queues a reward chest.
 */
using LanneRia.Colliders;
using Microsoft.Xna.Framework;
using System;
using System.Collections.Generic;


namespace LanneRia.GameObjects
{
    class EnemyBossCentaur : Enemy
    {
        /// <summary>
        /// Frames left, counted down in Update while dead, before the remaining enemies are killed
        /// and the boss bar is stopped; Reset sets it to 3 and Die to 2.
        /// </summary>
        int killtimer = 3;
        /// <summary>
        /// Pillars this boss summoned. Entries flagged Remove are dropped before each strong-attack
        /// pick, and more than two left blocks another summon.
        /// </summary>
        private List<Boss1StoneThing> pillars;

        /// <summary>
        /// Static, so all instances share these lists and the Attack objects in them.
        /// </summary>
        static List<WeightedItem<Attack>> centaurAttacksNormal;
        static List<WeightedItem<Attack>> centaurAttacksStrong;
        /// <summary>
        /// Started once by CheckTrigger; it is in neither weighted list, so CheckMovelist never
        /// picks it.
        /// </summary>
        static Attack Entrance;
        /// <summary>
        /// Set once a pillar has spawned, so each SummonStuff attack makes only one pillar; cleared
        /// when a strong attack is picked and in Die.
        /// </summary>
        bool summoned;
        /// <summary>
        /// hasTurned is false while a turn animation plays; HandleAnimStates flips facingRight at
        /// its frame 4 and sets it back to true.
        /// </summary>
        bool triggered, hasTurned;
        /// <summary>
        /// Keeps the shockwave to one spawn per attack, since the animation can stay on frame 6 for
        /// more than one update.
        /// </summary>
        bool shockwaved;
        /// <summary>
        /// strongAttackTimer counts frames outside a stun and forces a strong attack at
        /// strongAttackTime (450); vulnerableTime counts down the stun after a wall crash.
        /// </summary>
        int strongAttackTimer, strongAttackTime, vulnerableTime;

        /// <summary>
        /// Set once a charge has hit or crashed, so the charge branch in AttackMoves stops running
        /// for the rest of that attack.
        /// </summary>
        bool crashed;
        bool killedEnemies;
        /// <summary>
        /// Edge flag so a hoof sound plays once per step frame and not on every update while that
        /// frame is shown.
        /// </summary>
        bool walkSound;
        /// <summary>
        /// The constructor's hp default is 5, which it passes on to Init, whose own default is 1.
        /// </summary>
        public EnemyBossCentaur(Vector2 position, int width, int height, float hp = 5.0f, bool faceRight = true)
        {
            Init(position, width, height, hp, faceRight);
        }

        public override void Init(Vector2 position, int width, int height, float hp = 1.0f, bool faceRight = true)
        {
            // Miscellaneous
            Grappleable = false;
            Name = "BossCentaur";

            type = CreatureType.boss;
            gameobjType = GOType.monster;

            invulnerableToFriendlyFire = true;
            forceUpdate = true;

            pillars = new List<Boss1StoneThing>();
            crashed = false;

            hasTurned = true;
            triggered = false;
            summoned = crashed = false;
            shockwaved = false;
            // Colliders
            collisions.Reset();

            // Physics Variables
            Width = width; Height = height;
            Position = position;
            startingPosition = Position;
            HP = startingHP = hp;
            drawHP = false;
            facingRight = startFacingRight = faceRight;
            speed = 0.5f;
            Weight = 40;

            // A very large vanish time, so the body never vanishes by timer; the crash in Update
            // removes it instead.
            deathvanishTime = dvanishTimeMax = 999999999;

            timeBetweenActionsTimer = 0;
            timeBetweenActions = 30;
            timeBetweenAttacksTimer = 0;
            timeBetweenAttacks = 45;

            playerFollowTime = 99999;

            // Normal attack range is one and a half collider widths on X; the fight trigger in
            // CheckTrigger uses two widths.
            attackDistance = (worldCollider.getWidth) * 1.5f;
            strongAttackTimer = 0;
            strongAttackTime = 450;

            drawColor = Color.White;

            stunResistance = 0;

            stunThreshold = 20;
            stunCap = 120;

            minHurt = 10;

            vulnerableTime = 0;

            // Cached player, used by the death sequence and by pillar placement.
            Player = GameManager.GetPlayer();

            ImmuneToStatusEffects = true;
            // Animations
            string path = "Content//Textures//Enemy//Boss//";
            Animator.AnimationCache.Add("run", Animation.Load("boss1walk.xml", path));
            Animator.AnimationCache.Add("idle", Animation.Load("boss1idle.xml", path));
            Animator.AnimationCache.Add("hit", Animation.Load("boss1idle.xml", path));
            // The "death" key holds the shockwave wind-up animation, which the wall crash also
            // uses as its stun pose.
            Animator.AnimationCache.Add("death", Animation.Load("boss1shockwave_init.xml", path));
            Animator.AnimationCache.Add("block", Animation.Load("boss1idle.xml", path));
            Animator.AnimationCache.Add("turn", Animation.Load("boss1turn.xml", path));
            // Movelist
            if (centaurAttacksNormal == null)
            {
                centaurAttacksNormal = new List<WeightedItem<Attack>>();

                Attack atk = new Attack();
                atk.Anim = Animation.Load("boss1attack.xml", path);

                atk.RecoveryFrames = 8;
                atk.HyperArmour = 999;

                atk.EndBuffer = 4;
                atk.Name = "bossattack1";
                atk.StartupFrames = 2;
                atk.EnemyPush = new Vector2(12, 0);
                atk.AtkHeight = AttackHeight.None;

                atk.LockStart = 0;
                atk.LockEnd = 120;
                atk.WhiffStun = 10;
                atk.CharPush = 1;
                atk.Damage = 2;
                // Equal weights of 0.5 give both normal attacks even odds when LoopWeightedItem
                // picks from this list.
                centaurAttacksNormal.Add(new WeightedItem<Attack>(atk, 0.5f));

                atk = new Attack();
                atk.Anim = Animation.Load("boss1shockwave_init.xml", path);

                atk.RecoveryFrames = 8;
                atk.EndBuffer = 4;
                atk.Name = "shockwaveatk";
                atk.StartupFrames = 2;
                atk.AtkHeight = AttackHeight.None;
                atk.EnemyPush = new Vector2(12, 0);

                atk.LockStart = 0;
                // The shockwave locks for its whole animation, unlike the fixed 120 frames of the
                // swing.
                atk.LockEnd = atk.GetAnimation().GetDuration();
                atk.WhiffStun = 10;
                atk.CharPush = 1;
                atk.HyperArmour = 999;
                centaurAttacksNormal.Add(new WeightedItem<Attack>(atk, 0.5f));
            }

            if (centaurAttacksStrong == null)
            {
                centaurAttacksStrong = new List<WeightedItem<Attack>>();
                Attack atk2 = new Attack();
                atk2.Anim = Animation.Load("boss1charge.xml", path);

                atk2.RecoveryFrames = 8;
                atk2.HyperArmour = 999;

                atk2.EndBuffer = 4;
                atk2.Name = "BossCharge";
                atk2.StartupFrames = 2;
                atk2.AtkHeight = AttackHeight.None;

                atk2.LockStart = 0;
                atk2.LockEnd = 120;
                atk2.StunValue = 5;
                atk2.WhiffStun = 10;
                atk2.Damage = 2.5f;

                // The negative Y, together with MakeEnemyFly, launches the player upward as well
                // as away.
                atk2.EnemyPush = new Vector2(11, -8f);
                atk2.MakeEnemyFly = true;
                centaurAttacksStrong.Add(new WeightedItem<Attack>(atk2, 0.5f));

                

                atk2 = new Attack();
                atk2.Anim = Animation.Load("boss1summon.xml", path);

                atk2.RecoveryFrames = 8;
                atk2.HyperArmour = 999;

                atk2.Name = "SummonStuff";

                atk2.LockStart = 0;
                atk2.LockEnd = atk2.GetAnimation().GetDuration();
                
                // Insertion order matters: index 0 is the charge and index 1 is the summon, and
                // CheckAttacks and CheckMovelist look them up by these indices.
                centaurAttacksStrong.Add(new WeightedItem<Attack>(atk2, 0.5f));

                // Reuses the summon animation for the fight's opening.
                Entrance = new Attack();
                Entrance.Anim = Animation.Load("boss1summon.xml", path);

                Entrance.RecoveryFrames = 8;
                Entrance.HyperArmour = 999;

                Entrance.Name = "Entrance";

                Entrance.LockStart = 0;
                atk2.LockEnd = atk2.GetAnimation().GetDuration();

            }
        }


        public override void Reset()
        {
            // Falls back to the current room when roomID does not resolve to a room.
            Room r = RoomManager.instance.getRoomWithID(roomID);

            if (r == null)
            {
                r = RoomManager.instance.currentRoom;
            }
            if (r.roomType == RoomType.boss)
            {
                r.ShowHiddenBackgroundObjects = false;
                r.bossKilled = false;
                GameManager.BossCentaurKilled = false;

            }

            killedEnemies = false;   killtimer = 3;
            collisions.Reset();
            Position = startingPosition;

            // The key is name + roomID + start position, the same string Die records. When it is
            // found and the boss does not respawn, the boss stays dead: it is removed and the boss
            // room is put in its cleared state.
            if (!shouldRespawn && GameManager.KilledUniqueEnemies.Contains(Name + roomID + startingPosition))
            {
                dontReset = true;
                HP = 0;
                Remove = true;
                if (r.roomType == RoomType.boss)
                {
                    r.bossKilled = true;
                    GameManager.BossCentaurKilled = true;
                    r.ShowHiddenBackgroundObjects = true;
                    RoomManager.instance.KillAllEnemies(roomID);
                }
            }
            else
            {
                dontReset = false;
            }
            base.Reset();

            // The per-fight state below is restored only when the boss is not staying dead.
            if (!dontReset)
            {
                deathvanishTime = dvanishTimeMax = 999999999;


                hasTurned = true;

                vulnerableTime = 0;

                // Only forgets the pillars; the pillar objects are not removed here.
                pillars.Clear();

                strongAttackTimer = 0;

                triggered = false;

                shockwaved = false;

                Animator.SetAnimation(Animator.AnimationCache["idle"]);
            }
        }


        private void CheckTrigger()
        {
            // Called every AI update until the fight starts; Velocity is zeroed so the idle boss
            // stays put.
            if (triggered) { return; }
            Velocity.X = 0.0f;
            // Trigger range is two collider widths on X. TookHit also calls this method, but the
            // same distance check still applies.
            if (distToPlayerOnX <= worldCollider.getWidth * 2)
            {
                // HP is refilled to full when the fight starts.
                HP = startingHP;
                triggered = true;
                GameManager.GetGameUI().SetBoss(this);
                GameManager.BossCentaurKilled = false;
                AudioManager.PlayMusic("OST_DemonsStruggle", true, 0.66f, 0.05f);
                // Delays the first actions: the action timer becomes 60 frames with
                // timeBetweenActions at 30, and the attack timer is doubled.
                timeBetweenActionsTimer = timeBetweenActions * 2;
                timeBetweenAttacksTimer *= 2;
                AudioManager.PlaySound("CentaurLaugh", RNG.GetF(0.9f, 1.0f));
                ShowText.SetText("Mighty Centaur Lord", 0.3f, Color.White, new Vector2(0, 132), 210);
                ShowText.SetColorLerp(Color.Red, 150, 0.075f);
                // The entrance runs through attackProcessor like any attack, and AttackMoves
                // handles its camera and player lock.
                attackProcessor.InitiateAttack(Entrance, Animator, 0);
            }
        }

        /// <summary>
        /// Replaces the base hit reaction; a hit only serves as a chance to start the fight.
        /// </summary>
        public override void TookHit(bool dmg = false)
        {
            CheckTrigger();
        }

        public override void Update()
        {
            // Cleared before base.Update on every frame; with Knockback also doing nothing, the
            // boss is never pushed by hits.
            knockback = -1;
            queuedKnockback = Vector2.Zero;
            base.Update();

            // Death run: Die turns the boss to face left, and once that turn is done this block
            // runs on every frame while the boss is dead.
            if (stateGen == CreatureStateGen.dead && hasTurned && !facingRight)
            {
                // Plays the charge animation with a sub loop over frames 4–8, so it keeps running
                // until it reaches the wall.
                Animator.SetAnimation(centaurAttacksStrong[0].Item.Anim, true, false, 0);
                Animator.SetSubLoop(4, 8);

                if (Animator.GetIndexNow() >= 4)
                {
                    // From frame 4 it moves left at 6 per frame until the left wall is touched.
                    Velocity.X = -6;
                }

                // Touching the left wall ends the fight. Remove is set inside this block, so the
                // cleanup happens once.
                if (collisions.onLeft)
                {
                    Animator.SetAnimation(Animator.AnimationCache["idle"], true, true);
                    collisions.Reset();
                    attackProcessor.EndAttack(true);
                    RoomManager.instance.KillAllEnemies();
                    GameManager.AddExtraObject(new EFF_screen_flash(30, 90, Color.Black));
                    AudioManager.StopMusic(false);
                    AudioManager.PlaySound("CentaurCrashDeath", RNG.GetF(0.8f, 0.9f), RNG.GetF(-0.1f, 0.1f));
                    if (RoomManager.instance.currentRoom.roomType == RoomType.boss)
                    {
                        RoomManager.instance.currentRoom.bossKilled = true;
                        GameManager.BossCentaurKilled = true;
                        RoomManager.instance.currentRoom.ShowHiddenBackgroundObjects = true;
                    }
                    Remove = true;
                    // Holds the player for 190 frames during the ending.
                    Player.charLockdownFrames = 190;

                    // The type-2 AI helper marks the spot where the player is placed: 48 right of
                    // its center, feet on its bottom, facing left. BossChest uses the same helper.
                    Colliders.Rect r = FunctionDump.GetFirstAIHelperOfType(2);

                    if (r != null)
                    {
                        Player.Position = new Vector2(r.getCenter.X + 48, r.getBottom - Player.GetHeight);
                        Player.facingRight = false;
                    }

                    // BossDefeated and BossChest run once the 100-frame delayed-events timer
                    // expires.
                    GameManager.instance.game.SetDelayedEventsTimer(100);
                    EventManager.DelayedEvents += AudioManager.BossDefeated;
                    EventManager.DelayedEvents += BossChest;

                    Camera.SetCameraTarget(Player, new Vector2(8, -16), false, 12);

                    // Spawns 30 pickups around the boss center, offset by -144 to -80 on X and -22
                    // to 24 on Y. Each one grants 2 stamina and a 0.2 heal.
                    for (int i = 0; i < 30; i++)
                    {
                        GameManager.AddExtraObject(new TailPickup(worldCollider.getCenter + new Vector2(RNG.GetF(-32, 32) - 112, RNG.GetF(-26, 20) + 4), new Color(90, 180, 40), new Color(70, 90, 30, 50),
                       (Player ptr) => { ptr.ChangeStamina(2); ptr.Heal(0.2f); ptr.BossKilled(); AudioManager.PlaySound("PickupES", RNG.GetF(0.4f, 0.5f), RNG.GetF(0.2f, 0.3f)); }
                       , RNG.GetF(0.1f, 0.5f), 999999, 99999999, RNG.GetI(300, 360), 0.001f, 1f));
                    }


                }
                else
                {
                    // While the run is still going, the player is re-locked 3 frames at a time and
                    // kept facing the boss.
                    this.Player.charLockdownFrames = 3;
                    this.Player.facingRight = FunctionDump.CreatureIsOnRightSide(Player, this);
                }
                // A short countdown after death (2 frames from Die) kills the other enemies and
                // hides the boss bar, separately from the crash.
                if (!killedEnemies)
                {
                    killtimer--;
                    if (killtimer <= 0)
                    {
                        killedEnemies = true;
                        RoomManager.instance.KillAllEnemies(false);
                        GameManager.GetGameUI().StopBoss(false);
                    }
                }
            }

        }

        public void BossChest()
        {
            // Does nothing if the room has no type-2 AI helper.
            Colliders.Rect boss_ai_helper = FunctionDump.GetFirstAIHelperOfType(2);

            if (boss_ai_helper != null)
            {
                DialogueBoxSentence[] sentenceList = new DialogueBoxSentence[]
                {
                    new DialogueBoxSentence("你拿到了^宝箱^中的 <生命药水 <！", ContentBank.instance.mainFont54, new Color(255,165,0),0.15f)
                };
                // The 59-wide chest is centred on the helper (59 / 2 = 29.5), and its 32-high body
                // sits on the helper's bottom.
                InteractableBossChest interactableBossChest = new InteractableBossChest(new Vector2(boss_ai_helper.getCenter.X - 29.5f, boss_ai_helper.getBottom - 32), 59, 32, sentenceList, RoomManager.instance.currentRoom.roomID);

                interactableBossChest.Item = ItemEnum.PotionHealth;
                RoomManager.instance.currentRoom.AddExtraGameObject(interactableBossChest);
                // The chest is added to the room first, then Reset, then Rise.
                interactableBossChest.Reset();
                interactableBossChest.Rise();
            }
        }

        protected override void UpdateAI()
        {
            // Nothing else runs before the fight has started.
            if (!triggered) { CheckTrigger(); return; }
            // Order matters: Timers sets the stun locks, Attacking sets facing, direction and
            // canAttack from them, and AttackMoves then runs the effects of the current attack.
            Timers();
            Attacking();
            AttackMoves();

            // charLock, set by Turn and by the stun, holds the boss still.
            if (horizMove == HorizMove.none || charLock)
            {
                stateMove = CreatureStateMove.stand;
                StopMoving();
            }
            else
            {
                stateMove = CreatureStateMove.walk;

                if (horizMove == HorizMove.left)
                {
                    // Adds 0.111 to the speed on every frame it walks.
                    Velocity.X -= 0.111f;
                }
                else
                {
                    Velocity.X += 0.111f;
                }

            }

            pushVector.Y = 0;
        }



        void Timers()
        {
            // The strong-attack countdown pauses while the boss is stunned.
            if (vulnerableTime <= 0)
            {
                strongAttackTimer++;
            }

            // The boss always counts as seeing the player.
            canSeePlayer = true;
            if (vulnerableTime > 0)
            {
                unmoveable = true;
                vulnerableTime--;
                charLock = true;

                ignoreCreaturePushing = true;
                // At 1, the crash attack is ended and the sub loop released one frame before the
                // stun runs out.
                if (vulnerableTime == 1)
                {
                    attackProcessor.EndAttack(false);
                    Animator.subLoop = false;
                }
            }
            else
            {
                ignoreCreaturePushing = false;
                unmoveable = false;
            }


        }

        public override void Attacking()
        {
            canAttack = false;
            // timeBetweenAttacksTimer is refilled in CheckAttacks while an attack runs, so this
            // waits out the cooldown after each attack.
            if (charLock || timeBetweenAttacksTimer > 0 || !triggered) { return; }


            if (canSeePlayer)
            {
                // In range it stops and turns toward the player. Out of range it walks the way it
                // faces, and turns if the player is behind it.
                if (distToPlayerOnX <= attackDistance)
                {
                    canAttack = true;
                    horizMove = HorizMove.none;
                    if (!PlayerIsOnRightSide() && facingRight)
                    {
                        Turn();
                    }
                    else if (PlayerIsOnRightSide() && !facingRight)
                    {
                        Turn();
                    }
                }
                else
                {
                    canAttack = false;
                    if (facingRight)
                    {
                        horizMove = HorizMove.right;
                    }
                    else
                    {
                        horizMove = HorizMove.left;
                    }

                    if (!PlayerIsOnRightSide() && facingRight)
                    {
                        Turn();
                    }
                    else if (PlayerIsOnRightSide() && !facingRight)
                    {
                        Turn();
                    }
                }
            }

            // No walking while a turn is in progress.
            if (!hasTurned)
            { horizMove = HorizMove.none; }

        }

        void AttackMoves()
        {
            if (attackProcessor.attack != null)
            {
                switch (attackProcessor.attack.Name)
                {
                    case "bossattack1":
                        // frames == 1 is the attack's first counted frame, so its sound plays
                        // once.
                        if (attackProcessor.frames == 1)
                        {
                            AudioManager.PlaySound("CentaurSwing", RNG.GetF(0.8f, 0.9f), RNG.GetF(-0.1f, 0.1f), worldCollider.getCenter);

                        }

                        break;
                    case "Entrance":
                        if (attackProcessor.frames == 1)
                        {
                            Camera.SetCameraTarget(this, new Vector2(Width * 0.5f - 96, 40), true, 6);
                            // Holds the entrance animation in a loop between frames 4 and 6 while
                            // the camera frames the boss.
                            attackProcessor.QueueSubloop(Animator.currentAnim.GetTimeToFrame(4), Animator.currentAnim.GetTimeToFrame(6) - 1);
                            GameManager.GetPlayer().DialogStarted();
                        }

                        // The player is held for the first 40 frames and while the sub loop lasts;
                        // after that the camera returns to the player.
                        if (attackProcessor.subloop || attackProcessor.frames < 40)
                        {
                            GameManager.GetPlayer().charLockdownFrames = 3;
                        }
                        else
                        {
                            Camera.TargetPlayer(true, 8);
                        }
                        break;

                    case "shockwaveatk":
                        if (attackProcessor.frames == 1)
                        {
                            AudioManager.PlaySound("CentaurShockwave", RNG.GetF(0.8f, 0.9f), RNG.GetF(-0.1f, 0.1f), worldCollider.getCenter);
                        }

                        // The shockwave spawns when frame 6 shows, placed from the hitbox whose
                        // Data is 9; if no such hitbox exists, it does not spawn.
                        if (Animator.GetFrameIndex == 6 && !shockwaved)
                        {
                            Colliders.Rect rect = Hitboxes.Find(r => r.Data == 9);

                            if (rect != null)
                            {
                                Vector2 shockPosition = rect.getBottomCenter;
                                if (facingRight)
                                {
                                    // The spawn X is shifted back from the hitbox's bottom center
                                    // by 24 when facing right and by 8 when facing left.
                                    shockPosition.X -= 24;
                                }
                                else
                                {
                                    shockPosition.X -= 8;
                                }

                                shockPosition.Y = worldCollider.getBottom - 32; //32 is the height of the shockwave.
                                AudioManager.PlaySound("ShockwaveFlame", RNG.GetF(0.8f, 0.9f), RNG.GetF(-0.1f, 0.1f), shockPosition);
                                RoomManager.instance.currentRoom.AddExtraEnemy(new Boss1Shockwave(shockPosition, 32, 32, 999, facingRight));
                                shockwaved = true;
                            }

                        }
                        break;
                    case "BossCharge":

                        // Once crashed is set, none of the charge logic runs again until the next
                        // strong-attack pick.
                        if (!crashed)
                        {
                            CheckIfChargingThroughPillars();
                            if (attackProcessor.Hit)
                            {
                                attackProcessor.subloop = false;
                                // Hitting the player and crashing both jump to frame 62, past the
                                // 30–61 running loop.
                                attackProcessor.SkipTo(Animator, 62);
                                crashed = true;
                            }
                            else if (collisions.onLeft || collisions.onRight)
                            {
                                AudioManager.PlaySound("CentaurCrash", RNG.GetF(0.8f, 0.9f), RNG.GetF(-0.1f, 0.1f), worldCollider.getCenter);

                                attackProcessor.subloop = false;
                                attackProcessor.SkipTo(Animator, 62);
                                Camera.ShakeCamera(15, 0.1f);
                                // A 300-frame stun. Timers counts it down, and HandleAnimStates
                                // releases the sub loop at 21 frames left.
                                vulnerableTime = 300;
                                Animator.SetAnimation("death", true, true);
                                Animator.SetSubLoop(8, 8);
                                Animator.subLoop = true;
                                // Velocity keeps the facing direction, while SetConstantPush
                                // pushes 8 per frame away from the touched wall for 11 frames.
                                Velocity.X = facingRight ? 6 : -6;
                                if (collisions.onLeft)
                                {
                                    // If the collider is stuck in ground, ShuntToLeftOrRight moves
                                    // it out first; the bool differs by which wall was hit.
                                    if (!Collision.HasRoomForRect(worldCollider, new Vector2()))
                                    {
                                        Position = Collision.ShuntToLeftOrRight(worldCollider, false);
                                    }

                                    SetConstantPush(new Vector2(8, 0f), 11);
                                }
                                else if (collisions.onRight)
                                {
                                    if (!Collision.HasRoomForRect(worldCollider, new Vector2()))
                                    {
                                        Position = Collision.ShuntToLeftOrRight(worldCollider, true);
                                    }
                                    SetConstantPush(new Vector2(-8, 0f), 11);
                                }
                                crashed = true;
                            }
                            else if (attackProcessor.frames > 24 && !attackProcessor.Hit && !collisions.onLeft && !collisions.onRight)
                            {
                                Velocity.X = facingRight ? 8 : -8;
                                attackProcessor.subLoopStart = 30; attackProcessor.subLoopEnd = 61;
                                attackProcessor.subloop = true;
                                if (t % 3 == 0 && stateGen == CreatureStateGen.alive) { ParticleSystem.Get().emitters.Add(new Emitter(ContentBank.instance.GetTexture("bossSmoke"), worldCollider.getBottomCenter - new Vector2(12 * Velocity.X, 6), 15, 52, 52, 4, false, 6, 0, 0, new Emission((Emission obj) => { obj.maxAmount = 0; obj.life = 15; obj.fadeOut = 15; obj.Fire(); }))); }
                            }
                        }
                        break;
                    case "SummonStuff":
                        // Tries at frames 10, 20, 30 and so on, until the single pillar of this
                        // summon is placed.
                        if (attackProcessor.frames >= 10 && attackProcessor.frames % 10 == 0 && !summoned)
                        {
                            // A 48×114 pillar; its X is replaced on each try below.
                            Boss1StoneThing stoneThing = new Boss1StoneThing(Position, 48, 114, 3, true);
                            int tries = 0;
                            bool summonThisOne = false;
                            // A candidate is rejected if its probe rect touches the boss or a
                            // pillar already placed, if it is not between the walls, or if the
                            // probe overlaps ground. Once tries passes 10, the candidate is
                            // accepted anyway, so at most 12 positions are tried.
                            do
                            {
                                summonThisOne = true;

                                stoneThing.Position.X = _Determine_PillarPos((int)worldCollider.getCenter.X, (int)Player.worldCollider.getCenter.X, worldCollider.getLeft, worldCollider.getRight, stoneThing.worldCollider.getWidth, tries);
                                stoneThing.startingPosition.X = stoneThing.Position.X;

                                Colliders.Rect rect = Collision.MakeCopyOfRect(stoneThing.worldCollider);

                                // The probe is 10 wider than the pillar and 32 high; setOffset
                                // gets -5 and half the pillar's original height (57 for 114)
                                // before the height is changed.
                                rect.setOffset(-5, -rect.getHeight / 2);
                                rect.setWidth = rect.getWidth + 10;
                                rect.setHeight = 32;

                                if (summonThisOne)
                                {
                                    if (Collision.Between(worldCollider, rect)) //if touches Boss
                                    {
                                        summonThisOne = false;
                                    }
                                }

                                if (summonThisOne)
                                {
                                    foreach (Boss1StoneThing p in pillars)
                                    {
                                        if (Collision.Between(p.worldCollider, rect)) //if touches other pillar
                                        {
                                            summonThisOne = false;
                                        }
                                    }
                                }

                                if (summonThisOne)
                                {
                                    // The default walls are 16 in from the room edges; a type-1 AI
                                    // helper, if there is one, replaces them with its own left and
                                    // right.
                                    float l_wall = 16;
                                    float r_wall = RoomManager.instance.GetCurrentRoomBottomRight().X - 16;

                                    Colliders.Rect r = FunctionDump.GetFirstAIHelperOfType(1);

                                    if (r != null)
                                    {
                                        l_wall = r.getLeft;
                                        r_wall = r.getRight;
                                    }

                                    // The pillar must lie strictly inside the walls; touching a
                                    // wall is rejected.
                                    if (stoneThing.worldCollider.getLeft > l_wall && stoneThing.worldCollider.getRight < r_wall)
                                    {

                                    }
                                    else
                                    {
                                        summonThisOne = false;
                                    }
                                }

                                if (summonThisOne)
                                {
                                    if (Collision.CollisionWithGround(rect, new Vector2())) //if overlaps ground
                                    {
                                        summonThisOne = false;
                                    }
                                }

                                if (tries > 10)
                                {
                                    summonThisOne = true;
                                }

                                tries++;
                            }
                            while (!summonThisOne);
                            RoomManager.instance.currentRoom.AddExtraEnemy(stoneThing);
                            pillars.Add(stoneThing);
                            summoned = true;
                        }
                        break;

                    default:
                        break;
                }
            }

            Sounds();
        }


        private void Sounds()
        {
            // Hoof sounds play only after the boss has moved for more than 4 frames.
            if (moveTime > 4)
            {
                if (Animator.currentAnimName == "boss1charge")
                {
                    // The charge clops on frames 5 and 8 and the walk on frames 0 and 4; the walk
                    // uses the lower pitch range.
                    if (Animator.GetFrameIndex == 5 || Animator.GetFrameIndex == 8)
                    {
                        if (walkSound == true)
                        {
                            walkSound = false;
                            AudioManager.PlaySound("CentaurClop", RNG.GetF(0.9f, 1.0f), RNG.GetF(-0.15f, 0.15f), worldCollider.getBottomCenter);
                        }
                    }
                    else
                    {
                        walkSound = true;
                    }
                }
                else if (Animator.currentAnimName == "boss1walk")
                {
                    if (Animator.GetFrameIndex == 0 || Animator.GetFrameIndex == 4)
                    {
                        if (walkSound == true)
                        {
                            walkSound = false;
                            AudioManager.PlaySound("CentaurClop", RNG.GetF(0.7f, 0.8f), RNG.GetF(-0.15f, 0.15f), worldCollider.getBottomCenter);
                        }
                    }
                    else
                    {
                        walkSound = true;
                    }
                }
            }
        }



        internal int _Determine_PillarPos(int bossPos, int playerPos, int l_edge, int r_edge, int pillarWidth, int tries)
        {

            int return_val = 0;

            // After more than 8 tries, or on a roll above 95, a wide random X is used: from 360
            // left of l_edge (less the pillar width) to 360 right of r_edge. The callers pass the
            // boss collider's edges.
            if (tries > 8 || RNG.GetI(0, 100) > 95) //Let there be a 5% chance and if it took 8 tries, for the spot to be chosen away from left or right / pivot
            {
                return_val = RNG.GetI(l_edge - 360 - pillarWidth, r_edge + 360);
            }
            else
            {
                // Otherwise the pillar goes on the player's far side from the boss: 50–150 left of
                // the player, or to the right with the range moved 25 per try (for example, 3
                // tries gives 125–225).
                if (playerPos < bossPos)
                {
                    return_val = playerPos - RNG.GetI(50, 150);
                }
                else
                {
                    return_val = playerPos + RNG.GetI(50 + tries * 25, 150 + tries * 25);
                }
            }

            return return_val;
        }

        protected override void CheckAttacks()
        {
            Attack atk = null;
            // Picking runs only when no turn is in progress and either the player is in range or a
            // strong attack is due.
            if (hasTurned && (canAttack || strongAttackTimer >= strongAttackTime))
            {
                CheckMovelist(out atk);
                if (atk != null)
                {
                    attackProcessor.InitiateAttack(atk, Animator, 0);

                    // The summon is recognised by reference to its shared static Attack.
                    if (atk == centaurAttacksStrong[1].Item) //Summon
                    {
                        AudioManager.PlaySound("CentaurLaugh", RNG.GetF(0.9f, 1.0f), 0, worldCollider.getCenter);
                    }

                    stateFight = CreatureStateFight.attack;
                    HyperArmour = atk.HyperArmour;
                }
            }
            else if (!canAttack || atk == null)
            {
                stateFight = CreatureStateFight.none;
            }



            if (attackProcessor.attack != null)
            {
                if (attackProcessor.frames == attackProcessor.attack.PushOnFrame)
                {
                    attackPush = attackProcessor.GetPush();
                }
                // Refilled to timeBetweenAttacks on every frame an attack is active.
                timeBetweenAttacksTimer = timeBetweenAttacks;
            }
            ProcessAttacks();

        }


        protected override void CheckMovelist(out Attack preparedAttack)
        {
            preparedAttack = null;
            // No pick while an attack is running or during the stun.
            if (attackProcessor.Active || vulnerableTime > 0)
                return;


            WeightedItem<Attack> attack = null;


            // Picks only while facing the player.
            if (facingRight && PlayerIsOnRightSide() || (!facingRight && !PlayerIsOnRightSide()))
            {

                if (strongAttackTimer >= strongAttackTime)
                {
                    // The timer resets and the per-attack flags clear whenever a strong attack
                    // comes due, even if the checks below end with no attack.
                    strongAttackTimer = 0;
                    attack = WeightedItem<Attack>.LoopWeightedItem(centaurAttacksStrong);
                    summoned = crashed = false;
                    pillars.RemoveAll(b => b.Remove);

                    bool notTooManyPillars = true;

                    // The charge needs the boss inside a type-0 AI helper; otherwise the summon is
                    // used instead.
                    if (attack == centaurAttacksStrong[0] && !FunctionDump.CheckIfInsideAIHelper(worldCollider, 0))
                    {
                        notTooManyPillars = false;
                        //skip charge
                        attack = centaurAttacksStrong[1];
                    }

                    // With more than two pillars left, a summon becomes a charge, or nothing at
                    // all if the charge was already ruled out.
                    if (attack == centaurAttacksStrong[1] && pillars.Count > 2)
                    {
                        if (notTooManyPillars)
                        {
                            attack = centaurAttacksStrong[0];
                        }
                        else
                        {
                            attack = null;
                        }
                    }
                }

                // A normal attack is used when the player is in range and no strong attack was
                // picked.
                if (canAttack && attack == null)
                {
                    Colliders.Rect selfColliderExtended = Collision.MakeCopyOfRect(worldCollider);

                    if (facingRight)
                    {
                        selfColliderExtended.setOffset((selfColliderExtended.getWidth) + 16, 0);
                    }
                    else
                    {
                        selfColliderExtended.setOffset(-(selfColliderExtended.getWidth) - 16, 0);
                    }

                    // If ground lies one collider width plus 16 ahead, or the player is within
                    // 160, the swing is forced; otherwise a weighted pick chooses between swing
                    // and shockwave.
                    if (Collision.CollisionWithGround(selfColliderExtended, new Vector2()) || distToPlayerOnX <= 160)//the "distToPlayerOnX <= 160" keeps the poke when the player is right in front of the boss, on stairs with false ground
                    {
                        preparedAttack = centaurAttacksNormal[0].Item;
                        shockwaved = false;
                    }
                    else
                    {
                        attack = WeightedItem<Attack>.LoopWeightedItem(centaurAttacksNormal);
                        shockwaved = false;
                    }
                }

                if (attack != null)
                {
                    preparedAttack = attack.Item;
                }
            }

        }



        protected override void HandleAnimStates()
        {
            // During the stun the crash pose is left alone; at 21 frames left its sub loop is
            // released so the animation can play out.
            if (vulnerableTime > 0)
            {
                if (vulnerableTime == 21)
                {
                    Animator.subLoop = false;
                }
                return;
            }

            // Plays the turn animation and returns early until frame 4, where the facing flips.
            if (!hasTurned)
            {
                Animator.SetAnimation(Animator.AnimationCache["turn"], true, false);
                if (Animator.GetFrameIndex >= 4)
                {
                    hasTurned = true;
                    facingRight = !facingRight;
                    Animator.SetAnimation(Animator.AnimationCache["idle"], true, false);
                }
                else
                {
                    return;
                }
            }
            // Run and idle animations are set only on the ground, with no attack running and no
            // fight state.
            if (!attackProcessor.Active && stateGen == CreatureStateGen.alive && collisions.airTime <= 0 && stateFight == CreatureStateFight.none)
            {
                if (stateMove == CreatureStateMove.walk && moveTime >= 1)
                {
                    Animator.SetAnimation(Animator.AnimationCache["run"], true, false);
                }
                else if (stateMove == CreatureStateMove.stand)
                {
                    Animator.SetAnimation(Animator.AnimationCache["idle"], true, false);
                }
            }
        }



        public override void Die()
        {
            // Runs once per death. The Update death run needs dead, not dying.
            if (stateGen == CreatureStateGen.dying || stateGen == CreatureStateGen.dead) { return; }
            if (CheckIfFinallyDead())
            {
                stateGen = CreatureStateGen.dead;
            }
            else
            {
                stateGen = CreatureStateGen.dying;
            }

            vulnerableTime = stun = invisFrames = 0;

            hasTurned = true;

            stateMove = CreatureStateMove.stand;
            stateFight = CreatureStateFight.none;
            horizMove = HorizMove.none;

            Velocity = Vector2.Zero;

            killedEnemies = false;   killtimer = 2;

            invisFrames = hyperArmourFlash = 0;

            // Records the kill key, so Reset keeps a non-respawning boss dead.
            if (!shouldRespawn)
            {
                dontReset = true;

                if (!GameManager.KilledUniqueEnemies.Contains(Name + roomID + startingPosition))
                {
                    GameManager.KilledUniqueEnemies.Add(Name + roomID + startingPosition);
                }
            }

            attackProcessor.EndAttack(true);
            vulnerableTime = 0;

            // Turn is called after the attack ends and stateFight is cleared, as it only starts a
            // turn when those hold; facing left is what the death run in Update needs.
            if (facingRight)
            {
                Turn();
            }




            AudioManager.PlaySound("CentaurDeath", 0.8f, 0f);

            summoned = crashed = false;

            unmoveable = false;
            charLock = false;
            hurt = stun = vulnerableTime = 0;
            constantPush = Vector2.Zero;
            constantPushTimer = 0;


            Velocity = Vector2.Zero;

            GameManager.BossCentaurKilled = true;
            // The no-damage flag is set only if the player took no hit in this room.
            if (!GameManager.GetPlayer().TookHitInThisRoom)
            {
                GameManager.BossCentaurNoDamage = true;
            }
            Camera.SetCameraTarget(this, new Vector2(Width * 0.5f, 32), true, 12);


        }

        public void DelayedMusic()
        {
            RoomManager.instance.KillAllEnemies(false);
        }



        void CheckIfChargingThroughPillars()
        {
            if (attackProcessor.attack != null)
            {
                if (attackProcessor.attack.Name == "BossCharge")
                {
                    // From charge frame 4, any pillar overlapping the boss collider takes 1000
                    // damage, once for each boss hitbox whose Data is 2 or 4.
                    if (Animator.GetFrameIndex >= 4)
                    {
                        foreach (Boss1StoneThing p in pillars)
                        {
                            foreach (Colliders.Rect r in Hitboxes)
                            {
                                if (r.Data == 2 || r.Data == 4)
                                {
                                    if (Collision.Between(worldCollider, p.worldCollider))
                                    {
                                        p.TakeDamage(1000, facingRight, AFlag.empty);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        void Turn()
        {
            // Starts a turn only when idle and unhurt. charLock stops the boss in UpdateAI, and
            // hasTurned false hands the turn over to HandleAnimStates.
            if (stateFight == CreatureStateFight.none && !attackProcessor.Active && stun <= 0 && hurt <= 0 && hasTurned)
            {
                canAttack = false;
                charLock = true;
                hasTurned = false;
            }
        }

        public static void Poke()
        {
        }

        /// <summary>
        /// Ignores all knockback.
        /// </summary>
        public override void Knockback(Vector2 PushAmount)
        {
            return;
        }

    }
}
