/*
 * Runs one creature's attacks tick by tick. InitiateAttack resets all per-attack state and starts
 * the animation. Process is then called every tick: it gathers targets, tests attack rects against
 * defender hitboxes, sends block, hit, critical or grapple results to the Attack, advances frames,
 * loops a sub-range and ends the attack once frames passes totalDuration. EndAttack turns the
 * outcome into Stunleft, which CanNormalAttack and GetAttackFrameType read. Grapple state is
 * copied onto the victim's own processor and cleared from it again, and a pseudo attack can run
 * hit tests with its own rects while no real attack is Active.
 */
using Microsoft.Xna.Framework;
using System.Collections.Generic;
using LanneRia.Colliders;
using LanneRia.GameObjects;
using System.Linq;

namespace LanneRia
{
    public class AttackProcessor
    {
        /// <summary>
        /// Defenders struck by the current attack; while Hit is latched, Process skips further
        /// contact with anyone in this list.
        /// </summary>
        public List<Creature> HitCreatures = new List<Creature>();
        /// <summary>
        /// Defenders that blocked the current attack; while Blocked is latched, Process skips
        /// further contact with them.
        /// </summary>
        public List<Creature> BlockCreatures = new List<Creature>();

        /// <summary>
        /// Current attack, null between attacks; EndAttack clears it.
        /// </summary>
        public Attack attack;
        public Attack nextAttack;
        /// <summary>
        /// Created once in the constructor and reused; SetPseudoAttack copies data into this
        /// instance instead of replacing it.
        /// </summary>
        public PseudoAttack pseudoAttack;
        public Creature Master;
        /// <summary>
        /// Set by CalculateLength; Process ends the attack once frames is greater than this.
        /// </summary>
        public int totalDuration;
        /// <summary>
        /// Attack-local time, advanced in Process only when the attack has an animation; SkipTo and
        /// the subloop can move it backwards or forwards.
        /// </summary>
        public int frames;
        /// <summary>
        /// Set by EndAttack and decremented on every Process call, even when idle, so it can go
        /// below zero; CanNormalAttack needs it at zero or below.
        /// </summary>
        public int Stunleft;

        // state
        public bool Active;
        public int damageBonus;
        /// <summary>
        /// Latched for the attack: set when a block connects and cleared only by a Multihit frame
        /// or InitiateAttack.
        /// </summary>
        public bool Blocked;
        public bool Whiffed;
        /// <summary>
        /// Latched for the attack: set when anything connects and cleared only by a Multihit frame
        /// or InitiateAttack.
        /// </summary>
        public bool Hit;
        public bool StallAttack;
        /// <summary>
        /// While true, Process keeps frames inside subLoopStart..subLoopEnd.
        /// </summary>
        public bool subloop;
        /// <summary>
        /// Set by QueueSubloop; Process turns it into subloop once frames reaches subLoopStart.
        /// </summary>
        public bool queueSubloop;
        public int subLoopStart;
        public int subLoopEnd;
        public bool Fired;
        public bool PseudoAttack;
        public List<Rect> pseudoAttackRects;
        /// <summary>
        /// Ticks left in the current loop; decremented each looping tick, and the loop stops when
        /// it drops below zero.
        /// </summary>
        private int subloopDuration;
        /// <summary>
        /// ORed into every GetFlags result; cleared by both InitiateAttack and EndAttack.
        /// </summary>
        public AFlag extraFlags;
        /// <summary>
        /// Counts every Process tick of an attack or pseudo attack, unaffected by SkipTo, subloop
        /// rewinds or a missing animation.
        /// </summary>
        public int framesAbsolute;
        /// <summary>
        /// Merged into the attack rects for a single Process call, then emptied.
        /// </summary>
        public List<Rect> additionalRects;
        /// <summary>
        /// Once a grapple succeeds, Process stops all collision tests for the rest of the attack.
        /// </summary>
        public bool confirmGrapple;
        /// <summary>
        /// Keeps the super flash to one firing per attack, even when a subloop brings frames back
        /// to SuperMoveFlash.
        /// </summary>
        public bool superFlashDone;

