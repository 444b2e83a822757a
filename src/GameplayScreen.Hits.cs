/*
 * Resolves the gameplay screen's collisions: bullets against the block grid, falling objects and
 * monsters; falling blocks and falling creatures against players and monsters; and energy pickups
 * against players and monsters. The block grid is the shared floorMatrix, read through
 * GetBlockKind, which lets creatures in quarryingCreatures and falling Block objects in
 * fallenObjects take priority over the stored cell value. A dug cell is cleared in floorMatrix
 * and, where it turns into a moving object, a Block is added both to the game's Components and to
 * fallenObjects, so later lookups report it as FallenBlock. The handlers collect items to remove
 * in arrays while enumerating and remove them only after the loop has ended. DropUpperObjectBlock
 * and DropUpperObjectCreature turn the cells above a removed block or creature into falling
 * blocks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Quarriers
{
    public partial class GameplayScreen
    {
        #region Bullet

        /// <summary>
        /// For each bullet still flying, checks the position it will occupy next (NextBounds)
        /// against its allowed movement window and the block grid. When the grid is empty there, it
        /// checks the bullet against the monsters and, for a FireBall, against the player on the
        /// same side. A bullet that hits anything has isShooting cleared and is queued for removal.
        /// What the hit does depends on both the bullet type and the OrderKind found at the centre
        /// of NextBounds.
        /// </summary>
        private void HandleHitBullet(GameTime gameTime)
        {
            // Declared outside the loop, so it is reset before each use below. It becomes the new
            // falling Block's noDrop argument.
            bool noDrop = false;

            // Sized to the bullet count. Every path that queues a bullet also clears isShooting,
            // and every later queuing check needs isShooting, so a bullet is queued at most once
            // per call and the array cannot overflow.
            Bullet[] deleteBullets = new Bullet[bullets.Count];
            int deleteBulletsCounter = 0;
            foreach (Bullet bullet in bullets)
            {
                //爆撃棒の移動範囲を取得
                if (bullet.isShooting)
                {
                    // A bullet whose next step would leave the rectangle returned by
                    // GetCollisionAround stops and is queued for removal with no fragment and no
                    // sound.
                    Rectangle bulletMoveWindow = this.GetCollisionAround(bullet);
                    if (!bulletMoveWindow.Contains(bullet.NextBounds))
                    {
                        bullet.isShooting = false;
                        deleteBullets[deleteBulletsCounter] = bullet;
                        deleteBulletsCounter++;
                    }
                }
                // Tested again because the window check above may have just stopped the bullet.
                if (bullet.isShooting)
                {
                    Rectangle collisionBulletRect = bullet.NextBounds;
                    Vector2 bulletCenter = collisionBulletRect.Center.GetVector();
                    // The grid is probed only at the centre point of NextBounds, so a bullet whose
                    // edge grazes a block does not count as a hit.
                    OrderKind bulletOrder = this.GetBlockKind(bulletCenter);
                    // Any non-None kind ends the bullet here, including kinds that none of the
                    // branches below react to.
                    if (bulletOrder != OrderKind.None)
                    {
                        bullet.isShooting = false;
                        deleteBullets[deleteBulletsCounter] = bullet;
                        deleteBulletsCounter++;

                        // These defaults stay when no branch sets them. matrixPos is the grid cell
                        // hit, and creatureRect holds the bounds of a destroyed captured creature.
                        // Both feed the drop calls at the end of this branch.
                        Point matrixPos = Point.Zero;
                        Rectangle creatureRect = Rectangle.Empty;

                        //ブロックに当たった場合
                        if (!(bullet is FireBall))
                        {
                            // A non-FireBall bullet digs an ordinary block: the cell is cleared
                            // and replaced by a falling Block object at the same cell, so the
                            // block becomes a moving object instead of vanishing.
                            if (bulletOrder == OrderKind.Block ||
                                bulletOrder == OrderKind.BlockTop)
                            {
                                AudioManager.PlaySound("Quarrying");
                                // GetBlockPoint converts the pixel centre to the column/row cell,
                                // and floorMatrix is indexed as [row, column].
                                matrixPos = this.GetBlockPoint(bullet.NextBounds.Center.GetVector());
                                //ブロックを減らす
                                this.floorMatrix[matrixPos.Y, matrixPos.X] = (byte)OrderKind.None;

                                // Reset for this hit, because the variable outlives a single
                                // bullet.
                                noDrop = false;
                                // Reads the row below without a bounds check. This assumes the dug
                                // cell is never on the last row. The value 16 sets the block's
                                // noDrop flag.
                                if (this.floorMatrix[matrixPos.Y + 1, matrixPos.X]
                                    == 16)
                                {
                                    noDrop = true;
                                }
                                // Placed at the cell's top-left pixel (column times BlockPixel,
                                // row times BlockPixel). It carries the bullet's IsSecond flag.
                                Block block = new Block(
                                    this.ScreenManager.Game,
                                    this,
                                    this.blockTexture,
                                    new Vector2(matrixPos.X * GameplayScreen.BlockPixel,
                                                matrixPos.Y * GameplayScreen.BlockPixel),
                                    isCutOff: false,
                                    noDrop: noDrop,
                                    isSecond: bullet.IsSecond);

                                // Registered in two places. Components lets the game update it.
                                // fallenObjects makes GetBlockKind report FallenBlock there and
                                // makes HandleHitBlockEnemy test it against players and monsters.
                                this.ScreenManager.Game.Components.Add(block);
                                this.fallenObjects.Add(block);
                                bullet.isShooting = false;
                            }
                        }
                        // Destructive hits: a FireBall breaks ordinary blocks outright, and every
                        // bullet breaks falling blocks, quarrying blocks and creatures being
                        // quarried. A non-FireBall on Block or BlockTop never enters here, because
                        // it was handled as a dig above.
                        if ((bullet is FireBall &&
                            (bulletOrder == OrderKind.Block ||
                             bulletOrder == OrderKind.BlockTop)) ||
                            bulletOrder == OrderKind.FallenBlock ||
                            bulletOrder == OrderKind.QuarryingBlock ||
                            bulletOrder == OrderKind.QuarryingMonster)
                        {
                            Creature creature = null;
                            // Finds the first quarrying creature whose bounds contain the hit
                            // point. Creatures are tested before the grid, the same priority
                            // GetBlockKind gives them.
                            if (this.quarryingCreatures.Count > 0 && bulletOrder != OrderKind.HardBlock)
                            {
                                foreach (Creature targetCreature in this.quarryingCreatures)
                                {
                                    Rectangle targetRect = targetCreature.Bounds;
                                    if (targetRect.Contains((int)bulletCenter.X, (int)bulletCenter.Y))
                                    {
                                        creature = targetCreature;
                                        break;
                                    }
                                }
                            }

                            AudioManager.PlaySound("BrokenBlock");
                            matrixPos = this.GetBlockPoint(bullet.NextBounds.Center.GetVector());
                            // A captured creature is destroyed: it becomes a coloured fragment at
                            // the hit cell and awards points according to its type.
                            if (creature != null)
                            {
                                FragmentKind fragmentKind = FragmentKind.Quarrying;
                                int floorScore = 0;
                                // Tested in this order and the first match wins. A creature of
                                // none of these types still dies but leaves a Quarrying fragment
                                // and zero points. Example: a RedMonster adds 300 to floorScore
                                // and shows a 300 popup for two seconds.
                                if (creature is BossWing) { fragmentKind = FragmentKind.Red; floorScore = 500; }
                                else if (creature is RedMonster) { fragmentKind = FragmentKind.Red; floorScore = 300; }
                                else if (creature is YellowMonster) { fragmentKind = FragmentKind.Yellow; floorScore = 200; }
                                else if (creature is GreenMonster) { fragmentKind = FragmentKind.Green; floorScore = 100; }
                                // Saved so DropUpperObjectCreature can work out which columns the
                                // creature covered.
                                creatureRect = creature.Bounds;

                                Fragment fragment = new Fragment(
                                    this.ScreenManager.Game,
                                    this,
                                    this.fragmentsTexture,
                                    kind: fragmentKind,
                                    point: matrixPos,
                                    isSecond: bullet.IsSecond);

                                this.ScreenManager.Game.Components.Add(fragment);
                                // Removed from quarryingCreatures before DropUpperObjectCreature
                                // runs below, so that method's column check sees only the other
                                // captured creatures.
                                this.ScreenManager.Game.Components.Remove(creature);
                                this.quarryingCreatures.Remove(creature);
                                this.creatures.Remove(creature);
                                score.floorScore += floorScore;

                                HitPoint hit = new HitPoint(
                                    this.ScreenManager.Game,
                                    this,
                                    bullet.NextBounds.Center.GetVector(),
                                    floorScore,
                                    TimeSpan.FromSeconds(2.0),
                                    100.0f, bullet.IsSecond);
                                this.ScreenManager.Game.Components.Add(hit);
                            }
                            else
                            {
                                // With no creature at the point, a falling Block containing the
                                // same centre point is looked up and destroyed; otherwise the grid
                                // cell itself is cleared.
                                if (bulletOrder == OrderKind.FallenBlock)
                                {
                                    Block fallenBlock = null;
                                    foreach (TexturedDrawableGameComponent fallen in fallenObjects)
                                    {
                                        if (fallen is Block)
                                        {
                                            Rectangle targetRect = fallen.Bounds;
                                            if (targetRect.Contains((int)bulletCenter.X, (int)bulletCenter.Y))
                                            {
                                                fallenBlock = fallen as Block;
                                                break;
                                            }
                                        }
                                    }
                                    // Called while the block is still registered in fallenObjects
                                    // and Components.
                                    this.SetFallenCollisionUpper(fallenBlock);
                                    this.ScreenManager.Game.Components.Remove(fallenBlock);
                                    this.fallenObjects.Remove(fallenBlock);
                                }
                                else if (bulletOrder != OrderKind.HardBlock)
                                {
                                    // Reached for a QuarryingBlock, or for a FireBall on Block or
                                    // BlockTop. The cell is emptied and no falling object is
                                    // created for it.
                                    this.floorMatrix[matrixPos.Y, matrixPos.X] = (byte)OrderKind.None;
                                }

                                Fragment fragmentBlock = null;
                                // An ordinary block broken by a FireBall leaves a Block fragment;
                                // everything else broken here leaves a Quarrying fragment.
                                if (bulletOrder == OrderKind.Block ||
                                    bulletOrder == OrderKind.BlockTop)
                                {
                                    fragmentBlock = new Fragment(
                                        this.ScreenManager.Game,
                                        this,
                                        this.fragmentsTexture,
                                        FragmentKind.Block,
                                        point: matrixPos,
                                        isSecond: bullet.IsSecond);
                                }
                                else
                                {
                                    fragmentBlock = new Fragment(
                                        this.ScreenManager.Game,
                                        this,
                                        this.fragmentsTexture,
                                        FragmentKind.Quarrying,
                                        point: matrixPos,
                                        isSecond: bullet.IsSecond);
                                }
                                if (fragmentBlock != null)
                                {
                                    this.ScreenManager.Game.Components.Add(fragmentBlock);
                                }

                            }
                            // A FireBall adds its own burst fragment on top of whatever fragment
                            // the hit produced.
                            if (bullet is FireBall)
                            {
                                Fragment fragmentBlock = new Fragment(
                                        this.ScreenManager.Game,
                                        this,
                                        this.fragmentsTexture,
                                        FragmentKind.FireBall,
                                        point: matrixPos,
                                        isSecond: bullet.IsSecond);
                                this.ScreenManager.Game.Components.Add(fragmentBlock);
                            }
                            bullet.isShooting = false;

                        }
                        //非採掘可能ブロックに当たった場合
                        if (bullet is FireBall &&
                            (bulletOrder == OrderKind.HardBlock ||
                             bulletOrder == OrderKind.Rock))
                        {
                            // A FireBall hitting HardBlock or Rock only bursts and leaves the grid
                            // untouched. Other bullets hitting these kinds just stop, with no
                            // sound and no fragment.
                            AudioManager.PlaySound("BrokenBlock");
                            matrixPos = this.GetBlockPoint(bullet.NextBounds.Center.GetVector());
                            Fragment fragmentBlock = new Fragment(
                                    this.ScreenManager.Game,
                                    this,
                                    this.fragmentsTexture,
                                    FragmentKind.FireBall,
                                    point: matrixPos,
                                    isSecond: bullet.IsSecond);
                            this.ScreenManager.Game.Components.Add(fragmentBlock);
                            bullet.isShooting = false;

                        }

                        // Cells above a removed block may now be unsupported. For Block, BlockTop
                        // and QuarryingBlock, matrixPos was set by one of the branches above, so
                        // the upward scan starts from the cell that was hit. Example: a hit on
                        // cell (4, 7) scans (4, 6), then (4, 5), and so on upwards.
                        if (bulletOrder == OrderKind.Block ||
                            bulletOrder == OrderKind.BlockTop ||
                            bulletOrder == OrderKind.QuarryingBlock)
                        {
                            this.DropUpperObjectBlock(matrixPos, bullet.IsSecond);
                        }
                        // A destroyed captured creature frees one or two columns, depending on how
                        // it lines up with the grid. DropUpperObjectCreature handles this using
                        // the bounds saved earlier.
                        if (bulletOrder == OrderKind.QuarryingMonster)
                        {
                            this.DropUpperObjectCreature(matrixPos, creatureRect, bullet.IsSecond);
                        }
                    }
                    //モンスターに球が当たった場合
                    else
                    {
                        // The centre point is empty, so the bullet is tested against monsters, and
                        // only the first monster hit is affected.
                        foreach (Creature creature in this.creatures)
                        {
                            bool isHit = false;
                            // Stops scanning once the bullet has been used up on a monster.
                            if (!bullet.isShooting) { break; }
                            if (!creature.IsQuarrying)
                            {
                                // Uses the bullet's current Bounds, not NextBounds, and tests only
                                // creatures that are not already being quarried.
                                isHit = creature.CentralCollisionArea.HasCollision(bullet.Bounds);
                                if (isHit && creature.GetState() != CreatureState.Dead)
                                {
                                    // Ordinary monsters and BossWing are captured: Quarrying() is
                                    // called and they join quarryingCreatures, which makes them
                                    // solid to GetBlockKind and to later bullets.
                                    if (!(creature is BossBig || creature is BossTurret))
                                    {
                                        creature.Quarrying();
                                        this.quarryingCreatures.Add(creature);
                                        // A BossWing also starts falling: IsDrop is set and it
                                        // joins fallenObjects, where HandleHitBlockEnemy treats it
                                        // as a falling body.
                                        if (creature is BossWing)
                                        {
                                            creature.IsDrop = true;
                                            this.fallenObjects.Add(creature);
                                        }
                                    }
                                    else
                                    {
                                        // Bosses are not captured. A boss's own bullet passes
                                        // through it and stays in flight; any other bullet is
                                        // absorbed.
                                        if (bullet.whoDid == creature)
                                            break;
                                    }
                                    bullet.isShooting = false;
                                    deleteBullets[deleteBulletsCounter] = bullet;
                                    deleteBulletsCounter++;
                                    break;
                                }
                            }
                        }

                        // A FireBall that hit nothing else is tested against one player only:
                        // player[1] when IsSecond is set, otherwise player[0].
                        if (bullet.isShooting && bullet is FireBall)
                        {
                            int number = 0;
                            if (bullet.IsSecond) number = 1;

                            if (bullet.Bounds.HasCollision(player[number].Bounds))
                            {
                                // The player is notified with the total game time. The bullet then
                                // bursts into a FireBall fragment at its next cell and is removed.
                                player[number].HitFireBall(bullet, gameTime.TotalGameTime);

                                if (bullet is FireBall)
                                {
                                    Point matrixPos = this.GetBlockPoint(bullet.NextBounds.Center.GetVector());
                                    Fragment fragmentBlock = new Fragment(
                                            this.ScreenManager.Game,
                                            this,
                                            this.fragmentsTexture,
                                            FragmentKind.FireBall,
                                            point: matrixPos,
                                            isSecond: bullet.IsSecond);
                                    this.ScreenManager.Game.Components.Add(fragmentBlock);
                                }
                                bullet.isShooting = false;
                                deleteBullets[deleteBulletsCounter] = bullet;
                                deleteBulletsCounter++;

                                AudioManager.PlaySound("BrokenBlock");
                            }
                        }
                    }
                }
            }

            // Removal waits until the foreach over bullets has finished, so the collection is
            // never changed while it is being enumerated. Each queued bullet leaves both the
            // game's Components and bullets.
            for (int deleteCounter = 0; deleteCounter < deleteBulletsCounter; deleteCounter++)
            {
                this.ScreenManager.Game.Components.Remove(deleteBullets[deleteCounter]);
                this.bullets.Remove(deleteBullets[deleteCounter]);
            }

        }
        /// <summary>
        /// Scans the column of matrixPos upwards from the row just above it and turns each
        /// QuarryingBlock or Rock cell into a falling Block, with Rock cells keeping the rock
        /// texture. The scan stops at the first empty cell or the first Block cell. Other kinds,
        /// such as BlockTop or HardBlock, are passed over and the scan continues above them. Rows
        /// above the top of the grid read as None through GetBlockKind, so the scan ends there
        /// before reaching its 99-row limit.
        /// </summary>
        private void DropUpperObjectBlock(Point matrixPos, bool isSecond)
        {
            for (int rowOffset = 1; rowOffset < 100; rowOffset++)
            {
                OrderKind blockOrder = this.GetBlockKind(matrixPos.X, matrixPos.Y - rowOffset);
                // Example: a dug cell in row 6 with Rock in row 5 and QuarryingBlock in row 4
                // turns both into falling blocks, and the scan then goes on to row 3.
                if (blockOrder == OrderKind.QuarryingBlock || blockOrder == OrderKind.Rock)
                {
                    this.floorMatrix[matrixPos.Y - rowOffset, matrixPos.X] = (int)OrderKind.None;
                    Texture2D texture = this.blockTexture;
                    if (blockOrder == OrderKind.Rock) { texture = this.rockTexture; }
                    // Unlike the dug block in HandleHitBullet, these blocks have isCutOff set to
                    // true; noDrop is false.
                    Block block = new Block(
                        this.ScreenManager.Game,
                        this,
                        texture,
                        new Vector2(matrixPos.X * GameplayScreen.BlockPixel,
                                    (matrixPos.Y - rowOffset) * GameplayScreen.BlockPixel),
                        isCutOff: true,
                        noDrop: false,
                        isSecond: isSecond);
                    this.ScreenManager.Game.Components.Add(block);
                    this.fallenObjects.Add(block);
                }
                // blockOrder still holds the kind read before any conversion, so a converted cell
                // never ends the scan. None ends it with break and Block with return, which here
                // have the same effect.
                if (blockOrder == OrderKind.None) { break; }
                else if (blockOrder == OrderKind.Block) { return; }
            }
        }

        /// <summary>
        /// Drops the blocks resting on the columns that a destroyed captured creature occupied. A
        /// creature whose Left is a multiple of BlockPixel sits in a single column and is handled
        /// like one dug cell. Otherwise it straddles two columns, and each column is dropped only
        /// when no remaining quarrying creature still occupies it.
        /// </summary>
        public void DropUpperObjectCreature(Point point, Rectangle creatureRect, bool isSecond)
        {
            // For example, if BlockPixel were 32, a Left of 64 gives remainder 0 and so one
            // column, while a Left of 80 straddles columns 2 and 3.
            if (creatureRect.Left % GameplayScreen.BlockPixel == 0)
            {
                this.DropUpperObjectBlock(point, isSecond);
            }
            else
            {
                // The vertical midpoint, computed by integer division before conversion to float,
                // picks the row used for both columns.
                float height = (creatureRect.Bottom + creatureRect.Top) / 2;
                // Index 0 is the column under the creature's right edge, and index 1 the column
                // under its left edge.
                Point[] matrixPos = { this.GetBlockPoint(new Vector2(creatureRect.Right, height)),
                                      this.GetBlockPoint(new Vector2(creatureRect.Left, height))};
                for (int loop = 0; loop < 2; loop++)
                {
                    bool isColumnCovered = false;
                    foreach (Creature creature in this.quarryingCreatures)
                    {
                        Rectangle rect = creature.Bounds;
                        float targetX = rect.Left;
                        if (loop == 1) { targetX = creature.Bounds.Right; }
                        // On pass 0 another creature's left edge is compared with the right-edge
                        // column, and on pass 1 its right edge with the left-edge column. This
                        // detects a neighbour reaching into the freed column from either side.
                        if (this.GetBlockPoint(new Vector2(targetX, height)) == matrixPos[loop])
                        {
                            isColumnCovered = true;
                            break;
                        }
                    }
                    if (!isColumnCovered)
                    {
                        this.DropUpperObjectBlock(matrixPos[loop], isSecond);
                    }
                }
            }
        }

        /// <summary>
        /// 崩れるブロックの真横にブロックがあった時
        /// 台でブロック部分を当たり判定にしよう
        /// </summary>
        private void SetDropLine(Point point, Rectangle creatureRect)
        {
            // Starts a drop line one row above point and marks which of the 20 columns
            // HandleDropLine should watch.
            dropLineY = point.Y - 1;

            // Column indices of the rectangle's edges. Right is the rectangle's exclusive edge, so
            // right is the column holding the first pixel past the rectangle.
            int left = creatureRect.Left / GameplayScreen.BlockPixel;
            int right = creatureRect.Right / GameplayScreen.BlockPixel;


            // All 20 column flags are cleared first, so only the columns from this call are
            // watched.
            for (int loop = 0; loop < 20; loop++)
            {
                this.dropLineState[loop] = 0x00;
            }

            // With no rectangle, only the column of point is marked. The rectangle stored below is
            // then Rectangle.Empty raised by one BlockPixel, with zero size.
            if (creatureRect == Rectangle.Empty)
            {
                this.dropLineState[point.X] = 0x01;
            }
            else
            {
                this.dropLineState[left] = 0x01;
                this.dropLineState[right] = 0x01;
            }

            // Keeps a single watch rectangle: the creature's bounds moved up by one block.
            this.dropLineRects.Clear();
            this.dropLineRects.Add(new Rectangle(creatureRect.X, creatureRect.Y - GameplayScreen.BlockPixel, creatureRect.Width, creatureRect.Height));
        }

        private void HandleDropLine()
        {
            // Runs only while dropLineY is above 0. The value -1, set below, switches the line
            // off.
            if (dropLineY > 0)
            {
                bool hasBlock = false;
                byte[] dropBlockLayer = new byte[20];
                List<Rectangle> deleteRects = new List<Rectangle>();

                // Checks the marked columns in the current row for QuarryingBlock cells.
                for (int loop = 0; loop < 20; loop++)
                {
                    if (dropLineState[loop] == 0x01)
                    {
                        if (this.GetBlockKind(loop, dropLineY) == OrderKind.QuarryingBlock)
                        {
                            dropBlockLayer[loop] = 0x01;
                            if (!hasBlock)
                            {
                                hasBlock = true;
                            }
                        }
                    }
                }

                // Collects quarrying creatures that touch a watch rectangle and have no block 2
                // pixels below either bottom corner. A creature resting on a block at either side
                // is not collected.
                foreach (Rectangle rect in dropLineRects)
                {
                    foreach (Creature creature in quarryingCreatures)
                    {
                        if (rect.HasCollision(creature.Bounds))
                        {
                            //右下が崖ならスキップ
                            if (this.GetBlockKind(new Vector2(creature.Bounds.Right, creature.Bounds.Bottom + 2)) == OrderKind.None)
                                //左下が崖ならスキップ
                                if (this.GetBlockKind(new Vector2(creature.Bounds.Left, creature.Bounds.Bottom + 2)) == OrderKind.None)
                                    deleteRects.Add(creature.Bounds);
                        }
                    }
                }

                // The line climbs one row per call while it still finds a quarrying block or such
                // a creature, and switches off at the first row with neither. Example: with
                // dropLineY at 6 and a quarrying block there, the next call checks row 5.
                if (hasBlock == false && deleteRects.Count == 0)
                {
                    dropLineY = -1;
                }
                else
                {
                    this.dropLineY -= 1;
                }
            }
        }

        #endregion

        
        /// <summary>
        /// 敵キャラを動かすために画面内のブロックの判定にどう動かすかの指示を仰ぐ
        /// </summary>
        private void HandleHitBlockEnemy(GameTime gameTime)
        {
            //プレイヤーが敵と当たっているかもしれない
            for (int number = 0; number < this.playerNum; number++)
            {
                // Each player that is not flashing takes at most one monster hit per call. The hit
                // comes from the first creature that is alive, not captured, and whose central
                // area touches the player.
                if (player[number].IsFlashing == false)
                {
                    foreach (Creature creature in this.creatures)
                    {
                        if (creature.GetState() != CreatureState.Dead && creature.IsQuarrying == false &&
                            creature.CentralCollisionArea.HasCollision(player[number].Bounds))
                        {
                            player[number].HitMonster(creature, gameTime);
                            break;
                        }
                    }
                }
            }

            //落下ブロックの移動
            if (this.fallenObjects.Count > 0)
            {
                // count indexes deleteFallen, which holds the falling objects removed after the
                // loop. deleteFallen is sized to fallenObjects, and the guard below keeps count in
                // range even when one block meets several bosses and is queued more than once.
                int count = 0;
                TexturedDrawableGameComponent[] deleteFallen = new TexturedDrawableGameComponent[this.fallenObjects.Count];
                int swapMonsterCount = 0;
                // Up to 10 crushed monsters per falling block are passed to SwapMonster. Any
                // further monsters crushed by the same block are still scored and hit but not
                // swapped.
                Creature[] swapMonster = new Creature[10];
                foreach (TexturedDrawableGameComponent fallen in this.fallenObjects)
                {
                    //落下ブロック別に当たっているかの調査
                    if (fallen is Block)
                    {
                        Block fallenBlock = fallen as Block;
                        //プレイヤーが落ちてくるブロックに当たった時の処理
                        for (int number = 0; number < this.playerNum; number++)
                        {
                            // A falling Block hurts every non-flashing player it touches.
                            if (player[number].IsFlashing == false &&
                                fallenBlock.Bounds.HasCollision(player[number].Bounds))
                            {
                                player[number].HitBlock(fallenBlock.Bounds,gameTime.TotalGameTime);
                            }
                        }
                        //敵が落ちてくるブロックに当たった時の処理
                        foreach (Creature creature in this.creatures)
                        {
                            // Creatures already killed or already falling are ignored. The test
                            // uses the top-sensor HasCollision overload, so a block counts only
                            // when it covers a point just inside the creature's top edge.
                            if (creature.IsKilled == false && creature.IsDrop == false &&
                                this.HasCollision(fallenBlock.Bounds, creature.Bounds))
                            {
                                // Bosses break the block instead of being crushed: the block
                                // bursts into a Quarrying fragment at its bottom-centre cell and
                                // is queued for removal.
                                if (creature is BossBig ||
                                    creature is BossTurret)
                                {
                                    if (count < this.fallenObjects.Count)
                                    {
                                        AudioManager.PlaySound("BrokenBlock");
                                        Point matrixPos = this.GetBlockPoint(new Vector2(fallenBlock.Bounds.Center.X,
                                            fallenBlock.Bounds.Bottom));
                                        Fragment fragment = new Fragment(
                                            this.ScreenManager.Game,
                                            this,
                                            this.fragmentsTexture,
                                            FragmentKind.Quarrying,
                                            point: matrixPos,
                                            isSecond: fallenBlock.IsSecond);

                                        this.ScreenManager.Game.Components.Add(fragment);

                                        deleteFallen[count] = fallen;
                                        count++;
                                        // The boss is cast with `as`. If a boss type does not
                                        // derive from GreenMonster, greenMonster is null and the
                                        // next line throws.
                                        GreenMonster greenMonster = creature as GreenMonster;
                                        // Points are awarded only when HitBlockBoss returns true
                                        // and the boss is not in motion. The boss itself is never
                                        // removed here.
                                        if (greenMonster.HitBlockBoss() && !creature.IsInMotion)
                                        {
                                            score.floorScore += 500;
                                            HitPoint hit = new HitPoint(
                                                this.ScreenManager.Game,
                                                this,
                                                creature.Bounds.Center.GetVector(),
                                                500,
                                                TimeSpan.FromSeconds(2.0),
                                                100.0f, fallenBlock.IsSecond);
                                            this.ScreenManager.Game.Components.Add(hit);
                                        }
                                    }
                                }
                                else
                                {
                                    // Other creatures are crushed. They score by type as in
                                    // HandleHitBullet, HitBlock is called on the creature, and
                                    // Crush is called on the block with a half-second duration.
                                    int floorScore = 0;
                                    if (creature is BossWing) { floorScore = 500; }
                                    else if (creature is RedMonster) { floorScore = 300; }
                                    else if (creature is YellowMonster) { floorScore = 200; }
                                    else if (creature is GreenMonster) { floorScore = 100; }

                                    score.floorScore += floorScore;
                                    HitPoint hit = new HitPoint(
                                        this.ScreenManager.Game,
                                        this,
                                        creature.Bounds.Center.GetVector(),
                                        floorScore,
                                        TimeSpan.FromSeconds(2.0),
                                        100.0f, fallenBlock.IsSecond);
                                    this.ScreenManager.Game.Components.Add(hit);

                                    creature.HitBlock();
                                    fallenBlock.Crush(TimeSpan.FromSeconds(0.5));
                                    if (swapMonsterCount < 10)
                                    {
                                        swapMonster[swapMonsterCount] = creature;
                                        swapMonsterCount++;
                                    }
                                }
                            }
                        }
                    }

                    // This runs once per falling block, for the monsters that block crushed.
                    for (int swapCount = 0; swapCount < swapMonsterCount; swapCount++)
                    {
                        this.SwapMonster(swapMonster[swapCount]);
                    }
                    swapMonsterCount = 0;

                    // A falling creature, such as a BossWing added by HandleHitBullet, does harm
                    // only while it is still quarrying. It hurts players like a block, and it hits
                    // other creatures without awarding points. A BossWing has IsDrop set, so it is
                    // skipped when creatures are tested against it.
                    if (fallen is Creature)
                    {
                        Creature fallenCreature = fallen as Creature;
                        {
                            if (fallenCreature.IsQuarrying)
                            {
                                for (int number = 0; number < this.playerNum; number++)
                                {
                                    if (player[number].IsFlashing == false &&
                                        fallenCreature.Bounds.HasCollision(player[number].Bounds))
                                    {
                                        player[number].HitBlock(fallenCreature.Bounds, gameTime.TotalGameTime);
                                    }
                                }
                                foreach (Creature creature in this.creatures)
                                {
                                    if (creature.IsKilled == false && creature.IsDrop == false &&
                                        fallenCreature.Bounds.HasCollision(creature.Bounds))
                                    {
                                        creature.HitBlock();
                                    }
                                }
                            }
                        }
                    }

                }

                // Only blocks that met a boss are removed here; crushed blocks stay in
                // fallenObjects after Crush.
                for (int loop = 0; loop < count; loop++)
                {
                    this.fallenObjects.Remove(deleteFallen[loop]);
                    this.ScreenManager.Game.Components.Remove(deleteFallen[loop]);
                }

            }

        }

        /// <summary>
        /// プレーヤーが生命体 と当たったかを判定して来たら
        /// エネルギー増減
        /// </summary>
        private void HandleGetEnergy()
        {
            // Each pickup goes to the first player who touches it, and a monster may take it only
            // when no player did. Deletions are collected and applied after the loop, then
            // disposed.
            if (this.energyList.Count <= 0) { return; }

            // Sized to the pickup count. A pickup taken by a player ends the player loop and
            // blocks the monster check, so each pickup is queued at most once.
            Energy[] deleteEnergies = new Energy[this.energyList.Count];
            int deleteEnergyCount = 0;
            bool isTakenByPlayer = false;
            foreach (Energy energy in this.energyList)
            {
                isTakenByPlayer = false;
                // The loop ends at the first player who takes the pickup, so player 0 wins when
                // both players touch it.
                for (int number = 0; number < this.playerNum && !isTakenByPlayer; number++)
                {
                    if (energy.Bounds.HasCollision(player[number].Bounds))
                    {
                        // A player whose DefaultPoint is Point.Zero cannot take anything.
                        if (player[number].DefaultPoint != Point.Zero)
                        {
                            if (energy is Health)
                            {
                                AudioManager.PlaySound("GetEnergy");
                                // A Health pickup sets HP to 4 instead of adding to it and shows a
                                // 1000 popup. No floorScore is added here.
                                player[number].HP = 4;
                                deleteEnergies[deleteEnergyCount] = energy;
                                deleteEnergyCount++;
                                isTakenByPlayer = true;
                                score.firstAidBoxNum++; //メディカルキット獲得数記録

                                HitPoint hit = new HitPoint(
                                this.ScreenManager.Game,
                                this,
                                energy.Bounds.Center.GetVector(),
                                1000,
                                TimeSpan.FromSeconds(2.0),
                                100.0f, energy.IsSecond);
                                this.ScreenManager.Game.Components.Add(hit);
                            }
                            else if (energy is Teleporter)
                            {
                                // A Teleporter is never removed or marked as taken, so the next
                                // player is still tested. A player teleports only when the two
                                // centres are less than 10 pixels apart and BatteryNum equals
                                // RequiredNum.
                                Teleporter teleporter = energy as Teleporter;
                                Rectangle bounds = player[number].Bounds;
                                if (Vector2.Distance(bounds.Center.GetVector(), teleporter.Bounds.Center.GetVector()) < 10.0f)
                                {
                                    if (teleporter.BatteryNum == teleporter.RequiredNum)
                                    {
                                        player[number].Teleport();
                                    }
                                }
                            }
                            else if (energy is Battery)
                            {
                                AudioManager.PlaySound("GetEnergy");
                                // Each Battery raises the screen's teleporter count by one when a
                                // teleporter exists. The battery is consumed either way.
                                if (this.teleporter != null)
                                {
                                    this.teleporter.BatteryNum += 1;
                                }
                                deleteEnergies[deleteEnergyCount] = energy;
                                deleteEnergyCount++;
                                isTakenByPlayer = true;
                            }
                            else if (player[number].GetEnergy(energy.BulletNum))
                            {
                                // An ammo pickup goes to the player only if GetEnergy accepts
                                // BulletNum. When it refuses, the next branch may convert the
                                // pickup instead.
                                AudioManager.PlaySound("GetEnergy");
                                deleteEnergies[deleteEnergyCount] = energy;
                                deleteEnergyCount++;
                                isTakenByPlayer = true;
                            }
                            else if (gameDifficultyLevel == DifficultyMode.Alpha ||
                                gameDifficultyLevel == DifficultyMode.Beta ||
                                gameDifficultyLevel == DifficultyMode.Gamma ||
                                gameDifficultyLevel == DifficultyMode.Delta)
                            {
                                // On the Alpha, Beta, Gamma and Delta difficulties a refused
                                // pickup is converted: it is removed, counted in
                                // energyConversionNum, and shown as a 1000 popup. On any other
                                // difficulty it stays on the field.
                                AudioManager.PlaySound("Conversion");
                                deleteEnergies[deleteEnergyCount] = energy;
                                deleteEnergyCount++;
                                isTakenByPlayer = true;
                                score.energyConversionNum++; //エネルギー再変換数記録

                                HitPoint hit = new HitPoint(
                                    this.ScreenManager.Game,
                                    this,
                                    energy.Bounds.Center.GetVector(),
                                    1000,
                                    TimeSpan.FromSeconds(2.0),
                                    100.0f, energy.IsSecond);
                                this.ScreenManager.Game.Components.Add(hit);
                            }
                        }
                    }
                }

                // Ammo and health that no player took this frame can be eaten by a monster, except
                // BossWing and BossBig; the first monster that takes it ends the search.
                if (isTakenByPlayer == false && !(energy is Teleporter || energy is Battery))
                {
                    foreach (Creature creature in this.creatures)
                    {
                        if (!(creature is BossWing || creature is BossBig))
                        {
                            if (creature.CentralCollisionArea.HasCollision(energy.Bounds))
                            {
                                // creature.GetEnergy decides using the pickup's bounds; a refusal
                                // lets the next monster try.
                                if (creature.GetEnergy(energy.Bounds))
                                {
                                    deleteEnergies[deleteEnergyCount] = energy;
                                    deleteEnergyCount++;
                                    break;
                                }
                            }
                        }
                    }
                }

            }

            if (deleteEnergyCount > 0)
            {
                for (int loop = 0; loop < deleteEnergyCount; loop++)
                {
                    this.ScreenManager.Game.Components.Remove(deleteEnergies[loop]);
                    this.energyList.Remove(deleteEnergies[loop]);
                    deleteEnergies[loop].Dispose();
                    deleteEnergies[loop] = null;
                }
            }
        }







        /// <summary>
        /// キャラクターが落ちてる最中にブロック達に入ってしまった場合
        /// ブロック上か下どちらに進むか判定するので、その状態を取得するため
        /// *ジャンプしながら横移動している時には使わない*
        /// </summary>
        public OrderKind HasCollision(Rectangle targetRect)
        {
            // null can bind only to the GameTime overload because Rectangle is a value type, so
            // this calls the corner-probe version below.
            return HasCollision(targetRect, null);
        }
        private OrderKind HasCollision(Rectangle targetRect, GameTime gameTime)
        {
            OrderKind result = OrderKind.None;
            OrderKind kind = OrderKind.None;
            // Right and Bottom are exclusive edges, hence the -1, which puts the probes on the
            // rectangle's last pixels. Example: (0, 0, 32, 32) probes (0, 0), (31, 0), (0, 31) and
            // (31, 31).
            Vector2[] corners ={new Vector2(targetRect.Left, targetRect.Top),//左上
                                    new Vector2(targetRect.Right-1, targetRect.Top),//右上
                                    new Vector2(targetRect.Left,targetRect.Bottom-1),//左下
                                    new Vector2(targetRect.Right-1,targetRect.Bottom-1)};//右下
            // Returns the first non-None kind in the order top-left, top-right, bottom-left,
            // bottom-right. A rectangle touching two kinds reports the kind at the earlier corner.
            for (int loop = 0; loop < 4; loop++)
            {
                kind = this.GetBlockKind(corners[loop]);
                if (kind != OrderKind.None)
                {
                    result = kind;
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// モンスターのbodyRectがブロック類にかすっているかどうかを調べます
        /// 現在は中心線センサーとして使用しています
        /// </summary>
        /// <param name="blockRect">外部データの当たり判定。落ちているブロックみたいな感じです</param>
        /// <param name="monsterRect">モンスターのbodyRect</param>
        private bool HasCollision(Rectangle blockRect, Rectangle monsterRect)
        {
            // Passes only when the rectangles overlap and the block also covers one of three
            // points 2 pixels inside the monster's top edge: left, right or centre. Example: a
            // block with Y 0 and Height 32 covers y up to 31. A monster with Top 29 (probe at 31)
            // is hit, but one with Top 30 (probe at 32) is not.
            bool result = false;
            if (blockRect.HasCollision(monsterRect))
            {
                Point topLeft = new Point(monsterRect.Left + 2, monsterRect.Top + 2);
                Point topRight = new Point(monsterRect.Right - 2, monsterRect.Top + 2);
                Point topCenter = new Point(monsterRect.Center.X, monsterRect.Top + 2);
                if (blockRect.Contains(topLeft))
                {
                    result = true;
                }
                else if (blockRect.Contains(topRight))
                {
                    result = true;
                }
                else if (blockRect.Contains(topCenter))
                {
                    result = true;
                }
            }
            return result;
        }

        /// <summary>
        /// monsterが採掘状態の時の
        /// 斜め移動の限界値
        /// それ以上は進めない
        /// </summary>
        /// <param name="targetRect">bodyRect</param>
        private Vector2 GetJumpUpSlide(Rectangle targetRect)
        {
            // Returns Vector2.Zero when the narrowed body overlaps a block. Otherwise it returns
            // the pixel origin of the cell holding the narrowed rectangle's top-left corner.
            Vector2 vect = Vector2.Zero;
            // The body is narrowed by 5 pixels on each side, with height unchanged. Example: X 40,
            // Width 32 becomes X 45, Width 22.
            int range = 5;
            Rectangle rangeRect = targetRect;
            rangeRect.X += range;
            rangeRect.Width -= range * 2;
            if (this.HasCollision(rangeRect) == OrderKind.None)
            {
                Point p = this.GetBlockPoint(new Vector2(rangeRect.X, rangeRect.Y));
                vect = new Vector2(p.X * GameplayScreen.BlockPixel, p.Y * GameplayScreen.BlockPixel);
            }
            return vect;
        }

        /// <summary>
        /// ゲーム座標から引数で与えたx<->yマトリックス番号に当たる
        /// ブロック情報を取得する
        /// x<->yが項目範囲外なら情報は取得できない
        /// </summary>
        public OrderKind GetBlockKind(int x, int y)
        {
            // Columns run from 0 to 19 and rows from 0 to 12 * FrameSize - 1. Anything outside
            // reads as None, which is what ends the upward scan in DropUpperObjectBlock.
            if (x >= 0 && x < 20 && y >= 0 && y < (12 * this.FrameSize))
            {
                // Only the upper four bits decide whether a cell is solid. Cell values 0 to 15
                // read as None, and any larger value is cast straight to OrderKind.
                if ((floorMatrix[y, x] & 0xF0) == 0)
                {
                    return OrderKind.None;
                }
                else
                {
                    return (OrderKind)(this.floorMatrix[y, x]);
                }
            }
            return OrderKind.None;
        }

        /// <summary>
        /// ゲーム座標から接触しているブロック情報を取得する
        /// </summary>
        public OrderKind GetBlockKind(Vector2 gamePosition)
        {
            // Order of precedence: first a quarrying creature covering the point, then a falling
            // Block covering it, then the stored grid cell. Example: a falling block over an empty
            // cell reports FallenBlock.
            OrderKind result = OrderKind.None;
            int x = (int)gamePosition.X / GameplayScreen.BlockPixel;
            int y = (int)gamePosition.Y / GameplayScreen.BlockPixel;
            if (this.quarryingCreatures.Count > 0)
            {
                foreach (Creature creature in quarryingCreatures)
                {
                    Rectangle targetRect = creature.Bounds;
                    if (targetRect.Contains((int)gamePosition.X, (int)gamePosition.Y))
                    {
                        return OrderKind.QuarryingMonster;
                    }
                }
            }
            if (this.fallenObjects.Count > 0)
            {
                foreach (TexturedDrawableGameComponent fallen in fallenObjects)
                {
                    if (fallen is Block)
                    {
                        Rectangle targetRect = fallen.Bounds;
                        if (targetRect.Contains((int)gamePosition.X, (int)gamePosition.Y))
                        {
                            return OrderKind.FallenBlock;
                        }
                    }
                }
            }
            // x and y come from truncating integer division of the pixel position by BlockPixel.
            result = GetBlockKind(x, y);

            return result;
        }

        /// <summary>
        /// スタートポジションを取得した時に衝突してたブロックだけ
        /// 返してあげる。もちろんなかったら空の長方形を返す。
        /// </summary>
        public Rectangle GetCollisionBlockRectJump(Vector2 gamePosition)
        {
            // A captured creature's whole bounds are returned in preference to a grid cell. For a
            // solid cell the result is its BlockPixel-sized square; otherwise it is
            // Rectangle.Empty. Falling blocks are not considered.
            Rectangle result = Rectangle.Empty;
            int x = (int)gamePosition.X / GameplayScreen.BlockPixel;
            int y = (int)gamePosition.Y / GameplayScreen.BlockPixel;
            if (this.quarryingCreatures.Count > 0)
            {
                foreach (Creature creature in quarryingCreatures)
                {
                    if (creature.Bounds.Contains((int)gamePosition.X, (int)gamePosition.Y))
                    {
                        return creature.Bounds;
                    }
                }
            }
            if (this.GetBlockKind(x, y) != OrderKind.None && (x >= 0 && x < 20 && y >= 0 && y < (12 * this.FrameSize)))
            {
                result = new Rectangle(x * GameplayScreen.BlockPixel, y * GameplayScreen.BlockPixel,
                    GameplayScreen.BlockPixel, GameplayScreen.BlockPixel);
            }

            return result;
        }

        /// <summary>
        /// ドリルが振動して当たり判定がなくなってから
        /// ブロックが消えるまでにはラグが起きるから
        /// ブロックが消えているかどうかは当たり判定ではなくて
        /// FloorMatrixで判断しよう
        /// </summary>
        public Rectangle GetCollisionBlockRect(Vector2 collisionPos)
        {
            // Unlike GetCollisionBlockRectJump, this ignores the cell's contents and returns the
            // square for any in-range point. Example, if BlockPixel were 32: the point (70, 10)
            // gives cell (2, 0) and the rectangle (64, 0, 32, 32).
            Rectangle result = Rectangle.Empty;
            int x = (int)collisionPos.X / GameplayScreen.BlockPixel;
            int y = (int)collisionPos.Y / GameplayScreen.BlockPixel;
            if (x >= 0 && x < 20 && y >= 0 && y < (12 * this.FrameSize))
            {
                result = new Rectangle(x * GameplayScreen.BlockPixel, y * GameplayScreen.BlockPixel,
                    GameplayScreen.BlockPixel, GameplayScreen.BlockPixel);
            }
            return result;
        }

    }
}
