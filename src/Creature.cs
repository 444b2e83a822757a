/*
 * Implements a game creature that holds a position, a routine of waypoints, a state and an
 * eight-way facing, and turns them into a per-frame step and a drawn sprite. In moving states,
 * GetVelocity returns a step toward the routine's current target, clamped on each axis so it never
 * passes that target. The SetState*, SetOrder and SetDropPosition methods swap in a new routine
 * together with timers and a NextState. Facing flows from SetDirection into newDirection, and Draw
 * blends opposite diagonals through GetTrueDirection, then commits the result to direction on the
 * following Draw. Hit boxes and the attack box all derive from a fixed 48-pixel square at
 * position.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Quarriers
{
	/// <summary>
	/// Members used here but not declared, such as position, HP, State, AnimationDefinitions and
	/// gamePlayScreen, come from the base class, since this class is not partial.
	/// </summary>
	public class Creature : TexturedDrawableGameComponent
	{

		/// <summary>
		/// The constructor starts HP at this value.
		/// </summary>
		public const float maxHP = 100; 
		/// <summary>
		/// Loop bound for GetSearchDirection; it matches the eight entries of searchDirection.
		/// </summary>
		protected const int directionNum = 8;
		/// <summary>
		/// Picks the AnimationDefinitions entry used by Draw, baseDraw, SetBaseColor and
		/// SetStateAttack. Draw indexes it without a check, while baseDraw falls back to the raw
		/// texture when it is null or empty.
		/// </summary>
		protected string AnimationKey { get; set; }
        protected string AttackAnimationKey { get; set; }
		#region フィールド

        protected bool isInMotion;
        public bool IsInMotion { get { return isInMotion; } set { isInMotion = value; } }

		/// <summary>
        /// 当たり判定用矩形のサイズ
        /// </summary>
        private Vector2 bodySize = new Vector2(90f, 100f);
        public float DropSpeed
        {
            get { return dropSpeed; }
        }
		/// <summary>
        /// 経過時間
        /// </summary>
        protected TimeSpan dropTimer = TimeSpan.Zero;

        /// <summary>
        /// 移動ベクトルの変更間隔
        /// </summary>
        private TimeSpan velocityChangeTimer = TimeSpan.Zero;

		/// <summary>
        /// 移動ベクトルの変更間隔
        /// </summary>
		protected virtual TimeSpan VelocityChangeInterval
        {
            get { return TimeSpan.FromMilliseconds(500); }
        }

		/// <summary>
		/// 衝突矩形
		/// </summary>
		public override Rectangle Bounds
        {
            get {
                // Always 48x48 at position, whatever the texture or bodySize. CenterPosition,
                // AttackArea, CentralCollisionArea and StartPosition all inherit this size.
                return new Rectangle((int)position.X, (int)position.Y, 48, 48);
            }
        }
		
        /// <summary>
        /// 中心の位置
        /// </summary>
        public Vector2 CenterPosition
        {
            get
            {
                // With the 48-pixel Bounds this is position plus (24, 24).
                return new Vector2(position.X + Bounds.Width / 2, position.Y + Bounds.Height / 2);
            }
        }

        /// <summary>
        /// 生死
        /// </summary>
        protected bool isKilled = false;
        public bool IsKilled
        {
            get { return isKilled; }
        }

        /// <summary>
        /// 採掘中かどうか
        /// </summary>
        protected bool isQuarrying = false;
        public bool IsQuarrying
        {
            get { return isQuarrying; }
        }

        protected Point defaultPoint;
        public Point DefaultPoint
        {
            get { return defaultPoint; }
            set { defaultPoint = value; }
        }

		public float hearing = 1.0f;
        public bool needToAttack = false;
        public bool needToEnableWhistle = false;
        public bool isAttackAnimation = false;
        public bool isSlow = false;
        protected bool isJump;

		#region スプライトシート用追加フィールド

        /// <summary>
        /// The creature's own sheet animation, which SetScaledAnimation makes.
        /// </summary>
        protected ScaledAnimation sheetAnimation;
        /// <summary>
        /// The constructor always builds sheetAnimation, so this and animationEnd and FrameNum can
        /// be read from then on.
        /// </summary>
        public int FrameIndex { get { return sheetAnimation.FrameIndex; } }
		protected bool animationEnd { get { return sheetAnimation.animationEnd; } }

		/// <summary>
		/// 回転
		/// </summary>
		protected float rotation;

		#endregion

		/// <summary>
		/// 移動ベクトル
		/// </summary>
        protected Vector2 velocity;

		/// <summary>
		/// 被ダメージ中か
		/// </summary>
		protected bool isGotHit;

		/// <summary>
		/// スプライトのアニメーション状態
		/// </summary>
		protected AnimationState animationState;
		
		/// <summary>
		/// 毒の強さ
		/// </summary>
		protected float poisonStrength = 0.0f;

		#region テンポラリ単位時間

		/// <summary>
		/// 待機時間
		/// </summary>
		protected TimeSpan StayTimer = TimeSpan.Zero;

		/// <summary>
		/// 警戒時間
		/// </summary>
		protected TimeSpan CautionTimer = TimeSpan.Zero;

		/// <summary>
		/// 探索時間
		/// </summary>
		protected TimeSpan SearchTimer = TimeSpan.Zero;

		/// <summary>
		/// 探索方向切替時間
		/// </summary>
		protected TimeSpan SearchDirectionTimer = TimeSpan.Zero;

		/// <summary>
		/// 汎用一時単位時間
		/// </summary>
		protected TimeSpan TempTimer = TimeSpan.Zero;

		/// <summary>
		/// 攻撃用時間
		/// </summary>
		protected TimeSpan AttackTimer = TimeSpan.Zero;
        protected TimeSpan AttackAnimationTimer = TimeSpan.Zero;

		protected TimeSpan AnimationInterval = TimeSpan.Zero;
		
		protected TimeSpan WhistleTimer = TimeSpan.Zero;
		
		/// <summary>
		/// 毒時間
		/// </summary>
		protected TimeSpan PoisonTimer = TimeSpan.Zero;

		/// <summary>
		/// 毒の間隔
		/// </summary>
		public TimeSpan PoisonInterval = TimeSpan.FromSeconds(1.5);

        /// <summary>
        /// 戻る時間
        /// </summary>
        protected TimeSpan ReturnTimer = TimeSpan.Zero;

		#endregion

		/// <summary>
		/// 次の状態
		/// </summary>
		protected CreatureState NextState;
		/// <summary>
		/// 毒を受けた回数?
		/// </summary>
		protected int PoisonCount;

		#endregion

		public bool hasShuriken = true;
		/// <summary>
		/// At -1, GetVelocity measures from the plain centre. Any value of 0 or more makes it
		/// measure from a point one body height lower.
		/// </summary>
		public int horseNo = -1;
		public int bagNo = -1;
		public int nextBagNo = -1;

		public Item curItem = new Item(10.0f, 2000, 10, OrderKind.Yari, "AshigaruAttack");

		#region フィールド（）

		// 各種機能
		protected bool EscapeEnable = true;

		/// <summary>
		/// 見た目をだすかどうか
		/// </summary>
		protected bool isAppear = true;

		// 方向とかベクトルとか
		protected WalkingDirection newDirection = WalkingDirection.Up;
		protected WalkingDirection nextDirection = WalkingDirection.Up;
		protected WalkingDirection trueDirection = WalkingDirection.Up;
		protected WalkingDirection direction = WalkingDirection.Up;
		protected WalkingDirection SearchBaseDirection = WalkingDirection.Up;
		/// <summary>
		/// Listed clockwise from Up, so GetSearchDirection can treat index neighbours as adjacent
		/// directions, wrapping 0 to 7.
		/// </summary>
		protected WalkingDirection[] searchDirection = {	WalkingDirection.Up, 
															WalkingDirection.RightUp, 
															WalkingDirection.Right, 
															WalkingDirection.RightDown, 
															WalkingDirection.Down, 
															WalkingDirection.LeftDown, 
															WalkingDirection.Left, 
															WalkingDirection.LeftUp};

		/// <summary>
		/// 見つけられた距離
		/// </summary>
		protected float chaseDistance = 500;

		/// <summary>
		/// 選択されているか
		/// </summary>
		protected bool isSelected = false;

		/// <summary>
		/// 増援で生成されたか
		/// </summary>
		protected bool isReinforce = false;

		protected Routine normalRoutine = new Routine(new Vector2[] { new Vector2(45, 120), new Vector2(45, 350) }, 2, RoutineType.RoutineTypeLoop);
		public Routine routine;
		
		protected Rectangle targetRect;

		protected Vector2 runSpeedVector;
		/// <summary>
		/// Slowing applies only on read. Stored (1, 1) reads as (0.2, 0.2) while isSlow is set, so
		/// clearing isSlow restores full speed.
		/// </summary>
		protected Vector2 RunSpeedVector
		{
			get {
                if (isSlow) {
                    return runSpeedVector / 5.0f;
                }
				return runSpeedVector; 
			}
			set { runSpeedVector = value; }
		}
		protected Vector2 StartPosition;
	

		#endregion

		#region プロパティ

		public bool IsHorse { get; set; }

		public int AnimationCounter = 0;

		/// <summary>
		/// 加速度の補正値
		/// </summary>
		protected float AccelerationFactor { get { return 40.0f; } }

		/// <summary>
		/// 攻撃範囲
		/// </summary>
		public Rectangle AttackArea
		{
			get
			{
				// The box keeps the full 48x48 size and is pushed along the current facing.
				// Straight moves are 48*2/3 = 32; each diagonal axis moves (int)(32*0.8) = 25. So
				// a straight box overlaps the body by 16 pixels.
				Rectangle area = this.Bounds;

				// 400ドットサイズのテクスチャだったらだめだなあ
				int width = Bounds.Width * 2 / 3;
				int diagw = (int)(width * 0.8f);

				switch( direction )
				{
					case WalkingDirection.Up:
						area.Y -= width;
						break;
					case WalkingDirection.RightUp:
						area.X += diagw;
						area.Y -= diagw;
						break;
					case WalkingDirection.Right:
						area.X += width;
						break;
					case WalkingDirection.RightDown:
						area.X += diagw;
						area.Y += diagw;
						break;
					case WalkingDirection.Down:
						area.Y += width;
						break;
					case WalkingDirection.LeftDown:
						area.X -= diagw;
						area.Y += diagw;
						break;
					case WalkingDirection.Left:
						area.X -= width;
						break;
					case WalkingDirection.LeftUp:
						area.X -= diagw;
						area.Y -= diagw;
						break;
				}
				return area;
			}
		}

		/// <summary>
		/// 表示上の攻撃範囲
		/// </summary>
		public Rectangle DispAttackArea
		{
			get
			{
				// Makes the same shifted box as AttackArea in display space: Bounds is scaled by
				// DispScale, then moved from map origin MapLeftUp[0] to display origin DispLeftUp.
				Rectangle area = this.Bounds;
				float scaleX = gamePlayScreen.DispScale.X;
				float scaleY = gamePlayScreen.DispScale.Y;

				area.X = (int)(area.X * scaleX - gamePlayScreen.MapLeftUp[0].X + (gamePlayScreen.DispLeftUp.X));
				area.Y = (int)(area.Y * scaleY - gamePlayScreen.MapLeftUp[0].Y + (gamePlayScreen.DispLeftUp.Y));
				area.Width = (int)(area.Width * scaleX);
				area.Height = (int)(area.Height * scaleY);

				// 400ドットサイズのテクスチャだったらだめだなあ
				int width = (int)(Bounds.Width * 2 / 3 * scaleX);
				int diagw = (int)(width * 0.8f);

				switch( direction )
				{
					case WalkingDirection.Up:
						area.Y -= width;
						break;
					case WalkingDirection.RightUp:
						area.X += diagw;
						area.Y -= diagw;
						break;
					case WalkingDirection.Right:
						area.X += width;
						break;
					case WalkingDirection.RightDown:
						area.X += diagw;
						area.Y += diagw;
						break;
					case WalkingDirection.Down:
						area.Y += width;
						break;
					case WalkingDirection.LeftDown:
						area.X -= diagw;
						area.Y += diagw;
						break;
					case WalkingDirection.Left:
						area.X -= width;
						break;
					case WalkingDirection.LeftUp:
						area.X -= diagw;
						area.Y -= diagw;
						break;
				}
				return area;
			}
		}

		/// <summary>
        /// 当たり判定用矩形(キャラの中心半径？)
        /// </summary>
		public override Rectangle CentralCollisionArea
		{
			get {
				Rectangle rect = Bounds;
				// 48/10 is 4 in integer maths, so height is 20 and width is 32. The box is 32x20
				// with offsets 8 and 14, a flatter core in the middle of Bounds.
				var height = rect.Height / 10 * 5;
				var width = rect.Width / 10 * 8;
				// yOffset comes from the height and is applied to Y, and xOffset comes from the width
				// and is applied to X. Each therefore centres its own axis.
				var yOffset = (rect.Height - height) / 2;
				var xOffset = (rect.Width - width) / 2;
				var newRect = new Rectangle(rect.X + xOffset, rect.Y + yOffset, width, height);
				return newRect;
			}
		}

		/// <summary>
        /// 見た目を出すか
        /// </summary>
        public bool IsAppear
        {
            get { return isAppear; }
            set
            {
                isAppear = value;
            }
        }

		/// <summary>
		/// 見つけたか
		/// </summary>
        public bool isFindTarget = false;
        public bool noCautionSound = false;

		/// <summary>
		/// 選択されているか
		/// </summary>
		public bool IsSelected
		{
			get { return isSelected; }
			set { isSelected = value; }
		}

		public bool IsReinforce
		{
			get { return isReinforce; }
			set { isReinforce = value; }
		}

		public Vector2 Position
		{
			get { return position; }
		}

		public WalkingDirection Direction { 
			get { return direction; }
		}

		public float DistanceFromPlayer { get; set; }
		// バッグとの距離
		public float DistanceFromBag { get; set;  }
		// 物との距離
		public float DistanceFromTarget { get; set; }

		public Vector2 playerCenterVector { get; set; }

		#endregion


		#region メソッド（基本処理）

		/// <summary>
		/// コンストラクタ（呼び出し時に引数の入力必須）
		/// </summary>
		public Creature(Game game, GameplayScreen gamePlayScreen, Texture2D texture, Vector2 pos, Point point)
            : base(game, gamePlayScreen)
		{
			// RunSpeedVector goes through the property setter, so the stored base speed is (1, 1)
			// whatever isSlow is.
			AnimationKey = "MonsterAnimation";
            AttackAnimationKey = "EnemyAttackAnimation";
            position = pos;
			RunSpeedVector = new Vector2(1f, 1f);
			HP = maxHP;
			DrawOrder = 9;
			routine = normalRoutine;

			// The target index is set before TargetVector is read, so the first target comes from
			// index 1 of the two-point default loop.
			routine.targetPosition = 1;
			TargetVector = routine.GetTargetVector();
			DistanceFromPlayer = float.MaxValue;
			AnimationInterval = TimeSpan.FromSeconds(0.6);
			this.texture = texture;
            defaultPoint = point;
            dropSpeed = 2.8f;
            // Builds sheetAnimation from the same texture, with 48x48 frames in an 8x8 grid.
            // SetScaledAnimation pads each cell.
            SetScaledAnimation(texture, new Point(48, 48), new Point(8, 8));

		}

		/// <summary>
		/// intを使ってランダムに取得する為のもの
		/// </summary>
		protected static System.Random random = new System.Random();

		protected override void LoadContent()
		{
			// StartPosition is the Bounds centre raised 10 pixels, which is position plus (24,
			// 14). SetStateReturn loops to this point, so it must run after LoadContent, or the
			// return target is the default zero vector.
			StartPosition = new Vector2(Bounds.Center.X, Bounds.Center.Y-10);
			base.LoadContent();
		}

		public override void Initialize()
		{
			base.Initialize();
		}

		public override void Update(GameTime gameTime)
		{
			// ゲームが開始していないとき
			if (!gamePlayScreen.IsActive || !gamePlayScreen.IsStarted)
			{
				base.Update(gameTime);
				return;
			}
			base.Update(gameTime);
		}

		public void baseDraw(GameTime gameTime)
        {
			// ゲームが開始しているとき
			if (gamePlayScreen.IsActive && gamePlayScreen.IsStarted)
            {
                scaledSpriteBatch.Begin();
                if (!string.IsNullOrEmpty(AnimationKey))
                {
                    AnimationDefinitions[AnimationKey].Draw(scaledSpriteBatch, position, 0.0f, Vector2.Zero, 1.0f, SpriteEffects.None);
                }
                else { 
				scaledSpriteBatch.Draw(texture, position, null, Color.White, 0.0f, Vector2.Zero, 1.0f, SpriteEffects.None, 0.0f);
                }
                scaledSpriteBatch.End();
            }
			base.Draw(gameTime);
		}

        public override void SetState(CreatureState state)
        {
            // Leaving Attack clears both attack flags before the base transition. Re-entering
            // Attack, or staying in it, keeps them.
            if (State == CreatureState.Attack && state != CreatureState.Attack)
            {
                needToAttack = false;
                isAttackAnimation = false;
            }
            base.SetState(state);
        }

		/// <summary>
		/// ブロックとの判定
		/// </summary>
		/// <param name="bounds"></param>
		public void Collide(Rectangle bounds)
		{
			// 被ダメージ中でなければ移動ベクトルを反転させる
			if (!isGotHit)
			{
				velocityChangeTimer = TimeSpan.FromMilliseconds(-300);

                // 左右
                if (position.X < bounds.X || position.X > bounds.X + bounds.Width)
                {
                    velocity = new Vector2((velocity.X *= -1), velocity.Y);
                }
                else
                {
                    velocity = new Vector2(velocity.X, (velocity.Y *= -1));
                }
				

				// 被ダメージ中に設定
				isGotHit = true;
			}
		}

		public bool IsHide(Vector2 eyePos, Vector2 objectPos)
		{
			// Returns true when IsCollision, given the two positions and this creature's Bounds,
			// reports anything other than WalkingDirection.None.
			if( WalkingDirection.None == IsCollision(eyePos, objectPos, this.Bounds) )
			{
		
				return false;
			}
			else
			{
				return true;
			}
		}

		/// <summary>
		/// 敵のガードなどを行っていた時に光る
		/// </summary>
		/// <param name="color"></param>
		public void SetBaseColor(Color color)
		{
            // Writes the colour only when it differs from the one already set on the entry for
            // AnimationKey.
            if (AnimationDefinitions[AnimationKey].baseColor != color)
            {
                AnimationDefinitions[AnimationKey].baseColor = color;
            }
		}

		#endregion

		#region クリエイターのプロパティ（Googleドキュメント参照）
		/// <summary>
		/// 移動ベクトルを取得する
		/// </summary>
		/// <returns></returns>
		public Vector2 GetVelocity()
		{
			Vector2 velocity = new Vector2(0.0f, 0.0f);
			// Outside these six states, such as Attack, Search or Dead, the result is zero.
			// Because RunSpeedVector is used, isSlow applies here.
			if (GetState() == CreatureState.Normal
				|| GetState() == CreatureState.Chase
				|| GetState() == CreatureState.Caution 
				|| GetState() == CreatureState.Return
				|| GetState() == CreatureState.Move
				|| GetState() == CreatureState.Escape)
			{
				// 現在値と到着地点の差を取って、初期値より足りない方向へ進む形になっている。
				velocity = GetVelocity(routine.GetTargetVector(), RunSpeedVector);
			}
			return velocity;
		}

		/// <summary>
		/// 移動ベクトルを外部からセットする
		/// </summary>
		/// <param name="movementVector"></param>
		public void SetVelocity(Vector2 movementVector)
		{
			velocity = movementVector;
			// A Dead creature always ends up with a zero velocity, whatever was passed in.
			if (GetState() == CreatureState.Dead)
			{
				velocity = Vector2.Zero;
			}
		}

        public Vector2 SetRoutine(Vector2[] detourPos, int num)
        {
            // Inserts the detours just before the current target index, and targetPosition is left
            // unchanged, so that index now holds the first detour. Example: [A,B,C] with target 1
            // and detour [D] becomes [A,D,B,C]. If targetPosition is outside 0..positionNum-1,
            // nothing is inserted. detourPos needs at least num entries.
            Vector2[] newPositions = new Vector2[routine.positionNum + num];
            int newCount = 0;
            for (int i = 0; i < routine.positionNum; i++)
            {
                if (routine.targetPosition == i) {
                    for (int j = 0; j < num; j++)
                    {
                        newPositions[newCount] = detourPos[j];
                        newCount++;
                    }
                }
                newPositions[newCount] = routine.position[i];
                newCount++;
            }

            routine.positionNum = newCount;
            routine.position = newPositions;

            // Returns a unit-speed step toward the routine's new target, ignoring RunSpeedVector
            // and state.
            return GetVelocity(routine.GetTargetVector(), new Vector2(1, 1));
        }
        public void SetNormalRoutine(Vector2[] position, int num)
        {
            // Replaces both the stored default routine and the active one.
            normalRoutine = new Routine(position, num, RoutineType.RoutineTypeLoop);
            routine = normalRoutine;
        }

		/// <summary>
		/// 位置が矩形内にあるか
		/// </summary>
		/// <param name="pos"></param>
		/// <param name="rect"></param>
		/// <returns></returns>
		private bool IsValidPosition(Vector2 pos, Rectangle rect)
		{
			// Edges count as inside: a point exactly on Bottom or Right is accepted.
			if( pos.Y < rect.Top || rect.Bottom < pos.Y || rect.Right < pos.X || pos.X < rect.Left )
			{
				return false;
			}
			return true;
		}
		#endregion

		#region クリエイター（時間更新）

        /// <summary>
        /// 描画
        /// </summary>
        /// <param name="gameTime"></param>
        public override void Draw(GameTime gameTime)
        {

			// ゲームが開始していないとき
			if (!gamePlayScreen.IsActive || !gamePlayScreen.IsStarted)
            {
				baseDraw(gameTime);
				return;
			}

			// 表にでしない
			if( !isAppear )
			{
				return;
			}

			Vector2 orig = new Vector2(0.0f, 0.0f);

			var dispScale = 0.0f;
			float drawRotation = 0.0f;

			// 向きを変更する。
			scaledSpriteBatch.Begin();
			// direction takes the trueDirection worked out on the previous Draw. This is before
			// the new blend below, so the facing lags one Draw behind SetDirection.
			if( this.direction != this.trueDirection )
			{
				this.direction = this.trueDirection;
			}

            if (this.newDirection != this.nextDirection)
            {
                // Blends the pending direction with the last one. nextDirection then records
                // newDirection, so the same pair is not blended again.
                this.trueDirection = GetTrueDirection(this.newDirection, this.nextDirection);
                this.nextDirection = this.newDirection;
            }

			var dispCenter = GetDispPosition(0, dispScale, isSecond);
            // Sprite scale is the safe-area scale times the display scale on X. The Y factors are
            // not used.
            float scale = gamePlayScreen.safeScale.X * gamePlayScreen.DispScale.X;
			if (IsInScreen(50.0f))
            {
                SpriteEffects spriteEffect = SpriteEffects.None;
                // A sprite moving left is mirrored. At X = 0 it is drawn unflipped.
                if (velocity.X < 0)
                {
                    spriteEffect = SpriteEffects.FlipHorizontally;
                }
                else if (velocity.X > 0)
                {
                    spriteEffect = SpriteEffects.None;
                }
                AnimationDefinitions[AnimationKey].Draw(scaledSpriteBatch, dispCenter, drawRotation, orig, scale, spriteEffect);
            }
			scaledSpriteBatch.End();
		}

		/// <summary>
		/// 新しい方向と次の方向を足して加工する（たまに想定外の飛び方を阻止して、独自的に移動させる）
		/// </summary>
		/// <param name="newdir"></param>
		/// <param name="nextdir"></param>
		/// <returns></returns>
		protected WalkingDirection GetTrueDirection(WalkingDirection newdir, WalkingDirection nextdir)
		{
			WalkingDirection ret = newdir;

            // In Search the raw direction is kept, so the sweep from GetSearchDirection is not
            // blended.
            if (GetState() == CreatureState.Search) {
                return newdir;
            }

			// Mirror-image diagonals collapse to the cardinal they share. For example, RightDown
			// after LeftDown gives Down, and RightUp after RightDown gives Right. Any other pair
			// returns newdir.
			if( ((newdir == WalkingDirection.RightDown)	&& (nextdir == WalkingDirection.LeftDown))	||
				((newdir == WalkingDirection.LeftDown)	&& (nextdir == WalkingDirection.RightDown)) )
			{
				ret = WalkingDirection.Down;
			}
			else if( ((newdir == WalkingDirection.RightUp)	&& (nextdir == WalkingDirection.LeftUp))	||
					 ((newdir == WalkingDirection.LeftUp)	&& (nextdir == WalkingDirection.RightUp)) )
			{
				ret = WalkingDirection.Up;
			}
			else if( ((newdir == WalkingDirection.RightUp)	&& (nextdir == WalkingDirection.RightDown))	||
					 ((newdir == WalkingDirection.RightDown)&& (nextdir == WalkingDirection.RightUp)) )
			{
				ret = WalkingDirection.Right;
			}
			else if( ((newdir == WalkingDirection.LeftUp)	&& (nextdir == WalkingDirection.LeftDown))	||
					 ((newdir == WalkingDirection.LeftDown)	&& (nextdir == WalkingDirection.LeftUp)) )
			{
				ret = WalkingDirection.Left;
			}
			return ret;
		}

		protected void SetStateSearch(WalkingDirection baseDir, TimeSpan totalTime, TimeSpan changeDirTime, CreatureState next)
		{
			// Both the direction-change timer and TempTimer start at changeDirTime. The whole
			// search lasts totalTime, and next is stored for later.
			SetState(CreatureState.Search);
			NextState = next;
			SearchTimer = totalTime;
			SearchDirectionTimer = changeDirTime;
			SearchBaseDirection = baseDir;
			TempTimer = changeDirTime;
		}
        protected void SetStateNormal()
        {
            SetState(CreatureState.Normal);
            // Targets one random point picked around the current centre, once. It then loops the
            // sheet animation over 2 frames from frame 0.
            routine = new Routine(new Vector2[] { 
                gamePlayScreen.GetRandomTarget(Bounds.Center.GetVector(), isSecond)}, 
                1, RoutineType.RoutineTypeOnce);
            SetState(CreatureState.Normal);
            PlayFromFrameIndex(0, 2, true);
        }

		protected void SetStateAttack(bool animation)
        {
            SetState(CreatureState.Attack);
			// Gives a one-second attack timer, switches the shared animation to its attack frames
			// at 0.2 s per frame, and plays the "Attack" sound.
			AttackTimer = TimeSpan.FromSeconds( 1 );
            AnimationDefinitions[AnimationKey].PlayFromFrameIndex(24, 29, 29);
            AnimationDefinitions[AnimationKey].SetFrameInterval(TimeSpan.FromSeconds(0.2));
            AudioManager.PlaySound("Attack");
		}

		public void SetStateCaution(TimeSpan cautionTime, CreatureState next)
		{
			SetState(CreatureState.Caution);
			NextState = next;
            // Like SetStateNormal, Caution wanders once toward a random target near the centre,
            // for cautionTime.
            routine = new Routine(new Vector2[] { gamePlayScreen.GetRandomTarget(Bounds.Center.GetVector(), isSecond) }, 
                1, RoutineType.RoutineTypeOnce);
			CautionTimer = cautionTime;
		}

		/// <summary>
		/// Routineクラス方式命令
		/// </summary>
		/// <param name="position"></param>
		/// <param name="next"></param>
		public void SetOrder(Vector2 targetPosition, CreatureState next, Rectangle target, int objectNo)
		{
			targetRect = target;
			// The target rectangle and object number are stored before the routine is replaced, so
			// they are set by the time the creature is in Move.
			this.ObjectNo = objectNo;
			SetOrder(targetPosition, next);
		}

		public void SetOrder(Vector2 targetPosition, CreatureState next)
		{
			Vector2 posVector = targetPosition;
			
			// Both waypoints are the same point, so the one-shot routine ends at targetPosition
			// whichever index it is on. Any order also deselects the creature.
			routine = new Routine(new Vector2[] { posVector, posVector }, 2, RoutineType.RoutineTypeOnce);
			SetState(CreatureState.Move);
			NextState = next;
			IsSelected = false;
		}

		protected void SetStateReturn()
		{
			// Loops on StartPosition only, with NextState also Return. It gives a 5 s stay, a 100
			// s return timer, and silences the caution sound.
			SetState(CreatureState.Return);
			StayTimer = TimeSpan.FromSeconds(5.0f);
			NextState = CreatureState.Return;
			routine = new Routine(new Vector2[] { StartPosition }, 1, RoutineType.RoutineTypeLoop);
            ReturnTimer = TimeSpan.FromSeconds(100);
            noCautionSound = true;
		}

		public bool IsHideEnemy(Vector2 eyePos, Vector2 objectPos, List<Creature> enemyList)
		{
			bool isHidden = false;
			// The creature itself and Dead creatures are skipped. An empty list, or no blocker,
			// gives false.
			foreach( Creature creature in enemyList )
			{
				if( creature != this && creature.GetState() != CreatureState.Dead)
				{
					if( creature.IsHide(eyePos, objectPos) )
					{
						isHidden = true;
						break;
					}
				}
			}
			return isHidden;
		}

		public virtual bool isEnableCheckFound()
		{
			// Detection checks are turned off while Dead or attacking.
			if (GetState() == CreatureState.Dead || GetState() == CreatureState.Attack)
			{
				return false;
			}
			return true;
		}
		public bool SetNotFound()
		{
			// Always clears isFindTarget and returns false.
			bool found = false;
			isFindTarget = false;
			return found;
		}

		/// <summary>
		/// 移動ベクトルから方向を取得する
		/// </summary>
		protected WalkingDirection GetDirection(Vector2 movementDirection)
		{
			// A zero vector matches no branch and yields Up.
			WalkingDirection dir = WalkingDirection.Up;
			if (movementDirection.X > 0 && movementDirection.Y > 0)
			{
				dir = WalkingDirection.RightDown;
			}
			else if (movementDirection.X > 0 && movementDirection.Y < 0)
			{
				dir = WalkingDirection.RightUp;
			}
			else if (movementDirection.X < 0 && movementDirection.Y > 0)
			{
				dir = WalkingDirection.LeftDown;
			}
			else if (movementDirection.X < 0 && movementDirection.Y < 0)
			{
				dir = WalkingDirection.LeftUp;
			}
			else if (movementDirection.X == 0 && movementDirection.Y < 0)
			{
				dir = WalkingDirection.Up;
			}
			else if (movementDirection.X == 0 && movementDirection.Y > 0)
			{
				dir = WalkingDirection.Down;
			}
			else if (movementDirection.X > 0 && movementDirection.Y == 0)
			{
				dir = WalkingDirection.Right;
			}
			else if (movementDirection.X < 0 && movementDirection.Y == 0)
			{
				dir = WalkingDirection.Left;
			}
			return dir;
		}

		public void SetDirection(Vector2 movementDirection)
        {
			// Facing changes are ignored while searching, attacking or dead. Otherwise they are
			// queued in newDirection, and Draw picks them up.
			if( GetState() == CreatureState.Search
			|| GetState() == CreatureState.Attack
            || GetState() == CreatureState.Dead)
			{
				return;
			}
			newDirection = GetDirection(movementDirection);
		}

		/// <summary>
		/// 探索方向を取得する
		/// </summary>
		/// <param name="baseDirection"></param>
		/// <param name="curDirection"></param>
		/// <returns></returns>
		protected WalkingDirection GetSearchDirection(WalkingDirection baseDirection, WalkingDirection curDirection)
		{
			WalkingDirection nextDirection = curDirection;
			// Alternates around baseDirection. With base Right, current Right gives RightUp;
			// RightUp gives RightDown; RightDown gives RightUp again. Base Up wraps to LeftUp and
			// RightUp. A base not in the table returns curDirection.
			for (int i = 0; i < directionNum; i++)
			{
				if (baseDirection == searchDirection[i])
				{
					int minus = i - 1;
					int plus = i + 1;
					if (minus < 0)
					{
						minus = 7;
					}
					if (plus >= 8)
					{
						plus = 0;
					}

					if (curDirection == searchDirection[minus])
					{
						nextDirection = searchDirection[plus];
						break;
					}

					nextDirection = searchDirection[minus];
					break;
				}
			}
			return nextDirection;
		}


		/// <summary>
		/// 毒を受ける
		/// </summary>
		/// <param name="offensiveStrength"></param>
		public void SetPoison(float offensiveStrength)
		{
			// Calling this again resets the count to 2 and restarts the timer at PoisonInterval,
			// which is 1.5 s by default. The new strength replaces the old one.
			PoisonCount = 2;
			PoisonTimer = PoisonInterval;
			poisonStrength = offensiveStrength;
		}

		public void SetEscapeEnable(bool escape)
		{
			EscapeEnable = escape;
		}


		/// <summary>
		/// 移動スピード掛け算して出す？
		/// </summary>
		/// <param name="targetVector"></param>
		/// <param name="speedVector"></param>
		/// <returns></returns>
		public override Vector2 GetVelocity(Vector2 targetVector, Vector2 speedVector)
		{
			Vector2 ret = new Vector2(0.0f, 0.0f);
			Vector2 center = CenterPosition;
			// When horseNo is set, the reference point drops one Bounds height (48) below the
			// centre.
			if( horseNo >= 0 )
			{
				Rectangle bounds = this.Bounds;
				center.Y += bounds.Height;
			}
			// Each axis moves by the speed toward the target, but never past it. Example: centre X
			// 100, target 102, speed 5 gives 2 rather than 5. An axis already on target stays 0.
			Vector2 routeVector = targetVector - center;
			if( routeVector.X > 0 )
			{
				ret.X = speedVector.X;
				if( center.X + ret.X > targetVector.X )
				{
					ret.X = routeVector.X;
				}
			}
			if( routeVector.X < 0 )
			{
				ret.X = -1.0f * speedVector.X;
				if( center.X + ret.X < targetVector.X )
				{
					ret.X = routeVector.X;
				}
			}
			if( routeVector.Y > 0 )
			{
				ret.Y = speedVector.Y;
				if( center.Y + ret.Y > targetVector.Y )
				{
					ret.Y = routeVector.Y;
				}
			}
			if( routeVector.Y < 0 )
			{
				ret.Y = -1.0f * speedVector.Y;
				if( center.Y + ret.Y < targetVector.Y )
				{
					ret.Y = routeVector.Y;
				}
			}
			return ret;
		}

		/// <summary>
		/// 落下処理
		/// </summary>
		public void Drop()
		{
		}
		/// <summary>
		/// ブロックとの判定
		/// </summary>
		public virtual void HitBlock()
		{
		}
		/// <summary>
		/// 採掘処理
		/// </summary>
		public virtual void Quarrying()
		{
		}

		/// <summary>
		/// 位置を設定する
		/// </summary>
		/// <param name="position"></param>
		public void SetPosition(Vector2 position)
		{
			this.position = position;
		}
		/// <summary>
		/// エナジーをもらう
		/// </summary>
		/// <param name="rect"></param>
		/// <returns></returns>
		public virtual bool GetEnergy(Rectangle rect)
		{
			return false;
		}

		#region スプライトシート読み込み

        public void SetScaledAnimation(Texture2D frameSheet, Point size, Point frameSheetSize)
        {
            // Cells are read 2 pixels larger, 50x50 for 48x48, and drawn shifted by (-1, -1), so
            // the frame keeps its place with a 1-pixel border.
            sheetAnimation = new ScaledAnimation(frameSheet, new Point(size.X + 2, size.Y + 2), frameSheetSize);
            sheetAnimation.Offset = new Vector2(-1.0f, -1.0f);
        }

        /// <summary>
        /// アニメーション更新
        /// </summary>
		public void AnimationUpdate(GameTime gameTime, bool isInMotion)
		{
			sheetAnimation.Update(gameTime, isInMotion);
		}

		/// <summary>
		/// Spriteを描画
		/// </summary>
        public void AnimationDraw(ScaledSpriteBatch ScaledSpriteBatch, Vector2 position, float rotation, Vector2 origin, float scale, SpriteEffects spriteEffect)
        {
            sheetAnimation.Draw(ScaledSpriteBatch, position, rotation, origin, scale, spriteEffect);
        }

		public void PlayFromFrameIndex(int frameIndex, int frameNum, bool loop)
        {
            sheetAnimation.PlayFromFrameIndex(frameIndex, frameNum, loop);
        }
		
		/// <summary>
		/// フレーム数
		/// </summary>
		public int FrameNum { get { return sheetAnimation.FrameNum; } }
		/// <summary>
		/// 何インターバル毎にコマを送るか
		/// </summary>
		/// <param name="interval"></param>
		public void SetFrameInterval(TimeSpan interval)
        {
            sheetAnimation.SetFrameInterval(interval);
        }

		#endregion

		#region リフレッシュ
		/// <summary>
		/// 落ちる処理
		/// </summary>
		/// <param name="dropTime"></param>
        public void Drop(TimeSpan dropTime) { 
			// Only flags the drop and arms its timer; dropSpeed (2.8 from the constructor) is
			// exposed through DropSpeed.
			isDrop = true;
			dropTimer = dropTime;
		}

		public void SetDropPosition(int dropPositionY)
		{
		    // Puts the bottom of Bounds on dropPositionY; for example, 300 gives Y 252. The new
		    // random target is then taken from the moved centre.
		    position.Y = dropPositionY - Bounds.Height;
			routine = new Routine(new Vector2[] { gamePlayScreen.GetRandomTarget(Bounds.Center.GetVector(), isSecond) },
				1, RoutineType.RoutineTypeOnce);
		    isJump = false;
		}

        public void Pushed(Rectangle rect)
        {
            float move = 0.2f;
			// Steps 0.2 along X away from rect: left when rect's centre is to the right, otherwise
			// right, including when the centres line up.
			if (rect.Center.GetVector().X - Bounds.Center.GetVector().X > 0) {
                move *= -1;
            }
            position.X += move;
        }
		#endregion

		#endregion
	}
}
