/*
 * Gathers the game actions and helpers of GameplayScreen: geometry tests against rectangles,
 * conversions between game coordinates, display coordinates and block cells, shooting, jumping,
 * two-player monster swapping and end-of-level scoring. GetBlockPoint underlies several of them,
 * turning a pixel position into a cell in a 20-column grid and returning Point.Zero outside it,
 * which callers then treat as "no cell". Each shot is added both to the game's component
 * collection and to the screen's bullets list. The static score is shared state: DefeatedEnemy
 * adds to it during play, and CheckIfCurrentGameFinished fills in HP, time and floor score once
 * when a level ends, guarded by isLevelEnd.
 */
namespace Quarriers
{
    #region Using Statements
    using System;
    using System.Xml.Serialization;

    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Audio;
    using Microsoft.Xna.Framework.Content;
    using Microsoft.Xna.Framework.GamerServices;
    using Microsoft.Xna.Framework.Graphics;
    using Microsoft.Xna.Framework.Input;
    using Microsoft.Xna.Framework.Input.Touch;

    #endregion

    /// <summary>
    /// This screen implements the actual game logic.
    /// </summary>
    public partial class GameplayScreen : GameScreen
    {
        #region Fields

        private static Vector2 dispScale = new Vector2(1.0f, 1.0f);
        /// <summary>
        /// Static, so the same Score object carries across every GameplayScreen instance;
        /// DefeatedEnemy and CheckIfCurrentGameFinished both write to it.
        /// </summary>
        private static Score score = new Score();
        /// <summary>
        /// One shared generator, so SwapMonster's random cell picks all draw from a single
        /// sequence.
        /// </summary>
        protected static Random random = new Random();

        /// <summary>
        /// Returns the side of the bounds crossed by the segment from pos1 to pos2
        /// </summary>
        public WalkingDirection IsCollision(Vector2 pos1, Vector2 pos2, Rectangle bounds)
        {
            Vector2 now = pos1;
            Vector2 next = pos2;
            Rectangle rect = bounds;

            // Vertices run top-left, bottom-left, bottom-right, top-right, so edge i (vertex i to
            // the next) is left, bottom, right, top in turn, matching the edgeDirections slots.
            Vector2[] vertex = new Vector2[4];
            vertex[0] = new Vector2(rect.X, rect.Y);
            vertex[1] = new Vector2(rect.X, rect.Y + rect.Height);
            vertex[2] = new Vector2(rect.X + rect.Width, rect.Y + rect.Height);
            vertex[3] = new Vector2(rect.X + rect.Width, rect.Y);
            // Edge 1 (bottom edge) keeps the enum's default value because edgeDirections[1] is never
            // assigned.
            WalkingDirection[] edgeDirections = new WalkingDirection[4];
            edgeDirections[0] = WalkingDirection.Left;
            edgeDirections[2] = WalkingDirection.Right;
            edgeDirections[3] = WalkingDirection.Up;
            // edgeDirections[1]はdefault   

            int nextVertex = 1;
            // nextVertex stays one ahead of i and wraps to 0 on the last pass, so edge 3 closes
            // the rectangle from the top-right vertex back to the top-left.
            for (int i = 0; i < 4; i++)
            {
                if (nextVertex > 3)
                {
                    nextVertex = 0;
                }
                Vector2 edgeStart = vertex[i];
                Vector2 edgeEnd = vertex[nextVertex];
                // Two cross-product sign tests: the edge's endpoints must lie on opposite sides of
                // the line through now and next, and now and next must lie on opposite sides of
                // the edge's line. The comparisons are strict, so touching a vertex or running
                // along an edge is not a crossing. The first crossed edge in left, bottom, right,
                // top order wins.
                if (((now.X - next.X) * (edgeStart.Y - now.Y) + (now.Y - next.Y) * (now.X - edgeStart.X))
                                                 * ((now.X - next.X) * (edgeEnd.Y - now.Y) + (now.Y - next.Y) * (now.X - edgeEnd.X)) < 0
                    && ((edgeStart.X - edgeEnd.X) * (now.Y - edgeStart.Y) + (edgeStart.Y - edgeEnd.Y) * (edgeStart.X - now.X))
                                                                * ((edgeStart.X - edgeEnd.X) * (next.Y - edgeStart.Y) + (edgeStart.Y - edgeEnd.Y) * (edgeStart.X - next.X)) < 0)
                {
                    return edgeDirections[i];
                }
                nextVertex++;
            }
            // Reached when the segment crosses no edge strictly, for example when both points are
            // inside the rectangle or both are outside it.
            return WalkingDirection.None;
        }

