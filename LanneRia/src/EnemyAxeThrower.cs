using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using LanneRia.Colliders;


//Monster Axe Throwwer
//sees player = throw axes at them, jump towards them if far
//if player too close, jump away from them to keep distance

//WHATS EVIL IS THAT IT JUST ALWAYS SEES THE PLAYER LOOOOOOOL

namespace LanneRia
{
    namespace GameObjects
    {
      /// <summary>
      /// Throws axes at a visible player and jumps toward the player when far away or away from the
      /// player when close.
      /// </summary>
      class EnemyAxeThrower : Enemy
      {
        static Attack throwing;

        //jump stuff
        bool jumping;
        bool jumped;

        //what dir jumping
        byte jumpDir;
        Vector2 jumpStartVel;

        bool throwed;

        //Let us jump???
        public bool allowJumping = true;

        public EnemyAxeThrower(Vector2 position, int width, int height, float hp = 5, bool faceRight = true)
        {
            Init(position, width, height, hp, faceRight);
        }

        public override void Init(Vector2 position, int width, int height, float hp = 1, bool faceRight = true)
        {
            Name = "Axeman";

            Position = startingPosition = position;
            Width = width;
            Height = height;
            HP = startingHP = hp;
            drawHP = true;

            collisions.Reset();

            facingRight = startFacingRight = faceRight;
            // Ranges are 16 px units: 13 tiles of attack and vision reach, and a vision box 128 px
            // tall.
            attackDistance = 13 * 16;
            visionLength = 13 * 16;
            visionHeight = 64 * 2;
            speed = 0.333f;
            Weight = 40;

            drawColor = Color.White;
            rewardValue = 3;

            fixedGold = 2;
            playerFollowTime = 300f;
            
            timeBetweenActionsTimer = 0;
            this.timeBetweenActions = 30;
            timeBetweenAttacksTimer = 0;
            this.timeBetweenAttacks = 40;

            stunThreshold = 10;
            stunCap = 50;

            //let's give this slob an axe!
            ItemRewards.Add(new WeightedItem<ItemEnum>(ItemEnum.None, 0.40f));
            ItemRewards.Add(new WeightedItem<ItemEnum>(ItemEnum.Axe, 0.55f));
            ItemRewards.Add(new WeightedItem<ItemEnum>(ItemEnum.Boomerang, 0.05f));
            ItemChanceToGet = 3;

            string aniPath = "Content//Textures//Enemy//EnemyRanged//"; //assuming windoes

            Animator.AnimationCache.Add("idle", Animation.Load("enemyAxe_idle.xml", aniPath));
            Animator.AnimationCache.Add("jumpforward", Animation.Load("enemyAxe_jumph1.xml", aniPath));
            Animator.AnimationCache.Add("jumpbackward", Animation.Load("enemyAxe_jumph2.xml", aniPath));

            //make throw static
            if (throwing == null)
            {
              throwing = new Attack();
              throwing.Anim = Animation.Load("enemyAxe_throw.xml", aniPath);
              throwing.RecoveryFrames = 8;
              throwing.Damage = 1.5f;
              throwing.Name = "andmyax";
              throwing.StartupFrames = 2;
              throwing.EndBuffer = 4;
              throwing.EnemyPush = new Vector2(0f, 0f);
              throwing.LockStart = 0;
              // Movement stays locked for the whole throw animation.
              throwing.LockEnd = throwing.GetAnimation().GetDuration();
              throwing.WhiffStun = 20;
              throwing.CharPush = 0f;
              throwing.AtkHeight = AttackHeight.High;

              throwing.HyperArmour = 2.00f;
            }

            deathvanishTime = dvanishTimeMax = 35;
            type = CreatureType.enemyRanged;
            gameobjType = GOType.monster;
            fieryDeath = true;
            fieryDeathFires = 6;
            Player = GameManager.GetPlayer();

            //initial state
            jumping = false;
            jumped = false;
            jumpDir = 0;
            jumpStartVel = Vector2.Zero;
            throwed = false;
        }

        public override void Reset()
        {
            base.Reset();
            ignoreCreatureJumpOn = false;
            ignoreCreaturePushing = false;
            this.stateFight = CreatureStateFight.none;

            //initial state
            jumping = false;
            jumped = false;
            jumpDir = 0;
            jumpStartVel = Vector2.Zero;
            throwed = false;
        }

        //do same code as leaper-righthere
        public override bool CheckForceParry(Creature attacker)
        {
          // A forced parry happens when the attacker's bottom edge is above this enemy's upper
          // third, which covers attacks from above such as jumps onto its head.
          if (attacker.worldCollider.getBottom < worldCollider.getOneThird)
            return true;
          return false;
        }

