/*
 * Collision and support rules for the gameplay screen, worked out against the block grid held in
 * floorMatrix. GetBlockKind and the GetCollisionBlockRect helpers look that grid up at single
 * pixel positions. GetCollisionDirection tests six such points around a rectangle, and
 * GetCollisionKind and GetLandingPosition turn those hits into a collision class or a snap
 * position. SetDirectionEnable runs the per-frame support and movement pass: it makes unsupported
 * players, energies and creatures fall into fallenObjects, stops creatures at walls and gives them
 * new routes. BreakBlock and DispEditMatrix also write floorMatrix, so later lookups see their
 * changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System.Xml.Linq;

namespace Quarriers
{
    public partial class GameplayScreen:GameScreen
    {
        /// <summary>
        /// Rebuilds the playfield from editMatrix. It first removes every dynamic object from both
        /// its list and Game.Components, then decodes rows 1 to 10 and columns 0 to 19 of
        /// editMatrix into floorMatrix and freshly spawned objects.
        /// </summary>
        private void DispEditMatrix()
        {
            if (this.energyList.Count > 0)
            {
                // Targets are gathered into an array first because removing from energyList inside
                // its own foreach would throw InvalidOperationException. j ends up as the number
                // of non-teleporter entries.
                Energy[] removeTargets = new Energy[this.energyList.Count];
                int j = 0;

                foreach (Energy energy in this.energyList)
                {
                    if (!(energy is Teleporter))
                    {
                        removeTargets[j] = energy;
                        j++;
                    }
                }
                for (int i = 0; i < j; i++)
                {
                    this.ScreenManager.Game.Components.Remove(removeTargets[i]);
                    this.energyList.Remove(removeTargets[i]);
                }

                // Teleporters stay in energyList and in the components, so only their battery
                // count is reset.
                if (this.teleporter != null)
                {
                    this.teleporter.BatteryNum = 0;
                }
            }
            if (this.creatures.Count > 0)
            {
                foreach (Creature creature in this.creatures)
                {
                    this.ScreenManager.Game.Components.Remove(creature);
                }
                this.creatures.Clear();
            }
            if (this.quarryingCreatures.Count > 0)
            {
                foreach (Creature quarryingCreature in this.quarryingCreatures)
                {
                    this.ScreenManager.Game.Components.Remove(quarryingCreature);
                }
                this.quarryingCreatures.Clear();
            }
            if (this.fallenObjects.Count > 0)
            {
                foreach (TexturedDrawableGameComponent fallenObject in this.fallenObjects)
                {
                    // A fallen teleporter is not removed, only marked as no longer dropping. The
                    // list is cleared after the loop, once enumeration is finished.
                    if (fallenObject is Teleporter)
                    {
                        Teleporter teleporter = fallenObject as Teleporter;

                        teleporter.IsDrop = false;
                    }
                    else
                    {
                        this.ScreenManager.Game.Components.Remove(fallenObject);
                    }
                }
                this.fallenObjects.Clear();
            }

            for (int y = 1; y < 11; y++)
            {
                for (int x = 0; x < 20; x++)
                {
                    // Each cell is zeroed first, so any cell that spawns an object ends up as
                    // empty floor. Only the final else branch copies a value into floorMatrix.
                    this.floorMatrix[y, x] = 0;
                    // Codes are matched by high nibble for energies (176) and teleporters (144),
                    // whose low nibble is passed on as a parameter. Battery (160), big monster
                    // (192) and 128 must match exactly. For example, 0xB3 spawns an energy with
                    // parameter 3.
                    if ((this.editMatrix[y, x] & 0xf0) == 176)
                    {
                        this.CreateEnergy(x, y, this.editMatrix[y, x] & 0x0f);
                    }
                    else if (this.editMatrix[y, x] == 160)
                    {
                        this.CreateBattery(x, y);
                    }
                    else if ((this.editMatrix[y, x] & 0xf0) == 144)
                    {
                        this.CreateTeleporter(x, y, this.editMatrix[y, x] & 0x0f);
                    }
                    else if (this.editMatrix[y, x] == 192)
                    {
                        this.CreateMonster(x, y, false, BossKind.Big);
                    }
                    else if (this.editMatrix[y, x] == 128)
                    {
                        this.floorMatrix[y, x] = 0;
                    }
                    else
                    {
                        this.floorMatrix[y, x] = this.editMatrix[y, x];
                    }
                }
            }
        }
        /// <summary>
        /// Builds a ValidDirection in which each probe point that lands inside a block records that
        /// block's rectangle under its direction. GetLandingPosition and GetCollisionKind both
        /// depend on this result.
        /// </summary>
        public ValidDirection GetCollisionDirection(Rectangle futureRect)
        {
            ValidDirection ret = new ValidDirection(false);

            // The corner probes use Right-1 and Bottom-1, which are the last pixels inside the
            // rectangle. The top-centre probe sits on the top row, but the bottom-centre probe
            // uses Bottom itself, one pixel below the rectangle. Order matters: index n pairs with
            // probeDirections[n].
            Vector2[] vec = new Vector2[6]{
                new Vector2(futureRect.Left,futureRect.Top),
                new Vector2(futureRect.Right-1,futureRect.Top),
                new Vector2(futureRect.Left,futureRect.Bottom-1),
                new Vector2(futureRect.Right-1,futureRect.Bottom-1),
                new Vector2((futureRect.Left+futureRect.Right)/2,futureRect.Top),
                new Vector2((futureRect.Left+futureRect.Right)/2,futureRect.Bottom)
            };
            WalkingDirection[] probeDirections = new WalkingDirection[6]{
                WalkingDirection.LeftUp,
                WalkingDirection.RightUp,
                WalkingDirection.LeftDown,
                WalkingDirection.RightDown,
                WalkingDirection.Up,
                WalkingDirection.Down
            };
            for (int n = 0; n < 6; n++)
            {
                Rectangle targetRect = this.GetCollisionBlockRectJump(vec[n]);

                if (targetRect != Rectangle.Empty)
                {
                    ret.SetValid(probeDirections[n], targetRect);
                }
            }
            return ret;
        }
        /// <summary>
        /// Returns a snap position whose Y is the top of the block under a bottom corner. It
        /// returns Vector2.Zero when neither bottom corner hits or no block rectangle is found, so
        /// callers must treat Zero as "no landing".
        /// </summary>
        Vector2 GetLandingPosition(Rectangle futureRect)
        {
            Vector2 ret = Vector2.Zero;
            ValidDirection direction = GetCollisionDirection(futureRect);
            Rectangle targetRect = Rectangle.Empty;
            float landingX = 0;

            if ((direction.LeftDown) || (direction.RightDown))
            {
                // When the same side is hit at both top and bottom, the snap uses the block under
                // the bottom centre. If that spot is empty, targetRect stays Empty, landingX becomes 0
                // and no position is returned.
                if ((direction.LeftDown && direction.LeftUp) || (direction.RightDown && direction.RightUp))//橋の向こう
                {
                    Vector2 centerVec = new Vector2((futureRect.Left + futureRect.Right) / 2, futureRect.Bottom);

                    if (GetBlockKind(centerVec) != OrderKind.None)
                    {
                        targetRect = GetCollisionBlockRect(centerVec);
                    }
                    landingX = targetRect.Left;
                }
                else
                {
                    // The left bottom corner is preferred, and the right one is only tried if the
                    // left found nothing. Both probes use Bottom, one pixel below the rectangle.
                    if (direction.LeftDown)
                    {
                        targetRect = GetCollisionBlockRectJump(new Vector2(futureRect.Left, futureRect.Bottom));
                    }
                    if (direction.RightDown && targetRect == Rectangle.Empty)
                    {
                        targetRect = GetCollisionBlockRectJump(new Vector2(futureRect.Right, futureRect.Bottom));
                    }
                    // X is left unchanged here. For example, with futureRect.Left 100 and a block
                    // found with Top 240, the result is (100, 240).
                    landingX = futureRect.Left;
                }
                if (targetRect != Rectangle.Empty)
                {
                    ret = new Vector2(landingX, targetRect.Top);
                }
            }
            return ret;
        }
        /// <summary>
        /// Classifies a planned move by comparing where blocks are hit at futureRect with where the
        /// object is now (presentRect). The checks run in priority order, so a top hit always wins
        /// over side and bottom, and a bottom corner hit counts as Bottom only when no side rule
        /// matched.
        /// </summary>
        private CollisionKind GetCollisionKind(Rectangle futureRect, Rectangle presentRect)//壁で判断
        {
            CollisionKind ret = CollisionKind.None;
            ValidDirection direction = GetCollisionDirection(futureRect);

            if ((direction.LeftUp && direction.RightUp) || (direction.Up))
            {
                ret = CollisionKind.Top;
            }
            else if (direction.LeftUp && direction.CollisionLeftUp.Right - 1 < presentRect.Left)//角
            {
                ret = CollisionKind.Side;
            }
            else if (direction.LeftDown && direction.CollisionLeftDown.Right - 1 < presentRect.Left)
            {
                ret = CollisionKind.Side;
            }
            else if (direction.RightUp && direction.CollisionRightUp.Left > presentRect.Right - 1)//角
            {
                ret = CollisionKind.Side;
            }
            else if (direction.RightDown && direction.CollisionRightDown.Left > presentRect.Right - 1)
            {
                ret = CollisionKind.Side;
            }
            else if ((direction.LeftUp && direction.LeftDown) && (!direction.Down))//壁の向こう
            {
                ret = CollisionKind.Side;
            }
            else if ((direction.RightUp && direction.RightDown) && (!direction.Down))
            {
                ret = CollisionKind.Side;
            }
            else if ((direction.LeftDown) || (direction.RightDown))
            {
                ret = CollisionKind.Bottom;
            }
            return ret;
        }

        /// <summary>
        /// Stores in each creature its distance to, and the centre of, the player it belongs to:
        /// player 1 for IsSecond creatures, otherwise player 0. It returns false in every case,
        /// since ret is never changed.
        /// </summary>
        private bool SetPlayerInfo(GameTime gameTime)
        {
            bool ret = false;

            foreach (Creature creature in creatures)
            {
                int playerNumber = 0;
                if (creature.IsSecond == true)
                {
                    playerNumber = 1;
                }
                // A player whose DefaultPoint is Point.Zero gets a fixed distance of 800 and a
                // zero centre in place of a measured distance.
                if (this.player[playerNumber].DefaultPoint == Point.Zero)
                {
                    creature.DistanceFromPlayer = 800;
                    creature.playerCenterVector = Vector2.Zero;
                }
                else
                {
                    creature.DistanceFromPlayer = Vector2.Distance(this.player[playerNumber].Bounds.Center.GetVector(), creature.Bounds.Center.GetVector());
                    creature.playerCenterVector = this.player[playerNumber].Bounds.Center.GetVector();
                }
            }

            return ret;
        }

        /// <summary>
        /// Per-frame support and movement pass. It starts falls for unsupported players, energies
        /// and creatures, then moves each creature's velocity one step ahead and, on a block hit,
        /// zeroes the velocity and gives the creature a new one-shot route.
        /// </summary>
        private void SetDirectionEnable()
        {
            for (int n = 0; n < this.playerNum; n++)
            {
                Vector2 edgeVector;

                // A grounded player with no block under its central area is first snapped sideways
                // to the nearest block edge, if one is found, then given a zero jump in Long state
                // so it falls.
                if ((!player[n].IsJump) && (!this.IsBottomBlock(player[n].CentralCollisionArea)))//プレイヤーの当たり
                {
                    edgeVector = this.GetBlockEdge(player[n].Bounds);
                    if (edgeVector != Vector2.Zero)
                    {
                        this.player[n].SetPosition(new Vector2(edgeVector.X, player[n].Position.Y));
                    }
                    this.player[n].Jump(0, 0);
                    this.jumpState[n] = JumpState.Long;
                }
            }

            // Energies already dropping are skipped, so each is added to fallenObjects at most
            // once per fall.
            foreach (Energy energy in this.energyList)
            {
                if (!energy.IsDrop)
                {
                    Rectangle rect = energy.Bounds;
                    if (energy is Teleporter)
                    {
                        Teleporter teleporter = energy as Teleporter;
                        rect = teleporter.Bounds;
                    }
                    if (!this.IsBottomBlock(rect))
                    {
                        energy.Drop(TimeSpan.FromSeconds(0.2));
                        this.fallenObjects.Add(energy);
                    }
                }
            }

            // Big bosses use the wider four-point support test and a 0.2 s drop delay. Other
            // creatures drop at once and also record where they left the floor.
            foreach (Creature creature in this.creatures)
            {
                if (!creature.IsDrop)
                {
                    if (!(creature is BossWing))//ボスウイングは落とさない
                    {
                        if (creature is BossBig)
                        {
                            if (!this.IsBottomBlockBig(creature.Bounds))
                            {
                                creature.Drop(TimeSpan.FromSeconds(0.2));
                                this.fallenObjects.Add(creature);
                            }
                        }
                        else
                        {
                            if (!this.IsBottomBlock(creature.Bounds))
                            {
                                creature.Drop(TimeSpan.FromSeconds(0));
                                this.fallenObjects.Add(creature);

                                Point blockPoint = this.GetBlockPoint(creature.Bounds.Center.GetVector());
                                // The drop slot is 1 only in two-player mode when the creature's
                                // block column is 10 or more. For example, column 12 gives slot 1
                                // and column 5 gives slot 0, and single-player games always use
                                // slot 0.
                                int dropSlot = 0;
                                if (this.playerNum == 2 && 10 <= blockPoint.X)
                                {
                                    dropSlot = 1;
                                }

                                this.upperDropRect[dropSlot] = creature.Bounds;
                                this.upperDropPoint[dropSlot] = this.GetBlockPoint(creature.Bounds.Center.GetVector());
                                this.upperDropTimer[dropSlot] = TimeSpan.FromMilliseconds(50);
                            }
                        }
                    }
                }
            }

            // Velocity stays zero for any state not listed below. The projected rectangle adds the
            // velocity truncated to whole pixels.
            foreach (Creature creature in this.creatures)
            {
                Vector2 velocity = new Vector2(0, 0);
                if (creature != null)
                {
                    Creature monster = creature;

                    if ((monster.GetState() == CreatureState.Chase)
                        || (monster.GetState() == CreatureState.Caution)
                        || (monster.GetState() == CreatureState.Normal)
                        || (monster.GetState() == CreatureState.Return)
                        || (monster.GetState() == CreatureState.Move)
                        || (monster.GetState() == CreatureState.Escape))
                    {
                        velocity = monster.GetVelocity();
                    }
                    Rectangle rec = monster.Bounds;
                    rec.X += (int)velocity.X;
                    rec.Y += (int)velocity.Y;

                    bool isCollision = false;
                    // The big boss is tested as a left half and a right half, each Width/2 wide,
                    // and either half hitting counts as a collision.
                    if (creature is BossBig)
                    {
                        int width = rec.Width / 2;
                        isCollision = this.HasCollision(new Rectangle(rec.X, rec.Y, width, rec.Height)) != OrderKind.None ||
                            this.HasCollision(new Rectangle(rec.X + width, rec.Y, width, rec.Height)) != OrderKind.None;
                    }
                    else
                    {
                        if (this.HasCollision(rec) != OrderKind.None)
                        {
                            isCollision = true;
                        }
                    }
                    if (isCollision)
                    {
                        Vector2[] vec = null;
                        if (monster is BossWing)
                        {
                            if (monster.GetState() == CreatureState.Chase)
                            {
                                vec = new Vector2[] { this.GetDetourPos(monster.Bounds.Center.GetVector(), this.player[0].Position) };
                            }
                            else
                            {
                                vec = new Vector2[] { this.GetRandomTargetBossWing(monster.Position, monster.IsSecond) };
                            }
                            monster.SetState(CreatureState.Normal);
                        }
                        else if (monster is BossBig)
                        {
                            // The big boss tries to smash through first. Only when nothing
                            // breakable is found does it pick a new random target and return to
                            // Normal. After a break, it keeps its routine and only loses this
                            // frame's velocity.
                            if (!this.BreakBlock(rec, monster.IsSecond))
                            {
                                vec = new Vector2[] { this.GetRandomTargetBossBig(monster.Position, monster.IsSecond) };
                                monster.SetState(CreatureState.Normal);
                            }
                        }
                        else if (monster is BossTurret)
                        {
                            vec = new Vector2[] { this.GetRandomTargetBossTurret(monster.Position, monster.IsSecond) };
                        }
                        else
                        {
                            vec = new Vector2[] { this.GetRandomTarget(monster.Position, monster.IsSecond) };
                        }
                        if (vec != null)
                        {
                            monster.routine = new Routine(vec, 1, RoutineType.RoutineTypeOnce);
                        }
                        // Any collision stops the creature for this frame, whatever new routine it
                        // was given.
                        velocity = Vector2.Zero;
                    }
                    monster.SetVelocity(velocity);
                    monster.SetDirection(velocity);
                    monster.isSlow = false;
                }
            }
        }

        /// <summary>
        /// 破壊可能なブロックを探して破壊
        /// </summary>
        /// <param name="nextRect">行った先の矩形</param>
        private bool BreakBlock(Rectangle nextRect, bool isSecond)
        {
            bool ret = false;

            FragmentKind kind = FragmentKind.Quarrying;
            OrderKind blockOrderKind = OrderKind.None;
            Point point = Point.Zero;
            // The probes sit on the left and right edges, inset 10 pixels from the top and bottom.
            // They are scanned in order, and the loop stops at the first non-empty cell.
            Vector2[] checkPosition = new Vector2[]{
            new Vector2(nextRect.Left,nextRect.Top+10),
            new Vector2(nextRect.Right-1,nextRect.Top+10),
            new Vector2(nextRect.Left,nextRect.Bottom-10),
            new Vector2(nextRect.Right-1,nextRect.Bottom-10)
            };

            for (int i = 0; i < 4; i++)
            {
                blockOrderKind = this.GetBlockKind(checkPosition[i]);
                if (blockOrderKind != OrderKind.None)
                {
                    if (blockOrderKind == OrderKind.QuarryingBlock)
                    {
                        kind = FragmentKind.Quarrying;
                        point = GetBlockPoint(checkPosition[i]);
                        ret = true;
                    }
                    else if (blockOrderKind == OrderKind.Block)
                    {
                        kind = FragmentKind.Block;
                        point = GetBlockPoint(checkPosition[i]);
                        ret = true;
                    }
                    // A non-empty cell that is neither kind of breakable block ends the search
                    // with false, so later probes are not tried. Otherwise the cell at point (X
                    // column, Y row) is cleared and a fragment is spawned.
                    if (!ret) break;
                    this.floorMatrix[point.Y, point.X] = 0;
                    AudioManager.PlaySound("BrokenBlock");
                    Fragment fragment = new Fragment(this.ScreenManager.Game, this, fragmentsTexture, kind, point, isSecond);
                    this.ScreenManager.Game.Components.Add(fragment);
                    break;
                }
            }
            return ret;
        }

        /// <summary>
        /// Looks 3 pixels diagonally outside the bottom-left corner, then the bottom-right one, for
        /// a block to stand on. On a left hit it returns (block Right, block Top), which puts
        /// targetRect's left edge on the block's right edge. On a right hit it returns (block Left
        /// minus width, block Top), so targetRect's right edge meets the block's left. It returns
        /// Zero when neither side hits.
        /// </summary>
        private Vector2 GetBlockEdge(Rectangle targetRect)
        {
            Vector2 ret = Vector2.Zero;
            float distance = 3;
            Vector2 leftDown = new Vector2(targetRect.Left - distance, targetRect.Bottom + distance);
            Vector2 rightDown = new Vector2(targetRect.Right + distance, targetRect.Bottom + distance);

            Rectangle newRect = this.GetCollisionBlockRectJump(leftDown);
            if (newRect != Rectangle.Empty)
            {
                return new Vector2(newRect.Right, newRect.Top);
            }
            newRect = this.GetCollisionBlockRectJump(rightDown);
            if (newRect != Rectangle.Empty)
            {
                return new Vector2(newRect.Left - targetRect.Width, newRect.Top);
            }

            return ret;
        }

        /// <summary>
        /// Reports whether something solid lies just below rect, either a grid block or a fallen
        /// Block object.
        /// </summary>
        private bool IsBottomBlock(Rectangle rect)//物が橋の下かどうか
        {
            // In Editor difficulty while orderList.IsAppear is set, everything counts as
            // supported.
            if (this.gameDifficultyLevel == DifficultyMode.Editor && this.orderList.IsAppear)
            {
                return true;
            }

            bool ret = true;
            float distance = 3;
            // The probes are 1 pixel inside each bottom corner and 3 pixels below the bottom. For
            // example, with Bottom 200 both probes are at y 203, and one grid hit on either side
            // is enough.
            Vector2 leftDown = new Vector2(rect.Left + 1, rect.Bottom + distance);
            Vector2 rightDown = new Vector2(rect.Right - 1, rect.Bottom + distance);

            if ((this.GetBlockKind(leftDown) == OrderKind.None) && (this.GetBlockKind(rightDown) == OrderKind.None))
            {
                ret = false;
                // Only fallen objects of type Block can support. They are tested a further 3
                // pixels down, at y 206 in the example above.
                foreach (TexturedDrawableGameComponent fallenObject in this.fallenObjects)
                {
                    if (fallenObject is Block)
                    {
                        Rectangle fallenObjectRect = fallenObject.Bounds;
                        if (fallenObjectRect.Contains((int)leftDown.X, (int)(leftDown.Y + distance))
                            || fallenObject.Bounds.Contains((int)rightDown.X, (int)(rightDown.Y + distance)))
                        {
                            ret = true;
                            break;
                        }
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// Same test as IsBottomBlock with two extra probes, one pixel either side of the centre,
        /// for wide creatures. The fallen-Block fallback still checks only the two corner probes.
        /// </summary>
        private bool IsBottomBlockBig(Rectangle rect)
        {
            if (this.gameDifficultyLevel == DifficultyMode.Editor && this.orderList.IsAppear)
            {
                return true;
            }

            bool ret = true;
            float distance = 3;
            Vector2 leftDown = new Vector2(rect.Left + 1, rect.Bottom + distance);
            Vector2 centerLeftDown = new Vector2(rect.Center.X - 1, rect.Bottom + distance);
            Vector2 centerRightDown = new Vector2(rect.Center.X + 1, rect.Bottom + distance);
            Vector2 rightDown = new Vector2(rect.Right - 1, rect.Bottom + distance);

            if ((this.GetBlockKind(leftDown) == OrderKind.None) && (this.GetBlockKind(centerLeftDown) == OrderKind.None) &&
                (this.GetBlockKind(centerRightDown) == OrderKind.None) && (this.GetBlockKind(rightDown) == OrderKind.None))
            {
                ret = false;
                foreach (TexturedDrawableGameComponent fallenObject in this.fallenObjects)
                {
                    if (fallenObject is Block)
                    {
                        Rectangle fallenObjectRect = fallenObject.Bounds;
                        if (fallenObjectRect.Contains((int)leftDown.X, (int)(leftDown.Y + distance))
                            || fallenObject.Bounds.Contains((int)rightDown.X, (int)(rightDown.Y + distance)))
                        {
                            ret = true;
                            break;
                        }
                    }
                }
            }

            return ret;
        }
        
        /// <summary>
        /// Maps a pixel position to a cell by dividing by WallWidth and WallHeight. Cells are
        /// accepted only for columns 0 to 17 and rows 0 to 14. Anything outside that returns the
        /// all-ones value 0xFFFFFFFFFFFFFFFF. The int cast truncates toward zero, so small negative
        /// positions still map to index 0. For example, if WallWidth were 40, X 85 would give
        /// column 2.
        /// </summary>
        private ulong GetBackGround(ulong[,] matrix, Vector2 position)
        {
            ulong ret = 0xFFFFFFFFFFFFFFFF;
 
            int blockX = (int)(position.X / this.WallWidth);
            int blockY = (int)(position.Y / this.WallHeight);
            if ((0 <= blockX) && (blockX < 18) && (0 <= blockY) && (blockY < 15))
            {
                return matrix[blockY, blockX];
            }
            return ret;
        }

        /// <summary>
        /// Runs enemy detection against player 0 only, then drops creatures whose quarrying has
        /// finished from quarryingCreatures.
        /// </summary>
        private void HandleEnemyFound()
        {
            Rectangle playerFoundRect = this.GetPlayerFoundArea();
            foreach (Creature creature in this.creatures)
            {
                if (creature.GetState() != CreatureState.Dead)
                {
                    // A creature flagged needToAttack has the flag cleared and skips detection for
                    // this call.
                    if (creature.needToAttack)
                    {
                        creature.needToAttack = false;
                    }
                    else if ((creature.GetState() == CreatureState.Normal) || (creature.GetState() == CreatureState.Ready))
                    {
                        if (creature is YellowMonster || creature is RedMonster)
                        {
                            // Yellow and red monsters begin chasing only when their bounds overlap
                            // the area from GetPlayerFoundArea. Bosses use their own FoundPlayer
                            // test.
                            if (playerFoundRect.HasCollision(creature.Bounds))//プレイヤー1
                            {
                                GreenMonster greenMonster = creature as GreenMonster;
                                greenMonster.SetChase(this.player[0].Position);
                            }
                        }
                        if (creature is BossWing)
                        {
                            BossWing boss = creature as BossWing;
                            if (boss.FoundPlayer())
                            {
                                boss.SetChase(this.player[0].Position);
                            }
                        }
                        if (creature is BossTurret)
                        {
                            BossTurret boss = creature as BossTurret;
                            if (boss.FoundPlayer())
                            {
                                boss.Shoot();
                            }
                        }
                    }
                }
            }
            //クォーリー削除
            if (0 < this.quarryingCreatures.Count)
            {
                int finishedCount = 0;
                // Finished creatures are collected first and removed after the foreach, since
                // removing during enumeration would throw. They are removed from this list only,
                // and Game.Components is not changed here.
                Creature[] finishedCreatures = new Creature[this.quarryingCreatures.Count];
                foreach (Creature quarryingCreature in this.quarryingCreatures)
                {
                    if (!quarryingCreature.IsQuarrying)
                    {
                        finishedCreatures[finishedCount] = quarryingCreature;
                        finishedCount++;
                    }
                }
                for (int n = 0; n < finishedCount; n++)
                {
                    this.quarryingCreatures.Remove(finishedCreatures[n]);
                }
            }
        }
    }
}
