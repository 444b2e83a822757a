#region Using Statements
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;
#if WINDOWS_PHONE
using Windows.Phone.Input.Interop;
#endif
using System.Xml.Linq;
#endregion

namespace Quarriers
{
    public partial class GameplayScreen : GameScreen
    {
        void CreateBattery(int x, int y)
        {
            Vector2 vec = new Vector2(x * BlockPixel + (BlockPixel - batteryTexture.Width) / 2, y * BlockPixel + (BlockPixel - batteryTexture.Height));
            Battery battery = new Battery(ScreenManager.Game, this, batteryTexture, vec, new Point(x, y));
            energyList.Add(battery);
            ScreenManager.Game.Components.Add(battery);
        }

        void CreateHealth(int x, int y)
        {
            CreateHealth(x, y, false);
        }

        void CreateHealth(int x, int y, bool isSecond)
        {
            Vector2 vec = new Vector2(x * BlockPixel + (BlockPixel - healthTexture.Width) / 2, y * BlockPixel + (BlockPixel - healthTexture.Height));
            Health health = new Health(ScreenManager.Game, this, healthTexture, vec, new Point(x, y));
            health.IsSecond = isSecond;
            energyList.Add(health);
            ScreenManager.Game.Components.Add(health);
        }

        void CreateMonster(int x, int y, bool isInMotion, BossKind bossKind)
        {
            CreateMonster(x, y, isInMotion, false, bossKind);
        }

        void CreateMonster(int x, int y, bool isInMotion, bool isSecond, BossKind bossKind)
        {
            Vector2 vec = new Vector2(x * BlockPixel, y * BlockPixel);
            GreenMonster greenMonster = new GreenMonster(ScreenManager.Game, this, monsterGTexture, vec, energyTexture, new Point(x, y), bossKind);
            greenMonster.AnimationDefinitions = animations;
            greenMonster.IsInMotion = isInMotion;
            greenMonster.IsSecond = isSecond;
            greenMonster.PlayFromFrameIndex(0, 2, true);
            creatures.Add(greenMonster);
            ScreenManager.Game.Components.Add(greenMonster);
        }

        public void CreateYellowMonster(int x, int y, Vector2 position, BossKind bossKind)
        {
            CreateYellowMonster(x, y, position, false, bossKind);
        }

        public void CreateYellowMonster(int x, int y, Vector2 position, bool isSecond, BossKind bossKind)
        {
            Vector2 vec = position;
            if (vec == Vector2.Zero)
                vec = new Vector2(x * BlockPixel, y * BlockPixel);
            YellowMonster yellowMonster = new YellowMonster(ScreenManager.Game, this, monsterYTexture, vec, energyTexture, Point.Zero, bossKind);
            yellowMonster.AnimationDefinitions = animations;
            yellowMonster.IsSecond = isSecond;
            yellowMonster.PlayFromFrameIndex(0, 2, true);
            creatures.Add(yellowMonster);
            ScreenManager.Game.Components.Add(yellowMonster);
        }

        public void CreateRedMonster(int x, int y, Vector2 position, BossKind bossKind)
        {
            CreateRedMonster(x, y, position, false, bossKind);
        }

        public void CreateRedMonster(int x, int y, Vector2 position, bool isSecond, BossKind bossKind)
        {
            Vector2 vec = position;
            if (vec == Vector2.Zero)
                vec = new Vector2(x * BlockPixel, y * BlockPixel);
            RedMonster redMonster = new RedMonster(ScreenManager.Game, this, monsterRTexture, vec, energyTexture, Point.Zero, bossKind);
            redMonster.AnimationDefinitions = animations;
            redMonster.IsSecond = isSecond;
            redMonster.PlayFromFrameIndex(0, 2, true);
            creatures.Add(redMonster);
            ScreenManager.Game.Components.Add(redMonster);
        }

        public void CreateBossWing(int x, int y, Vector2 position)
        {
            CreateBossWing(x, y, position, false);
        }

        public void CreateBossWing(int x, int y, Vector2 position, bool isSecond)
        {
            Vector2 vec = position;
            if (vec == Vector2.Zero)
                vec = new Vector2(x * BlockPixel, y * BlockPixel);
            BossWing boss = new BossWing(ScreenManager.Game, this, bossWingTexture, vec, energyTexture, Point.Zero);
            boss.AnimationDefinitions = animations;
            boss.IsSecond = isSecond;
            boss.PlayFromFrameIndex(0, 4, true);
            creatures.Add(boss);
            ScreenManager.Game.Components.Add(boss);
        }

