/*
 * Implements a boss enemy built on GreenMonster, with a fixed 96x96 collision box and animation
 * frames of 96x96 cut from its texture. Each Update first runs a short start delay that kicks off
 * the animation. A boss that is not in motion only falls. A moving boss snaps to NextPosition,
 * adds velocity once StayTimer runs out, and advances animation except on hold frames. It then
 * runs a state machine over Chase, Caution, Search, Normal and Attack, asking gamePlayScreen for a
 * new random target whenever the current routine has no next point. Remaining HP shifts which
 * animation frames play, and DrawOrder follows the boss's vertical position.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Quarriers
{
	public class BossBig : GreenMonster
	{
		/// <summary>
		/// 衝突判定をする矩形を取得します。
		/// </summary>
		public override Rectangle Bounds
		{
			get
			{
				// The box uses position as its top-left corner, so Bounds.Center is always
				// position plus (48, 48).
				return new Rectangle(
					(int)position.X,
					(int)position.Y,
					96,
					96);
			}
		}

		/// <summary>
		/// 初めから一定時間経過後に敵を発生させる用
		/// </summary>
		TimeSpan CreateTimer = TimeSpan.FromSeconds(0.5);
		/// <summary>
		/// コンストラクタです。
		/// 各初期化情報を指定してインスタンスを初期化します。
		/// </summary>
		/// <param name="game">ゲーム クラスのインスタンス</param>
		/// <param name="gamePlayScreen">ゲームプレイ画面</param>
		/// <param name="texture">敵キャラクタのテクスチャ</param>
		/// <param name="pos">初期表示位置座標</param>
		public BossBig(
			Game game, GameplayScreen gamePlayScreen,
			Texture2D texture, Vector2 pos,
			Texture2D energyTexture, Point point) :
			base(game, gamePlayScreen, texture,
			pos, energyTexture, point, BossKind.Big)
		{
			RunSpeedVector = new Vector2(1.0f, 1.0f);
			this.texture = texture;
			this.position = pos;
			this.DrawOrder = Int32.MaxValue;
			// HP starts at 3 because the frame offset in Update is (3 - (int)HP) * 5: HP 3 gives
			// offset 0, HP 2 gives 5 and HP 1 gives 10.
			HP = 3.0f;
			//プレイヤアニメーションを初期化
			SetScaledAnimation(texture,
					   new Point(96, 96),
					   new Point(5, 4));
		}

		public override void Update(GameTime gameTime)
		{
			if (!gamePlayScreen.IsActive || !gamePlayScreen.IsStarted)
			{
				base.Update(gameTime);
				return;
			}

			if (CreateTimer > TimeSpan.Zero)
			{
				// This countdown only runs once gameplay is active and started, so the first
				// animation plays exactly once, on the frame the timer crosses zero.
				CreateTimer -= gameTime.ElapsedGameTime;
				if (CreateTimer <= TimeSpan.Zero)
				{
					PlayFromFrameIndex(0, 4, true);
				}
			}

			bool arrivalFlg = false;

			//ボスが動いていない場合の挙動
			if (!IsInMotion)
			{
				// An idle boss returns here after handling the drop, so the state machine and the
				// DrawOrder update below are skipped and DrawOrder keeps its last value.
				if (dropTimer > TimeSpan.Zero)
				{
					dropTimer -= gameTime.ElapsedGameTime;
				}
				if (isDrop && dropTimer <= TimeSpan.Zero)
				{
					position.Y += dropSpeed;
				}
				return;
			}

			//ここからはボスが動いている状態でのみ行う
			if (position != NextPosition)
			{
				// Position is overwritten with NextPosition every frame before velocity is added
				// below.
				position = NextPosition;
			}


			//動く前の待機
			if (StayTimer > TimeSpan.Zero)
			{
				StayTimer -= gameTime.ElapsedGameTime;
			}

			//動く前の待機時間が過ぎたら自動的に動かす
			if (StayTimer <= TimeSpan.Zero &&
				!isDrop &&
				IsInMotion)
				position += velocity;



			//下の数は止まるフレームです
			if (FrameIndex != 4 && FrameIndex != 9
				&& FrameIndex != 14 && FrameIndex != 15)
			{
				// Frames 4, 9, 14 and 15 hold the animation still; the Normal branch restarts
				// playback from them.
				AnimationUpdate(gameTime, IsInMotion);
			}

			//ブロック等で足場がなくなったとき下に落ちる
			if (dropTimer > TimeSpan.Zero)
			{
				dropTimer -= gameTime.ElapsedGameTime;
			}
			// Unlike the idle case above, an airborne boss in motion does not fall while isJump is
			// set.
			if (isDrop && !isJump && dropTimer <= TimeSpan.Zero)
			{
				position.Y += dropSpeed;
			}

			//プレイヤに近づきすぎた場合は攻撃状態にする
			if (DistanceFromPlayer < 15 && GetState() != CreatureState.Attack)
			{
				// Within 15 units of the player, attack is forced whatever the current state.
				SetStateAttack(true);
			}

			//ボスが向かうべきターゲットの位置	
			TargetVector = routine.GetTargetVector();

			//ボスの現在位置
			Vector2 bossVector = Bounds.Center.GetVector();

			//ボスの現在位置とターゲットの距離を計算しておく
			DistanceFromTarget = Vector2.Distance(TargetVector, bossVector);

			//目的地に着いたかどうか判定
			if (DistanceFromTarget <= 5.0f)
			{
				// Arrival is measured from the box centre, so it is reached when the centre is
				// within 5 units of TargetVector.
				arrivalFlg = true;
			}


			//追跡状態
			if (GetState() == CreatureState.Chase)
			{
				//目的地に着いた場合、次のターゲットベクトルを取得し直す
				if (arrivalFlg)
				{
					WalkingDirection walkingDirection = WalkingDirection.None;
					if (walkingDirection == WalkingDirection.None)
					{
						if (!routine.NextPosition())
						{
							// The random target is based on the top-left position here, while the
							// Caution branch passes the box centre.
							Vector2[] vectors = new Vector2[] {gamePlayScreen.GetRandomTargetBossBig(position,isSecond)};
							routine = new Routine(vectors, 1, RoutineType.RoutineTypeOnce);
						}					
					}
				}
				// Chase switches to attack within 48 units, while Caution uses 80 units.
				if (DistanceFromPlayer <= 48.0f)
				{
					SetState(CreatureState.Attack);
					needToAttack = false;
				}
			}
			//警戒状態
			else if (GetState() == CreatureState.Caution)
			{
				//目的地に着いた場合、次のターゲットベクトルを取得し直す
				if (arrivalFlg)
				{
					if (!routine.NextPosition())
					{
						Vector2[] vectors = new Vector2[] {gamePlayScreen.GetRandomTargetBossBig(Bounds.Center.GetVector(),isSecond)};
						routine = new Routine(vectors, 1, RoutineType.RoutineTypeOnce);
					}
				}
				else
				{
					// CautionTimer only counts down while the boss is still travelling. An arrival
					// frame that also finds a next routine point does not consume caution time.
					CautionTimer -= gameTime.ElapsedGameTime;

					if (CautionTimer <= TimeSpan.Zero)
					{
						if (NextState == CreatureState.Normal)
							SetStateNormal();
						if (NextState == CreatureState.Return)
							SetStateReturn();
					}
				}

				if (DistanceFromPlayer <= 80.0f)
				{
					SetState(CreatureState.Attack);
					needToAttack = false;
				}
				// This also attacks a found target at mid range, between 150 and 500 units.
				if (150.0f <= DistanceFromPlayer &&
					DistanceFromPlayer <= 500.0f &&
					(isFindTarget))
				{
					SetState(CreatureState.Attack);
					needToAttack = false;
				}
			}
			else if (GetState() == CreatureState.Search)
			{
				SearchTimer -= gameTime.ElapsedGameTime;
				if (SearchTimer <= TimeSpan.Zero)
				{
					// Switching to Caution grants 20 seconds of caution, after which the boss goes
					// back to Normal.
					SetState(NextState);
					if (NextState == CreatureState.Caution)
					{
						CautionTimer = TimeSpan.FromSeconds(20);
						NextState = CreatureState.Normal;
					}
				}
				else
				{
					TempTimer -= gameTime.ElapsedGameTime;
					if (TempTimer <= TimeSpan.Zero)
					{
						// While searching, the facing direction is re-picked every
						// SearchDirectionTimer.
						TempTimer = SearchDirectionTimer;
						newDirection = GetSearchDirection(SearchBaseDirection, direction);
					}
				}
			}
			//通常状態
			else if (GetState() == CreatureState.Normal)
			{
				// Because of short-circuiting, routine.NextPosition is only advanced when the boss
				// is within 5 units of its target.
				if (DistanceFromTarget <= 5 &&
					!routine.NextPosition())
				{
					{
						Vector2[] vectors = new Vector2[] { gamePlayScreen.GetRandomTargetBossBig(Position,isSecond) };
						routine = new Routine(vectors, 1, RoutineType.RoutineTypeOnce);
						SetState(CreatureState.Normal);
					}
				}
				//ボスが動き出したときにモーションに間の休憩ができてしまう問題の修正
				if (StayTimer <= TimeSpan.Zero)
				{
					if (FrameIndex == 4 || FrameIndex == 9 || FrameIndex == 14)
					{
						// (int)HP truncates, so HP 2.5 gives offset 5 and playback restarts at
						// frame 5.
						int bias = (3 - (int)HP) * 5;
						PlayFromFrameIndex(0 + bias, 4, true);
					}
					if (FrameIndex == 17)
					{
						int bias = (3 - (int)HP) * 5;
						PlayFromFrameIndex(0 + bias, 4, true);
					}
				}

				//ボスがターンしたとき限定で、一度モーションをする
				if ((velocity.X > 0 && LastX <= 0) || (velocity.X < 0 && LastX >= 0))
				{
					// A sign change of velocity.X against LastX counts as a turn. Example: LastX 0
					// and velocity.X -1 triggers it.
					LastX = velocity.X;
					StayTimer = TimeSpan.FromSeconds(0.5);
					// The +4 picks hold frame 4, 9 or 14 for HP 3, 2 or 1, held for the 0.5 second
					// stay.
					int bias = (3 - (int)HP) * 5 + 4;
					PlayFromFrameIndex(bias, 1, false);
				}
			}
			//攻撃状態
			else if (GetState() == CreatureState.Attack)
			{
				AttackTimer -= gameTime.ElapsedGameTime;

				if (AttackTimer <= TimeSpan.Zero)
				{
					// Once AttackTimer expires, the boss keeps attacking only if the player is
					// still within 48 units.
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
			float scaleY = gamePlayScreen.ScreenManager.SpriteBatch.ScaleVector.Y * gamePlayScreen.safeScale.Y;
			// texture.Height / 4 is integer division. For example, height 384 with scaleY 1 puts
			// DrawOrder at position.Y + 96.
			DrawOrder = (int)(position.Y + (texture.Height / 4 * scaleY));

			//見切った復帰状態の場合は描画順を遅延させる
			if(horseNo>=0)
			{
				// When horseNo is non-negative, draw order is pushed back by 100 scaled units.
				DrawOrder += (int)(100*scaleY);
			}
		}

		public override void Draw(GameTime gameTime)
		{
			// Both paths end in base.Draw.
			if (!gamePlayScreen.IsActive || !gamePlayScreen.IsStarted)
			{
				base.Draw(gameTime);
				return;
			}

			base.Draw(gameTime);
		}
	}
}
