/*
 * Runs a final-boss vertical beam as a plain GameObject with its own AnimationHandler. It goes
 * through three stages. First it waits superdelay ticks unseen, optionally following the player's
 * X. Then it spends delay ticks as a thin warning line with particles. Then it strikes: the sound
 * plays, the animation restarts, and a tall rectangle is tested against the player's hitboxes on
 * the strike tick and for 5 more ticks. The beam is removed when its animation stops after the
 * strike, or at once when the boss is in neither phase 1 nor phase 2.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using LanneRia.Colliders;

namespace LanneRia.GameObjects
{
    public class _Vertical_Blast : GameObject
    {
        static Animation anim_idle;
        static Animation anim_idle2;
        bool struck;
        /// <summary>
        /// Hides the inherited Animator. It is created in the constructor before Init, because Init
        /// calls SetAnimation on it.
        /// </summary>
        private new AnimationHandler Animator;
        int delay;
        int superdelay;
        /// <summary>
        /// A value of 1 selects the first animation, yellow-green particles and the phase 1 sound.
        /// Any other value selects the phase 2 set.
        /// </summary>
        int phase;
        bool track;
        /// <summary>
        /// The number of ticks after the strike tick that still test for hits. Init sets it to 5,
        /// so the player is tested on 6 ticks in all.
        /// </summary>
        int dmgtime;
        EnemyBossFinal boss;
        public _Vertical_Blast(EnemyBossFinal b, int p, Vector2 position, int width, int height, float hp = 999, bool faceRight = true, int delay0 = 0, int superdelay0 = 0, bool track0 = false)
        {
            boss = b;
            phase = p;
            drawColor = Color.White;
            delay = delay0;
            track = track0;
            superdelay = superdelay0;
            Animator = new AnimationHandler();
            Init(position, width, height, hp, faceRight);
        }
        public void Init(
            Vector2 position, int width, int height, float hp = 1,
            bool faceRight = true)
        {
            if (anim_idle == null)
            {
                anim_idle = Animation.Load("fboss_verticalblast.xml",
                    "Content//Textures//Enemy//FinalBoss//");
            }
            if (anim_idle2 == null)
            {
                anim_idle2 = Animation.Load("fb_phase2_vertb.xml",
                    "Content//Textures//Enemy//FinalBoss//");
            }
            drawZ = 0.7f;
            Position = position;
            gameobjType = GOType.projectile;
            Position = position;
            struck = false;
            Animator.SetAnimation(phase == 1 ? anim_idle : anim_idle2, true, true, 0, false);
            this.dmgtime = 5;
        }

        //main loop
        public override void Update()
        {
            // A null boss skips this check, so such a beam runs without depending on a boss phase.
            if (this.boss != null && boss.phase != 1 && boss.phase != 2)
            {
                Remove = true;
                return;
            }
            Color clr = this.phase == 1 ? Color.YellowGreen : Color.Crimson;
            Player plyr = GameManager.GetPlayer();

            // Returns before animating, so the beam stays frozen and, in Draw, hidden for the
            // whole pre-delay.
            if (superdelay > 0)
            {
                if (track)
                    Position.X = plyr.Position.X;
                superdelay--;
                return;
            }

            if (!struck && delay <= 0)
            {
                // Tracking beams do not trigger the boss's thunder flash.
                if (!track)
                    EnemyBossFinal.thunderFlash = true;
                struck = true;
                Animator.subLoop = false;
                Animator.SetAnimation(phase == 1 ? anim_idle : anim_idle2, true, true, 0, false);
                AudioManager.PlaySound(this.phase == 1 ? "FB_Phase1_BeamVert" : "FB_Phase2_BeamVert", RNG.GetF(0.9f, 1f), RNG.GetF(-0.1f, 0.1f), 0f, false);

                // Tests a 30 px wide rectangle from 1280 px above the origin to 8 px below it,
                // using only player hitboxes whose Data is 1.
                if (Collision.CollisionAgainstListOfRects(new Rect(
                    Position - new Vector2(15f, 1280f),
                    Position + new Vector2(15f, 8f), 0),
                    GameManager.GetPlayer().Hitboxes.FindAll((r) => { return r.Data == 1; })))
                {
                    // Knocks the player away from the beam's centre line: 3 px/tick sideways and 3
                    // upward.
                    bool right = GameManager.GetPlayer().Position.X > Position.X;

                    GameManager.GetPlayer().FudgeHit(
                        3f, 10, 50, AttackElement.Slash, -1, Position,
                        right, 0, 10, AFlag.empty);

                    GameManager.GetPlayer().Knockback(new Vector2(right ? 3 : -3, -3f));
                }
            }
            else if (!struck)
            {
                delay--;
                Animator.SetSubLoop(0, 0, 600000);
                SimpleParticleSystem.CreateSimpleParticle(
                    ContentBank.instance.pixel, new Color(clr, RNG.GetF(0.75f, 1f)),
                    Position - new Vector2(0, RNG.GetF(0f, 1024f)),
                    RNG.UnitCircle() * RNG.GetF(0f, 0.3f), 30, 10);
            }
            else if (this.dmgtime > 0)
            {
                // After the strike tick the test rectangle widens to 44 px (±22).
                if (Collision.CollisionAgainstListOfRects(new Rect(
                    Position - new Vector2(22f, 1280f),
                    Position + new Vector2(22f, 8f), 0),
                    GameManager.GetPlayer().Hitboxes.FindAll((r) => { return r.Data == 1; })))
                {
                    bool right = GameManager.GetPlayer().Position.X > Position.X;

                    GameManager.GetPlayer().FudgeHit(
                        3f, 10, 50, AttackElement.Slash, -1, Position,
                        right, 0, 10, AFlag.empty);

                    GameManager.GetPlayer().Knockback(new Vector2(right ? 3 : -3, -3f));
                }
                this.dmgtime--;
            }
            Animator.Animate();
            // Removed once the strike animation has finished playing.
            if (struck && !Animator.playing)
            {
                Remove = true;
            }
        }
        public override void Draw(SpriteBatch spriteBatch)
        {
            if (superdelay > 0) return;
            // Draws the beam as 8 copies of the frame stacked upward, each one frame height minus
            // 4 px above the last, so they overlap by 4 px. For a 100 px frame the copies sit 96
            // px apart.
            if (delay <= 0)
            {
                Texture2D spr = Animator.GetTexture();
                if (spr != null)
                {
                    for (int i = 0; i < 8; i++)
                    {
                        spriteBatch.Draw(spr, Position - new Vector2(0, Animator.GetTextureRectangle().Height - 4) * i, Animator.GetTextureRectangle(),
                                   drawColor, 0f, Animator.GetOffset(), 1f, SpriteEffects.None, this.drawZ);
                    }
                }
            }
            else
            {
                Debug.DrawLine(spriteBatch, new Color((this.phase == 1 ? Color.YellowGreen : Color.Crimson), 0.5f), Position, Position - new Vector2(0, 2048f), RNG.GetF(0.5f, 2.5f));
            }
        }


    }
}