        /// <summary>
        /// Ticks of grapple left; Process releases the grapple when it reaches zero or less.
        /// </summary>
        public int GrappleDuration;
        /// <summary>
        /// Grappling is set on the attacker's processor and Grappled on the victim's, by SetGrapple
        /// and SetGrappleVictim.
        /// </summary>
        public bool Grappling;
        public bool Grappled;
        public Creature grappleTarget;
        public Creature grappleMaster;
        /// <summary>
        /// Counts every Process call, including idle ones; reset by InitiateAttack.
        /// </summary>
        public int t;
        /// <summary>
        /// Counts ticks in which the attack connected, not creatures: two targets struck on the
        /// same tick add one.
        /// </summary>
        public int totalHits;

        /// <summary>
        /// When true, jump and dash cancels are always allowed and any listed follow-up gets the
        /// startup skip offset.
        /// </summary>
        public bool freeCancel;

        public int subloopTimeLeft
        {
            get { return subloopDuration; }
        }

        //automaking a new atkprocessor

        public AttackProcessor(Creature master0)
        {
            Master = master0;

            pseudoAttack = new PseudoAttack();

            additionalRects = new List<Rect>();
        }

        /// <summary>
        /// Write-only access to frames; the animation is not moved, unlike SkipTo.
        /// </summary>
        public int setFrames
        {
            set { frames = value; }
        }

        /// <summary>
        /// Starts a ne attack, resetting the attackProcesser to the default settings.
        /// </summary>
        /// <param name="newAttack">the attack to be started.</param>
        /// 
        public void InitiateAttack(Attack newAttack, AnimationHandler animator, int offSet = 0)
        {
            if (attack != null) EndAttack(false);
            superFlashDone = false;
            attack = newAttack;
            GrappleDuration = 0;
            Grappling = Grappled = false;
            grappleTarget = grappleMaster = null;
            attack.Initiate(Master, null);
            Stunleft = 0;

            Blocked = false;
            Whiffed = false;
            Hit = false;
            Fired = false;
            Active = true;
            // Needs attack assigned first, since the length comes from its animation frames.
            CalculateLength();
            damageBonus = 0;
            frames = 0;

            if (attack.Anim != null)
            {
                animator.SetAnimation(attack.Anim, playNow: true, forceNew: true);
            }

            subloop = false;
            subLoopEnd = 0;
            subLoopStart = 0;

            additionalRects.Clear();
            confirmGrapple = false;

            pseudoAttack.Nuke();

            attack.AdditionalDamage = 0;

            t = 0;

            extraFlags = AFlag.empty;
            queueSubloop = false;

            // Same default as QueueSubloop; a subloop queued before InitiateAttack would have its
            // duration reset here.
            subloopDuration = 5000;

            pseudoAttack.active = false;
            framesAbsolute = 0;

            totalHits = 0;
            // An offset of zero or less leaves the attack at frame 0.
            if (offSet > 0) SkipTo(animator, offSet);

           //resetting this just in case it mangle a few attacks later
            if (attack.master == null)
            {
                attack.master = Master;
                Master.HyperArmour = attack.HyperArmour;
            }

            else
            {
                Master.HyperArmour = attack.HyperArmour;
            }

            freeCancel = false;

            HitCreatures.Clear();
            BlockCreatures.Clear();
        }

        /// <summary>
        /// Skip straight to a frame on the animation.
        /// </summary>
        /// <param name="animator">the animation to be 'skipped to'</param>
        /// <param name="offSet">the location being moved to</param>
        public void SkipTo(AnimationHandler animator, int offSet)
        {
            if (attack != null && offSet > 0)
            {
                int frameNo = animator.GetIndexAtTime(offSet);
                animator.SkipToFrame(frameNo);
                frames = offSet;
            }
        }

        /// <summary>
        /// The loop does not start at once: Process activates it when frames reaches start. For
        /// start 10, end 20, duration 30: when frames passes 20 it returns to 10, and the loop
        /// stops after 31 looping ticks, once the count drops below zero.
        /// </summary>
        public void QueueSubloop(int start, int end, int sloop_dur = 5000)
        {
            queueSubloop = true;
            subloopDuration = sloop_dur;
            subLoopStart = start;
            subLoopEnd = end;
        }