        public void CreateBossBig(int x, int y, Vector2 position)
        {
            CreateBossBig(x, y, position, false);
        }

        public void CreateBossBig(int x, int y, Vector2 position, bool isSecond)
        {
            Vector2 vec = position;
            if (vec == Vector2.Zero)
                vec = new Vector2(x * BlockPixel, y * BlockPixel);
            BossBig boss = new BossBig(ScreenManager.Game, this, bossBigTexture, vec, energyTexture, Point.Zero);
            boss.AnimationDefinitions = animations;
            boss.IsSecond = isSecond;
            boss.PlayFromFrameIndex(15, 1, false);
            creatures.Add(boss);
            ScreenManager.Game.Components.Add(boss);
        }

        public void CreateBossTurret(int x, int y, Vector2 position, bool isSecond)
        {
            Vector2 vec = position;
            if (vec == Vector2.Zero)
                vec = new Vector2(x * BlockPixel, y * BlockPixel);
            BossTurret boss = new BossTurret(ScreenManager.Game, this, bossTurretTexture, vec, energyTexture, Point.Zero);
            boss.AnimationDefinitions = animations;
            boss.IsSecond = isSecond;
            boss.PlayFromFrameIndex(18, 1, false);
            creatures.Add(boss);
            ScreenManager.Game.Components.Add(boss);
        }

        void LoadTextures()
        {
            lineTexture = ScreenManager.Game.Content.Load<Texture2D>(@"Textures/LineWhite1");

            if (gameDifficultyLevel == DifficultyMode.Beta)
                background = ScreenManager.Game.Content.Load<Texture2D>(@"Textures/Backgrounds/BackGroundBeta");
            else if (gameDifficultyLevel == DifficultyMode.Gamma)
                background = ScreenManager.Game.Content.Load<Texture2D>(@"Textures/Backgrounds/BackGroundGamma");
            else if (gameDifficultyLevel == DifficultyMode.Delta)
                background = ScreenManager.Game.Content.Load<Texture2D>(@"Textures/Backgrounds/BackGroundDelta");
            else
                background = ScreenManager.Game.Content.Load<Texture2D>(@"Textures/Backgrounds/BackGroundAlpha");

            baseBackGround = ScreenManager.Game.Content.Load<Texture2D>(@"Textures/Backgrounds/back");

            font16px = ScreenManager.Game.Content.Load<SpriteFont>(@"Fonts/GameScreenFont16px");
            font14px = ScreenManager.Game.Content.Load<SpriteFont>(@"Fonts/GameScreenFont14px");
            font24px = ScreenManager.Game.Content.Load<SpriteFont>(@"Fonts/GameScreenFont24px");
            fontMenuJpn = ScreenManager.Game.Content.Load<SpriteFont>(@"Fonts/MenuFontJpn");

            font36px = ScreenManager.Game.Content.Load<SpriteFont>(@"Fonts/GameScreenFont36px");
            messageTexture = ScreenManager.Game.Content.Load<Texture2D>(@"Textures/Message");
            itemListTexture = ScreenManager.Game.Content.Load<Texture2D>(@"Textures/ItemList");
            bulletTexture = ScreenManager.Game.Content.Load<Texture2D>(@"Textures/Bullet");
            fireBallTexture = ScreenManager.Game.Content.Load<Texture2D>(@"Textures/FireBall");
            energyTexture = ScreenManager.Game.Content.Load<Texture2D>(@"Textures/Energy");
            healthTexture = ScreenManager.Game.Content.Load<Texture2D>(@"Textures/Health");
            blockTexture = ScreenManager.Game.Content.Load<Texture2D>(@"Textures/Block");
            rockTexture = ScreenManager.Game.Content.Load<Texture2D>(@"Textures/Rock");
            fragmentsTexture = ScreenManager.Game.Content.Load<Texture2D>(@"Textures/Fragments");
            lifeTexture = ScreenManager.Game.Content.Load<Texture2D>(@"Textures/Life");
            monsterGTexture = ScreenManager.Game.Content.Load<Texture2D>(@"Textures/Monster");
            monsterYTexture = ScreenManager.Game.Content.Load<Texture2D>(@"Textures/MonsterY");
            monsterRTexture = ScreenManager.Game.Content.Load<Texture2D>(@"Textures/MonsterR");
            bossWingTexture = ScreenManager.Game.Content.Load<Texture2D>(@"Textures/BossWing");
            bossBigTexture = ScreenManager.Game.Content.Load<Texture2D>(@"Textures/BossBig");
            bossTurretTexture = ScreenManager.Game.Content.Load<Texture2D>(@"Textures/BossTurret");
            teleporterTexture = ScreenManager.Game.Content.Load<Texture2D>(@"Textures/Teleporter");
            batteryTexture = ScreenManager.Game.Content.Load<Texture2D>(@"Textures/Battery");
            gunTexture = ScreenManager.Game.Content.Load<Texture2D>(@"Textures/Gun");
            scaleTexture = ScreenManager.Game.Content.Load<Texture2D>(@"Textures/Scale");
            playerTexture = ScreenManager.Game.Content.Load<Texture2D>(@"Textures/TeleportPlayer");
            signalTexture = ScreenManager.Game.Content.Load<Texture2D>(@"Textures/Signal");
            capsuleTexture = ScreenManager.Game.Content.Load<Texture2D>(@"Textures/Capsule");
            editGuideTexture = ScreenManager.Game.Content.Load<Texture2D>(@"Textures/editGuidePC");
            howToPlayGuideTexture = ScreenManager.Game.Content.Load<Texture2D>(@"Textures/HowToPlayGuidePC");
            informationTexture = ScreenManager.Game.Content.Load<Texture2D>(@"Textures/informationGuidePC");
            barBlackTexture = ScreenManager.Game.Content.Load<Texture2D>(@"Textures/barBlackBorder");
        }