        protected override void UpdateAI()
        {
            //stop all you're doing if you can't see player
            if (!this.canSeePlayer)
            {
                this.Standing();
                this.stateFight = CreatureStateFight.none;
                ignoreCreatureJumpOn = false;
                ignoreCreaturePushing = false;
            }
            //start updating AI
            else
            {
                //can we jump?
                if ((jumping == false) && //NOT JUMP
                    (this.attackProcessor.Active == false) && //NOT ATTACK
                    (RNG.OneChanceIn(10)) && //RANDOM CHANCE
                    (Collision.Between(this.Player.worldCollider, this.vision))) //player is in case
                {

                  //COPY EDGE CODE>>>>
                  {
                    //ughhh why did i FORGET ABOUT WALLS
                    this.collisions.onLeft = this.collisions.onRight = false;
                    // Wall flags are refreshed just before the jump choice, so a jump is never
                    // started into a wall.
                    Collision.GetWallCollisions(this, true);

                    //if jumping is allowed...
                    if (allowJumping)
                    {
                      //if the player is far, forward jump
                      if (this.distToPlayerOnX > 10f * 16)
                      {
                        //JUMP FORWARD
                        if (
                          //FACE RIGHT, RIGHT SIDE FREE, PLAYER RIGHT
                          (facingRight && collisions.onRight == false && (PlayerIsOnRightSide()))
                          //OR, FACE LEFT, LEFT SIDE FREE, PLAYER LEFT
                          || (!facingRight && collisions.onLeft == false && (PlayerIsOnRightSide() == false))
                          )
                        {
                          //set propper flags
                          jumpDir = 1;
                          jumping = true;
                          //cancel attack
                          attackProcessor.EndAttack(true);
                        }
                      }
                      //if the player close, backwards jump
                      else if (this.distToPlayerOnX < 5f * 16)
                      {
                        //JUMP BACKWARDS
                        if (
                          //FACE RIGHT, LEFT SIDE FREE, PLAYER RIGHT
                          (facingRight && collisions.onLeft == false && (PlayerIsOnRightSide()))
                          //OR, FACE LEFT, RIGHT SIDE EREE, PLAYER LEFT
                          || (!facingRight && collisions.onRight == false && (PlayerIsOnRightSide() == false))
                          )
                        {
                          //set propper flags
                          jumpDir = 2;
                          jumping = true;
                          //cancel attack
                          attackProcessor.EndAttack(true);
                        }
                      }
                    }
                    else
                      jumping = false;
                  }
                }

                //if not jump, then either attack or not
                if (jumping == false)
                {
                  //you can attack
                  this.Attacking();

                  //if your attack contain something
                  AttackMoves();
                }
                //else we jump
                else
                {
                  HandleJump();
                }
            }
            //always stand still
            {
              this.stateMove = CreatureStateMove.stand;
              this.StopMoving();
            }
        }

        //handle attack moves during code
        void AttackMoves()
        {
          //if not attack no move
          if (this.attackProcessor.Active == false) return;
          if (this.attackProcessor.attack == null) return;

          //you're in an attack, probably
          string atkname = attackProcessor.attack.Name;
          
          //swing code
          if (atkname == "andmyax")
          {
            ignoreCreatureJumpOn = false;
            ignoreCreaturePushing = false;
            stateFight = CreatureStateFight.attack;

            //on frame 26, throw
            if (attackProcessor.frames == 26)
            {
                if (throwed == false)
                {
                    throwed = true;
                    Vector2 thrPos = worldCollider.getCenter;
                    thrPos.Y -= 26;
                    if (facingRight == false) thrPos.X -= 8;
                    else thrPos.X -= 11;

                    Vector2 thrTarg = this.Player.worldCollider.getCenter;
                    // When the player is behind, the aim point is moved 2 px in front of this
                    // enemy, so the axe is never thrown backward.
                    if (facingRight == true && PlayerIsOnRightSide() == false)
                    {
                        thrTarg.X = worldCollider.getCenter.X + 2;
                    }
                    else if (facingRight == false && PlayerIsOnRightSide() == true)
                    {
                        thrTarg.X = worldCollider.getCenter.X - 2;
                    }

                    //i man have fun w this
                    RoomManager.instance.currentRoom.AddExtraEnemy(new EnemyAxe(
                      thrPos, thrTarg, RNG.GetF(0, 3 * 16)
                    ));
                }
            }
            //else reset
            else if (attackProcessor.frames < 26)
            {
                throwed = false;
            }

          }
        }