        /// <summary>
        /// Union of the attack's own flags, the bonus and extraFlags; with no attack only the bonus
        /// and extraFlags remain.
        /// </summary>
        public AFlag GetFlags(AFlag bonusFlags = AFlag.empty)
        {
            AFlag flags = AFlag.empty;
            if (attack != null)
            {
                flags |= attack.AFlags;
            }
            if (bonusFlags != AFlag.empty)
            {
                flags |= bonusFlags;
            }
            flags |= extraFlags;
            return flags;
        }

        /// <summary>
        /// True only when every bit of flag is present in the combined flags.
        /// </summary>
        public bool HasFlag(AFlag flag)
        {
            return (GetFlags() & flag) == flag;
        }

        /// <summary>
        /// Needs a current attack; attack is dereferenced without a check.
        /// </summary>
        public Animation GetAnimation()
        {
            return attack.Anim;
        }

        /// <summary>
        /// Keeps the caller's list itself, so when Process clears additionalRects after use, the
        /// caller's list is emptied as well.
        /// </summary>
        public void SetAdditionalRects(List<Rect> rect2)
        {
            additionalRects = rect2;
        }

        /// <summary>
        /// Ignored while a real attack is Active. The rects list is shared by reference, not
        /// copied.
        /// </summary>
        public void SetPseudoAttack(PseudoAttack newAtk)
        {
            if (Active)
                return;
            pseudoAttack.attackData = newAtk.attackData;
            pseudoAttack.active = true;
            pseudoAttack.lifeTime = newAtk.lifeTime;
            pseudoAttack.rects = newAtk.rects;
        }