        /// <summary>
        /// gamePositionを入れてもらって
        /// </summary>
        public Point GetBlockPoint(Vector2 gamePosition)
        {
            // The cast truncates toward zero; with a BlockPixel of 48, position (100, 50) gives
            // column 2 and row 1, and a slightly negative X such as -10 also lands in column 0.
            int i = (int)(gamePosition.X / BlockPixel);
            int j = (int)(gamePosition.Y / BlockPixel);
            // The grid is 20 columns wide and 12 rows per frame tall, so its height grows with
            // FrameSize.
            if (0 <= i && i < 20 && 0 <= j && j < 12 * FrameSize)
            {
                return new Point(i, j);
            }
            // Point.Zero doubles as the out-of-range result, so a real (0,0) cell and an off-map
            // position look the same to callers.
            return Point.Zero;
        }

        /// <summary>
        /// Builds a horizontal strip on the player's row reaching left and right to the nearest
        /// non-empty blocks. It starts at the player's Y and is half the player's height tall.
        /// Rectangle.Empty is returned when the player's cell resolves to Point.Zero.
        /// </summary>
        private Rectangle GetPlayerFoundArea()
        {
            Rectangle gamePlayerFoundArea = Rectangle.Empty;
            int x1 = 0;
            int x2 = 0;
            Point playerBlock = GetBlockPoint(player[0].Position);
            if (playerBlock != Point.Zero)
            {
                int i = 0;
                for (i = playerBlock.X; i < 20; i++) // パールの右移動
                {
                    if (GetBlockKind(i, playerBlock.Y) != OrderKind.None) // パールの位置と同じ場所のブロックを調べる
                    {
                        break;
                    }
                }
                // x2 is the left edge of the first blocking block to the right, or 20 * BlockPixel
                // (the map's right edge) when the scan reaches column 20.
                x2 = i * BlockPixel;
                for (i = playerBlock.X; 0 <= i; i--) // パールの左移動
                {
                    if (GetBlockKind(i, playerBlock.Y) != OrderKind.None) // パールの位置と同じ場所のブロックを調べる
                    {
                        break;
                    }
                }
                // The left bound is the right edge of the blocking block. If no block is found on
                // the left, i ends at -1 and x1 is 0.
                x1 = (i + 1) * BlockPixel;
                if (x1 < 0)
                {
                    x1 = 0;
                }
                // Width is x2 - x1; for example, with 48-pixel blocks, a block in column 3 on the
                // left and column 9 on the right gives x1 = 192, x2 = 432 and a width of 240.
                gamePlayerFoundArea = new Rectangle(x1, (int)(player[0].Position.Y), x2 - x1, player[0].Bounds.Height / 2);
            }
            return gamePlayerFoundArea;
        }

        /// <summary>
        /// Starts at the bullet's centre and steps 20 pixels back against its travel on each moving
        /// axis. For example, a travel of (5, -3) moves the point 20 left and 20 down, and an axis
        /// with zero travel is left alone.
        /// </summary>
        private Vector2 GetNoisePosition(Bullet bullet, Rectangle nearWallRect)
        {
            Vector2 noisePos = bullet.Bounds.Center.GetVector();
            Vector2 travel = bullet.NextBounds.GetVector() - bullet.Bounds.GetVector();

            if (travel.X > 0)
            {
                noisePos.X -= 20;
            }
            if (travel.X < 0)
            {
                noisePos.X +=20 ;
            }
            if (travel.Y > 0)
            {
                noisePos.Y -= 20;
            }
            if (travel.Y < 0)
            {
                noisePos.Y += 20;
            }
            return noisePos;
        }