        //attack
        protected override void CheckAttacks()
        {
            Attack theatk = null;
            if (canAttack)
            {
                //see what you can attack
                this.CheckMovelist(out theatk);

                //if you can attack something
                if (theatk != null)
                {
                  //cancel any jump
                  jumping = false;
                  jumped = false;
                  jumpStartVel = Vector2.Zero;

                  int whatahit = 0;
                  if (attackProcessor.CanNormalAttack())
                  {
                      attackProcessor.InitiateAttack(theatk, Animator, 0);

                      //shield code and other interuppts
                      if (theatk.Name == "andmyax") stateFight = CreatureStateFight.attack;

                      HyperArmour = theatk.HyperArmour;
                  }
                  else if (attackProcessor.CanCancelOutOf(theatk, out whatahit))
                  {
                      attackProcessor.InitiateAttack(theatk, this.Animator, whatahit);

                      //shield code and other interuppts
                      if (theatk.Name == "andmyax") stateFight = CreatureStateFight.attack;

                      HyperArmour = theatk.HyperArmour;
                  }
                }
                //can't attack anything
                else
                {
                    //set state
                    stateFight = CreatureStateFight.none;
                }
            }
            //if you can't attack set state
            else if (!canAttack || theatk == null)
            {
                //set state
                stateFight = CreatureStateFight.none;
            }


            //push & timers if you are attacking
            if (attackProcessor.attack != null)
            {
                if (attackProcessor.frames == attackProcessor.attack.PushOnFrame)
                {
                    attackPush = attackProcessor.GetPush();
                }

                //reset attack timer
                this.timeBetweenAttacksTimer = this.timeBetweenAttacks + RNG.GetI(-12, 6);
            }
            this.ProcessAttacks();
        }

        //check movelist
        protected override void CheckMovelist(out Attack preparedAttack)
        {
            preparedAttack = null;

            //right now reset fight state, because some if add them
            this.stateFight = CreatureStateFight.none;

            //add atks
            if (canSeePlayer)
            {
                preparedAttack = throwing;
            }
        }

        public override void Die()
        {
            AudioManager.PlaySound("AxeDeath",
                RNG.GetF(0.6f, 0.7f),
                RNG.GetF(-0.15f, 0.15f), 0f, false);
            base.Die();
        }

        private void HandleJump()
        {
            //u jumpin
            switch (jumpDir)
            {
                //not jump no process
                case 0:
                    return;
                //forward jump (h1)
                case 1:
                    //are you still in jump1 anim, if not NW
                    if (Animator.currentAnimName == "axejumph1")
                    //now u jump (ez)
                    {
                        //frame 3 jump for ya
                        if ((Animator.GetFrameIndex == 3) && (jumped == false))
                        {
                            jumped = true;
                            jumpStartVel = new Vector2(((facingRight) ? 5 : -5), -3.5f);
                            this.Jump(jumpStartVel);
                        }

                        //if you are at the end at animation and falling, end it early
                        if ((Animator.GetFrameIndex >= 7) && (Animator.GetRemainingFrameDuration() <= 2) && (collisions.airTime <= 0))
                        {
                            jumping = jumped = false;
                        }
                    }
                    break;

                //backwards jump (h2)
                case 2:
                    //are you still in jump2 anim, if not NW
                    if (Animator.currentAnimName == "axejumph2")
                    //now oyu jump (ez)
                    {
                        //frame 3 jump for ya
                        if ((Animator.GetFrameIndex == 3) && (jumped == false))
                        {
                            jumped = true;
                            jumpStartVel = new Vector2(((facingRight) ? -5 : 5), -3.5f);
                            this.Jump(jumpStartVel);
                        }

                        //if you are at the end at animation
                        if ((Animator.GetFrameIndex >= 6) && (Animator.GetRemainingFrameDuration() <= 2) && (collisions.airTime <= 0))
                        {
                            jumping = jumped = false;
                        }
                    }
                    break;
            }
        }

        //jump
        private void Jump(Vector2 jumpVel)
        {
            attackProcessor.EndAttack(true);
            this.Velocity = jumpVel;
            //push during jump = 30% of horizontal momentum
            int times = (int)((25 * Math.Abs(jumpVel.Y) + 0.5f) / 6);
            this.SetConstantPush(new Vector2(jumpVel.X * 0.3f, 0), times);
        }

        //do animation
        protected override void HandleAnimStates()
        {

            //during attack or anything, don't animate; let attack code take over
            if (((this.attackProcessor.Active == true) || (stateGen != CreatureStateGen.alive)))
                return;

            //YOU JUMPIN
            if (jumping == true)
            {
                switch (jumpDir)
                {
                    //jump forward
                    case 1:
                        this.Animator.SetAnimation(this.Animator.AnimationCache["jumpforward"], true, false, 0, false);
                        break;

                    //jump backwards
                    case 2:
                        this.Animator.SetAnimation(this.Animator.AnimationCache["jumpbackward"], true, false, 0, false);
                        break;
                }
            }
            //YOU NO JUMPIN
            else
            {
                //idle
                if (this.collisions.airTime <= 0 && this.stateFight == CreatureStateFight.none && this.stateMove == CreatureStateMove.stand)
                {
                    this.Animator.SetAnimation(this.Animator.AnimationCache["idle"], true, false, 0, false);
                }
            }
        }

        //I NEED A TIMER
        public override void TookHit(bool dmg = false)
        {}

        //idfk
        public static void Poke()
        { }
      }
    }
}