        /// <summary>
        /// processes the current attack.
        /// </summary>
        public void Process(AnimationHandler animator)
        {
            t++;
            // si oui, on joue l'attaques
            if ((attack != null && Active) || (pseudoAttack.active && pseudoAttack.attackData != null))
            {
                Rect grappleAtk = null;

                // The same selection is used for targets, hit tests and callbacks below.
                Attack new_attack = Active ? attack : pseudoAttack.attackData;

                // FindAll builds a new list, so adding rects below does not touch Master.Hitboxes;
                // the pseudo attack's own list is used directly, so additions go into it.
                List<Rect> atkHitbox = Active ? Master.Hitboxes.FindAll(r => r.Data == 2 || r.Data == 4 || r.Data == 5 || r.Data == 8) : pseudoAttack.rects;

                List<GameObject> targetList = new List<GameObject>(); //the list of victims this attacks can hit

                if (additionalRects != null && additionalRects.Count > 0) //if something is different in the hitboxes manually (cuz by default it finds them from master's hitboxes)
                {
                    atkHitbox.AddRange(additionalRects);
                    additionalRects.Clear();
                }

                // Player attacks target monsters; any other attacker targets the player, plus
                // other creatures under friendly fire or turncloak.
                bool _playerAttack = Master.type == CreatureType.player;

                // Update runs every tick before hit tests and receives the current frames value.
                new_attack.Update(Master, null, frames);

                List<HitData> possibleCollision = new List<HitData>();

                bool AttackConnected = false;
                bool AttackBlocked = false;

                if (_playerAttack)
                {
                    // Monsters from both room lists are taken, unless their immunity list contains
                    // the attack's element.
                    foreach (var item in RoomManager.instance.currentRoom.roomObjects.OfType<Creature>())
                    {
                        if (item.gameobjType == GOType.monster)
                        {
                            // An empty immunity list skips the lookup; the result is the same as a
                            // failed Contains.
                            if (item.immunity.Count <= 0)
                            {
                                targetList.Add(item);
                            }

                            else if (!item.immunity.Contains(new_attack.AtkElement))
                                targetList.Add(item);
                        }
                    }

                    foreach (var item in RoomManager.instance.currentRoom.extraObjects.OfType<Creature>())
                    {
                        if (item.gameobjType == GOType.monster)
                        {
                            if (item.immunity.Count <= 0)
                            {
                                targetList.Add(item);
                            }

                            else if (!item.immunity.Contains(new_attack.AtkElement))
                                targetList.Add(item);
                        }
                    }
                }
                else
                {
                    // The player is added without an immunity check.
                    targetList.Add(GameManager.GetPlayer());
                    // Friendly fire or a positive turncloak adds every creature except the master
                    // that is not invulnerableToFriendlyFire, whatever its type.
                    if (HasFlag(AFlag.friendlyfire) || Master.turncloak > 0)
                    {
                        foreach (var item in RoomManager.instance.currentRoom.roomObjects.OfType<Creature>())
                        {
                            if (!item.invulnerableToFriendlyFire && item != Master)
                            {
                                if (item.immunity.Count <= 0)
                                {
                                    targetList.Add(item);
                                }

                                else if (!item.immunity.Contains(new_attack.AtkElement))
                                    targetList.Add(item);
                            }

                        }
                        foreach (var item in RoomManager.instance.currentRoom.extraObjects.OfType<Creature>())
                        {
                            if (!item.invulnerableToFriendlyFire && item != Master)
                            {
                                if (item.immunity.Count <= 0)
                                {
                                    targetList.Add(item);
                                }

                                else if (!item.immunity.Contains(new_attack.AtkElement))
                                    targetList.Add(item);
                            }

                        }
                    }
                }

                // After a confirmed grapple, no target is tested again for this attack.
                bool checkCollisions = !confirmGrapple;

                // Picks the rect that carries the victim: any Data 8 rect wins over Data 5 rects,
                // and within each kind the last one in the list is kept.
                if (Grappling)
                {
                    Rect atkToTest = null;
                    bool grappleFound = false;

                    foreach (var hb in atkHitbox)
                    {
                        if (hb.Data == 8)
                        {
                            atkToTest = hb;
                            grappleFound = true;
                        }
                        else if (hb.Data == 5 && !grappleFound)
                        {
                            atkToTest = hb;
                        }
                    }

                    if (atkToTest != null)
                        grappleAtk = atkToTest;
                }

                // Each target yields at most one block, hit or critical per tick.
                if (checkCollisions)
                    foreach (Creature creature in targetList)
                    {
                        // Candidates are collected per target, so one target's contacts never
                        // affect another's.
                        possibleCollision.Clear();

                        if (creature.invisFrames < 1)
                        {
                            // Defenders with an animation and hitboxes are tested rect against
                            // rect; otherwise their worldCollider stands in.
                            if (creature.Animator.currentAnim != null && creature.Hitboxes.Count > 0)
                            {
                                foreach (Rect atkHB in atkHitbox)
                                {
                                    foreach (Rect defHB in creature.Hitboxes)
                                    {
                                        // Defender rects with Data 2 or 4 are the kinds used here
                                        // as attack rects, so they are not treated as hurt areas.
                                        if (defHB.Data != 2 && defHB.Data != 4)
                                            if (Collision.Between(atkHB, defHB))
                                            {

                                                // A Data 5 attack rect always makes a grapple
                                                // candidate, even against a parrying defender.
                                                if (atkHB.Data == 5)
                                                {
                                                    possibleCollision.Add(new HitData(AttackType.grapple, Master, creature, atkHB, defHB));
                                                }
                                                else if (creature.stateFight != CreatureStateFight.parry && !creature.CheckForceParry(Master))
                                                {
                                                    if (defHB.Data == 6 && creature.type == CreatureType.boss)
                                                    {
                                                        possibleCollision.Add(new HitData(AttackType.block, Master, creature, atkHB, defHB));
                                                    }
                                                    else if (defHB.Data == 3)
                                                    {
                                                        possibleCollision.Add(new HitData(AttackType.critical, Master, creature, atkHB, defHB));
                                                    }
                                                    else
                                                        possibleCollision.Add(new HitData(AttackType.normal, Master, creature, atkHB, defHB));
                                                }
                                                else
                                                    possibleCollision.Add(new HitData(AttackType.block, Master, creature, atkHB, defHB));
                                            }
                                    }
                                }
                            }
                            else if (creature.invisFrames < 1)
                                foreach (Rect atkHB in Master.Hitboxes.FindAll(r => r.Data == 2 || r.Data == 4 || r.Data == 5))
                                {
                                    if (Collision.Between(atkHB, creature.worldCollider))
                                    {
                                        if (atkHB.Data == 5)
                                        {
                                            possibleCollision.Add(new HitData(AttackType.grapple, Master, creature, atkHB, creature.worldCollider));
                                        }
                                        else
                                            possibleCollision.Add(new HitData(AttackType.normal, Master, creature, atkHB, creature.worldCollider));
                                    }
                                }
                        }

                        if (possibleCollision.Count > 1)
                        {
                            possibleCollision.OrderBy(a => a.interactionType);
                        }
                        // Candidates are handled in list order; the first block, hit or critical
                        // result sets this and ends the loop for this target.
                        bool foundValidCollision = false;

                        foreach (var item in possibleCollision)
                        {
                            // Hit and Blocked still hold their values from earlier ticks here,
                            // because they are updated only after every target has been tested.
                            if ((Hit && HitCreatures.Contains(item.defender)) || (Blocked && BlockCreatures.Contains(item.defender)) || foundValidCollision) break;

                            // The overlap of the two rects is handed to the attack's handlers.
                            Rect hitbox = Collision.GetIntersectionRect(item.atk_Hitbox, item.def_Hitbox);
                            switch (item.interactionType)
                            {
                                case AttackType.block:
                                    // A block counts only if CheckBlockValidity passes and the
                                    // attack lacks guardbreaker; otherwise the contact becomes a
                                    // hit. The ref argument lets the check replace new_attack.
                                    if (Attack.CheckBlockValidity(ref new_attack, item.attacker, item.defender, GetFlags()) && !HasFlag(AFlag.guardbreaker))
                                    {
                                        new_attack.OnBlock(ref new_attack, item.attacker, item.defender, hitbox, GetFlags());
                                        AttackConnected = true;
                                        AttackBlocked = true;
                                        foundValidCollision = true;
                                        if (!BlockCreatures.Contains(item.defender))
                                            BlockCreatures.Add(item.defender);
                                    }
                                    else
                                    {
                                        new_attack.OnHit(item.attacker, item.defender, hitbox, GetFlags());
                                        AttackConnected = true;
                                        foundValidCollision = true;
                                        if (!HitCreatures.Contains(item.defender))
                                            HitCreatures.Add(item.defender);
                                    }
                                    break;
                                // Grapple candidates neither mark the attack as connected nor stop
                                // the loop, so a later candidate for the same target can still
                                // hit.
                                case AttackType.grapple:
                                    SetGrapple(item.attacker, item.defender, new_attack);
                                    break;
                                case AttackType.normal:
                                    new_attack.OnHit(item.attacker, item.defender, hitbox, GetFlags());
                                    AttackConnected = true;
                                    foundValidCollision = true;
                                    if (!HitCreatures.Contains(item.defender))
                                        HitCreatures.Add(item.defender);
                                    break;
                                case AttackType.critical:
                                    // A critical passes the critical flag as a bonus on top of the
                                    // usual flags.
                                    new_attack.OnHit(item.attacker, item.defender, hitbox, GetFlags(AFlag.critical));
                                    AttackConnected = true;
                                    foundValidCollision = true;
                                    if (!HitCreatures.Contains(item.defender))
                                        HitCreatures.Add(item.defender);
                                    break;
                                // A chip records the defender as hit without setting
                                // AttackConnected, so Hit stays unchanged.
                                case AttackType.chip:
                                    new_attack.OnChip(item.attacker, item.defender);
                                    if (!HitCreatures.Contains(item.defender))
                                        HitCreatures.Add(item.defender);
                                    break;
                            }
                        }
                    }

                // The latches only go from false to true here.
                if (!Hit)
                    Hit = AttackConnected;

                if (!Blocked)
                    Blocked = AttackBlocked;

                if (AttackConnected)
                    totalHits++;

                //cancelling hitstop
                foreach (var item in new_attack.Multihit)
                {
                    if (frames == item)
                    {
                        if (Master.hitStop <= 0)
                        {
                            Hit = false;
                            Blocked = false;
                        }
                    }
                }

                if (attack != null)
                {
                    // Fires once when frames equals SuperMoveFlash: plays a sound, adds two
                    // emitters at the master's top front corner with offsets mirrored by facing,
                    // and calls UltraFlash(24).
                    if (frames == attack.SuperMoveFlash && !superFlashDone)
                    {
                        superFlashDone = true;
                        AudioManager.PlaySound("AttackSpecial", RNG.GetF(.8f, .9f), RNG.GetF(-.1f, .1f));
                        var pos = Master.facingRight ? Master.worldCollider.getTopRightCorner : Master.worldCollider.getTopLeftCorner;

                        ParticleSystem.Get().emitters.Add(new Emitter(
                            ContentBank.instance.GetTexture("ultra_flash"),
                            pos + new Vector2(Master.facingRight ? -8 : 8, 8),
                            1,
                            64,
                            64,
                            9,
                            false,
                            3,
                            0,
                            0,
                            new Emission((Emission obj) =>
                            {
                                obj.maxAmount = 1;
                                obj.life = 30;
                                obj.Fire();
                            }
                            )));

                        ParticleSystem.Get().emitters.Add(new Emitter(
                            ContentBank.instance.GetTexture("ultra_flash2"),
                            pos + new Vector2(Master.facingRight ? -9 : 7, 1),
                            12,
                            428,
                            80,
                            7,
                            false,
                            3,
                            0,
                            0,
                            new Emission((Emission obj) =>
                            {
                                obj.maxAmount = 1;
                                obj.life = 30;
                                obj.Fire();
                            }
                            )));

                        GameManager.UltraFlash(24);
                    }
                    // Without an animation frames stays put; such attacks get totalDuration 500000
                    // from CalculateLength, so they do not time out here.
                    if (attack.Anim != null)
                        frames++;
                }

                // Ticked on every pass through this block, also while a real attack runs.
                pseudoAttack.Tick();
                framesAbsolute++;

                if (Active)
                {

                    // Activates a queued loop once the attack reaches its start frame.
                    if (queueSubloop && frames >= subLoopStart)
                    {
                        subloop = true;
                        queueSubloop = false;
                    }

                    if (subloop)
                    {
                        // With start 10 and end 20, frames becoming 21 sends it and the animation
                        // back to time 10.
                        if (frames < subLoopStart || frames > subLoopEnd)
                        {
                            frames = subLoopStart;
                            animator.SkipToFrame(animator.GetIndexAtTime(subLoopStart));
                        }

                        subloopDuration--;

                        if (subloopDuration < 0)
                            subloop = false;
                    }

                    // Si l'attaques est trop vielle, on la termine
                    if (frames > totalDuration)
                    {
                        if (Grappling) UnsetGrapple(attack);
                        EndAttack(false);
                    }
                }

                // Runs after a possible EndAttack this tick; grapple state is already cleared in
                // that case.
                if (Grappling)
                {

                    // Pins the victim to the centre of the carry rect each tick, shifted left by
                    // the victim's width when the master faces left. If that spot touches ground,
                    // the victim is placed level with the master's bottom instead.
                    if (grappleAtk != null)
                    {
                        var pos = grappleAtk.getCenter;
                        grappleMaster.Velocity.X = 0;
                        if (!grappleMaster.facingRight)
                            pos.X -= grappleTarget.worldCollider.getWidth;
                        grappleTarget.Position = pos;
                        if (Collision.CollisionWithGround(grappleTarget.worldCollider))
                        {
                            grappleTarget.Position.Y = grappleMaster.worldCollider.getBottom - grappleTarget.worldCollider.getHeight;
                        }

                        grappleTarget.Velocity = Vector2.Zero;
                    }
                    // Checked before the decrement: with GrappleDuration 3, the release comes on
                    // the fourth tick.
                    if (GrappleDuration <= 0)
                    {
                        UnsetGrapple(attack);
                    }
                    GrappleDuration--;
                }

            }

            // Decremented on every call; a stun of 5 set by EndAttack reaches zero five calls
            // later.
            Stunleft--;
        }