        /// <summary>
        /// Splits the 960-pixel width evenly between the players, and offsets the second player's
        /// bullets by one share. For two players, the area is 480 wide, at X 0 for the first and X
        /// 480 for the second. With no players, the full width is returned, which also avoids
        /// dividing by zero.
        /// </summary>
        private Rectangle GetCollisionAround(Bullet bullet)
        {
            if (playerNum <= 0)
            {

                return new Rectangle(0, 0, 960, 576 * FrameSize);
            }
            int areaWidth = 960 / playerNum;
            Rectangle returnRect = new Rectangle(0, 0, areaWidth, 576 * FrameSize);
            if (bullet.IsSecond == true)
            {
                returnRect.X += areaWidth;
            }
            return returnRect;
        }

        /// <summary>
        /// Fires from the creature's centre toward endGamePos and passes player index 0 to the
        /// general overload.
        /// </summary>
        private void Shoot(Creature creature, Vector2 endGamePos)
        {
            // 射撃
            Vector2 startGamePos = creature.Bounds.Center.GetVector() ;
            Shoot(creature, startGamePos, endGamePos, 0);
        }

        /// <summary>
        /// targetPlayer selects whose Shoot() energy check applies when creature is null, and index
        /// 1 marks the bullet as belonging to the second player.
        /// </summary>
        private void Shoot(Creature creature, Vector2 startGamePos, Vector2 endGamePos, int targetPlayer)
        {
            // A creature always fires; a null creature is the player, who fires only when the
            // player's Shoot() reports energy, and otherwise gets the "NoEnergy" sound.
            bool canShoot = creature != null;
            if (creature == null)
            {
                canShoot = player[targetPlayer].Shoot();
            }
            if (canShoot == true)
            {
                Vector2 shotDirection = endGamePos - startGamePos;
                bool isPlayer2nd = targetPlayer == 1 ? true : false;
                Bullet bullet = new Bullet(ScreenManager.Game, this, bulletTexture, startGamePos, shotDirection, creature, isPlayer2nd);
                ScreenManager.Game.Components.Add(bullet);
                bullets.Add(bullet);
                AudioManager.PlaySound("ThrowKunai");
            }
            else
            {
                AudioManager.PlaySound("NoEnergy");
            }
        }
        /// <summary>
        /// A BossTurret throws a FireBall toward its recorded player centre and plays the "Fire"
        /// sound; any other creature fires a plain bullet at the given player's centre with no
        /// sound. Both are added to the game components and to bullets.
        /// </summary>
        public void Shoot(Creature creature, Player player)
        {
            Vector2 fromVect;
            Rectangle bound = creature.Bounds;
            fromVect = bound.Center.GetVector();
            // The FireBall's origin is raised one block above the creature's centre.
            fromVect.Y -= BlockPixel;
            Vector2 toVect;
            if (creature is BossTurret)
            {
                //For FireBall
                BossTurret boss = creature as BossTurret;
                toVect = boss.playerCenterVector- fromVect ;
                FireBall fire = new FireBall(ScreenManager.Game, this, fireBallTexture, fromVect,toVect, creature);
                // Setting isEnableGet to false is the only difference between this FireBall and
                // how it was built.
                fire.isEnableGet = false;
                ScreenManager.Game.Components.Add(fire);
                bullets.Add(fire);
                AudioManager.PlaySound("Fire");
            }
            else
            {
                //For NomalBullet
                Rectangle to = player.Bounds;
                // The plain bullet starts from the unraised centre, so it is aimed from there.
                toVect = to.Center.GetVector() - bound.Center.GetVector();
                Bullet bullet = new Bullet(ScreenManager.Game, this, bulletTexture, creature.Bounds.Center.GetVector(), toVect, creature , creature.IsSecond);
                ScreenManager.Game.Components.Add(bullet);
                bullets.Add(bullet);
            }
        }

