/*
 * A rising bubble projectile that only lives inside water. Each frame it checks the current room's
 * Water objects, drifts up 0.2 pixels, and explodes once it no longer overlaps any water. Its
 * shared attack does no damage. On touching the player it either bubbles a player already in water
 * or sets off a bubble explosion, and it removes the bubble in both cases. Perfect blocks reflect
 * it the same way the fish scale is reflected, and any damage simply removes it.
 */
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using LanneRia.Colliders;
using LanneRia.GameObjects;

namespace LanneRia.GameObjects
{
    public class EnemyWaterBubble : Enemy
    {
        static Animation anim_idle;
        static Attack atk;

        static float r = 165f / 255f;
        static float g = 44f / 255f;
        static float b = 44f / 255f;

        bool DONOTREMOVE;
        int DONOTREMOVEFRAMES;

        public EnemyWaterBubble(Vector2 position, int width, int height, float hp = 888, bool faceRight = true)
        {
            Init(position, width, height, hp, faceRight);
            drawColor = Color.White;
        }

        public override void Init(Vector2 position, int width, int height, float hp = 1, bool faceRight = true)
        {
            if (anim_idle == null)
                anim_idle = Animation.Load("waterbubble.xml", "Content//Textures//Enemy//Ridgeboss//");
            if (atk == null)
            {
                atk = new Attack();
                atk.Anim = anim_idle;
                atk.Damage = 0f;
                atk.StunValue = 0;
                atk.PushOnFrame = 0;
                atk.EndBuffer = 0;
                atk.EnemyPush = Vector2.Zero;
                atk.SelfPushOnHit = Vector2.Zero;
                atk.AtkElement = AttackElement.None;
                atk.FreezeFrame = 0;
                atk.InvicibilityFrames = 0;
                atk.Name = "water";
                atk.ShakeDef = 0;
                atk.HitsparkID = -1;
                // Runs on hit with attacker a and defender d; the bubble is removed even when the
                // defender is not the player or is in knockback.
                atk.Extend_OnHit =
                    (a, d, f) =>
                    {
                        // A player already in knockback gets no bubble effect from this hit.
                        if (!d.GetKnockback() && d.type == CreatureType.player)
                        {
                            if (d.inWater)
                                d.AddStatus(Status.Bubbled, 600);
                            else
                                StatusEffect.BubbleExplosion(a.Position, d, true);
                        }
                        a.Remove = true;
                    };
                // Unblockable, and without blood effects on hit.
                atk.AFlags = AFlag.unblockable | AFlag.no_blood;
            }
            makeHitSound = true;
            bleeds = false;
            ignoreCreatureJumpOn = true;
            ignoreCreaturePushing = true;
            stateGen = CreatureStateGen.alive;
            Width = width;
            Height = height;
            Position = position;
            Name = "Scale";
            gameobjType = GOType.monster;
            HP = startingHP = hp;
            facingRight = faceRight;
            NoCollisions = true;
            startingPosition = Position;
            speed = 3f;
            Weight = 40f;
            drawHP = false;
            Velocity = Vector2.Zero;
            Grappleable = false;
            Position = position;
            SetHitboxes();
            deathvanishTime = 0;
            collisions.Reset();
            attackProcessor.InitiateAttack(atk, Animator);
            attackProcessor.QueueSubloop(1, atk.GetAnimation().GetDuration() - 2, 9999999);
            type = CreatureType.attack;
            drawZ = 0.6f;
            dontUseMove = true;
            DONOTREMOVE = false;
            DONOTREMOVEFRAMES = 0;
        }

        /// <summary>
        /// Explodes at the player only when t is above 2; otherwise the bubble just disappears.
        /// </summary>
        public void Explode()
        {
            if (t > 2)
                StatusEffect.BubbleExplosion(Position, Player, false);
            Remove = true;
        }

        public override void Update()
        {
            inWater = false;
            fullyUnderwater = false;
            // Stops at the first overlapping water. fullyUnderwater needs the bubble's top more
            // than 4 pixels below the water's top, e.g. a top at 104 against a water top of 99.
            foreach (var water in RoomManager.instance.currentRoom.extraObjects.OfType<Water>())
            {
                if (Collision.Between(water.Collider, worldCollider))
                {
                    // Being in water clears burning.
                    ClearStatus(Status.Burn);
                    inWater = true;
                    if (worldCollider.getTop - 4 > water.Collider.getTop)
                        fullyUnderwater = true;
                    break;
                }
            }

            // Fetched before the water check so Explode targets the current player.
            Player = GameManager.GetPlayer();
            stun = hurt = 0;
            constantPush = pushVector = Vector2.Zero;
            Velocity = -Vector2.UnitY * 0.2f;
            Position += Velocity;
            cleanPos = oldPosition = Position;

            // Explode runs before ProcessAttacks, so a bubble that has left the water still has
            // its attack processed in that same frame.
            if (!inWater)
                Explode();

            ProcessAttacks();

            // For four updates after a perfect block this undoes removal, whether it came from a
            // hit or from leaving the water.
            if (DONOTREMOVE)
            {
                attackProcessor.Hit = false;
                Remove = false;
                DONOTREMOVEFRAMES++;
                if (DONOTREMOVEFRAMES > 3)
                    DONOTREMOVE = false;
            }

            base.Update();
        }

        public override void DealtDamageTo(Creature defender)
        {
            if (type == CreatureType.player)
            {
                float d = defender.HP;
            }
        }

        protected override void CheckCollisions()
        {
        }

        public override void DefenderBlocked(bool perfect)
        {
            if (perfect)
            {
                // Become good
                gameobjType = GOType.player;
                type = CreatureType.player;
                facingRight = !facingRight;
                attackProcessor.Hit = false;
                Remove = false;
                DONOTREMOVE = true;
            }
        }

        public override void TakeDamage(Attack atk, bool right, AFlag flags)
        {
            Remove = true;
        }

        public override void TakeDamage(float damage, bool right, AFlag flags)
        {
            Remove = true;
        }

        public static void Poke()
        { }
    }
}