        /// <summary>
        /// Ignored for a null attack, a target that is not Grappleable or has no HP left, or while
        /// already grappling. If the victim cannot be marked, the attack is ended without its End
        /// callback.
        /// </summary>
        public void SetGrapple(Creature grappleMaster0, Creature grappleTarget0, Attack atk)
        {
            if (atk == null || !grappleTarget0.Grappleable || grappleTarget0.HP <= 0)
                return;

            if (Grappling)
            {
                return;
            }

            Grappled = Grappling = false;

            if (SetGrappleVictim(grappleMaster0, grappleTarget0, atk))
            {
                confirmGrapple = true;
                grappleTarget = grappleTarget0;
                grappleMaster = grappleMaster0;
                Grappling = true;
                GrappleDuration = atk.GrappleDuration;

                atk.GrappleStart(grappleMaster, grappleTarget, atk.AFlags);
            }
            else
            {
                EndAttack(true);
            }
        }

        /// <summary>
        /// Writes the grapple state onto the victim's own processor: Grappled, the same duration,
        /// and references to master and target. Fails if the victim has no processor or is not
        /// Grappleable.
        /// </summary>
        public bool SetGrappleVictim(Creature grappleMaster0, Creature grappleTarget0, Attack atk)
        {
            if (grappleTarget0.attackProcessor == null || !grappleTarget0.Grappleable)
                return false;
            grappleTarget0.attackProcessor.Grappled = true;
            grappleTarget0.attackProcessor.GrappleDuration = atk.GrappleDuration;
            grappleTarget0.attackProcessor.grappleMaster = grappleMaster0;
            grappleTarget0.attackProcessor.grappleTarget = grappleTarget0;
            return true;
        }

