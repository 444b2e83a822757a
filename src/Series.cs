/*
 * Holds the shared behaviour of the monster family and a fireball projectile. GreenMonster.Update
 * runs once per frame. A monster that is not in motion only advances its quarrying steps and its
 * fall. A moving one applies its jump arc and walk velocity, then runs a state machine over Chase,
 * Caution, Search, Normal, Attack and Growing that picks routine targets on the block grid.
 * GetEnergy starts Growing, and when growth ends the monster removes itself and asks the screen
 * for its next form: a YellowMonster for most, a RedMonster for a yellow one, and a boss picked by
 * bossKind for a red one. FireBall turns a direction into a velocity of length 5.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;
using System.IO.IsolatedStorage;
using System.Xml.Linq;
using Microsoft.Xna.Framework.GamerServices;
using System.Windows;

namespace Quarriers
{
    public class GreenMonster : Creature
    {
        /// <summary>
        /// HitBlockBoss lowers HP by one per hit, so starting from 300 a boss takes 300 hits to
        /// reach zero unless HP is changed elsewhere.
        /// </summary>
        public const float maxHP = 300f;
        /// <summary>
        /// Time since the current jump began; NextPosition turns it into the arc parameter.
        /// </summary>
        TimeSpan JumpTimer = TimeSpan.Zero;

        TimeSpan ScaleInterval = TimeSpan.FromSeconds(2);
        TimeSpan ScaleTimer = TimeSpan.FromSeconds(2);
        /// <summary>
        /// Collision uses the lower 70 percent of the bounds; for a 48-pixel-high monster the top
        /// is moved down 14 pixels and the height is 34.
        /// </summary>
        public override Rectangle CentralCollisionArea
        {
            get { return new Rectangle(Bounds.X, Bounds.Y +((int) (Bounds.Height*0.3f)), Bounds.Width, Bounds.Height - ((int)(Bounds.Height*0.3f))); }
        }

        TimeSpan QuarryingFrameInterval = TimeSpan.FromSeconds(0.2);
        /// <summary>
        /// Length of the second growth phase; set to 2.4 s once the first phase's AttackTimer runs
        /// out.
        /// </summary>
        TimeSpan GrowingTimer = TimeSpan.Zero;

        /// <summary>
        /// Five crushed frames at 70 ms take 350 ms, which fits inside the 500 ms that passes
        /// before removal.
        /// </summary>
        protected TimeSpan killedFrameInterval = TimeSpan.FromMilliseconds(70);
        protected TimeSpan killedTimer = TimeSpan.FromMilliseconds(500);

        /// <summary>
        /// The Growing and Attack sounds play only when the player is closer than this.
        /// </summary>
        const float audibleDistance = 1000; 

        /// <summary>
        /// Yellow and red monsters break a block in four steps, each 2 s apart.
        /// </summary>
        protected int BreakDownStep = 0;
        protected int BreakDownStepMax = 4;
        protected TimeSpan BreakDownStepTimer = TimeSpan.Zero;
        protected TimeSpan BreakDownStepInterval = TimeSpan.FromSeconds(2);

        /// <summary>
        /// Area where the absorbed energy is drawn while growth starts; empty means nothing is
        /// drawn.
        /// </summary>
        private Rectangle energyRect = Rectangle.Empty;
        private Texture2D energyTexture;
        /// <summary>
        /// Position at the last Draw that moved; the difference to it decides which way the sprite
        /// faces.
        /// </summary>
        private Vector2 lastPosition = Vector2.Zero;
        protected MonsterKind kind;

        /// <summary>
        /// Jump arc sampled from JumpTimer, with t growing over the whole jump.
        /// </summary>
        public Vector2 NextPosition
        {
            get 
            {
                if (isJump)
                {
                    // Each read moves up by speed.Y*t - t*t from the current position, and Update
                    // writes the result back every frame, so the offsets add up; with speed.Y = 10
                    // the monster rises until JumpTimer reaches 1000 ms and sinks after that,
                    // while x moves by speed.X each frame.
                    float t = (float)JumpTimer.TotalMilliseconds / 100f;
                    Vector2 vec = new Vector2(position.X + speed.X, position.Y - (speed.Y * t - (1f * t * t)));
                    return vec;
                }
                else
                {
                    return position;
                }
            }
        }

        /// <summary>
        /// Jump fills this in: X is plus or minus 2 pixels per frame and Y is the launch speed.
        /// </summary>
        protected Vector2 speed = Vector2.Zero;

        /// <summary>
        /// Passed on to the next form; it decides which boss a RedMonster grows into.
        /// </summary>
        protected BossKind bossKind = BossKind.Big;

        public GreenMonster(Game game, GameplayScreen gamePlayScreen, Texture2D texture, Vector2 pos, Texture2D energyTexture, Point point, BossKind bossKind)
            : base(game, gamePlayScreen, texture, pos, point)
        {

            AnimationKey = "MonsterAnimation";
            AttackAnimationKey = "EnemyAttackAnimation";

            RunSpeedVector = new Vector2(1f, 1f);

            HP = maxHP;
            DistanceFromPlayer = float.MaxValue;
            State = CreatureState.Normal;
            ScaleTimer = ScaleInterval;

            RunSpeedVector = new Vector2(0.5f, 0.5f);
            IsInMotion = true;
            this.energyTexture = energyTexture;

            // A turret's first target lies 48 pixels below pos instead of 24, keeping its first
            // routine point inside the taller sprite.
            if (this is BossTurret)
            {
                normalRoutine = new Routine(new Vector2[] {new Vector2(pos.X+24,pos.Y+48)}, 1, RoutineType.RoutineTypeOnce);
                routine = normalRoutine;
            }
            else
            {
                normalRoutine = new Routine(new Vector2[] { new Vector2(pos.X + 24, pos.Y + 24) }, 1, RoutineType.RoutineTypeOnce);
                routine = normalRoutine;
            }

            // The horizontal offset from the centre to the first routine target.
            var toTarget = routine.GetTargetVector() - Bounds.Center.GetVector();
            LastX = toTarget.X;
            this.bossKind = bossKind;
        }

        protected override void LoadContent()
        {
            texture = AnimationDefinitions[AnimationKey].AnimationCharacter;
            // The frame interval depends on the runtime type, tested in this order; a plain
            // GreenMonster gets 0.5 s.
            if (this is BossWing) SetFrameInterval(TimeSpan.FromSeconds(0.15));
            else if (this is RedMonster || this is YellowMonster) SetFrameInterval(TimeSpan.FromSeconds(0.3));
            else if (this is BossTurret) SetFrameInterval(TimeSpan.FromSeconds(1.5));
            else SetFrameInterval(TimeSpan.FromSeconds(0.5));
            

            base.LoadContent();
        }

        protected float LastX;

        /// <summary>
        /// Facing kept from the last horizontal movement and reused while the monster stands still.
        /// </summary>
        protected SpriteEffects lastEffect;
        public override void Update(GameTime gameTime)
        {
            if (!gamePlayScreen.IsActive || !gamePlayScreen.IsStarted)
            {
                base.Update(gameTime);
                return;
            }

            bool hasArrived = false;

            // A stationary monster only advances its quarrying and falling. It returns before the
            // state machine runs; a crushed one goes on to its removal below.
            if (isInMotion == false && !isKilled)
            {
                if (isQuarrying)
                {
                    if (this is YellowMonster || this is RedMonster)
                    {
                        // The first step only starts its frames; from step 1 on the animation
                        // advances each frame.
                        if (BreakDownStep >= 1)
                        {
                            AnimationUpdate(gameTime, true);
                        }
                        BreakDownStepTimer -= gameTime.ElapsedGameTime;

                        if (BreakDownStepTimer <= TimeSpan.Zero)
                        {
                            BreakDownStepTimer = BreakDownStepInterval;
                            // Each step plays a pair of frames: step 0 starts at 40, step 1 at 42,
                            // step 2 at 44, step 3 at 46.
                            int frame = 40 + BreakDownStep * 2;
                            PlayFromFrameIndex(frame, 2, true);

                            BreakDownStep++;
                            // The fourth step ends 8 s after quarrying began, because the first
                            // timer starts at the full interval. The monster then moves again,
                            // shows the fragment, and drops whatever rests above the block under
                            // its centre.
                            if (BreakDownStep >= BreakDownStepMax)
                            {
                                isQuarrying = false;
                                IsInMotion = true;
                                SetStateNormal();

                                gamePlayScreen.ShowFragment(position, isSecond);

                                var point = gamePlayScreen.GetBlockPoint(Bounds.Center.GetVector());

                                gamePlayScreen.DropUpperObjectCreature(point, Bounds, IsSecond);
                            }
                        }
                    }
                }

                if (dropTimer > TimeSpan.Zero)
                {
                    dropTimer -= gameTime.ElapsedGameTime;
                }
                // A stationary monster only falls once its drop delay has run out.
                if (isDrop && dropTimer <= TimeSpan.Zero)
                {
                    position.Y += dropSpeed;
                }
                return;
            }

            // When not jumping, NextPosition equals position, so only a jump changes anything
            // here.
            if (position != NextPosition)
            {
                position = NextPosition;
            }

            // StayTimer pauses walking, for example for 1 s after a boss is hit; walk velocity is
            // also held back while falling.
            if (StayTimer > TimeSpan.Zero)
            {
                StayTimer -= gameTime.ElapsedGameTime;
            }
            if (StayTimer <= TimeSpan.Zero)
            {
                if (!isDrop && isInMotion) position += velocity;
            }

            // During a jump the sprite stays on frame 2, and JumpTimer moves forward so the next
            // NextPosition read continues the arc.
            if (isJump)
            {
                AnimationDefinitions[AnimationKey].PlayFromFrameIndex(2, 1);
                JumpTimer += gameTime.ElapsedGameTime;
            }
            else
            {
                AnimationUpdate(gameTime, isInMotion);
            }



            // A crushed monster waits out killedTimer, then removes itself from the game
            // components and the creature list. Clearing isKilled stops the removal from running a
            // second time, and the early return skips all state logic.
            if (isKilled)
            {
                killedTimer -= gameTime.ElapsedGameTime;
                if (killedTimer <= TimeSpan.Zero)
                {
                    gamePlayScreen.ScreenManager.Game.Components.Remove(this);
                    gamePlayScreen.creatures.Remove(this);
                    isKilled = false;
                }
                return;
            }

            if (dropTimer > TimeSpan.Zero)
            {
                dropTimer -= gameTime.ElapsedGameTime;
            }

            // A jump controls height by itself, so falling adds dropSpeed only when not jumping
            // and once the drop delay is over.
            if (isDrop)
            {
                if (!isJump && dropTimer <= TimeSpan.Zero)
                    position.Y += dropSpeed;
            }
            // A moving monster keeps walking until the quarry animation ends; it then stops, so
            // later updates take the stationary branch that runs the breakdown steps.
            if (isQuarrying)
            {
                if (animationEnd)
                {
                    IsInMotion = false;
                }
                return;
            }
            {
                // Near contact (under 15 pixels) starts an attack from any state except Attack.
                if (DistanceFromPlayer < 15 && GetState() != CreatureState.Attack)
                {
                    SetStateAttack(true);
                }
                TargetVector = routine.GetTargetVector();

                var bound = Bounds;

                var center = bound.Center.GetVector();

                DistanceFromTarget = Vector2.Distance(TargetVector, center);
                // Within 5 pixels of the routine target counts as arrived.
                if (DistanceFromTarget <= 5)
                {
                    hasArrived = true;
                }

                if (GetState() == CreatureState.Chase)
                {
                    // On arrival a RedMonster first tries to jump a gap towards the player; only
                    // without a jump does the routine move on, and when it has no next point
                    // (NextPosition returns false) the chase ends in Normal.
                    if (hasArrived)
                    {
                        WalkingDirection targetJumpDirection =  WalkingDirection.None;
                        if (this is RedMonster)
                        {
                             targetJumpDirection = CheckJump();
                            if (targetJumpDirection != WalkingDirection.None)
                            {
                                Jump(GameConstants.JumpSpeedLong, targetJumpDirection);
                            }
                        }

                        if (targetJumpDirection == WalkingDirection.None && !routine.NextPosition())
                        {
                            SetStateNormal();
                        }
                    }

                    if (DistanceFromPlayer <= 48)
                    {
                        SetState(CreatureState.Attack);
                        needToAttack = false;
                    }

                }
                else if (GetState() == CreatureState.Caution)
                {
                    // On arrival a finished routine is replaced by one random target, so the
                    // monster keeps wandering while cautious.
                    if (hasArrived)
                    {
                        if (!routine.NextPosition())
                        {
                            routine = new Routine(new Vector2[]{gamePlayScreen.GetRandomTarget(Bounds.Center.GetVector(),isSecond)},1,RoutineType.RoutineTypeOnce);
                        }
                    }
                    else
                    {
                        // CautionTimer only runs down while the monster is travelling; on expiry
                        // the state moves to NextState, either Normal or Return.
                        CautionTimer -= gameTime.ElapsedGameTime;
                        if (CautionTimer <= TimeSpan.Zero)
                        {
                            if (NextState == CreatureState.Normal)
                            {
                                SetStateNormal();
                            }
                            if (NextState == CreatureState.Return)
                            {
                                SetStateReturn();
                            }
                        }
                    }

                    // Attacks when the player is within 80 pixels, or between 150 and 500 pixels
                    // when isFindTarget is set; 80 to 150 pixels triggers nothing here.
                    if (DistanceFromPlayer <= 80)
                    {
                        SetState(CreatureState.Attack);
                        needToAttack = false;
                    }
                    if (150 <= DistanceFromPlayer && DistanceFromPlayer <= 500)
                    {
                        if (isFindTarget)
                        {
                            SetState(CreatureState.Attack);
                            needToAttack = false;
                        }
                    }
                }
                else if (GetState() == CreatureState.Search)
                {
                    // Search lasts until SearchTimer runs out, then moves to NextState; a move to
                    // Caution starts a 20 s caution that ends in Normal.
                    SearchTimer -= gameTime.ElapsedGameTime;
                    if (SearchTimer <= TimeSpan.Zero)
                    {
                        SetState(NextState);
                        if (NextState == CreatureState.Caution)
                        {
                            CautionTimer = TimeSpan.FromSeconds(20);
                            NextState = CreatureState.Normal;
                        }

                    }
                    else
                    {
                        // While searching, a new direction is chosen every SearchDirectionTimer.
                        TempTimer -= gameTime.ElapsedGameTime;
                        if (TempTimer <= TimeSpan.Zero)
                        {
                            TempTimer = SearchDirectionTimer;
                            newDirection = GetSearchDirection(SearchBaseDirection, direction);
                        }
                    }
                }
                else if (GetState() == CreatureState.Normal)
                {
                    // Normal wandering: once a routine is used up, a new random target is chosen
                    // next to the current centre.
                    if (DistanceFromTarget <= 5 && !routine.NextPosition())
                    {
                        routine = new Routine(new Vector2[] { gamePlayScreen.GetRandomTarget(Bounds.Center.GetVector(),isSecond) }, 1, RoutineType.RoutineTypeOnce);
                    }
                }
                else if (GetState() == CreatureState.Attack)
                {
                    // When the attack timer runs out, the monster attacks again if the player is
                    // still within 48 pixels, else it goes back to Normal; each frame it turns
                    // towards the player.
                    AttackTimer -= gameTime.ElapsedGameTime;
                    if (AttackTimer <= TimeSpan.Zero)
                    {
                        if (DistanceFromPlayer > 48)
                        {
                            SetState(CreatureState.Normal);
                        }
                        else
                        {
                            SetStateAttack(true);
                        }
                    }
                    newDirection = GetDirection(playerCenterVector - Bounds.Center.GetVector());
                }
                else if (GetState() == CreatureState.Growing)
                {
                    // Growing has two phases: AttackTimer, set to 1 s by GetEnergy, covers the
                    // absorb animation. When it ends, the growth frames start at 32, the energy
                    // picture is cleared, and GrowingTimer starts.
                    if (AttackTimer > TimeSpan.Zero)
                    {
                        AttackTimer -= gameTime.ElapsedGameTime;
                        if (AttackTimer <= TimeSpan.Zero)
                        {
                            GrowingTimer = TimeSpan.FromSeconds(2.4);
                            PlayFromFrameIndex(32, 5, false);
                            SetFrameInterval(TimeSpan.FromSeconds(0.6));
                            energyRect = Rectangle.Empty;

                            if (DistanceFromPlayer < audibleDistance)AudioManager.PlaySound("Growing");
                        }
                    }
                    if (GrowingTimer > TimeSpan.Zero)
                    {
                        GrowingTimer -= gameTime.ElapsedGameTime;
                        // When growth ends the monster asks the screen for its next form and
                        // removes itself. The boss spawn points are shifted up (and left for the
                        // big boss) so the larger sprite covers the same spot.
                        if (GrowingTimer <= TimeSpan.Zero)
                        {
                            if (this is RedMonster)
                            {
                                if (bossKind == BossKind.Big)
                                {
                                    gamePlayScreen.CreateBossBig(0, 0, position - new Vector2(24, 48),isSecond);
                                
                                }
                                else if (bossKind == BossKind.Turret)
                                {
                                    gamePlayScreen.CreateBossTurret(0, 0, position - new Vector2(0, 48),isSecond);

                                }
                                else if (bossKind == BossKind.Wing)
                                {
                                    gamePlayScreen.CreateBossWing(0, 0, position, isSecond);
                                }
                            }
                            else if (this is YellowMonster)
                            {
                                gamePlayScreen.CreateRedMonster(0, 0, position, isSecond, bossKind);
                            }
                            else
                            {
                                gamePlayScreen.CreateYellowMonster(0, 0, position, isSecond,bossKind);
                            }
                            gamePlayScreen.ScreenManager.Game.Components.Remove(this);
                            gamePlayScreen.creatures.Remove(this);
                            base.Dispose();
                        }
                    }
                }

                float scale = gamePlayScreen.ScreenManager.SpriteBatch.ScaleVector.Y * gamePlayScreen.safeScale.Y;

                // Depth uses the top plus a quarter of the scaled texture height; a horseNo of
                // zero or more adds 100 scaled units so the monster draws over nearby objects.
                DrawOrder = (int)(position.Y + (texture.Height / 4) * scale);

                if (horseNo >= 0)
                {
                    DrawOrder += (int)(100 * scale);
                }
            }


        }

        public override void Draw(GameTime gameTime)
        {

            if (!gamePlayScreen.IsActive || !gamePlayScreen.IsStarted)
            {
                base.Draw(gameTime);
                return;
            }

            Vector2 newPosition = gamePlayScreen.GetDisplayPosition(position,isSecond);

            // Only a display y from 0 up to 719 is drawn; otherwise the base Draw runs instead.
            if (0 <= newPosition.Y && newPosition.Y < 720)
            {
                scaledSpriteBatch.Begin();

                Vector2 movement = position - lastPosition;

                SpriteEffects effects = SpriteEffects.None;

                if (movement != Vector2.Zero)
                {
                    lastPosition = position;
                }

                // The unflipped sprite faces left, so moving right flips it. Purely vertical
                // movement leaves effects at None; only no movement at all reuses lastEffect.
                if (movement.X < 0)
                {
                    effects = SpriteEffects.None;
                    lastEffect = effects;
                }
                if (movement.X > 0)
                {
                    effects = SpriteEffects.FlipHorizontally;
                    lastEffect = effects;
                }
                if (movement == Vector2.Zero)
                {
                    effects = lastEffect;
                }

                // The energy picture is drawn first so the monster appears on top of it; its size
                // comes from energyRect, starting at the texture's top-left.
                if(energyRect != Rectangle.Empty){
                    Vector2 energyPos = gamePlayScreen.GetDisplayPosition(new Vector2(energyRect.X, energyRect.Y),isSecond);
                    scaledSpriteBatch.Draw(energyTexture,energyPos,new Rectangle(0,0,energyRect.Width,energyRect.Height),Color.White);
                }

                AnimationDraw(scaledSpriteBatch, new Vector2(newPosition.X, newPosition.Y), 0, Vector2.Zero, 1f, effects);

                scaledSpriteBatch.End();
            }
            else
            {
                base.Draw(gameTime);
            }


        }

        /// <summary>
        /// Crushing plays five frames from 8 at 70 ms each and sets isKilled, so Update removes the
        /// monster once killedTimer runs out.
        /// </summary>
        public override void HitBlock()
        {
            animationState = AnimationState.Crushed;
            PlayFromFrameIndex(8, 5, false);
            SetFrameInterval(killedFrameInterval);
            isKilled = true;
            AudioManager.PlaySound("CrushMonster");

        }


        /// <summary>
        /// Returns true when the hit landed on a boss that still had HP. The last hit plays the
        /// defeat frame (16, or 19 for a turret), sets Dead and stops movement. Other hits play the
        /// hurt frame (17, or 20 for a turret) and freeze walking for 1 s, and a turret is also put
        /// back to Normal.
        /// </summary>
        public bool HitBlockBoss()
        {
            if (HP > 0)
            {
                AudioManager.PlaySound("Unari");

                HP--;
                if (HP <= 0)
                {

                    int frame = 16;
                    if (this is BossTurret)
                    {
                        frame = 19;
                    }

                    PlayFromFrameIndex(frame, 1, false);
                    this.SetState(CreatureState.Dead);
                    this.IsInMotion = false;
                }
                else
                {
                    int frame = 17;
                    if (this is BossTurret)
                    {
                        frame = 20;
                        this.SetState(CreatureState.Normal);
                    }
                    PlayFromFrameIndex(frame, 1, false);

                    this.StayTimer = TimeSpan.FromSeconds(1);
                }
                return true;
            }
            else
            {
                return false;
            }


        }

        /// <summary>
        /// プレイヤが目に見えているか判定
        /// Line of sight: within 500 and no block on 24-pixel steps toward the player.
        /// </summary>
        public bool FoundPlayer()
        {
            bool canSee = false;

            //プレイヤとの距離が500以下であれば
            if (DistanceFromPlayer <= 500.0f)
            {
                //ボスからプレイヤの位置へのベクトル
                Vector2 bossToPlayerVector = playerCenterVector - Bounds.Center.GetVector();

                //ボスからプレイヤの位置へのベクトルの長さ
                float bossToPlayerLength = (float)Math.Sqrt(
                    (bossToPlayerVector.X * bossToPlayerVector.X +
                    bossToPlayerVector.Y * bossToPlayerVector.Y));

                //ボスで24の長さのベクトルを作る。
                float count = bossToPlayerLength / 24.0f;
                // The step is 24 pixels long and the loop runs up to the next whole step count: a
                // distance of 100 gives count 4.17 and five probes, up to 120 pixels out. Probes
                // start from position, not from the centre the direction is measured from. A
                // distance of zero runs no probes and counts as seen.
                Vector2 tinyVector = new Vector2(bossToPlayerVector.X / count, bossToPlayerVector.Y / count);

                //ボスの位置を取得
                Vector2 probe = position;

                //視認できる状態に設定
                canSee = true;

                //ボスからプレイヤまでにブロックがあるかどうか
                for (int i = 0; i < count; i++)
                {
                    //tinyVector分ずつ進める
                    probe += tinyVector;

                    //そこに何かあれば見えない
                    OrderKind blockKind = gamePlayScreen.GetBlockKind(probe);
                    // Only None and NonePattern cells let the line of sight through.
                    if (blockKind != OrderKind.None && blockKind != OrderKind.NonePattern)
                    {
                        canSee = false;
                        break;
                    }
                }
            }

            return canSee;
        }

        /// <summary>
        /// Starts the five-frame quarry animation from frame 16. For yellow and red monsters it
        /// also restarts the breakdown at step 0 with a full interval, which Update carries on once
        /// the animation has ended.
        /// </summary>
        public override void Quarrying()
        {

            animationState = AnimationState.Quarrying;

            PlayFromFrameIndex(16, 5, false);

            SetFrameInterval(QuarryingFrameInterval);

            isQuarrying = true;

            if (this is YellowMonster || this is RedMonster)
            {
                BreakDownStepTimer = BreakDownStepInterval;
                BreakDownStep = 0;
            }

            AudioManager.PlaySound("Quarrying");
        }

        /// <summary>
        /// Returns true when energy is accepted. Red monsters bound for the big boss, the bosses
        /// themselves, and monsters already growing refuse. Otherwise the monster enters Growing
        /// with a 1 s absorb phase and keeps rect so the energy can be drawn.
        /// </summary>
        public override bool GetEnergy(Rectangle rect)
        {
            if (this is RedMonster && bossKind == BossKind.Big)
            {
                return false;
            }

            if (this is BossBig || this is BossWing || this is BossTurret)
            {
                return false;
            }

            if (State != CreatureState.Growing)
            {

                AttackTimer = TimeSpan.FromSeconds(1);

                PlayFromFrameIndex(24, 5, false);
                SetFrameInterval(TimeSpan.FromSeconds(0.2));

                State = CreatureState.Growing;

                this.energyRect = rect;

                if (DistanceFromPlayer < audibleDistance) AudioManager.PlaySound("Attack");

                return true;
            }


            return false;
        }

        /// <summary>
        /// Makes a chase route on the block grid along the floor row under the player, using the
        /// player's centre when it is known. Nothing changes if the player and the current routine
        /// target lie on opposite sides of the monster's column.
        /// </summary>
        public virtual void SetChase(Vector2 playerPos)
        {
            Vector2 plPos = playerPos;
            if (playerCenterVector != Vector2.Zero)
            {
                plPos = playerCenterVector;
            }

            Point targetBlockPoint = gamePlayScreen.GetBlockPoint(plPos);
            Point blockPoint = gamePlayScreen.GetBlockPoint(position);

            Point targetRoutinePoint = gamePlayScreen.GetBlockPoint(routine.GetTargetVector());

            Vector2[] vecs = new Vector2[1];
            int x = 0;
            int startX = 0;

            if (((targetBlockPoint.X - blockPoint.X > 0) && (targetRoutinePoint.X - blockPoint.X < 0)) || ((targetBlockPoint.X - blockPoint.X < 0) && (targetRoutinePoint.X - blockPoint.X > 0)))
            {
                return;
            }

            // Walks right until the next floor cell is empty and aims at that cell's left edge;
            // with own column 3, player column 6 and an empty cell at 5, the loop stops at x = 4
            // and the target x is 5 * BlockPixel. With no gap the target lands two columns past
            // the player.
            if (blockPoint.X < targetBlockPoint.X)
            {
                startX = blockPoint.X;
                x = startX;
                for (; x <= targetBlockPoint.X; x++)
                {
                    if (gamePlayScreen.GetBlockKind(x + 1, targetBlockPoint.Y + 1) == BlockKind.BlockKindNone)
                    {
                        break;
                    }
                }
                vecs[0] = new Vector2((x + 1) * GameConstants.BlockPixel, this.Bounds.Center.Y);
                routine = new Routine(vecs, 1, RoutineType.RoutineTypeOnce);
                SetState(CreatureState.Chase);
            }
            else
            {
                // Walking left starts one column to the right, capped at column 19, and aims at
                // the left edge of column x, which is the right edge of the empty cell at x - 1.
                startX = blockPoint.X + 1;
                if (startX >= 20) startX = 19;

                x = startX;
                for (; x >= targetBlockPoint.X; x--)
                {
                    if (gamePlayScreen.GetBlockKind(x - 1, targetBlockPoint.Y + 1) == BlockKind.BlockKindNone)
                    {
                        break;
                    }
                }
                vecs[0] = new Vector2((x) * GameConstants.BlockPixel, this.Bounds.Center.Y);
                routine = new Routine(vecs, 1, RoutineType.RoutineTypeOnce);
                SetState(CreatureState.Chase);
            }
        }

        /// <summary>
        /// A jump needs an empty cell in the floor row one column towards the player, solid ground
        /// one column further on to land on, and free headroom in the player's row and the row
        /// above. Rows are measured from the player's row, and equal columns take the left case.
        /// </summary>
        protected WalkingDirection CheckJump()
        {
            WalkingDirection jumpDirection = WalkingDirection.None;
            Point playerBlock = gamePlayScreen.GetBlockPoint(playerCenterVector);
            Point ownBlock = gamePlayScreen.GetBlockPoint(position);

            //プレイヤーが右側
            if (ownBlock.X < playerBlock.X)
            {
                if (gamePlayScreen.GetBlockKind(ownBlock.X + 1, playerBlock.Y + 1) == BlockKind.BlockKindNone 
                    && gamePlayScreen.GetBlockKind(ownBlock.X + 2, playerBlock.Y + 1) != BlockKind.BlockKindNone 
                    && gamePlayScreen.GetBlockKind(ownBlock.X + 1, playerBlock.Y - 1) == BlockKind.BlockKindNone
                    && gamePlayScreen.GetBlockKind(ownBlock.X + 2, playerBlock.Y-1) == BlockKind.BlockKindNone
                    && gamePlayScreen.GetBlockKind(ownBlock.X + 2, playerBlock.Y ) == BlockKind.BlockKindNone)
                {
                    jumpDirection = WalkingDirection.Right;
                }
            }
            else
            {
                if (gamePlayScreen.GetBlockKind(ownBlock.X, playerBlock.Y + 1) == BlockKind.BlockKindNone 
                    && gamePlayScreen.GetBlockKind(ownBlock.X - 1, playerBlock.Y + 1) != BlockKind.BlockKindNone 
                    && gamePlayScreen.GetBlockKind(ownBlock.X, playerBlock.Y - 1) == BlockKind.BlockKindNone
                    && gamePlayScreen.GetBlockKind(ownBlock.X - 1, playerBlock.Y-1) == BlockKind.BlockKindNone
                    && gamePlayScreen.GetBlockKind(ownBlock.X - 1, playerBlock.Y ) == BlockKind.BlockKindNone)
                {
                    jumpDirection = WalkingDirection.Left;
                }
            }

            return jumpDirection;
        }

        /// <summary>
        /// Ignored while a jump is running. Any direction other than Right moves left at 2 pixels
        /// per frame. The immediate lift by speed.Y and the reset JumpTimer start the arc at t = 0.
        /// </summary>
        public void Jump(float speedy, WalkingDirection direction)
        {
            if (isJump == false)
            {
                isJump = true;

                float dx = 2f;

                speed.Y = speedy;
                speed.X = 0;

                if (direction == WalkingDirection.Right)
                {
                    speed.X = dx;
                }
                else
                {
                    speed.X = -1 * dx;
                }

                JumpTimer = TimeSpan.Zero;
                position.Y -= speed.Y;
            }

        }
    }

    public class YellowMonster : GreenMonster
    {
        public YellowMonster(Game game, GameplayScreen gamePlayScreen, Texture2D texture, Vector2 pos, Texture2D energyTexture, Point point,BossKind bossKind)
            : base(game, gamePlayScreen, texture, pos, energyTexture, point,bossKind)
        {
            // Yellow monsters run at 1.5 per axis, three times the base 0.5.
            this.RunSpeedVector = new Vector2(1.5f, 1.5f);
            AnimationKey = "YellowMonsterAnimation";
            kind = MonsterKind.Yellow;
        }

        public override void Update(GameTime gameTime)
        {

            // Both paths end in GreenMonster.Update, which checks the screen state itself.
            if (!gamePlayScreen.IsActive)
            {
                base.Update(gameTime);
                return;
            }

            base.Update(gameTime);
        }
    }







    /// <summary>
    /// Projectile moving at a fixed speed of 5 pixels per frame along directionVector.
    /// </summary>
    class FireBall : Bullet
    {

        public FireBall(Game game, GameplayScreen gamePlayScreen, Texture2D texture, Vector2 position, Vector2 directionVector, Creature who)
            : base(game, gamePlayScreen, texture, position, directionVector, who, false)
        {
            this.texture = texture;
            this.position = position;
            this.whoDid = who;
            this.NoiseVolume = 15;
            isShooting = true;
            // The projectile belongs to the same side as the creature that fired it.
            this.isSecond = who.IsSecond;
           
            double r = 5;

            // Normalises directionVector to length r. For (3,4): ny = sqrt(25*16/25) = 4, nx = 3*4/4 = 3.
            // The sign fixes restore the quadrant that the square root loses.
            if (directionVector.Y != 0)
            {
                double ny = Math.Sqrt(r * r * directionVector.Y * directionVector.Y / ((directionVector.X * directionVector.X) + (directionVector.Y * directionVector.Y)));
                double nx = directionVector.X * ny / (directionVector.Y);

                if ((directionVector.X < 0 && nx > 0) || (directionVector.X > 0 && nx < 0))
                {
                    nx *= -1;
                }
                if ((directionVector.Y < 0 && ny > 0) || (directionVector.Y > 0 && ny < 0))
                {
                    ny *= -1;
                }
                velocity = new Vector2((float)nx, (float)ny);
            }
            else
            {
                // Horizontal case: directionVector is scaled without normalising, so it is expected to be
                // (±1, 0).
                velocity = directionVector * 5;

            }
        }

        public override void Update(GameTime gameTime)
        {
            if (!gamePlayScreen.IsActive)
            {
                base.Update(gameTime);
                return;
            }


            base.Update(gameTime);
        }

        public override void Draw(GameTime gameTime)
        {
            if (!gamePlayScreen.IsActive || !gamePlayScreen.IsStarted)
            {
                base.Draw(gameTime);
                return;
            }

            scaledSpriteBatch.Begin();
            // Begin and End always run; the fireball is drawn only while isShooting, scaled evenly
            // by safeScale.X.
            if (isShooting)
            {
                Vector2 newPosition = gamePlayScreen.GetDisplayPosition(position, IsSecond);

                scaledSpriteBatch.Draw(texture, newPosition, texture.Bounds, Color.White, 0, Vector2.Zero, gamePlayScreen.safeScale.X, SpriteEffects.None, 0);
            }


            scaledSpriteBatch.End();
        }



    }



}