        /// <summary>
        /// 1フレーム単位での移動量を取得する
        /// </summary>
#if WINDOWS_PHONE
        Vector2 SetMotion(InputState input, GameTime gameTime, GestureDetector gestureDetector)
#else
        Vector2 SetMotion(InputState input, GameTime gameTime)
#endif
        {
            // カウントダウン中は移動しない
            if (isAtStartupCountDown)
                return Vector2.Zero;

            // 眠り中
            if (!player[0].IsWokeup)
                return Vector2.Zero;

            // ゲーム成功時は移動しない
            if (levelEnded)
                return Vector2.Zero;

            // 移動処理
            PlayerIndex playerIndexSet;
            Vector2 moveInput = Vector2.Zero;
            Vector2 aimInput = Vector2.Zero;

            Rectangle[] nextBounds = { Rectangle.Empty, Rectangle.Empty };
            float[] jumpDirectionX;
            Vector2[] move = { Vector2.Zero, Vector2.Zero };

            jumpDirectionX = new float[]{0, 0};

            #region preProcess
            bool isOrderListShown = false;

            if (gameDifficultyLevel == DifficultyMode.Editor && orderList.IsAppear)
                isOrderListShown = true;


            for (int playerNo = 0; playerNo < playerNum; playerNo++)
            {
                nextBounds[playerNo] = player[playerNo].Bounds;

                player[playerNo].SetJumpX(0);

                // キーボード・キーパッド
                moveInput = input.LeftThumbstick(playerIndex[playerNo], out playerIndexSet) * new Vector2(1, -1);
                if (moveInput != Vector2.Zero)
                {
                    player[playerNo].GetMoveVector(moveInput);
                    if (player[playerNo].IsJump)
                        jumpDirectionX[playerNo] = moveInput.X;

                    isDrag[playerNo] = false;
                }

                // ゲームパッド右・キーパッド右
                aimInput = input.RightThumbstick(playerIndex[playerNo], out playerIndexSet) * new Vector2(1, -1);
                if (aimInput != Vector2.Zero)
                {
                    bool isSecond = false;
                    if (playerNo == 1)
                        isSecond = true;
                    isThumbDrag[playerNo] = true;
                    dragPosition[playerNo] = new Vector2(player[playerNo].Position.X + 300 * aimInput.X, player[playerNo].Position.Y + 100 * aimInput.Y);
                    dragPosition[playerNo] = GetDisplayPosition(dragPosition[playerNo], isSecond); ;
                }
                else
                {
                    if (input.CurrentMouseState.LeftButton == ButtonState.Released && input.CurrentMouseState.RightButton == ButtonState.Released)
                    {
                        isDrag[playerNo] = false;
                    }
                    if (isThumbDrag[playerNo] == true)
                    {
                        isThumbDrag[playerNo] = false;
                    }
                }

                // 移動無し
                if (moveInput == Vector2.Zero && !isOrderListShown) 
                {
                    float xSign = 0;
                    float ySign = 0;
                    if (input.IsKeyDown(Keys.Left, ControllingPlayer, out playerIndexSet))
                        xSign--;
                    if (input.IsKeyDown(Keys.Right, ControllingPlayer, out playerIndexSet))
                        xSign++;
                    if (input.IsKeyDown(Keys.Up, ControllingPlayer, out playerIndexSet))
                        ySign--;
                    if (input.IsKeyDown(Keys.Down, ControllingPlayer, out playerIndexSet))
                        ySign++;

                    moveInput = new Vector2(xSign, ySign);
                }

                //ドラッグ処理
                if (moveInput == Vector2.Zero)
                {
                    float sign = 0;
                    bool isDragEnabled = true;
                    if (gameDifficultyLevel == DifficultyMode.Editor && orderList.IsAppear)
                        isDragEnabled = false;
                    if (isLeftButtonDown)//ドラッグした場所に移動
                    {
                        if (isDragEnabled)
                        {
                            Vector2 playerDisplayCenter = GetDisplayPosition(player[0].Bounds.Center.GetVector());
                            float mouseOffsetX = input.CurrentMouseState.X - playerDisplayCenter.X;
                            if (mouseOffsetX > 0)
                                sign = 1.0f;
                            if (mouseOffsetX < 0)
                                sign = -1.0f;
                            moveInput = new Vector2(sign, 0);

                            if (player[0].IsJump)
                            {
                                moveInput.X = 0;
                                jumpDirectionX[0] = sign;
                            }
                        }
                    }
                }

                #region Set speed

                // 加速
                if (IsAcceleration[playerNo])
                {
                    if (Speed[playerNo] < SpeedMax)
                    {
                        Speed[playerNo] += 0.2f;
                    }

                    if (moveInput.X == 0)
                    {
                        IsAcceleration[playerNo] = false;
                        Speed[playerNo] = 0.0f;
                    }
                }
                else if (moveInput.X != 0)
                {
                    IsAcceleration[playerNo] = true;
                    Speed[playerNo] = 1.0f;
                    if (isDrag[playerNo])
                    {
                        isDrag[playerNo] = false;
                    }
                }
                #endregion

                //左クリック中は1P目のみ移動させる
                if (!isLeftButtonDown || (isLeftButtonDown && playerNo == 0))
                {
                    move[playerNo] = moveInput * Speed[playerNo] * ScreenManager.SpriteBatch.ScaleVector;
                    move[playerNo].X = (int)move[playerNo].X;
                    
                    //ジャンプ
                    player[playerNo].SetJumpX(move[playerNo].X); 
                    nextBounds[playerNo].X += (int)move[playerNo].X;
                }

                #endregion

                #region Jump

                move[playerNo].Y = 0;

                if (jumpState[playerNo] != JumpState.None)   // ジャンプ
                {
                    move[playerNo] = new Vector2((int)player[playerNo].NextPosition.X, (int)player[playerNo].NextPosition.Y) - player[playerNo].Position;

                    // 画面の表示地域を、プレイヤの真上に上げる
                    if (move[playerNo].Y < 0 && (nextBounds[playerNo].Y - MapLeftUp[playerNo].Y) <= 7 * TileHeight && 0 < MapLeftUp[playerNo].Y)
                    {
                        MapLeftUp[playerNo].Y += move[playerNo].Y;
                    }
                    // 画面の表示地域を、プレイヤの真下に下げる
                    if (0 < move[playerNo].Y && 10 * TileHeight <= (nextBounds[playerNo].Y - MapLeftUp[playerNo].Y) && MapLeftUp[playerNo].Y < 12 * (FrameSize - 1) * TileHeight)
                    {
                        MapLeftUp[playerNo].Y += move[playerNo].Y;
                    }
                    if (MapLeftUp[playerNo].Y < 0)
                        MapLeftUp[playerNo].Y = 0;

                    if (move[playerNo].X == 0)
                    {
                        if (jumpDirectionX[playerNo] > 0)
                        {
                            move[playerNo].X = 1;
                        }
                        if (jumpDirectionX[playerNo] < 0)
                        {
                            move[playerNo].X = -1;
                        }
                    }

                    float x2 = nextBounds[playerNo].X + move[playerNo].X;
                    float y2 = nextBounds[playerNo].Y + move[playerNo].Y;

                    nextBounds[playerNo].X = (int)x2;
                    nextBounds[playerNo].Y = (int)y2;
                }
                #endregion

                #region 移動可能域
                // 移動可能域から外れないようにする
                if (nextBounds[playerNo].Left <= moveArea[playerNo].Left)
                    move[playerNo].X = moveArea[playerNo].Left - player[playerNo].Bounds.Left;
                if (nextBounds[playerNo].Right >= moveArea[playerNo].Right)
                    move[playerNo].X = moveArea[playerNo].Right - (player[playerNo].Bounds.Right + 1);
                #endregion

                #region 地面との当たり判定
                // IsInMotion mirrors player[0], so only that player's pass sets it.
                if (playerNo == 0)
                    IsInMotion = false;
                if (move[playerNo] != Vector2.Zero)
                {
                    // 当たり判定
                    Vector2 pos = player[playerNo].Position + move[playerNo];
                    OrderKind collision = OrderKind.None;
                    collision = HasCollision(nextBounds[playerNo], gameTime);

                    if (collision != OrderKind.None)
                    {
                        // ジャンプ中だったら
                        if (jumpState[playerNo] != JumpState.None)
                        {
                            bool isJumpEnding = false;
                            Vector2 nextPoint = Vector2.Zero;
                            CollisionKind collisionKind = CollisionKind.Top;

                            // 1. 自分の周りにあって、どの方向に衝突しているかチェック
                            {
                                collisionKind = GetCollisionKind(nextBounds[playerNo], player[playerNo].Bounds); // どこにぶつかったか
                            }

                            // 2-1. 地面に着地 -> プレイヤー位置補正
                            if (move[playerNo].Y > 0)
                            {
                                nextPoint = GetLandingPosition(nextBounds[playerNo]);
                                if (nextPoint != Vector2.Zero)
                                {
                                    move[playerNo].Y = nextPoint.Y - (player[playerNo].Bounds.Top + player[playerNo].Bounds.Height);
                                    move[playerNo].X = 0;
                                    player[playerNo].Collision(WalkingDirection.Down);
                                    jumpState[playerNo] = JumpState.None;
                                }
                                else
                                {
                                    isJumpEnding = true;
                                }
                            }
                            // 2-2. 天井に衝突 -> 終了
                            else if (collisionKind == CollisionKind.Top)
                            {
                                isJumpEnding = true;
                            }
                            // 2-3. 横面に衝突 -> X方向の移動量を止める
                            else if (collisionKind == CollisionKind.Side)
                            {
                                move[playerNo].X = 0;
                            }
                            // 2-4. 上にジャンプで衝突 -> ずれてジャンプを続ける
                            else
                            {
                                nextPoint = GetJumpUpSlide(nextBounds[playerNo]);
                                if (nextPoint != Vector2.Zero && collision != OrderKind.QuarryingMonster)
                                {
                                    move[playerNo].X = nextPoint.X - player[playerNo].Position.X;
                                }
                                else
                                {
                                    isJumpEnding = true;
                                }
                            }

                            // 横面に衝突していない場合はジャンプ終了
                            if (collisionKind != CollisionKind.Side)
                            {
                                if (isJumpEnding)
                                {
                                    // 落下
                                    move[playerNo] = Vector2.Zero;
                                    player[playerNo].Jump(0, 0);
                                    jumpState[playerNo] = JumpState.Long; // NOTE: ここで Short にすると、またジャンプしてしまう
                                }
                            }

                            // デッドロック回避
                            if (collisionKind == CollisionKind.Side)
                            {
                                if (isJumpEnding)
                                {
                                    move[playerNo].X = 0;
                                }
                            }
                        }
                        else
                        {
                            move[playerNo] = Vector2.Zero;
                            Speed[playerNo] = 0.0f;
                        }
                    }
                    if (move[playerNo] != Vector2.Zero && playerNo == 0)
                    {
                        IsInMotion = true;
                    }
                }
                #endregion

                // 移動量を確定する
                player[playerNo].SetMovement(move[playerNo]);
            } //PlayerNoのfor文

            return move[0];
        }