        /// <summary>
        /// GrappleEnd is called while the references are still set, and the victim is cleared
        /// before this side, because UnsetVictimGrapple reads grappleTarget.
        /// </summary>
        public void UnsetGrapple(Attack atk)
        {
            if (atk == null)
                return;

            atk.GrappleEnd(grappleMaster, grappleTarget, atk.AFlags);

            UnsetVictimGrapple(atk);

            grappleTarget = grappleMaster = null;
            Grappled = false;
            Grappling = false;
            GrappleDuration = 0;
        }

        /// <summary>
        /// Needs grappleTarget to be non-null; it clears all grapple fields on the victim's
        /// processor.
        /// </summary>
        public void UnsetVictimGrapple(Attack atk)
        {
            if (grappleTarget.attackProcessor == null)
                return;
            grappleTarget.attackProcessor.Grappled = false;
            grappleTarget.attackProcessor.Grappling = false;
            grappleTarget.attackProcessor.grappleTarget = grappleTarget.attackProcessor.grappleMaster = null;
            grappleTarget.attackProcessor.GrappleDuration = 0;
        }

        /// <summary>
        /// Terminate the current attack.
        /// </summary>
        /// <param name="emptyEnd">Determines whether the End function is called from the Attack class, or not.</param>
        public void EndAttack(bool emptyEnd = true)
        {
            if (attack != null)
            {
                if (Hit)
                {
                    Stunleft = attack.AttackStun;
                }
                else if (Blocked)
                {
                    Stunleft = attack.BlockStun;
                }
                else if (!Hit)// Whiffed
                {
                    Stunleft = attack.WhiffStun;
                }

                if (!emptyEnd)
                    attack.End(Master, null);
            }

            Active = false;
            attack = null;
            extraFlags = AFlag.empty;
        }