        /// <summary>
        /// Jump input is ignored while the editor's order list is open. Otherwise each player with
        /// a pending action press jumps only from JumpState.None.
        /// </summary>
        private void HandleAction(GameTime gameTime)
        {
            bool isJumpAllow = true;
            if (gameDifficultyLevel == DifficultyMode.Editor && orderList.IsAppear)
            {
                isJumpAllow = false;
            }

            for (int i = 0; i < playerNum; i++)
            {
                if (isActionButtonClicked[i] == true)
                {
                    if (isJumpAllow)
                    {
                        if (jumpState[i] == JumpState.None)
                        {
                            player[i].Jump(GameConstants.JumpSpeedShort);
                            // Marking the state Short keeps the button from re-triggering a jump
                            // on later presses until jumpState is back at None.
                            jumpState[i] = JumpState.Short;
                            AudioManager.PlaySound("Jump");
                        }
                    }
                }
            }
        }
        /// <summary>
        /// swap a monster called pair technique
        /// </summary>
        /// <param name="monster">a replace</param>
        private void SwapMonster(Creature monster)
        {
            if (playerNum == 2)
            {
                if (isSwap)
                {
                    // A first-player monster is sent to the second player and spawns in columns
                    // 10-19 facing right. A second-player monster goes to the first player in
                    // columns 0-9 and does not face right.
                    bool isMonsterRight = true;
                    int otherPlayer = 1;
                    int minX = 10;
                    int maxX = 20;
                    if (monster.IsSecond == true)
                    {
                        otherPlayer = 0;
                        minX = 0;
                        maxX = 10;
                        isMonsterRight = false;
                    }
                    Point otherPlayerBlock = GetBlockPoint(player[otherPlayer].Position);
                    // Up to 20 random cells are tried. If every one contains Health, nothing is
                    // spawned.
                    for (int i = 0; i < 20; i++)
                    {
                        // Next excludes its upper bound: X is minX..maxX-1, and Y runs 6 to 2 rows
                        // above the other player, so a player on row 30 gets rows 24-28.
                        Point spawnCell = new Point(random.Next(minX, maxX), random.Next(otherPlayerBlock.Y - 6, otherPlayerBlock.Y - 1));
                        OrderKind cellKind = GetBlockKind(spawnCell.X, spawnCell.Y);
                        if ((cellKind & OrderKind.Health) == 0)
                        {
                            if (monster is BossWing)
                            {
                                CreateBossWing(spawnCell.X, spawnCell.Y, Vector2.Zero, isMonsterRight);
                            }
                            else if (monster is RedMonster)
                            {
                                CreateRedMonster(spawnCell.X, spawnCell.Y, Vector2.Zero, isMonsterRight, BossKind.None);
                            }
                            else if (monster is YellowMonster)
                            {
                                CreateYellowMonster(spawnCell.X, spawnCell.Y, Vector2.Zero, isMonsterRight, BossKind.None);
                            }
                            else if (monster is GreenMonster)
                            {
                                // The loop breaks after the first usable cell even if the monster
                                // matches none of these types, in which case nothing is created.
                                CreateMonster(spawnCell.X, spawnCell.Y, true, isMonsterRight, BossKind.None);
                            }
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// check if the game clear , or over
        /// </summary>
        private bool CheckIfCurrentGameFinished(GameTime gameTime)
        {
            // levelEnded is recomputed from scratch each call, while isLevelEnd persists and marks
            // that the end-of-level scoring has already run.
            levelEnded = false;
            int winner = CheckUserWon();
            // CheckUserWon returns -1 for no winner, which fails this range test.
            if (0 <= winner && winner < 2)
            {
                isUserWon[winner] = true;
                levelEnded = true;
            }

            // Any player at zero HP or below ends the level, not only player 0.
            for (int i = 0; i < playerNum; i++)
            {
                if (player[i].HP <= 0)
                {
                    levelEnded = true;
                }
            }
            if (levelEnded || this.IsUserWon)
            {
                // Runs once per level end: the sound, HP and time capture and floor bonus are all
                // applied on the first call only.
                if (!isLevelEnd)
                {
                    AudioManager.PlaySound("Step");
                    if (player[0].HP <= 0)
                    {
                        remainingTime = TimeSpan.Zero;
                    }
                    score.HP = player[0].HP;
                    // Zero HP zeroes FinalTime, before score.time takes it.
                    if (score.HP <= 0)
                    {
                        FinalTime = TimeSpan.Zero;
                    }
                    score.time = FinalTime;
                    isLevelEnd = true;

                    // floorIndex counts 576-pixel frames from the top. With a FrameSize of 5 and
                    // player Y 1200, the index is 2, adding (5 - 2) * 50 = 150.
                    int floorIndex = (int)(player[0].Position.Y / 576f);// main Position
                    score.floorScore += (FrameSize - floorIndex) * 50;
                    FinalScore = score.TotalScore;
                }
                // Leaving waits for userInputToExit, so the finished state may be held over
                // several calls.
                if (userInputToExit)
                {
                    // Editorの場合，環境を戻さないといけない
                    if (gameDifficultyLevel == DifficultyMode.Editor)
                    {
                        // The editor resets the end flags and message box so the same map can be
                        // tested again, instead of leaving the screen.
                        IsUserWon = false;
                        levelEnded = false;
                        isLevelEnd = false;

                        userInputToExit = false;
                        messageBox.SetString(true, "", null, font36px, false);


                        // ポジションが変わる前に切り替え
                        player[0].SetStartState();
                        // Toggling flips between play and editing; only on return to editing is
                        // the player moved to its default cell and the quarrying creatures
                        // cleared.
                        orderList.IsAppear = !orderList.IsAppear;
                        if (orderList.IsAppear)
                        {
                            // 設定画面に戻る
                            if (player[0].DefaultPoint != Point.Zero)
                            {
                                // DefaultPoint is in cells, so it is scaled by wallWidth and
                                // wallHeight to get a pixel position.
                                player[0].SetPosition(new Vector2(player[0].DefaultPoint.X * wallWidth, player[0].DefaultPoint.Y * wallHeight));
                            }

                            quarryingCreatures.Clear();

                            DispEditMatrix();
                        }
                    }
                    else if (gameDifficultyLevel == DifficultyMode.Tutorial)
                    {
                        GoToLoadingAndInstructionScreen();
                    }
                    else if (playerNum == 2)
                    {
                        GoToLoadingAndInstructionScreen();
                    }
                    else
                    {
                        MoveToNextScreen();
                    }
                }
            }
            return false;
        }

        private void PutDegree(string degreeKind)
        {
        }

        /// <summary>
        /// -1:no one wins
        /// otherwise:index of the winning player
        /// </summary>
        private int CheckUserWon()
        {
            int winnerIndex = -1;
            // Editor and tutorial maps are won by player 0 disappearing; other modes are won by
            // reaching the goal line.
            if (gameDifficultyLevel == DifficultyMode.Editor || gameDifficultyLevel == DifficultyMode.Tutorial)
            {
                if (player[0].Disappeared)
                {
                    winnerIndex = 0;
                }
            }
            else
            {
                for (int i = 0; i < playerNum; i++)
                {
                    // The first player, in index order, whose cell row is above GoalLine while not
                    // jumping is the winner, so player 0 wins a simultaneous arrival.
                    if (GetBlockPoint(player[i].Position).Y < GameConstants.GoalLine && !player[i].IsJump)
                    {
                        winnerIndex = i;
                        break;
                    }
                }
            }
            return winnerIndex;
        }

        private void DrawStartupString(ScaledSpriteBatch spriteBatch)
        {
            // for fade, which is just lag.
            if (isAtStartupCountDown && startScreenTime.Seconds > 0 && this.openingState == OpeningState.Fall)
            {
                // アニメーションする
                if (capsuleOffsetY == 10)
                {
                    capsuleOffsetY = 0;
                }
                else
                {
                    capsuleOffsetY = 10;
                }
                
                // The capsule is centred horizontally and drawn capsule-height above the viewport
                // bottom less DispLeftUp.Y. capsuleOffsetY alternates between 0 and 10 on each
                // call, so it bobs during the falling countdown.
                Vector2 loc;
                Viewport viewport = ScreenManager.GraphicsDevice.Viewport; 
                loc = new Vector2(viewport.Width / 2 , ScreenManager.GraphicsDevice.Viewport.Height - DispLeftUp.Y - capsuleTexture.Height + capsuleOffsetY);

                spriteBatch.Draw(capsuleTexture, loc, Color.White); // 魂
            }
        }

        public void DefeatedEnemy()
        {
            score.defeatedEnemyNum++;
        }

        /// <summary>
        /// A zero vector matches no branch and stays Up.
        /// </summary>
        public WalkingDirection GetDirection(Vector2 movementDirection)
        {
            WalkingDirection direction = WalkingDirection.Up; // Default direction is [UP]

            if (movementDirection.X > 0 && movementDirection.Y > 0) // [DOWN] & [RIGHT] -> [RIGHT DOWN]
            {
                direction = WalkingDirection.RightDown;
            }
            else if (movementDirection.X > 0 && movementDirection.Y < 0) // [UP] & [RIGHT] -> [RIGHT UP]
            {
                direction = WalkingDirection.RightUp;
            }
            else if (movementDirection.X < 0 && movementDirection.Y > 0) // [DOWN] & [LEFT] -> [LEFT DOWN]
            {
                direction = WalkingDirection.LeftDown;
            }
            else if (movementDirection.X < 0 && movementDirection.Y < 0) // [UP] & [LEFT] -> [LEFT UP]
            {
                direction = WalkingDirection.LeftUp;
            }
            else if (movementDirection.X == 0 && movementDirection.Y < 0) // [UP] -> [UP]
            {
                direction = WalkingDirection.Up;
            }
            else if (movementDirection.X == 0 && movementDirection.Y > 0) // [DOWN] -> [DOWN]
            {
                direction = WalkingDirection.Down;
            }
            else if (movementDirection.X > 0 && movementDirection.Y == 0) // [RIGHT] -> [RIGHT]
            {
                direction = WalkingDirection.Right;
            }
            else if (movementDirection.X < 0 && movementDirection.Y == 0) // [LEFT] -> [LEFT]
            {
                direction = WalkingDirection.Left;
            }

            return direction;
        }
        public int GetDirectionIndex(Vector2 movementDirection)
        {
            WalkingDirection direction = GetDirection(movementDirection);
            // Looks the direction up in the screen's eight-entry directionArray and returns its
            // position there.
            for (int i = 0; i < 8; i++)
            {
                if (directionArray[i] == direction)
                {
                    return i;
                }
            }
            // A direction missing from the array falls back to index 0.
            return 0;
        }

        /// <summary>
        /// Changes only when the name differs: the current track is stopped and the new name
        /// recorded, and repeat calls with the same name do nothing.
        /// </summary>
        public void PlayBGM(string soundName)
        {
            if (BGMName != soundName)
            {
                AudioManager.StopSound(BGMName);
                BGMName = soundName;
            }
        }

        public Vector2 GetDisplayPosition(Vector2 gamePosition)
        {
            return GetDisplayPosition(gamePosition, false);
        }

        /// <summary>
        /// Subtracts the map's top-left and adds the display's top-left. The second player reuses
        /// the first player's X origin and takes only its own Y. For example, with MapLeftUp[0] =
        /// (0, 576) and DispLeftUp = (10, 20), game (100, 700) maps to (110, 144).
        /// </summary>
        public Vector2 GetDisplayPosition(Vector2 gamePosition, bool isSecond)
        {
            Vector2 leftUp = MapLeftUp[0];
            if (isSecond == true)
            {
                leftUp.Y = MapLeftUp[1].Y;
            }
            Vector2 returnVect =
                 new Vector2(gamePosition.X - leftUp.X + DispLeftUp.X,
                             gamePosition.Y - leftUp.Y + DispLeftUp.Y);
            return returnVect;
        }
        public Vector2 GetGamePosition(Vector2 dispPosition)
        {
            return GetGamePosition(dispPosition, false);
        }

        /// <summary>
        /// Exact inverse of GetDisplayPosition with the same origins, so display (110, 144) maps
        /// back to game (100, 700) in that example.
        /// </summary>
        public Vector2 GetGamePosition(Vector2 dispPosition, bool isSecond)
        {
            Vector2 leftUp = MapLeftUp[0];
            if (isSecond == true)
            {
                leftUp.Y = MapLeftUp[1].Y;
            }
            Vector2 returnVect =
                 new Vector2(leftUp.X + dispPosition.X - DispLeftUp.X,
                             leftUp.Y + dispPosition.Y - DispLeftUp.Y);
            return returnVect;
        }
        /// <summary>
        /// Spawns a frame fragment at the position's block cell and plays the broken-block sound.
        /// An off-map position lands at cell (0,0).
        /// </summary>
        public void ShowFragment(Vector2 position, bool isSecond)
        {
            Point point = GetBlockPoint(position);
            Fragment fragment = new Fragment(ScreenManager.Game, this, fragmentsTexture, FragmentKind.Frame, point, isSecond);
            ScreenManager.Game.Components.Add(fragment);
            AudioManager.PlaySound("BrokenBlock");
        }
        #endregion
    }
}
