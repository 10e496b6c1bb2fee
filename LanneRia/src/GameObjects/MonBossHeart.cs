/*
 * Holds a spiral charge particle effect and the heart enemy of the monastery boss fight. The
 * spiral effect follows a creature and draws dots that spin while their distance shrinks, fading
 * in as they approach. The heart stays still and inert until its HP first changes. That first hit
 * starts the boss bar, music and title, and slows its timers. On death it stops the boss UI and
 * restores room music. It kills other enemies at once and again through a delayed event, then
 * records the kill in room and game flags.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using LanneRia.Colliders;

namespace LanneRia.GameObjects
{
    /// <summary>
    /// Each spot spins by its own W per frame while its distance is multiplied by speed, so a speed
    /// below 1 pulls it inward; spots at 0.1 or closer are dropped.
    /// </summary>
    class EFF_charge_spirals : EffectObject
    {
        int num;
        int maxlife;
        int maxrange;
        int minrange;
        float speed;
        Vector2 offset;

        /// <summary>
        /// X: Angle
        /// Y: Current distance
        /// Z: Max distance
        /// W: Angle movement per frame
        /// </summary>
        List<Vector4> spots;

        /// <summary>
        /// When set, the effect sits at this creature's position plus offset, with the X offset
        /// mirrored by its facing.
        /// </summary>
        Creature master;

        public EFF_charge_spirals(Creature c, Vector2 offset0, float speed0, int life0, int num0, Color drawCol = new Color(), int minrange0 = 3)
            : base(Vector2.Zero, drawCol)
        {
            master = c;
            life = maxlife = life0;
            num = num0;
            speed = speed0;
            minrange = minrange0;
            offset = offset0;
            spots = new List<Vector4>();

            // Seeds num0 spots at once; Update adds more each frame.
            while (num0 > 0)
            {
                NewSpot();
                num0--;
            }
        }

        void NewSpot()
        {
            // Start and max distance both equal life · random(0.2..1) · 3, e.g. life 60 with a
            // roll of 0.5 gives 90. The angle is random in 0..7 radians and the spin is ±0.1..0.3
            // per frame.
            float _max = (float)life * RNG.GetF(0.2f, 1f) * 3;
            spots.Add(
                new Vector4(
                    RNG.GetF(0f, 7f),
                    _max,
                    _max,
                    RNG.GetF(0.1f, 0.3f) * (RNG.Coinflip() ? -1 : 1)
                    ) );
        }

        public override void Update()
        {
            if (master != null)
            {
                Position = master.Position;
                Position.X += offset.X * (master.facingRight ? 1 : -1);
                Position.Y += offset.Y;
            }

            // New spots keep appearing only while more than a third of the effect's life remains.
            if (life > maxlife * 0.33f)
                NewSpot();

            // Vector4 is a struct and a foreach variable can't be assigned, so the list is rebuilt
            // with new values.
            var newspots = new List<Vector4>();
            foreach (var p in spots)
            {
                newspots.Add(new Vector4(
                    p.X + p.W,
                    p.Y * speed,
                    p.Z,
                    p.W));
            }
            spots.Clear();
            spots.AddRange(newspots);

            // With speed 0.9, a spot starting at 90 takes about 65 frames to fall to 0.1 or below.
            spots.RemoveAll((v) => v.Y <= 0.1f);

            base.Update();
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            float alpha = 0f;
            var r = new Rectangle(0, 0, 1, 1);
            // Six trail dots per spot, or one on low quality.
            var q = GameManager.instance.lowQ ? 1 : 6;
            foreach (var v in spots)
            {
                if (v.Z <= 0 || v.Y <= 0)
                    continue;

                // Zero at the spot's starting distance and full once it has moved halfway in: with
                // Z 90, Y 90 gives 0, Y 60 gives 0.67, and Y 45 or less gives 1.
                alpha = FunctionDump.Clamp(0f, (v.Z - v.Y) / (v.Z / 2f), 1f);
                
                for (int i = 0; i < q; i++)
                {
                    // Skips trail dots whose index exceeds the current distance, so fewer trail
                    // dots are drawn near the centre.
                    if (v.Y + i > v.Y * 2)
                        continue;

                    // Each trail dot lags i·0.3·W in angle and sits i·0.3 further out; minrange
                    // keeps every dot at least that far from Position.
                    r.X = (int)(Position.X + Math.Cos(v.X - v.W * i * 0.3f) * (minrange + v.Y + i * 0.3f));
                    r.Y = (int)(Position.Y + Math.Sin(v.X - v.W * i * 0.3f) * (minrange + v.Y + i * 0.3f));

                    // Dots are 3 pixels in the outer fifth of the travel, 2 in the next fifth, and
                    // 1 after that.
                    if (v.Y > v.Z * 0.8f)
                    {
                        r.Width = 3;
                        r.Height = 3;
                    }
                    else
                        if (v.Y > v.Z * 0.6f)
                    {
                        r.Width = 2;
                        r.Height = 2;
                    }
                    else
                    {
                        r.Width = 1;
                        r.Height = 1;
                    }

                    // Trail dots fade along the trail, their alpha divided by i+1.
                    spriteBatch.Draw(
                        ContentBank.instance.pixel,
                        r,
                        null,
                        new Color(drawColor, alpha / (i+1)),
                        0.0f,
                        Vector2.Zero,
                        SpriteEffects.None,
                        0.99f
                        );
                }
            }
        }
    }

    public class MonBossHeart : Enemy
    {
        static Animation animIdle;
        static Animation animDeath;

        public bool triggered;

        /// <summary>
        /// Called every AI update; until triggered, it holds horizontal velocity at zero.
        /// </summary>
        void CheckTrigger()
        {
            if (triggered)
                return;

            Velocity.X = 0;
            // Any change from starting HP, in practice the first damage, starts the fight.
            if (HP != startingHP)
            {
                triggered = true;
                GameManager.GetGameUI().SetBoss(this);
                AudioManager.PlayMusic("OST_MonasteryBoss", true, 0.66f, 0.05f, false);

                // Make attacks a little slower
                timeBetweenActionsTimer = timeBetweenActions * 2;
                timeBetweenAttacksTimer *= 2;

                ShowText.SetText("The Hierophant", 0.3f, Color.White, new Vector2(0f, 132f), 210, 0);
                ShowText.SetColorLerp(Color.Red, 150, 0.075f);
            }
        }

        public MonBossHeart(Vector2 position, int width, int height, float hp = 55f, bool faceRight = true)
        {
            Init(position, width, height, hp, faceRight);
            InitAnim();
        }

        public void InitAnim()
        {
            var p = "Content//Textures//Enemy//MonasteryBoss//";
            if (animIdle == null)
                animIdle = Animation.Load("bossheart.xml", p);
            if (animDeath == null)
                animDeath = Animation.Load("bossheart_burst.xml", p);
        }

        public override void Init(Vector2 position, int width, int height, float hp = 55f, bool faceRight = true)
        {
            Name = "心";
            drawZ = 0.28f;
            immunity.Add(AttackElement.Curse);
            Position = startingPosition = position;
            Width = width;
            Height = height;
            HP = startingHP = hp;
            drawHP = false;
            collisions.Reset();
            facingRight = faceRight;
            startFacingRight = facingRight;
            attackDistance = worldCollider.getWidth * 2;
            speed = 0.333f;
            Weight = 40f;
            drawColor = Color.White;
            playerFollowTime = 300f;
            timeBetweenActionsTimer = 0;
            timeBetweenActions = 30;
            timeBetweenAttacksTimer = 0;
            timeBetweenAttacks = 20;
            stunThreshold = 10;
            stunCap = 50;
            deathvanishTime = dvanishTimeMax = 99999;
            gameobjType = GOType.monster;
            fieryDeath = false;
            fieryDeathFires = 5;
            unmoveable = true;
            invulnerableToFriendlyFire = true;
            Player = GameManager.GetPlayer();
            rewardValue = 0;
            fixedGold = 0;
        }


        protected override void UpdateAI()
        {
            CheckTrigger();

            // Re-applied every AI update so the heart ignores pushing, jump-on, gravity and
            // collisions.
            ignoreCreaturePushing = true;
            ignoreCreatureJumpOn = true;
            ignoreGravity = 100;
            NoCollisions = true;
        }

        public void DelayedMusic()
        {
            RoomManager.instance.KillAllEnemies(false);
            AudioManager.PlaySound("BossDefeated");
        }

        public override void Die()
        {
            base.Die();

            GameManager.GetGameUI().StopBoss(false);
            AudioManager.PlaySound("Monastery_Heart_Burst");
            AudioManager.PlayMusic(RoomManager.instance.currentRoom.roomMusic, true, 0f, 0.1f, false);

            // DelayedMusic is added to the delayed events with a timer of 100, so enemies are
            // killed again and the defeat sound plays after the delay.
            GameManager.instance.game.SetDelayedEventsTimer(100);
            EventManager.DelayedEvents += DelayedMusic;
            // Also kills all enemies immediately, with a different argument from the delayed call.
            RoomManager.instance.KillAllEnemies(true);

            // We killed the boss of this area, pass it to the room manager
            if (RoomManager.instance.currentRoom.roomType == RoomType.boss)
            {
                RoomManager.instance.currentRoom.bossKilled = true;
            }
            // Set even when the room is not a boss room, unlike the room's bossKilled above.
            GameManager.BossMonasteryKilled = true;
            // A no-damage kill is recorded only if the player took no hit in this room.
            if (!GameManager.GetPlayer().TookHitInThisRoom)
                GameManager.BossMonasteryNoDamage = true;

            // The burst animation is set after base.Die has run.
            Animator.SetAnimation(animDeath, true, true, 0, false);
        }

        protected override void HandleAnimStates()
        {
            switch (stateGen)
            {
                case CreatureStateGen.alive:
                    // The idle sound plays whenever t is a multiple of 30.
                    if (t % 30 == 0)
                        AudioManager.PlaySound("Monastery_Heart_Idle");

                    // The idle animation restarts whenever the previous animation has stopped.
                    if (!Animator.playing)
                        Animator.SetAnimation(animIdle, true, false, 0, false);
                    break;
            }
        }

        public static void Poke()
        {

        }
    }    
}