        /// <summary>
        /// Computes how long the duration of the attack should be.
        /// </summary>
        /// 
        public void CalculateLength()
        {
            if (attack != null)
            {
                if (attack.Anim == null)
                {
                    totalDuration = 500000;
                    return;
                }
                //lowest possible frame (last frame marker)

                totalDuration = attack.EndBuffer;

                foreach (Frame frame in attack.Anim.Frames.Values)
                {
                    totalDuration += frame.Duration + 1;
                }
            }
        }

        /// <summary>
        /// Allowed when idle, with freeCancel, with canJump, or with allowJumpCancel outside the
        /// normal phase (startup, recovery or stun). Only the attack's own flags are read, not
        /// extraFlags.
        /// </summary>
        public bool AllowJumpCancel()
        {
            if (!Active)
                return true;
            if (attack == null)
                return true;
            if (freeCancel)
                return true;
            if (attack.AFlags.HasFlag(AFlag.canJump))
                return true;
            if (attack.AFlags.HasFlag(AFlag.allowJumpCancel) && GetAttackFrameType() != AttackFrame.normal)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Same rules as AllowJumpCancel, without a canJump shortcut.
        /// </summary>
        public bool AllowDashCancel()
        {
            if (!Active)
                return true;
            if (attack == null)
                return true;
            if (freeCancel)
                return true;
            if (attack.AFlags.HasFlag(AFlag.allowDashCancel) && GetAttackFrameType() != AttackFrame.normal)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Needs no running attack and no stun left.
        /// </summary>
        public bool CanNormalAttack()
        {
            return (!Active && !(Stunleft > 0));
        }

        /// <summary>
        /// Checked in order startup, recovery, stun. With StartupFrames 5, RecoveryFrames 4 and
        /// totalDuration 20: frames 0–5 are startup, 16–20 recovery, and 6–15 normal unless
        /// Stunleft is positive.
        /// </summary>
        public AttackFrame GetAttackFrameType()
        {
            if (attack != null)
            {
                if (frames <= attack.StartupFrames)
                {
                    return AttackFrame.startup;
                }
                if (totalDuration - frames <= attack.RecoveryFrames)
                {
                    return AttackFrame.recover;
                }

                if (Stunleft > 0)
                    return AttackFrame.stun;

                return AttackFrame.normal;
            }
            return AttackFrame.none;
        }

        /// <summary>
        /// Needs frames past FramesBeforeFollowUp and newAttack.Name listed in Followups. The
        /// SkipRecovery types are allowed only in recovery; any other type except None is allowed
        /// at once. skipOffSet may be set even when the result is false.
        /// </summary>
        public bool CanCancelOutOf(Attack newAttack, out int skipOffSet)
        {
            FollowUpType fwp = FollowUpType.None;
            skipOffSet = 0;
            if (attack != null)
            {
                if (frames > attack.FramesBeforeFollowUp)
                {
                    if (attack.Followups.TryGetValue(newAttack.Name, out fwp))
                    {
                        switch (fwp)
                        {
                            case FollowUpType.SkipRecoveryToNormal:
                            case FollowUpType.SkipAnyToNormal:
                                skipOffSet = newAttack.StartupFrames;
                                break;

                            default:
                                if (freeCancel) skipOffSet = newAttack.StartupFrames;
                                break;
                        }


                        if (fwp == FollowUpType.SkipRecoveryToNormal || fwp == FollowUpType.SkipRecoveryToStartup)
                        {
                            if (GetAttackFrameType() == AttackFrame.recover)
                            {
                                return true;
                            }
                            return false;
                        }
                        else if (fwp != FollowUpType.None)
                            return true;
                    }
                }
                return false;
            }
            return false;
        }

        public bool IsMovementLocked()
        {

            // Strict bounds on both sides: LockStart 2 and LockEnd 6 lock frames 3, 4 and 5 only.
            return attack != null && (frames > attack.LockStart && frames < attack.LockEnd);

        }

        /// <summary>
        /// Zero when no attack is running.
        /// </summary>
        public float GetPush()
        {
            if (attack != null)
                return attack.CharPush;
            return 0;
        }
    }

    //Used to prevent collision within a single frame. 
    public struct HitData
    {
        public AttackType interactionType;
        public Creature attacker;
        public Creature defender;
        public Rect atk_Hitbox;
        public Rect def_Hitbox;

        public HitData(AttackType atkType, Creature atk, Creature def, Rect atk_r, Rect def_r)
        {
            attacker = atk;
            defender = def;
            atk_Hitbox = atk_r;
            def_Hitbox = def_r;

            interactionType = atkType;
        }
    }
}
