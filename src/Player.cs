/*
 * Holds one player's state (position, HP, energy, jump arc, hit/blink timing, wake-up, death,
 * beacon and teleport fade) and draws the body with an energy bar and a face overlay. Outside code
 * moves and damages it through SetMovement, Jump, Collision, HitMonster, HitBlock and HitFireBall,
 * and manages ammunition with GetEnergy and Shoot. Update and Draw both split on whether the
 * gameplay screen is active and started: before the start they run only the death, beacon and
 * wake-up animations, and afterwards the jump, aim, hit-timer and attack-cooldown logic.
 * Initialize reads the frame size from AnimationDefinitions, so an entry for BodyAnimationKey must
 * exist by then.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Quarriers
{
    //  Represents the player object
    public class Player : TexturedDrawableGameComponent
    {
        #region Constants
        /// <summary>
        /// HP is reset to this value, and Draw picks the face row as maxHP - HP, so full health
        /// uses row 0.
        /// </summary>
        public const int maxHP = 4;
        /// <summary>
        /// Key of the beacon animation in AnimationDefinitions. Its frame width also offsets the
        /// beacon when it is placed to the left of the body.
        /// </summary>
        private const string BeaconAnimationKey = "BeaconAnimation";
        #endregion

        Texture2D energyTexture;
        /// <summary>
        /// Bounds uses this default until Initialize replaces it with the body animation's frame
        /// size.
        /// </summary>
        Vector2 bodySize = new Vector2(85, 132);
        
        /// <summary>
        /// Movement from the last SetMovement call. While it is non-zero, Update advances the
        /// walking animation and clears RA.
        /// </summary>
        Vector2 velocity;
        /// <summary>
        /// Jump parameters. X is added once to the horizontal position in NextPosition, and Y is
        /// the initial upward speed of the arc.
        /// </summary>
        Vector2 speed = Vector2.Zero;
        /// <summary>
        /// Last non-zero velocity, so Draw keeps facing the last walking direction after the player
        /// stops.
        /// </summary>
        Vector2 lastVelocity = Vector2.Zero;

        /// <summary>
        /// Kept between frames so the sprite flip persists when no input changes it.
        /// </summary>
        SpriteEffects lastEffect;

        #region Attack
        /// <summary>
        /// Set from RA in Update. It also chooses the aim frame and the column of the face texture
        /// in Draw.
        /// </summary>
        ShootDirection shootDirection = ShootDirection.Right;
        /// <summary>
        /// True while the attack cooldown runs. It blocks SetMovement and new attacks, and Stung
        /// clears it.
        /// </summary>
        public bool needToAttack = false;
        #endregion

        #region Jump
        bool isJump = false;
        #endregion

        #region Stung
        /// <summary>
        /// isStung lasts stungDuration after a hit, and isFlashing lasts stungDuration plus
        /// flashingDuration. isDrawnLastStungInterval toggles to make the sprite blink.
        /// </summary>
        bool isStung = false;
        bool isFlashing = false;
        bool isDrawnLastStungInterval = false;
        #endregion

        #region RightStick
        /// <summary>
        /// Set from outside through RA. Update maps it to a shoot direction only when it differs
        /// from lastRA, the last value it processed.
        /// </summary>
        double ra = 0;
        double lastRA = 0;
        #endregion

        #region Timer
        /// <summary>
        /// Total game time at which the current hit began. Both hit timers are measured from it.
        /// </summary>
        TimeSpan stungTime;
        TimeSpan stungDuration;
        TimeSpan flashingDuration;

        /// <summary>
        /// Time since the jump began. Update advances it each frame while jumping, and NextPosition
        /// turns it into the arc.
        /// </summary>
        TimeSpan JumpTimer = TimeSpan.Zero;
        TimeSpan shootSmokePuffTimer = TimeSpan.Zero;
        TimeSpan depositHoneyUpdatingInterval = TimeSpan.FromMilliseconds(200);
        /// <summary>
        /// Counts down from curItem.Interval once an attack starts. needToAttack clears when it
        /// reaches zero.
        /// </summary>
        TimeSpan AttackTimer = TimeSpan.Zero;
        #endregion

        /// <summary>
        /// The face overlay is drawn only when this is true, and UpdateWakeup plays the wake-up
        /// animation while it is false.
        /// </summary>
        bool wokeUp = false;
        /// <summary>
        /// Set once, the first time UpdateBeacon finds the player above the goal line. After that
        /// the beacon animation keeps updating.
        /// </summary>
        bool beacon = false;
        Texture2D faceTexture;
        Texture2D teleportTexture;
        /// <summary>
        /// Two seconds after the beacon appears, the beacon animation is switched to another frame
        /// range.
        /// </summary>
        TimeSpan BeaconTimer = TimeSpan.FromSeconds(2.0);
        /// <summary>
        /// Non-zero during a teleport. UpdateTeleport grows eraseHeight while it counts down from 5
        /// s.
        /// </summary>
        TimeSpan TeleportTimer = TimeSpan.Zero;

        protected TimeSpan latestChangeTime = TimeSpan.Zero;
        protected TimeSpan AnimationInterval = TimeSpan.FromSeconds(0.3);
        protected int AnimationCounter;
        WalkingDirection beaconDirection = WalkingDirection.Right;
        public string BodyAnimationKey = "PlayerAnimation";
        DifficultyMode difficulty;
        public Item curItem;
        /// <summary>
        /// Number of body pixel rows erased from the top during a teleport. Zero means the body is
        /// drawn normally.
        /// </summary>
        float eraseHeight = 0;

        /// <summary>
        /// DestroyedTimer starts equal to DestroyedInterval, and that equality marks the first
        /// frame of the death animation. beingDestroyed stays true until the timer runs out.
        /// </summary>
        TimeSpan DestroyedInterval = TimeSpan.FromSeconds(2.9);
        TimeSpan DestroyedTimer = TimeSpan.FromSeconds(2.9);
        TimeSpan WakeupTimer = TimeSpan.FromSeconds(2.9);
        bool beingDestroyed = true;

        /// <summary>
        /// Counts Update calls while hit. Each time it passes stungDrawingInterval (every 6 calls),
        /// visibility toggles.
        /// </summary>
        int stungDrawingCounter = 0;
        int stungDrawingInterval = 5;

        /// <summary>
        /// Ammunition count, kept between 0 and 50 by GetEnergy and Shoot.
        /// </summary>
        int energyCount = 0;
        #region Properties
        public Point DefaultPoint { get; set; }
        public int BulletNum { get { return energyCount; } }
        /// <summary>
        /// Returns 1.0 only for the key "PlayerAnimation" and 0.5 for any other key. The
        /// constructor always assigns one of the difficulty keys.
        /// </summary>
        private float DefensiveStrength { get { return (BodyAnimationKey == "PlayerAnimation" ? 1.0f : 0.5f); } }
        public bool IsStung { get { return isStung; } }
        public bool IsFlashing { get { return isFlashing; } }       
        /// <summary>
        /// With eraseHeight growing by 0.4 per Update, this turns true after about 120 teleport
        /// updates, as long as the body frame is at least 48 tall.
        /// </summary>
        public bool Disappeared { get { return eraseHeight >= 48; } }
        public bool IsActionButtonClicked
        {
            // The assigned value is ignored; any assignment starts an attack if the current item
            // is a Rock and the player is neither hit nor already attacking. curItem must be set,
            // for example by SetOrderState, before this runs.
            set
            {
                if (curItem.GetKind() == OrderKind.Rock && !isStung && !needToAttack)
                {
                    needToAttack = true;
                    AudioManager.PlaySound("Attack");
                    AttackTimer = curItem.Interval;
                }
            }

        }
        /// <summary>
        /// Position is truncated to whole pixels, and the size comes from bodySize.
        /// </summary>
        public override Rectangle Bounds { get { return new Rectangle((int)position.X, (int)position.Y, (int)bodySize.X, (int)bodySize.Y); } }
        /// <summary>
        /// Narrows the bounds by 2 pixels on each side and keeps the full height. Example: X 100
        /// and width 85 give X 102 and width 81.
        /// </summary>
        public override Rectangle CentralCollisionArea
        { 
            get 
            { 
                Rectangle area = Bounds;
                int diff = 2;
                int newWidth = area.Width - diff * 2;
                return new Rectangle(area.X + diff, area.Y, newWidth, area.Height);
            } 
        }
        public Vector2 Position { get { return position; } }
        public Vector2 NextPosition 
        { 
            get 
            {
                // Returns a predicted point and does not move the player. The height gained is
                // speed.Y*t - t*t. Example: speed.Y 10 at t 5 gives 50 - 25 = 25 pixels above
                // position, and the arc peaks at t = speed.Y/2.
                if (isJump)
                {
                    // Tenths of a second since the jump began. Example: 1.25 s gives 12.5.
                    float tenths = (float)JumpTimer.TotalMilliseconds / 100.0f;
                    Vector2 newPosition = new Vector2(position.X + speed.X, position.Y - (speed.Y * tenths - 1.0f * tenths * tenths));
                    return newPosition;
                }
                return position;
            } 
        }

        public Vector2 BeaconPosition
        { 
            get 
            {
                // Places the beacon against the right edge of the body, or one beacon frame width
                // to the left of it.
                if (beaconDirection == WalkingDirection.Right)
                {
                    return new Vector2(position.X + Bounds.Width, position.Y);
                }
                return new Vector2((float)(position.X - AnimationDefinitions[BeaconAnimationKey].frameSize.X), position.Y);
            } 
        }

        public Rectangle ThumbStickArea { get; set; }
        public bool IsPush { get; set; }
        public bool IsInMotion { get; set; }
        public double RA { get { return ra; } set { ra = value; } }
        public bool IsWokeup { get { return wokeUp; } }
        /// <summary>
        /// Returns the full Bounds rectangle.
        /// </summary>
        public Rectangle AttackArea 
        {
            get
            {
                Rectangle area = Bounds;
                Vector2 center = area.Center.GetVector();
                int width = Bounds.Width * 2 / 3;
                return area;
            }
        }
        public bool IsJump { get { return isJump; } }
        #endregion

        /// <summary>
        /// wakeup false skips the wake-up sequence. playerNo and mode together pick the animation
        /// key, and mode also picks the face texture in LoadContent.
        /// </summary>
        public Player(Game game, GameplayScreen gamePlayScreen, Texture2D teleportTexture, bool wakeup, int playerNo, DifficultyMode mode)
            : base(game, gamePlayScreen)
        {
            // A large DrawOrder makes the framework draw the player after components with lower
            // values. Update reassigns the same value every frame.
            DrawOrder = int.MaxValue - 10;
            HP = maxHP;
            // Start position is measured in multiples of the wall cell size. SetDefault later
            // moves the player to DefaultPoint.
            position = new Vector2(gamePlayScreen.WallWidth * 8, gamePlayScreen.WallHeight * 238);
            DefaultPoint = new Point();
            this.teleportTexture = teleportTexture;
            difficulty = mode;
            if (!wakeup)
            {
                // With wokeUp already true, UpdateWakeup does nothing, so the timer is only zeroed
                // for consistency.
                WakeupTimer = TimeSpan.Zero;
                wokeUp = true;
            }
            // A playerNo above zero selects the "Second" animation set and sets isSecond, which
            // GetDispPosition receives when drawing.
            if(playerNo > 0)
            {
                isSecond = true;
                switch (mode)
                {
                    case DifficultyMode.Beta:
                        BodyAnimationKey = "BetaAnimationSecond";
                        break;
                    case DifficultyMode.Gamma:
                        BodyAnimationKey = "GammaAnimationSecond";
                        break;
                    case DifficultyMode.Delta:
                        BodyAnimationKey = "DeltaAnimationSecond";
                        break;
                    case DifficultyMode.Alpha:
                    default:
                        BodyAnimationKey = "AlphaAnimationSecond";
                        break;
                }
            }
            else
            {
                // Any mode not listed, including Alpha, falls back to the Alpha keys.
                switch (mode)
                {
                    case DifficultyMode.Beta:
                        BodyAnimationKey = "BetaAnimation";
                        break;
                    case DifficultyMode.Gamma:
                        BodyAnimationKey = "GammaAnimation";
                        break;
                    case DifficultyMode.Delta:
                        BodyAnimationKey = "DeltaAnimation";
                        break;
                    case DifficultyMode.Alpha:
                    default:
                        BodyAnimationKey = "AlphaAnimation";
                        break;
                }
            }
        }

        /// <summary>
        /// Restarts the body animation and takes bodySize from its frame, so Bounds matches the
        /// sprite. After a hit the player stays stung for 1 s, then keeps flashing for 2 more
        /// seconds.
        /// </summary>
        public override void Initialize()
        {
            AnimationDefinitions[BodyAnimationKey].PlayFromFrameIndex(0, 3);
            bodySize = new Vector2(AnimationDefinitions[BodyAnimationKey].frameSize.X, AnimationDefinitions[BodyAnimationKey].frameSize.Y);
            isStung = false;
            stungDuration = TimeSpan.FromSeconds(1.0);
            flashingDuration = TimeSpan.FromSeconds(2.0);
            base.Initialize();
        }

        /// <summary>
        /// Beta, Gamma and Delta each have their own face texture, and every other mode uses
        /// "Textures/Face". The blue bar texture is drawn as the energy bar.
        /// </summary>
        protected override void LoadContent()
        {
            if (difficulty == DifficultyMode.Beta)
            {
                faceTexture = Game.Content.Load<Texture2D>("Textures/FaceBeta");
            }
            else if (difficulty == DifficultyMode.Gamma)
            {
                faceTexture = Game.Content.Load<Texture2D>("Textures/FaceGamma");
            }
            else if (difficulty == DifficultyMode.Delta)
            {
                faceTexture = Game.Content.Load<Texture2D>("Textures/FaceDelta");
            }
            else
            {
                faceTexture = Game.Content.Load<Texture2D>("Textures/Face");
            }
            this.energyTexture = Game.Content.Load<Texture2D>("Textures/barBlue");
            base.LoadContent();
        }

        /// <summary>
        /// Draw follows the same active/started split, so a change to one branch usually needs a
        /// matching change in the other.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            if (!gamePlayScreen.IsActive || !gamePlayScreen.IsStarted)
            {
                // Before the start or after the end, while the screen is active, only the death,
                // beacon and wake-up animations run.
                if(gamePlayScreen.IsActive)
                {
                    if (this.HP <= 0 && beingDestroyed)
                    {
                        // True only on the first frame after SetStartState or construction, so the
                        // death frames start once rather than restarting every frame.
                        if (DestroyedTimer == DestroyedInterval)
                        {
                            AnimationDefinitions[BodyAnimationKey].PlayFromFrameIndex(20, 22);
                            AnimationDefinitions[BodyAnimationKey].SetFrameInterval(TimeSpan.FromSeconds(1.0));
                        }
                        DestroyedTimer -= gameTime.ElapsedGameTime;
                        if (DestroyedTimer <= TimeSpan.Zero)
                        {
                            beingDestroyed = false;
                        }
                        AnimationDefinitions[BodyAnimationKey].Update(gameTime, true);
                    }
                    UpdateBeacon(gameTime);
                    UpdateWakeup(gameTime);
                }
                base.Update(gameTime);
                return;
            }
            // From here the game is running. Wake-up and teleport run every frame, and then one of
            // jump, push or walk/aim chooses the body frame.
            UpdateWakeup(gameTime);
            UpdateTeleport(gameTime);
            if (isJump)
            {
                // The jump frame is held, and JumpTimer advances, which moves NextPosition along
                // the arc.
                AnimationDefinitions[BodyAnimationKey].PlayFromFrameIndex(10, 1);
                JumpTimer += gameTime.ElapsedGameTime;
            }
            else if (IsPush)
            {
                AnimationDefinitions[BodyAnimationKey].PlayFromFrameIndex(25, 1);
            }
            else
            {
                if (velocity != Vector2.Zero)
                {
                    // Walking advances the animation and sets RA to 0, so aiming is dropped while
                    // moving.
                    AnimationDefinitions[BodyAnimationKey].Update(gameTime, true);
                    RA = 0;
                }
                // The ranges overlap at their ends, and the first match wins, so 1.3 gives Up and
                // 0.2 gives RightUp. Examples: 1.5 gives Up, 0.5 gives RightUp, 3.0 gives Right,
                // -0.5 gives RightDown, and -2.0 falls through to Down.
                if (RA != lastRA)
                {
                    lastRA = RA;
                    if (1.3 <= RA && RA <= 1.9)
                    {
                        shootDirection = ShootDirection.Up;
                    }
                    else if ((0.2 <= RA && RA <= 1.3) || (1.9 <= RA && RA <= 2.8))
                    {
                        shootDirection = ShootDirection.RightUp;
                    }
                    else if ((-0.3 <= RA && RA <= 0.2) || (2.8 <= RA && RA <= 3.4))
                    {
                        shootDirection = ShootDirection.Right;
                    }
                    else if ((3.4 <= RA && RA <= 4.4) || (-1.3 <= RA && RA <= -0.3))
                    {
                        shootDirection = ShootDirection.RightDown;
                    }
                    else
                    {
                        shootDirection = ShootDirection.Down;
                    }
                    // The aim frame index is offset from 5 by the direction's enum value. Right
                    // then goes back to the idle frame call.
                    AnimationDefinitions[BodyAnimationKey].PlayFromFrameIndex(5 + (int)shootDirection, 0);
                    if (shootDirection == ShootDirection.Right)
                    {
                        AnimationDefinitions[BodyAnimationKey].PlayFromFrameIndex(0, 3);
                    }
                }
            }
            if (isStung || isFlashing)
            {
                // Drives the blinking. Draw skips frames while isDrawnLastStungInterval is true.
                stungDrawingCounter++;
                if (stungDrawingCounter > stungDrawingInterval)
                {
                    stungDrawingCounter = 0;
                    isDrawnLastStungInterval = !isDrawnLastStungInterval;
                }
                // After 1 s the player can move again. After 3 s flashing stops and CheckCollision
                // runs, so a player still overlapping a block or monster is hit again.
                if (stungTime + stungDuration < gameTime.TotalGameTime)
                {
                    isStung = false;
                    if (stungTime + stungDuration + flashingDuration < gameTime.TotalGameTime)
                    {
                        isFlashing = false;
                        stungDrawingCounter = -1;
                        CheckCollision(gameTime);
                    }
                }
            }
            if (needToAttack)
            {
                // Counts the attack cooldown down by real elapsed time.
                AttackTimer -= gameTime.ElapsedGameTime;
                if (AttackTimer <= TimeSpan.Zero)
                {
                    needToAttack = false;
                }
            }
            float scaleY = gamePlayScreen.ScreenManager.SpriteBatch.ScaleVector.Y;
            float safeScaleY = gamePlayScreen.safeScale.Y;
            DrawOrder = int.MaxValue - 10;
            base.Update(gameTime);

        }

        /// <summary>
        /// WakeupTimer equal to 2.9 s marks the first call after Wakeup(). That call starts the
        /// wake-up frames with a 1 s frame interval, and when the timer runs out the idle frames
        /// resume at a 0.2 s interval.
        /// </summary>
        private void UpdateWakeup(GameTime gameTime)
        {
            if (!wokeUp)
            {
                if (WakeupTimer == TimeSpan.FromSeconds(2.9))
                {
                    AnimationDefinitions[BodyAnimationKey].PlayFromFrameIndex(15, 17);
                    AnimationDefinitions[BodyAnimationKey].SetFrameInterval(TimeSpan.FromSeconds(1.0));
                }
                WakeupTimer -= gameTime.ElapsedGameTime;
                if (WakeupTimer <= TimeSpan.Zero)
                {
                    wokeUp = true;
                    AnimationDefinitions[BodyAnimationKey].PlayFromFrameIndex(0, 3);
                    AnimationDefinitions[BodyAnimationKey].SetFrameInterval(TimeSpan.FromSeconds(0.2));
                }
                AnimationDefinitions[BodyAnimationKey].Update(gameTime, true);
            }
        }
        
        /// <summary>
        /// Grows eraseHeight by a fixed 0.4 per call, not per unit of time, while TeleportTimer is
        /// positive. Growth stops once it reaches the frame height, which it can pass by up to 0.4.
        /// </summary>
        private void UpdateTeleport(GameTime gameTime)
        {
            if (TeleportTimer > TimeSpan.Zero)
            {
                if (eraseHeight < AnimationDefinitions[BodyAnimationKey].frameSize.Y)
                {
                    eraseHeight += 0.4f;
                }
                TeleportTimer -= gameTime.ElapsedGameTime;
            }
        }

        /// <summary>
        /// Runs only while the game is not started. The beacon appears once, when the player stands
        /// above the goal line and is not jumping.
        /// </summary>
        private void UpdateBeacon(GameTime gameTime)
        {
            if (gamePlayScreen.GetBlockPoint(position).Y < GameConstants.GoalLine && !isJump && !beacon)
            {
                beacon = true;
                AnimationDefinitions[BeaconAnimationKey].PlayFromFrameIndex(2, 7);
                AnimationDefinitions[BeaconAnimationKey].SetFrameInterval(TimeSpan.FromSeconds(0.4));
                Vector2 rightPos = new Vector2(Bounds.Right, Bounds.Bottom + 10);
                // If the spot just below and right of the feet has no block (OrderKind.None), the beacon goes on
                // the left side instead.
                if (gamePlayScreen.GetBlockKind(rightPos) == OrderKind.None)
                {
                    beaconDirection = WalkingDirection.Left;
                }
            }
            if (beacon)
            {
                // After the 2 s countdown the beacon animation switches frames once. After that it
                // only keeps updating.
                if (BeaconTimer > TimeSpan.Zero)
                {
                    BeaconTimer -= gameTime.ElapsedGameTime;
                    if (BeaconTimer <= TimeSpan.Zero)
                    {
                        AnimationDefinitions[BeaconAnimationKey].PlayFromFrameIndex(0, 1);
                    }
                }
                AnimationDefinitions[BeaconAnimationKey].Update(gameTime, true);
            }
        }

        /// <summary>
        /// Nothing is drawn until DefaultPoint is set to a non-zero point.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            float scaleX = gamePlayScreen.DispScale.X;
            float scaleY = gamePlayScreen.DispScale.Y;
            float rotation = 0;
            float positionScale = 0f;
            Vector2 adjustment = Vector2.Zero;
            Vector2 dispPos = Vector2.Zero;
            if (DefaultPoint == Point.Zero) return;
            if (!gamePlayScreen.IsActive || !gamePlayScreen.IsStarted)
            {
                // A dead player is drawn unflipped at scale 1, showing the death frames from
                // Update.
                if (gamePlayScreen.IsActive && HP <= 0)
                {
                    scaledSpriteBatch.Begin();
                    dispPos = GetDispPosition(rotation, positionScale, isSecond);
                    AnimationDefinitions[BodyAnimationKey].Draw(scaledSpriteBatch, dispPos, 0.0f, Vector2.Zero, 1.0f, SpriteEffects.None);
                    scaledSpriteBatch.End();
                }
                // During the Wakeup opening state a visible, living player is drawn together with
                // the beacon.
                if (gamePlayScreen.IsActive && HP > 0 && eraseHeight <= 0 && gamePlayScreen.OpeningState == OpeningState.Wakeup)
                {
                    scaledSpriteBatch.Begin();
                    dispPos = GetDispPosition(rotation, positionScale, isSecond);
                    AnimationDefinitions[BodyAnimationKey].Draw(scaledSpriteBatch, dispPos, 0.0f, Vector2.Zero, 1.0f, SpriteEffects.None);
                    if (beacon)
                    {
                        // Uses the same offsets as BeaconPosition, applied in display coordinates.
                        if (beaconDirection == WalkingDirection.Right)
                        {
                            dispPos.X += Bounds.Width;
                        }
                        else
                        {
                            dispPos.X -= AnimationDefinitions[BeaconAnimationKey].frameSize.X;
                        }
                        AnimationDefinitions[BeaconAnimationKey].Draw(scaledSpriteBatch, dispPos, SpriteEffects.None);
                    }
                    scaledSpriteBatch.End();
                }
                base.Draw(gameTime);
                return;
            }
            // While hit, every other blink interval is skipped entirely, which makes the sprite
            // flash.
            if ((isStung || isFlashing) && stungDrawingCounter != stungDrawingInterval && isDrawnLastStungInterval)
            {
                return;
            }
            scaledSpriteBatch.Begin();
            dispPos = GetDispPosition(rotation, positionScale, isSecond);
            float scale = gamePlayScreen.DispScale.X;
            // Facing comes first from the last walking direction. A non-zero lastRA then overrides
            // it: below 1.5 faces right, otherwise left.
            if (lastVelocity.X < 0)
            {
                lastEffect = SpriteEffects.FlipHorizontally;
            }
            if (lastVelocity.X > 0)
            {
                lastEffect = SpriteEffects.None;
            }
            if (lastRA != 0)
            {
                if ((float)lastRA < 1.5f)
                {
                    lastEffect = SpriteEffects.None;
                }
                else
                {
                    lastEffect = SpriteEffects.FlipHorizontally;
                }
            }
            // A player who is not teleporting is drawn whole with the energy bar and face.
            // Otherwise only the part of the teleport texture below eraseHeight is drawn.
            if (eraseHeight == 0)
            {
                AnimationDefinitions[BodyAnimationKey].Draw(scaledSpriteBatch, dispPos, rotation, adjustment, scale, lastEffect);
                int smallSize = 3;
                int width = 2 * smallSize;
                // Bar height is ceil(energyCount/10)*3, and the bar's bottom stays at dispPos.Y +
                // 36. Example: 23 gives 2*3 = 6, plus 3 for the remainder, so 9 high with its top
                // at dispPos.Y + 27. The maximum of 50 gives 15.
                int heightCoefficient = energyCount / 10 * smallSize;
                int heightAdjust = 7 * smallSize;
                int widthAdjust = smallSize;
                if (lastEffect == SpriteEffects.FlipHorizontally)
                {
                    // When flipped, the bar moves from 3 to 39 pixels from the left edge, matching
                    // the mirrored sprite.
                    widthAdjust = smallSize * 13;
                }
                if (energyCount % 10 != 0)
                {
                    heightCoefficient += smallSize;
                }
                Rectangle drawEnergyArea = new Rectangle((int)dispPos.X + widthAdjust, (int)dispPos.Y + heightAdjust + (10 + 5 - heightCoefficient), width, heightCoefficient);
                scaledSpriteBatch.Draw(energyTexture, drawEnergyArea, Color.White);
                if (HP > 0)
                {
                    heightAdjust = 3;
                    widthAdjust = 18;
                    if (lastEffect == SpriteEffects.FlipHorizontally)
                    {
                        widthAdjust = 12;
                    }
                    int eyeWidth = 18;
                    int eyeHeight = 18;
                    Rectangle drawRect = new Rectangle((int)dispPos.X + widthAdjust, (int)dispPos.Y + heightAdjust, eyeWidth, eyeHeight);
                    // Each face cell is 18x18. The column follows shootDirection and the row is
                    // maxHP - HP, so HP 4 uses row 0 and HP 1 uses row 3.
                    Rectangle selectRect = new Rectangle((int)shootDirection * eyeWidth, (int)((maxHP - HP) * eyeHeight), eyeWidth, eyeHeight);
                    if (wokeUp)
                    {
                        scaledSpriteBatch.Draw(faceTexture, drawRect, selectRect, Color.White, 0.0f, Vector2.Zero, lastEffect, 0.0f);
                    }
                }
            }
            else
            {
                Point bodyFrameSize = AnimationDefinitions[BodyAnimationKey].frameSize;
                // The source starts eraseHeight rows down and is drawn lower by the same amount,
                // so the body vanishes from the top. Example: eraseHeight 40 with a 132-tall frame
                // draws rows 40 to 131 at dispPos.Y + 40.
                scaledSpriteBatch.Draw(teleportTexture, new Vector2(dispPos.X, dispPos.Y + eraseHeight), new Rectangle(0, (int)(eraseHeight), bodyFrameSize.X, (int)(bodyFrameSize.Y - eraseHeight)), Color.White);
            }
            scaledSpriteBatch.End();
        }

        /// <summary>
        /// Has no effect while the player is already hit or flashing. Callers subtract HP on their
        /// own, regardless of this check.
        /// </summary>
        public void Stung(TimeSpan occurTime)
        {
            if (!isStung && !isFlashing)
            {
                isStung = true;
                isFlashing = true;
                stungTime = occurTime;
                needToAttack = false;
            }
        }

        /// <summary>
        /// Ignored while hit or attacking. The position is truncated toward zero to whole pixels,
        /// so -3.7 becomes -3.
        /// </summary>
        public void SetMovement(Vector2 movement)
        {
            if (!IsStung && !needToAttack)
            {
                velocity = movement;
                            
                position += velocity;
                position.X = (int)(position.X);
                position.Y = (int)(position.Y);
                if (velocity != Vector2.Zero)
                {
                    lastVelocity = velocity;
                }
            }
        }

        /// <summary>
        /// Starts a 5 s fade only when none is running and the body is not fully erased.
        /// SetPosition ends it.
        /// </summary>
        public void Teleport()
        {
            if (TeleportTimer <= TimeSpan.Zero && eraseHeight < AnimationDefinitions[BodyAnimationKey].frameSize.Y)
            {
                TeleportTimer = TimeSpan.FromSeconds(5.0);
                AudioManager.PlaySound("Teleport");
            }
        }
        
        /// <summary>
        /// Only a non-zero X changes the stored flip. Otherwise the previous flip is returned.
        /// </summary>
        private SpriteEffects GetSpriteEffect(Vector2 movementDirection)
        {
            if (movementDirection != Vector2.Zero)
            {
                if (movementDirection.X < 0)
                {
                    lastEffect = SpriteEffects.FlipHorizontally;
                }
                else if (movementDirection.X > 0)
                {
                    lastEffect = SpriteEffects.None;
                }
            }
            return lastEffect;
        }

        /// <summary>
        /// Raises each non-zero component with a magnitude under 12 to ±12 and leaves zeros and
        /// larger values alone. Example: (3, -0.5) becomes (12, -12), and (20, 0) stays (20, 0).
        /// </summary>
        public Vector2 GetMoveVector(Vector2 movement)
        {
            Vector2 moveVector = movement;
            if (Math.Abs(moveVector.X) < 12)
            {
                if (moveVector.X > 0)
                {
                    moveVector.X = 12;
                }
                else if (moveVector.X < 0)
                {
                    moveVector.X = -12;
                }
            }
            if (Math.Abs(moveVector.Y) < 12)
            {
                if (moveVector.Y > 0)
                {
                    moveVector.Y = 12;
                }
                else if (moveVector.Y < 0)
                {
                    moveVector.Y = -12;
                }
            }
            return moveVector;
        }

        /// <summary>
        /// Leaves both ref values unchanged for zero movement. X dominates only when strictly
        /// larger; ties go to the Y branch. Example: (1, 0.5) is X-dominant with Y above 0.25, so
        /// it gives RightDown.
        /// </summary>
        private void DetermineDirection(Vector2 movement, ref WalkingDirection tempDirection, ref Vector2 sprayOffset)
        {
            if (movement == Vector2.Zero)
            {
                return;
            }
            if (Math.Abs(movement.X) > Math.Abs(movement.Y))
            {
                DetermineDirectionDominantX(movement, ref tempDirection, ref sprayOffset);
                return;
            }
            DetermineDirectionDominantY(movement, ref tempDirection, ref sprayOffset);
        }

        /// <summary>
        /// Here |X| &gt; |Y|, so X is non-zero and the fall-through path means X &lt; 0. A Y beyond
        /// ±0.25 makes the direction diagonal.
        /// </summary>
        private void DetermineDirectionDominantX(Vector2 movement, ref WalkingDirection tempDirection, ref Vector2 sprayOffset)
        {
            if (movement.X > 0)
            {
                if (movement.Y > 0.25f)
                {
                    tempDirection = WalkingDirection.RightDown;
                    sprayOffset = new Vector2(UIConstants.SprayRightOffset, UIConstants.SprayDownOffset);
                    return;
                }
                if (movement.Y < -0.25f)
                {
                    tempDirection = WalkingDirection.RightUp;
                    sprayOffset = new Vector2(UIConstants.SprayRightOffset, UIConstants.SprayUpOffset);
                    return;
                }
                tempDirection = WalkingDirection.Right;
                sprayOffset = new Vector2(UIConstants.SprayRightOffset, UIConstants.SprayMiddleOffset);
                return;
            }
            if (movement.Y > 0.25f)
            {
                tempDirection = WalkingDirection.LeftDown;
                sprayOffset = new Vector2(-UIConstants.SprayLeftOffset, UIConstants.SprayDownOffset);
                return;
            }
            if (movement.Y < -0.25f)
            {
                tempDirection = WalkingDirection.LeftUp;
                sprayOffset = new Vector2(-UIConstants.SprayLeftOffset, UIConstants.SprayUpOffset);
                return;
            }
            tempDirection = WalkingDirection.Left;
            sprayOffset = new Vector2(-UIConstants.SprayLeftOffset, UIConstants.SprayMiddleOffset);
        }

        /// <summary>
        /// Here |Y| &gt;= |X| and the movement is non-zero, so Y is non-zero and the second half
        /// handles Y &lt; 0. Straight up or down gives a zero spray offset.
        /// </summary>
        private void DetermineDirectionDominantY(Vector2 movement, ref WalkingDirection tempDirection, ref Vector2 sprayOffset)
        {
            if (movement.Y > 0)
            {
                if (movement.X > 0.25f)
                {
                    tempDirection = WalkingDirection.RightDown;
                    sprayOffset = new Vector2(UIConstants.SprayRightOffset, UIConstants.SprayDownOffset);
                    return;
                }
                if (movement.X < -0.25f)
                {
                    tempDirection = WalkingDirection.LeftDown;
                    sprayOffset = new Vector2(-UIConstants.SprayLeftOffset, UIConstants.SprayDownOffset);
                    return;
                }
                tempDirection = WalkingDirection.Down;
                sprayOffset = Vector2.Zero;
                return;
            }
            if (movement.X > 0.25f)
            {
                tempDirection = WalkingDirection.RightUp;
                sprayOffset = new Vector2(UIConstants.SprayRightOffset, UIConstants.SprayUpOffset);
                return;
            }
            if (movement.X < -0.25f)
            {
                tempDirection = WalkingDirection.LeftUp;
                sprayOffset = new Vector2(-UIConstants.SprayLeftOffset, UIConstants.SprayUpOffset);
                return;
            }
            tempDirection = WalkingDirection.Up;
            sprayOffset = Vector2.Zero;
        }

        /// <summary>
        /// Returns components of ±1, so diagonals have length √2 and are not normalized. Any
        /// direction not listed gives zero.
        /// </summary>
        private Vector2 GetVelocity(WalkingDirection dir)
        {
            Vector2 vel = Vector2.Zero;
            if (dir == WalkingDirection.Up)
            {
                vel.Y = -1;
            }
            else if (dir == WalkingDirection.Down)
            {
                vel.Y = 1;
            }
            else if (dir == WalkingDirection.Right)
            {
                vel.X = 1;
            }
            else if (dir == WalkingDirection.Left)
            {
                vel.X = -1;
            }
            else if (dir == WalkingDirection.LeftUp)
            {
                vel.X = -1;
                vel.Y = -1;
            }
            else if (dir == WalkingDirection.LeftDown)
            {
                vel.X = -1;
                vel.Y = 1;
            }
            else if (dir == WalkingDirection.RightUp)
            {
                vel.X = 1;
                vel.Y = -1;
            }
            else if (dir == WalkingDirection.RightDown)
            {
                vel.X = 1;
                vel.Y = 1;
            }
            return vel;
        }
        
        /// <summary>
        /// Called when flashing ends. An overlap with a quarrying block or monster is handled as a
        /// block hit, using that collision's rectangle.
        /// </summary>
        private void CheckCollision(GameTime gameTime)
        {
            OrderKind colliding = gamePlayScreen.HasCollision(Bounds);
            if (colliding == OrderKind.QuarryingBlock || colliding == OrderKind.QuarryingMonster)
            {
                ValidDirection blockDir = gamePlayScreen.GetCollisionDirection(Bounds);
                HitBlock(blockDir.CollisionRect, gameTime.TotalGameTime);
            }
        }

        /// <summary>
        /// Plays the enemy item's sound. An enemy whose X is greater pushes the player left; equal
        /// or smaller X pushes the player right. Stung and the HP loss happen whether or not the
        /// push was applied.
        /// </summary>
        public void HitMonster(Creature enemy, GameTime gameTime)
        {
            if (DefaultPoint == Point.Zero) return;
            AudioManager.PlaySound(enemy.curItem.GetSound());
            Vector2 forwardStep = this.position;
            int adjust = (int)gamePlayScreen.WallWidth;
            TimeSpan time = gameTime.TotalGameTime;
            Rectangle backwardArea = Bounds;
            // The player is knocked one wall width away from the enemy, but only when the target
            // area has no block (OrderKind.None). The hit still costs 1 HP.
            if (enemy.Position.X - position.X > 0)
            {
                backwardArea.X -= adjust;
                if (gamePlayScreen.HasCollision(backwardArea) == OrderKind.None)
                {
                    position.X -= adjust;
                }
            }
            else
            {
                backwardArea.X += adjust;
                if (gamePlayScreen.HasCollision(backwardArea) == OrderKind.None)
                {
                    position.X += adjust;
                }
            }
            Stung(time);
            HP -= 1;
        }

        public void HitBlock(Rectangle hitRect, TimeSpan occurTime)
        {
            Vector2 extractPosition = position;
            int adjust = (int)gamePlayScreen.WallWidth;
            bool isPushedOut = false;
            Vector2 centerPosition, tempPosition;
            OrderKind kind;
            // A block to the right puts the player one wall width left of the block's X, and a
            // block to the left puts the player one wall width right of it.
            if (hitRect.X - position.X > 0)
            {
                extractPosition.X = hitRect.X - adjust;
                isPushedOut = true;
            }
            else if (hitRect.X - position.X < 0)
            {
                extractPosition.X = hitRect.X + adjust;
                isPushedOut = true;
            }
            else
            {
                // When the X values match, the cell one wall width to the right of center is tried
                // first, then the one to the left. A cell counts as free when its kind's numeric
                // value shifted right by 4 is zero, that is, below 16.
                centerPosition = Bounds.Center.GetVector();
                tempPosition = new Vector2(centerPosition.X + adjust, centerPosition.Y);
                kind = gamePlayScreen.GetBlockKind(tempPosition);
                if ((byte)kind >> 4 == 0)
                {
                    extractPosition.X += adjust;
                    isPushedOut = true;
                }
                if (!isPushedOut)
                {
                    tempPosition = new Vector2(centerPosition.X - adjust, centerPosition.Y);
                    kind = gamePlayScreen.GetBlockKind(tempPosition);
                    if ((byte)kind >> 4 == 0)
                    {
                        extractPosition.X -= adjust;
                        isPushedOut = true;
                    }
                }
                if (!isPushedOut)
                {
                    // With no free side, HP becomes 1 and the decrement below takes it to 0.
                    HP = 1;
                }
            }
            float diff = extractPosition.X - position.X;
            position = extractPosition;
            // Damage applies when the player was not pushed out or was moved more than 3 pixels.
            // Example: wall width 16 and block X 120 put the player at 104, so a start at 100
            // (diff 4) costs HP, while a start at 102 (diff 2) does not.
            if (!isPushedOut || Math.Abs(diff) > 3)
            {
                Stung(occurTime);
                HP -= 1;
            }
        }

        /// <summary>
        /// The hit object is not used. Each call tries Stung and always subtracts 1 HP.
        /// </summary>
        public void HitFireBall(TexturedDrawableGameComponent hitObject, TimeSpan occurTime)
        {
            Stung(occurTime);
            HP -= 1;
        }

        /// <summary>
        /// Also clears the teleport fade, so the body is fully visible at the new spot.
        /// </summary>
        public void SetPosition(Vector2 pos)
        {
            position = pos;
            eraseHeight = 0;
            TeleportTimer = TimeSpan.Zero;
        }

        /// <summary>
        /// Builds an item with only its kind set. IsActionButtonClicked then reads its kind, and
        /// the attack cooldown reads its Interval.
        /// </summary>
        public void SetOrderState(OrderKind kind)
        {
            curItem = new Item(0, 0, 0, kind, string.Empty);
        }

        /// <summary>
        /// &amp;&amp; binds tighter than ||, so a jump starts when the player is grounded, when
        /// speedy is 0, or when a short jump is upgraded to a long one in the air. Resetting
        /// JumpTimer restarts the arc. A negative speedx keeps the current horizontal speed.
        /// </summary>
        public void Jump(float speedy, float speedx)
        {
            if (!isJump || speedy == 0 || speed.Y == GameConstants.JumpSpeedShort && speedy == GameConstants.JumpSpeedLong)
            {
                isJump = true;
                speed.Y = speedy;
                if (speedx >= 0)
                {
                    speed.X = speedx;
                }
                JumpTimer = TimeSpan.Zero;
            }
        }

        public void Jump(float speedy)
        {
            // Passing -1 keeps speed.X, for example a value set earlier by SetJumpX.
            Jump(speedy, -1);
        }

        /// <summary>
        /// Only Down or RightDown ends a jump. Landing zeroes the jump speed and timer and restores
        /// the idle frames.
        /// </summary>
        public void Collision(WalkingDirection dir)
        {
            if (isJump)
            {
                if (dir == WalkingDirection.Down)
                {
                    isJump = false;
                }
                if (dir == WalkingDirection.RightDown)
                {
                    isJump = false;
                }
                if (!isJump)
                {
                    speed.Y = 0;
                    speed.X = 0;
                    JumpTimer = TimeSpan.Zero;
                    AnimationDefinitions[BodyAnimationKey].PlayFromFrameIndex(0, 3);
                }
            }
        }

        /// <summary>
        /// Horizontal jump speed can only be changed on the ground. A jump in progress keeps its
        /// value.
        /// </summary>
        public void SetJumpX(float jumpX)
        {
            if (!isJump)
            {
                speed.X = jumpX;
            }
        }

        /// <summary>
        /// Adds energy capped at 50 and returns false only when already full. Example: 45 plus 10
        /// gives 50 and returns true, and another call then returns false.
        /// </summary>
        public bool GetEnergy(int bulletNum)
        {
            int maxEnergyCount = 50;
            if (energyCount < maxEnergyCount)
            {
                energyCount += bulletNum;
                if (energyCount > maxEnergyCount)
                {
                    energyCount = maxEnergyCount;
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Uses one unit of energy per shot and refuses when none is left.
        /// </summary>
        public bool Shoot()
        {
            if (energyCount > 0)
            {
                energyCount--;
                return true;
            }
            return false;
        }

        /// <summary>
        /// DefaultPoint is in wall cells and is scaled to pixels here. Through SetPosition this
        /// also clears the teleport fade.
        /// </summary>
        public void SetDefault()
        {
            SetPosition(new Vector2(DefaultPoint.X * gamePlayScreen.wallWidth, DefaultPoint.Y * gamePlayScreen.wallHeight));
            HP = maxHP;
            energyCount = 0;
        }

        /// <summary>
        /// Re-arms the death sequence, because Update starts the death frames only while
        /// DestroyedTimer still equals its full 2.9 s.
        /// </summary>
        public void SetStartState()
        {
            beingDestroyed = true;
            DestroyedTimer = TimeSpan.FromSeconds(2.9);
            AnimationDefinitions[BodyAnimationKey].PlayFromFrameIndex(0, 3);
            HP = maxHP;
            energyCount = 0;
            shootDirection = ShootDirection.Right;
        }

        /// <summary>
        /// Re-arms the wake-up sequence. UpdateWakeup starts the animation when it sees the timer
        /// at exactly 2.9 s.
        /// </summary>
        public void Wakeup()
        {
            wokeUp = false;
            WakeupTimer = TimeSpan.FromSeconds(2.9);
        }
    }
}