        /// <summary>
        /// playerを指定するとそれに対応するプレイヤーのインデックスを戻す。
        /// </summary>
        /// <param name="targetPlayerIndex">Player指定</param>
        /// <returns>プレイヤーを取得する添え字</returns>
        int GetTargetIndex(PlayerIndex targetPlayerIndex)
        {
            for (int i = 0; i < playerNum; i++)
            {
                if (playerIndex[i] == targetPlayerIndex)
                    return i;
            }

            return 0;
        }


        void PutEditItem(InputState input)
        {
            Point p = GetBlockPoint(new Vector2(input.CurrentMouseState.X - DispLeftUp.X, input.CurrentMouseState.Y - DispLeftUp.Y));
            PutEditItem(input, p);
        }

        void PutEditItem(InputState input, Point point)
        {
            if (point.X < 0 || 20 <= point.X)
                return;
            if (point.Y < 1 || 11 <= point.Y)
                return;

            OrderKind kind = orderList.GetCurItemKind();

            if (kind == OrderKind.Increase)
            {
                if ((editMatrix[point.Y, point.X] & 0xF0) == 0xB0)  // 弾
                {
                    byte num = (byte)(editMatrix[point.Y, point.X] & 0x0F);
                    num++;
                    if (num > 10) num = 1;
                    editMatrix[point.Y, point.X] = (byte)(0xB0 + num);

                    foreach (Energy energy in energyList)
                    {
                        if (point == energy.DefaultPoint)
                        {
                            energy.BulletNum = num;
                            break;
                        }
                    }
                }
                if ((editMatrix[point.Y, point.X] & 0xF0) == 0x90)  // 転送機
                {
                    byte num = (byte)(editMatrix[point.Y, point.X] & 0x0F);
                    num++;
                    if (num > 10) num = 0;
                    editMatrix[point.Y, point.X] = (byte)(0x90 + num);

                    foreach (Energy energy in energyList)
                    {
                        if (energy is Teleporter)
                        {
                            Teleporter t = (Teleporter)energy;
                            t.RequiredNum = num;
                            break;
                        }
                    }
                }
            }
            else
            {
                if (energyList.Count > 0)
                {
                    Energy selectEnergy = null;
                    foreach (Energy energy in energyList)
                    {
                        if (energy.DefaultPoint == point)
                        {
                            selectEnergy = energy;
                            break;
                        }
                    }
                    if (selectEnergy != null)
                    {
                        energyList.Remove(selectEnergy);
                        this.ScreenManager.Game.Components.Remove(selectEnergy);
                    }
                    if (selectEnergy is Teleporter)
                    {
                        teleporter = null;
                    }
                }

                if (creatures.Count > 0)
                {
                    Creature selectCreature = null;
                    foreach (Creature creature in creatures)
                    {
                        if (creature.DefaultPoint == point)
                        {
                            selectCreature = creature;
                            break;
                        }
                    }
                    if (selectCreature != null)
                    {
                        creatures.Remove(selectCreature);
                        this.ScreenManager.Game.Components.Remove(selectCreature);
                    }
                }

                floorMatrix[point.Y, point.X] = (byte)kind;
                editMatrix[point.Y, point.X] = (byte)kind;
            
                if (kind == OrderKind.Energy)
                {
                    editMatrix[point.Y, point.X] += 10;
                }
            }

            if (point == player[0].DefaultPoint)
                 player[0].DefaultPoint = Point.Zero;

            if (kind == OrderKind.Player)
            {
                // 前の位置を消す
                if (player[0].DefaultPoint != Point.Zero)
                {
                    editMatrix[player[0].DefaultPoint.Y, player[0].DefaultPoint.X] = 0x00;
                }

                floorMatrix[point.Y, point.X] = OrderKind.None.GetByte();
                player[0].DefaultPoint = point;
                player[0].SetPosition(new Vector2(point.X * wallWidth, point.Y * wallHeight));
            }
            else if (kind == OrderKind.Energy)   // エネルギー
            {
                floorMatrix[point.Y, point.X] = OrderKind.None.GetByte();
                CreateEnergy(point.X, point.Y, 10);
            }
            else if (kind == OrderKind.Teleporter)
            {
                floorMatrix[point.Y, point.X] = OrderKind.None.GetByte();
                CreateTeleporter(point.X, point.Y, 0);
            }
            else if (kind == OrderKind.Battery)
            {
                floorMatrix[point.Y, point.X] = OrderKind.None.GetByte();
                CreateBattery(point.X, point.Y);
            }
            else if (kind == OrderKind.Monster)
            {
                floorMatrix[point.Y, point.X] = OrderKind.None.GetByte();
                CreateMonster(point.X, point.Y, false, BossKind.Big);
            }
        }
    }
}
