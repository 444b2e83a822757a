/*
 * Drives the wing-type boss each frame as a GreenMonster created with BossKind.Wing. It follows
 * one-point routines and switches between Chase, Caution, Search, Normal and Attack by its
 * distance to the player and to the current target. Update runs in a fixed order. A stopped boss
 * only plays its break-down frames and falls. A moving one snaps to NextPosition, moves by
 * velocity and animates, then handles death removal, falling, quarrying and the state logic, and
 * recomputes DrawOrder last if nothing returned early. A routine that runs out of points is
 * replaced by a one-point routine to a target from gamePlayScreen.GetRandomTargetBossWing.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Quarriers {
    public class BossWing : GreenMonster {
        #region Initialization

        /// <summary>
        /// RunSpeedVector is 2.5 on both axes. The int.MaxValue DrawOrder lasts only until the
        /// first active Update replaces it with a depth based on position.
        /// </summary>
        public BossWing(Game game, GameplayScreen gamePlayScreen, Texture2D texture, Vector2 pos,
            Texture2D energyTexture, Point point)
            : base(game, gamePlayScreen, texture, pos, energyTexture, point, BossKind.Wing) {
            RunSpeedVector = new Vector2(2.5f, 2.5f);
            this.texture = texture;
            this.position = pos;
            DrawOrder = int.MaxValue;
        }

        public override void Update(GameTime gameTime) {
            // 活動中でなければ何もしない
            if (!gamePlayScreen.IsActive || !gamePlayScreen.IsStarted) {
                base.Update(gameTime);
                return;
            }

            bool arrivalFlag = false;
            // IsInMotion is false during the break-down phase, which the quarrying branch further
            // down starts. While it lasts, nothing after this block runs.
            if (!IsInMotion) {
                //ポケットモンスターに捕まった時ここに来る
                if (isQuarrying) {
                    // Animation advances only from the second step on, after PlayFromFrameIndex
                    // has set the first pair of frames.
                    if (BreakDownStep >= 1) {
                        AnimationUpdate(gameTime, true);
                    }
                    BreakDownStepTimer -= gameTime.ElapsedGameTime;
                    if (BreakDownStepTimer <= TimeSpan.Zero) {
                        BreakDownStepTimer = BreakDownStepInterval;
                        // Each step plays two frames starting at BreakDown (40) plus twice the
                        // step, so step 0 gives 40, step 1 gives 42 and step 2 gives 44.
                        int index = (int)AnimationState.BreakDown + (BreakDownStep * 2);
                        PlayFromFrameIndex(index, 2, true);
                        BreakDownStep++;
                        // After BreakDownStepMax steps the boss moves again in Normal state, and
                        // fragments are shown at its position on its own screen (IsSecond).
                        if (BreakDownStep >= BreakDownStepMax) {
                            isQuarrying = false;
                            IsInMotion = true;
                            SetStateNormal();

                            //破片描画
                            gamePlayScreen.ShowFragment(position, IsSecond);
                        }
                    }
                }
                //落下中
                if (dropTimer > TimeSpan.Zero) {
                    dropTimer -= gameTime.ElapsedGameTime;
                }
                // Once dropTimer has run out, a dropping boss moves down by dropSpeed each frame,
                // even while stopped.
                if (isDrop) {
                    if (dropTimer <= TimeSpan.Zero) {
                        position.Y += dropSpeed;
                    }
                }

                return;//ショット受けてるエネミーは、ここから先処理しない
            } 
            // 位置情報をセットしたら、位置を元に戻す
            if (position != NextPosition) {
                // Any change made to position since NextPosition was set is overwritten here,
                // before velocity is added.
                position = NextPosition;
            }
            if (StayTimer > TimeSpan.Zero) {
                StayTimer -= gameTime.ElapsedGameTime;
            }
            //色んな状態で少しずつ移動
            if (StayTimer <= TimeSpan.Zero && !isDrop && IsInMotion) {
                // Movement waits for StayTimer to run out and is suspended while dropping.
                position += velocity;
            }
            AnimationUpdate(gameTime, IsInMotion);
            //死んでる時
            if (isKilled) {
                // A killed boss counts killedTimer down, then removes itself from both
                // Game.Components and gamePlayScreen.creatures. Every frame until then ends here.
                killedTimer -= gameTime.ElapsedGameTime;
                if (killedTimer <= TimeSpan.Zero) {
                    gamePlayScreen.ScreenManager.Game.Components.Remove(this);

                    gamePlayScreen.creatures.Remove(this);
                    isKilled = false;
                }
                return;
            }

            //落下処理
            if (dropTimer > TimeSpan.Zero) {
                dropTimer -= gameTime.ElapsedGameTime;
            }
            // Unlike the stopped branch, a boss that is jumping does not fall here.
            if (isDrop && !isJump) {
                if (dropTimer <= TimeSpan.Zero) {
                    position.Y += dropSpeed;
                }
            }

            if (isQuarrying) {
                // Reaching the last quarrying frame stops motion, which sends the next Update into
                // the break-down branch above.
                if (FrameIndex == FrameNum - 1) {
                    IsInMotion = false;
                }
                return;
            }
            // Within 15 units of the player the boss attacks from any state other than Attack,
            // before the state logic runs.
            if (DistanceFromPlayer < 15.0f && GetState() != CreatureState.Attack) {
                SetStateAttack(true);
            }

            TargetVector = routine.GetTargetVector();
            //視線ラインのベクトルを作成
            Vector2 charaCenter = ExtensionMethods.GetVector(Bounds.Center);
            // Arrival means the bounds centre is within 5 units of the routine's target. For
            // example, target (100, 100) and centre (103, 104) are exactly 5 apart, which counts.
            DistanceFromTarget = Vector2.Distance(TargetVector, charaCenter);
            if (DistanceFromTarget <= 5.0f) {
                arrivalFlag = true;
            }

            if (GetState() == CreatureState.Chase) {

                //TargetVectorはルーチンから取得、
                if (arrivalFlag) {
                    WalkingDirection arrivalDirection = WalkingDirection.None;
                    // When the routine has no further point, a one-point routine toward a new
                    // random target replaces it.
                    if (arrivalDirection == WalkingDirection.None && !routine.NextPosition()) {

                        Vector2[] positions = { gamePlayScreen.GetRandomTargetBossWing(position, IsSecond) };
                        routine = new Routine(positions, 1, RoutineType.RoutineTypeOnce);
                    }
                }
                // Chase turns into Attack at 48 units or less and clears needToAttack.
                if (DistanceFromPlayer <= 48.0f) {
                    SetState(CreatureState.Attack);
                    needToAttack = false;
                }
            } else if (GetState() == CreatureState.Caution) {
                //フラグが立っていたら
                if (arrivalFlag) {
                    if (!routine.NextPosition()) {
                        Vector2[] positions = { gamePlayScreen.GetRandomTargetBossWing(ExtensionMethods.GetVector(Bounds.Center), IsSecond) };
                        routine = new Routine(positions, 1, RoutineType.RoutineTypeOnce);
                    }
                } else {
                    // CautionTimer counts down only on frames when the target has not been
                    // reached. At zero the boss switches to NextState, but only if that is Normal
                    // or Return.
                    CautionTimer -= gameTime.ElapsedGameTime;
                    if (CautionTimer <= TimeSpan.Zero) {
                        if (NextState == CreatureState.Normal) {
                            SetStateNormal();
                        }
                        if (NextState == CreatureState.Return) {
                            SetStateReturn();
                        }
                    }
                }
                // Caution attacks at 80 units or less, or between 150 and 500 units when
                // isFindTarget is set. Distances between 80 and 150 never trigger an attack here.
                if (DistanceFromPlayer <= 80.0f) {
                    SetState(CreatureState.Attack);
                    needToAttack = false;
                }
                if (DistanceFromPlayer >= 150.0f && DistanceFromPlayer <= 500.0f && isFindTarget) {
                    SetState(CreatureState.Attack);
                    needToAttack = false;
                }
            } else if (GetState() == CreatureState.Search) {
                SearchTimer -= gameTime.ElapsedGameTime;
                // When SearchTimer expires the boss enters NextState. Entering Caution this way
                // gives it 20 seconds and queues Normal as the state after it.
                if (SearchTimer <= TimeSpan.Zero) {
                    SetState(NextState);
                    if (NextState == CreatureState.Caution) {
                        CautionTimer = TimeSpan.FromSeconds(20);
                        NextState = CreatureState.Normal;
                    }
                } else {
                    // Until then the search direction is picked again every SearchDirectionTimer,
                    // with TempTimer as the countdown.
                    TempTimer -= gameTime.ElapsedGameTime;
                    if (TempTimer <= TimeSpan.Zero) {
                        TempTimer = SearchDirectionTimer;
                        newDirection = GetSearchDirection(SearchBaseDirection, direction);
                    }
                }
            } else if (GetState() == CreatureState.Normal) {
                // Normal uses the same 5-unit arrival distance, and calls SetState(Normal) again
                // after setting the new routine.
                if (DistanceFromTarget <= 5.0f && !routine.NextPosition()) {
                    Vector2[] positions = { gamePlayScreen.GetRandomTargetBossWing(ExtensionMethods.GetVector(Bounds.Center), IsSecond) };
                    routine = new Routine(positions, 1, RoutineType.RoutineTypeOnce);
                    SetState(CreatureState.Normal);
                }
            } else if (GetState() == CreatureState.Attack) {
                AttackTimer -= gameTime.ElapsedGameTime;
                // When AttackTimer expires, the boss returns to Normal if the player is farther
                // than 48 units and attacks again otherwise.
                if (AttackTimer <= TimeSpan.Zero) {
                    if (DistanceFromPlayer > 48.0f) {
                        SetState(CreatureState.Normal);
                    } else {
                        SetStateAttack(true);
                    }
                }
                // Facing is updated on every Attack frame from the vector toward
                // playerCenterVector.
                newDirection = GetDirection(playerCenterVector - ExtensionMethods.GetVector(Bounds.Center));
            }

            float screenScale = gamePlayScreen.ScreenManager.SpriteBatch.ScaleVector.Y * gamePlayScreen.safeScale.Y;
            // Depth sorts on a point a quarter of the texture height below position.Y, scaled to
            // the screen. Y 200, height 64 and scale 1 give 216. Note that texture.Height / 4 is
            // integer division.
            DrawOrder = (int)(position.Y + (texture.Height / 4) * screenScale);
            if (horseNo >= 0) {
                // With horseNo 0 or more, 100 scaled units are added, so the boss is drawn after
                // others at the same height.
                DrawOrder += (int)(100f * screenScale);
            }
        }

        public override void Draw(GameTime gameTime) {
            // 活動中でなければ何もしない
            if (!gamePlayScreen.IsActive || !gamePlayScreen.IsStarted) {
                base.Draw(gameTime);
                return;
            }
            base.Draw(gameTime);
        }
        public override void SetChase(Vector2 playerPos) {
            Vector2 target = playerPos;
            // playerCenterVector is used instead of playerPos whenever it is non-zero.
            if (playerCenterVector != Vector2.Zero) {
                target = playerCenterVector;
            }
            routine = new Routine(new Vector2[] { target }, 1, RoutineType.RoutineTypeOnce);
            SetState(CreatureState.Chase);
        }
        #endregion

        #region Directions

        #endregion
    }
}
