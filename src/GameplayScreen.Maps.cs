/*
 * Builds the tile matrices a level is played on and creates the objects that sit in them.
 * GenerateMap fills a random board of 20 second-index cells and records tiles and object markers
 * (176 energy, 192 monster, 240 health) in the saveFloorMatrix field. RestoreMap rebuilds a board
 * from packed bytes that use the same markers. GenerateMapMatch builds a 10-cell board, creates
 * each object twice with the second copy shifted by 10, and copies its tiles into the lower half
 * at the end. SetupMap loads an edited layout into editMatrix, and CreateEditObject then turns its
 * high-bit markers into objects; throughout, the first matrix index is passed as the y argument of
 * CreateEnergy and the second as x.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;

namespace Quarriers
{
    public partial class GameplayScreen : GameScreen
    {
        /// <summary>
        /// Generates a random board of FrameSize*12 by 20 cells in passes, each reading what
        /// earlier passes wrote: fill, pickups with shafts, a pickup check near the end, monsters,
        /// a boss pocket, rock holes, health, then the fixed end zone and capsules. Every object
        /// placed is recorded in saveFloorMatrix with a marker value, and later passes skip cells
        /// holding 176 or 192 so they don't overwrite pickups or monsters. Objects are created as
        /// side effects, so energyList grows with every call.
        /// </summary>
        private byte[,] GenerateMap(DifficultyMode mode)
        {
            Configuration config = ConfigurationManager.ModesConfiguration[gameDifficultyLevel];
            // boss[0] serves every randomly placed monster and the first pocket boss; boss[1] is
            // used only for the second pocket boss.
            BossKind[] boss = new BossKind[]{
                config.BossKind1,
                config.BossKind2
            };

            // Twelve first indices per frame, so FrameSize 10 gives 120. The last four (width-4 to
            // width-1) are rewritten as the end zone later, which is why the random passes stop
            // before width - 4.
            int width = FrameSize * 12;
            int height = 20;
            // floorY is a second-index value: cell [i, 10] stays empty for every first index below
            // width-1, forming the corridor that shafts are carved toward.
            int floorY = 10;
            byte[,] returnMatrix = new byte[width, height];
            // Replaced on every call, and RestoreMap replaces it too, so it describes only the
            // most recently built board.
            saveFloorMatrix = new byte[width, height];

            // First indices 0 to 7 stay empty in both matrices. The random passes start at 8, and
            // a health pickup drawn from the first 12-index segment can land in this strip.
            for (int i = 0; i < 8; i++)
            {
                for (int j = 0; j < height; j++)
                {
                    returnMatrix[i, j] = 0;
                    saveFloorMatrix[i, j] = 0;
                }
            }
            // 8 is baseX
            for (int i = 8; i < width - 4; i++)
            {
                for (int j = 0; j < height; j++)
                {
                    //line only
                    if (j == floorY)
                    {
                        returnMatrix[i, j] = 0;
                        saveFloorMatrix[i, j] = 0;
                    }
                    else
                    {
                        //line [blank]or[rock]
                        returnMatrix[i, j] = (byte)(random.Next(0, 2) * 16);
                        // With hard blocks enabled, about one rock in 15 becomes 32 before the
                        // edge check runs, so a 32 never gets the +1 flag.
                        if (returnMatrix[i, j] == 16 && config.isExistHardBlock && random.Next(0, 15) == 0)
                        {
                            returnMatrix[i, j] = (byte)32;
                        }
                        // A rock whose neighbour at i-1 has a zero high nibble becomes 17. Later
                        // passes keep this rule whenever they clear or fill cells. Example: [i-1,
                        // j] = 1 (high nibble 0) and [i, j] = 16 gives 17.
                        if (returnMatrix[i, j] == 16 && (returnMatrix[i - 1, j] & 0xF0) == 0)
                        {
                            returnMatrix[i, j] = 17;
                        }
                        // About one empty cell in ten gets 1. saveFloorMatrix stores these as 0,
                        // so they never block object placement, and RestoreMap redraws them at
                        // random rather than reading them back.
                        if (returnMatrix[i, j] == 0 && random.Next(0, 10) == 0)
                        {
                            returnMatrix[i, j] = 1;
                        }
                        // After this pass saveFloorMatrix holds only 0, 16, 17 or 32.
                        saveFloorMatrix[i, j] = returnMatrix[i, j] == 1 ? (byte)0 : returnMatrix[i, j];
                    }
                }
            }

            //Add Energy to floor with opening holes
            for (int i = 15; i < width - 4; i++)
            {
                // About a third of the first indices from 15 up get a try. A try is dropped if the
                // chosen cell is the corridor or holds anything other than 0 in saveFloorMatrix.
                if (random.Next(0, 3) == 0)
                {
                    int nY = random.Next(0, height);
                    if (nY != floorY &&
                        saveFloorMatrix[i, nY] == 0)
                    {
                        // The pickup carries config.EnergyBulletNum bullets; its cell is marked
                        // 176 once the shaft is carved.
                        CreateEnergy(nY, i, config.EnergyBulletNum);
                        //opening holes between nY and floorY
                        int nMinY = 0;
                        int nMaxY = 0;
                        // The shaft runs from the pickup toward the corridor and stops short of
                        // it. With nY 14 it clears 11 to 14, and with nY 3 it clears 3 to 9. The
                        // pickup's own cell is in the range, so it ends up empty in returnMatrix.
                        if (nY > floorY)
                        {
                            nMinY = floorY + 1;
                            nMaxY = nY;
                        }
                        else
                        {
                            nMinY = nY;
                            nMaxY = floorY - 1;
                        }
                        for (int j = nMinY; j <= nMaxY; j++)
                        {
                            // Clearing i-1 and i makes the shaft two cells wide, and a plain rock
                            // at i+1 now borders empty space, so it takes the 17 flag. i-1 is at
                            // least 14 and i+1 at most width-4, so the neighbours stay in bounds.
                            returnMatrix[i - 1, j] = 0;
                            returnMatrix[i, j] = 0;
                            if (returnMatrix[i + 1, j] == 16)
                            {
                                returnMatrix[i + 1, j] = 17;
                            }
                            // Cells already holding an energy marker keep it, so a shaft crossing
                            // an earlier pickup doesn't erase that pickup's record.
                            if (saveFloorMatrix[i - 1, j] != 176)
                            {
                                saveFloorMatrix[i - 1, j] = returnMatrix[i - 1, j];
                            }
                            if (saveFloorMatrix[i, j] != 176)
                            {
                                saveFloorMatrix[i, j] = returnMatrix[i, j];
                            }
                            if (saveFloorMatrix[i + 1, j] != 176)
                            {
                                saveFloorMatrix[i + 1, j] = returnMatrix[i + 1, j];
                            }
                        }
                        // Set after the loop because the loop copies 0 from returnMatrix into this
                        // same cell.
                        saveFloorMatrix[i, nY] = 176;
                    }
                }
            }

            //make sure there is energy near the end of the floor
            bool isExistInArea = false;
            // Despite the Y in their names, these bound the first index: the last 36 indices
            // before the end zone, from width-40 up to width-5. energy.DefaultPoint.Y holds the
            // first index because CreateEnergy stores Point(x, y) and receives the first index as
            // y.
            int nYMin = width - 4 - 36;
            int nYMax = width - 4;
            foreach (Energy energy in this.energyList)
            {
                if (nYMin <= energy.DefaultPoint.Y &&
                    energy.DefaultPoint.Y < nYMax)
                {
                    isExistInArea = true;
                    break;
                }
            }
            if (!isExistInArea)
            {
                // Makes up to 20 random tries. The first cell that passes the same checks as the
                // pickup pass gets one pickup with the same shaft carving, and then the loop
                // stops. If all 20 tries fail, no pickup is added.
                for (int i = 0; i < 20; i++)
                {
                    int nX = random.Next(nYMin, nYMax);
                    int nY = random.Next(0, height);
                    if (nY != floorY &&
                        saveFloorMatrix[nX, nY] == 0)
                    {
                        CreateEnergy(nY, nX, config.EnergyBulletNum);
                        //opening holes between nY and floorY
                        int nMinY = 0;
                        int nMaxY = 0;
                        if (nY > floorY)
                        {
                            nMinY = floorY + 1;
                            nMaxY = nY;
                        }
                        else
                        {
                            nMinY = nY;
                            nMaxY = floorY - 1;
                        }
                        for (int j = nMinY; j <= nMaxY; j++)
                        {
                            returnMatrix[nX - 1, j] = 0;
                            returnMatrix[nX, j] = 0;
                            if (returnMatrix[nX + 1, j] == 16)
                            {
                                returnMatrix[nX + 1, j] = 17;
                            }
                            if (saveFloorMatrix[nX - 1, j] != 176)
                            {
                                saveFloorMatrix[nX - 1, j] = returnMatrix[nX - 1, j];
                            }
                            if (saveFloorMatrix[nX, j] != 176)
                            {
                                saveFloorMatrix[nX, j] = returnMatrix[nX, j];
                            }
                            if (saveFloorMatrix[nX + 1, j] != 176)
                            {
                                saveFloorMatrix[nX + 1, j] = returnMatrix[nX + 1, j];

                            }
                        }
                        saveFloorMatrix[nX, nY] = 176;
                        break;
                    }
                }
            }
            //Add Monsters randomly
            int scanOrigin = 0;
            // Each monster gets up to five random first indices from 15 to width-9, each scanned
            // along the second index from the end that scanOrigin gives. The first cell that is
            // empty, off the corridor, unrecorded in saveFloorMatrix and followed by a non-zero
            // cell at nX+1 takes the monster. If all five scans fail, that monster is skipped.
            for (int iGenerateMonster = 0; iGenerateMonster < config.MonsterNum; iGenerateMonster++)
            {
                bool isComplete = false;
                for (int i = 0; i < 5; i++)
                {
                    int nX = random.Next(15, width - 8);
                    for (int j = 0; j < height; j++)
                    {
                        int nY = 0;
                        // scanOrigin switches between 0 (scan upward from 0) and 19 (scan downward
                        // from 19) after each monster, so successive monsters favour opposite ends
                        // of the second index.
                        if (scanOrigin == 0)
                        {
                            nY = j;
                        }
                        else
                        {
                            nY = scanOrigin - j;
                        }
                        if (returnMatrix[nX, nY] == 0 &&
                            returnMatrix[nX + 1, nY] != 0 &&
                            nY != floorY &&
                            saveFloorMatrix[nX, nY] == 0)
                        {
                            // nX starts at 15, so a random monster never lands on first index 13,
                            // the index RestoreMap uses for the pocket bosses; its 192 marker
                            // restores as boss[0], the same kind used here.
                            CreateMonster(nY, nX, true, boss[0]);
                            saveFloorMatrix[nX, nY] = 192; // still floor
                            isComplete = true;

                            //hollow half of line
                            if (scanOrigin == 0 && nY < (height - 1))
                            {
                                for (int k = (nY + 1); k < floorY; k++)
                                {
                                    returnMatrix[nX, k] = 0;
                                    if (saveFloorMatrix[nX + 1, k] != 176 && saveFloorMatrix[nX + 1, k] != 192)
                                    {
                                        returnMatrix[nX + 1, k] = 17;

                                        if (returnMatrix[nX + 2, k] == 17)
                                        {
                                            returnMatrix[nX + 2, k] = 16;
                                        }
                                    }
                                    if (saveFloorMatrix[nX, k] != 176)
                                    {
                                        saveFloorMatrix[nX, k] = returnMatrix[nX, k];
                                    }
                                    if (saveFloorMatrix[nX + 1, k] != 176 && saveFloorMatrix[nX + 1, k] != 192)
                                    {
                                        saveFloorMatrix[nX + 1, k] = returnMatrix[nX + 1, k];
                                    }
                                    if (saveFloorMatrix[nX + 2, k] != 176)
                                    {
                                        saveFloorMatrix[nX + 2, k] = returnMatrix[nX + 2, k];
                                    }
                                }
                            }

                            // Mirror case for scans from 19, clearing down to floorY+1: nY 16
                            // clears 15 down to 11.
                            if (scanOrigin != 0 && nY > 0)
                            {
                                for (int k = (nY - 1); k > floorY; k--)
                                {
                                    returnMatrix[nX, k] = 0;
                                    if (saveFloorMatrix[nX + 1, k] != 176 && saveFloorMatrix[nX + 1, k] != 192)
                                    {
                                        returnMatrix[nX + 1, k] = 17;

                                        if (returnMatrix[nX + 2, k] == 17)
                                        {
                                            returnMatrix[nX + 2, k] = 16;
                                        }
                                    }
                                    if (saveFloorMatrix[nX, k] != 176)
                                    {
                                        saveFloorMatrix[nX, k] = returnMatrix[nX, k];
                                    }
                                    if (saveFloorMatrix[nX + 1, k] != 176 && saveFloorMatrix[nX + 1, k] != 192)
                                    {
                                        saveFloorMatrix[nX + 1, k] = returnMatrix[nX + 1, k];
                                    }
                                    if (saveFloorMatrix[nX + 2, k] != 176)
                                    {
                                        saveFloorMatrix[nX + 2, k] = returnMatrix[nX + 2, k];
                                    }
                                }
                            }
                            break;
                        }
                    }
                    if (isComplete)
                        break;
                }
                if (scanOrigin == 0)
                    scanOrigin = height - 1;
                else
                    scanOrigin = 0;
            }

            //Enable to divide borad2 by 3
            if (FrameSize * 12 > 30)
            {
                int pocketWidth = 15;
                int pocketHeight = 3;
                int pocketTop = 11;
                // pocketLeft is drawn from 0 to 5, so the 15-wide span pocketLeft..pocketLeft+14
                // fits within the 20 second-index values. The loops index [j, i] with j as the
                // first index, so the pocket covers first indices 11 to 13 across that span,
                // including the corridor cell.
                int pocketLeft = random.Next(0, height - pocketWidth + 1);
                int pocketBottom = pocketTop + pocketHeight - 1;
                for (int j = pocketTop; j < pocketTop + pocketHeight; j++)
                {
                    for (int i = pocketLeft; i < pocketLeft + pocketWidth; i++)
                    {
                        returnMatrix[j, i] = 0;
                        saveFloorMatrix[j, i] = returnMatrix[j, i];
                    }
                }
                //close gap on backside of floor2
                for (int i = pocketLeft; i < pocketLeft + pocketWidth; i++)
                {
                    // First index 14 becomes flagged rock across the span, except at the corridor,
                    // sealing that side of the pocket. A cell is left alone where index 15 holds
                    // an energy or monster marker. A 17 at 15 drops to 16 because its neighbour at
                    // 14 is now solid.
                    if (i != floorY &&
                        saveFloorMatrix[pocketTop + pocketHeight + 1, i] != 176 &&
                        saveFloorMatrix[pocketTop + pocketHeight + 1, i] != 192)
                    {
                        returnMatrix[pocketTop + pocketHeight, i] = 17;
                        if (returnMatrix[pocketTop + pocketHeight + 1, i] == 17)
                        {
                            returnMatrix[pocketTop + pocketHeight + 1, i] = 16;
                        }
                        saveFloorMatrix[pocketTop + pocketHeight, i] = returnMatrix[pocketTop + pocketHeight, i];
                        saveFloorMatrix[pocketTop + pocketHeight + 1, i] = returnMatrix[pocketTop + pocketHeight + 1, i];
                    }
                }

                // Boss 0 stands at second index pocketLeft and boss 1 at floorY+2 = 12, both on
                // first index 13, each followed by 5-bullet pickups marked 176. Example:
                // pocketLeft 2 with a non-Big boss[0] gives a boss at 2 and pickups at 3, 4 and 5.
                // A Big boss[1] gives a boss at 12 and pickups at 13 and 14.
                int[] bossColumns = new int[] { pocketLeft, floorY + 2 };
                for (int i = 0; i < 2; i++)
                {
                    int energyNum = 3;
                    // Big gets two pickups; other boss kinds get three.
                    if (boss[i] == BossKind.Big)
                    {
                        energyNum = 2;
                    }
                    // The column is passed as x and first index 13 as y, the same order
                    // CreateEnergy uses.
                    CreateMonster(bossColumns[i], pocketBottom, true, boss[i]);
                    saveFloorMatrix[pocketBottom, bossColumns[i]] = 192; //still the floor
                    for (int j = (bossColumns[i] + 1); j < (bossColumns[i] + 1 + energyNum); j++)
                    {
                        CreateEnergy(j, pocketBottom, 5);
                        saveFloorMatrix[pocketBottom, j] = 176;
                    }
                }
            }

            //make hole generated at random
            if (config.isExistRock)
            {
                // Runs after the pocket, so the cleared pocket cells never become holes. A rock of
                // 16 or 17 whose next first index holds 16 or 32 becomes 48 with a one-in-15
                // chance. The change is made in both matrices, so RestoreMap rebuilds it as
                // stored.
                for (int i = 8; i < width - 4; i++)
                {
                    for (int j = 0; j < height; j++)
                    {
                        if (returnMatrix[i, j] == 16 ||
                            returnMatrix[i, j] == 17)
                        {
                            if (returnMatrix[i + 1, j] == 16 ||
                                returnMatrix[i + 1, j] == 32)
                            {
                                if (random.Next(0, 15) == 0)
                                {
                                    returnMatrix[i, j] = 48;
                                    saveFloorMatrix[i, j] = 48;
                                }
                            }
                        }
                    }
                }
            }

            //Add Cares
            int dividedHealth = (FrameSize - 2) / config.HealthNum;
            if (dividedHealth <= 0)
            {
                dividedHealth = FrameSize;
            }
            int existHealthNum = 0;
            // Visits the FrameSize segments of 12 first indices, stepping dividedHealth segments
            // at a time. Example: FrameSize 10 with HealthNum 3 gives (10-2)/3 = 2, so segments 0,
            // 2 and 4 are tried, and the loop stops once three pickups exist. If the quotient is
            // 0, the step becomes FrameSize and only segment 0 is tried.
            for (int i = 0; i < FrameSize; i += dividedHealth)
            {
                bool isComplete = false;
                for (int j = 0; j < 10; j++)
                {
                    // Makes up to ten random first indices in the segment, each scanned in the
                    // current scanOrigin direction, which continues the alternation left by the
                    // monster pass. The first empty, off-corridor cell with no saveFloorMatrix
                    // record gets a health pickup marked 240.
                    int nX = random.Next((i * 12), (i + 1) * 12);
                    for (int m = 0; m < height; m++)
                    {
                        int nY = 0;
                        if (scanOrigin == 0)
                        {
                            nY = m;
                        }
                        else
                        {
                            nY = scanOrigin - m;
                        }
                        if (returnMatrix[nX, nY] == 0 &&
                            nY != floorY &&
                            saveFloorMatrix[nX, nY] == 0)
                        {
                            CreateHealth(nY, nX);
                            saveFloorMatrix[nX, nY] = 240;
                            existHealthNum++;
                            isComplete = true;
                            //Health add to only one floor
                            break;
                        }
                    }
                    if (isComplete)
                        break;
                }
                if (scanOrigin == 0)
                    scanOrigin = height - 1;
                else
                    scanOrigin = 0;

                if (existHealthNum >= config.HealthNum)
                {
                    break;
                }
            }

            //Floor Green zone
            for (int j = 0; j < height; j++)
            {
                // The last four first indices are the same on every board: three empty lines and a
                // final line of 32, written to both matrices.
                returnMatrix[width - 4, j] = 0;
                returnMatrix[width - 3, j] = 0;
                returnMatrix[width - 2, j] = 0;
                returnMatrix[width - 1, j] = 32;
                saveFloorMatrix[width - 4, j] = 0;
                saveFloorMatrix[width - 3, j] = 0;
                saveFloorMatrix[width - 2, j] = 0;
                saveFloorMatrix[width - 1, j] = 32;
            }

            // A Point's X is the second index and its Y the first, so the capsule cells are
            // [width-3, 8], [width-3, 9], [width-2, 8] and [width-2, 9], inside the end zone.
            // capsuleKind supplies one value per cell, and the values go into returnMatrix only.
            this.capsulePoints = new Point[]{
                new Point(8, width - 3),
                new Point(9, width - 3),
                new Point(8, width - 2),
                new Point(9, width - 2)};
            for (int i = 0; i < 4; i++)
            {
                returnMatrix[capsulePoints[i].Y, capsulePoints[i].X] = capsuleKind[i];
            }
            //player's capsule
            CreateEnergy(6, width - 2, config.EnergyBulletNum);
            saveFloorMatrix[width - 2, 6] = 176; //backup
            return returnMatrix;
        }
        /// <summary>
        /// Builds a two-player board. The random passes work only on second indices 0 to 9, and
        /// each object is created twice, the second with its second index shifted by 10 and true
        /// passed as the extra flag. The last loop copies the finished top half into 10 to 19.
        /// saveFloorMatrix is not touched, so placement checks read returnMatrix alone.
        /// </summary>
        private byte[,] GenerateMapMatch(DifficultyMode mode)
        {
            Configuration config = ConfigurationManager.ModesConfiguration[gameDifficultyLevel];

            int width = FrameSize * 12;
            int height = 10;
            int floorY = height / 2;

            // The counts depend only on FrameSize: 3 gives no health and 5 monsters, 10 gives 1
            // health and 15 monsters, and any other size gives 3 health and 30 monsters.
            int healthNum = 3;
            int monsterNum = 30;
            if (FrameSize == 3)
            {
                healthNum = 0;
                monsterNum = 5;
            }
            if (FrameSize == 10)
            {
                healthNum = 1;
                monsterNum = 15;
            }

            // Second indices 10 to 19 stay zero until the copy at the end; every write before it
            // stays below 10.
            byte[,] returnMatrix = new byte[width, height * 2 /* double the height */];

            for (int i = 0; i < 8; i++)
            {
                for (int j = 0; j < height; j++)
                {
                    returnMatrix[i, j] = 0;
                }
            }
            // 8 is baseX
            for (int i = 8; i < width - 4; i++)
            {
                for (int j = 0; j < height; j++)
                {
                    //line only
                    if (j == floorY)
                    {
                        returnMatrix[i, j] = 0;
                    }
                    else
                    {
                        //line [blank]or[rock]
                        returnMatrix[i, j] = (byte)(random.Next(0, 2) * 16);
                        // Same flag rule as GenerateMap. There is no hard-block step here, so the
                        // fill never produces 32.
                        if (returnMatrix[i, j] == 16 && (returnMatrix[i - 1, j] & 0xF0) == 0)
                        {
                            returnMatrix[i, j] = 17;
                        }
                        if (returnMatrix[i, j] == 0 && random.Next(0, 10) == 0)
                        {
                            returnMatrix[i, j] = 1;
                        }
                    }
                }
            }

            //Add Energy to floor with opening holes
            for (int i = 8; i < width - 4; i++)
            {
                // Tries start at first index 8, and each success creates a 10-bullet pickup in
                // both halves. Shafts are carved only in the top half; the final copy carries them
                // down.
                if (random.Next(0, 3) == 0)
                {
                    int nY = random.Next(0, height);
                    if (nY != floorY)
                    {
                        CreateEnergy(nY, i, 10);
                        CreateEnergy(nY + height /* because of double height matrix*/, i, 10, true);

                        //opening holes between nY and floorY
                        int nMinY = 0;
                        int nMaxY = 0;
                        // Same shaft range as in GenerateMap, with floorY 5: nY 8 clears 6 to 8,
                        // and nY 2 clears 2 to 4.
                        if (nY > floorY)
                        {
                            nMinY = floorY + 1;
                            nMaxY = nY;
                        }
                        else
                        {
                            nMinY = nY;
                            nMaxY = floorY - 1;
                        }
                        for (int j = nMinY; j <= nMaxY; j++)
                        {
                            returnMatrix[i - 1, j] = 0;
                            returnMatrix[i, j] = 0;
                            if (returnMatrix[i + 1, j] == 16)
                            {
                                returnMatrix[i + 1, j] = 17;
                            }
                        }
                    }
                }
            }

            //Add Monsters randomly
            int scanOrigin = 0;
            // Placement follows GenerateMap, with scanOrigin switching between 0 and 9. Each spot
            // gets a monster in each half: the second is shifted by height and passes true as its
            // fourth argument.
            for (int iGenerateMonster = 0; iGenerateMonster < monsterNum; iGenerateMonster++)
            {
                bool isComplete = false;
                bool isAddedEnergy = false;
                for (int i = 0; i < 5; i++)
                {
                    int nX = random.Next(15, width - 8);
                    for (int j = 0; j < height; j++)
                    {
                        int nY = 0;
                        if (scanOrigin == 0)
                        {
                            nY = j;
                        }
                        else
                        {
                            nY = scanOrigin - j;
                        }
                        if (returnMatrix[nX, nY] == 0 &&
                            returnMatrix[nX + 1, nY] != 0 &&
                            nY != floorY)
                        {
                            CreateMonster(nY, nX, true, false, config.BossKindMatch);
                            CreateMonster(
                                nY + height, // because of double height matrix
                                nX, true, true, config.BossKindMatch);
                            isComplete = true;
                            isAddedEnergy = true;

                            //hollow half of line
                            if (scanOrigin == 0 && nY < (height - 1))
                            {
                                for (int k = (nY + 1); k < floorY; k++)
                                {
                                    returnMatrix[nX, k] = 0;
                                    // HasCollisionEnergy takes the second index as x, so this
                                    // tests the cell at first index nX+1 and second index k. Once
                                    // a cell there overlaps an energy or creature, isAddedEnergy
                                    // stays false for the rest of this shaft. From that point nX+1
                                    // is no longer turned into rock, while nX keeps being cleared.
                                    if (isAddedEnergy && this.HasCollisionEnergy(k, nX + 1))
                                    {
                                        // need not more energy
                                        isAddedEnergy = false;
                                    }
                                    if (isAddedEnergy)
                                    {
                                        returnMatrix[nX + 1, k] = 17;

                                        if (returnMatrix[nX + 2, k] == 17)
                                        {
                                            returnMatrix[nX + 2, k] = 16;
                                        }
                                    }
                                }
                            }
                            // Reset so the bottom-up branch starts with the guard open. Only one
                            // of the two branches runs for a given scanOrigin.
                            isAddedEnergy = true;

                            if (scanOrigin != 0 && nY > 0)
                            {
                                for (int k = (nY - 1); k > floorY; k--)
                                {
                                    returnMatrix[nX, k] = 0;
                                    if (isAddedEnergy && this.HasCollisionEnergy(k, nX + 1))
                                    {
                                        // need not more energy
                                        isAddedEnergy = false;
                                    }
                                    if (isAddedEnergy)
                                    {
                                        returnMatrix[nX + 1, k] = 17;

                                        if (returnMatrix[nX + 2, k] == 17)
                                        {
                                            returnMatrix[nX + 2, k] = 16;
                                        }
                                    }
                                }
                            }
                            break;
                        }
                    }
                    if (isComplete)
                        break;
                }
                if (scanOrigin == 0)
                    scanOrigin = height - 1;
                else
                    scanOrigin = 0;
            }

            //Enable to divide borad2 by 3
            if (FrameSize * 12 > 30)
            {
                // A 7-wide pocket: pocketLeft is 0 to 3, so the span ends by second index 9 and
                // stays in the top half, which the final copy duplicates.
                int pocketWidth = 7;
                int pocketHeight = 3;
                int pocketTop = 11;
                int pocketLeft = random.Next(0, height - pocketWidth + 1);
                int pocketBottom = pocketTop + pocketHeight - 1;
                for (int j = pocketTop; j < pocketTop + pocketHeight; j++)
                {
                    for (int i = pocketLeft; i < pocketLeft + pocketWidth; i++)
                    {
                        returnMatrix[j, i] = 0;
                    }
                }
                //close gap on backside of floor2
                for (int i = pocketLeft; i < pocketLeft + pocketWidth; i++)
                {
                    // Sealing skips the corridor cell (second index 5) and does not check for
                    // markers at first index 15.
                    if (i != floorY)
                    {
                        returnMatrix[pocketTop + pocketHeight, i] = 17;
                        if (returnMatrix[pocketTop + pocketHeight + 1, i] == 17)
                        {
                            returnMatrix[pocketTop + pocketHeight + 1, i] = 16;
                        }
                    }
                }
                //Boss at random
                int bossColumn = pocketLeft;
                // The boss and its three pickups take columns pocketLeft..pocketLeft+3. If that would reach
                // the corridor, they start just past it.
                if (pocketLeft + 3 > floorY)
                {
                    // Example: pocketLeft 3 gives 3 + 3 > 5, so the boss moves to 6 with pickups
                    // at 7, 8 and 9. With pocketLeft 1 the boss stays at 1 with pickups at 2, 3
                    // and 4.
                    bossColumn = floorY + 1;
                }
                // Both bosses use config.BossKindMatch, and the 5-bullet pickups after them are
                // paired the same way.
                CreateMonster(bossColumn, pocketBottom, true, false, config.BossKindMatch);
                CreateMonster(
                    bossColumn + height, // because of double height matrix
                    pocketBottom, true, true, config.BossKindMatch);
                for (int j = (bossColumn + 1); j < (bossColumn + 1 + 3); j++)
                {
                    CreateEnergy(j, pocketBottom, 5);
                    CreateEnergy(j + height, pocketBottom, 5, true);
                }
            }

            //Add Cares
            if (healthNum > 0)
            {
                // Reached only when healthNum is above zero. FrameSize 10 with one health gives
                // (10-2)/1 = 8, so segments 0 and 8 can be tried, but the loop ends after the
                // first success.
                int dividedHealth = (FrameSize - 2) / healthNum;
                if (dividedHealth <= 0)
                {
                    dividedHealth = FrameSize;
                }
                int existHealthNum = 0;
                for (int i = 0; i < FrameSize; i += dividedHealth)
                {
                    bool isComplete = false;
                    for (int j = 0; j < 10; j++)
                    {
                        int nX = random.Next((i * 12), (i + 1) * 12);
                        for (int m = 0; m < height; m++)
                        {
                            int nY = 0;
                            if (scanOrigin == 0)
                            {
                                nY = m;
                            }
                            else
                            {
                                nY = scanOrigin - m;
                            }
                            if (returnMatrix[nX, nY] == 0 &&
                                nY != floorY)
                            {
                                CreateHealth(nY, nX);
                                // The lower-half copy is shifted by height and flagged, like the
                                // paired energies and monsters.
                                CreateHealth(nY + height /* because of double height matrix*/, nX, true);
                                existHealthNum++;
                                isComplete = true;
                                //Health add to only one floor
                                break;
                            }
                        }
                        if (isComplete)
                            break;
                    }
                    if (scanOrigin == 0)
                        scanOrigin = height - 1;
                    else
                        scanOrigin = 0;

                    if (existHealthNum >= healthNum)
                    {
                        break;
                    }
                }
            }

            //Floor Green zone
            for (int j = 0; j < height; j++)
            {
                // The end zone is written in the top half only; the final copy gives the lower
                // half the same lines.
                returnMatrix[width - 4, j] = 0;
                returnMatrix[width - 3, j] = 0;
                returnMatrix[width - 2, j] = 0;
                returnMatrix[width - 1, j] = 32;
            }


            // Capsules sit at second indices 4 and 5 here instead of 8 and 9, on first indices
            // width-3 and width-2.
            this.capsulePoints = new Point[]{
                new Point(4, width - 3),
                new Point(5, width - 3),
                new Point(4, width - 2),
                new Point(5, width - 2)};
            for (int i = 0; i < 4; i++)
            {
                returnMatrix[capsulePoints[i].Y, capsulePoints[i].X] = capsuleKind[i];
            }
            //playing capsule
            CreateEnergy(6, width - 2, 10);
            // 16 is 6 plus height, the lower half's position for the capsule pickup.
            CreateEnergy(16, width - 2, 10, true);


            //copy floor map
            for (int i = 0; i < width; i++)
            {
                for (int j = 0; j < height; j++)
                {
                    returnMatrix[i, j + height /* double height */] = returnMatrix[i, j];
                }
            }
            return returnMatrix;
        }

        /// <summary>
        /// Rebuilds a board with 20 second indices from HighScoreScreen.TargetMapData, reading the
        /// marker values GenerateMap writes to saveFloorMatrix: 192 creates a monster, 176 an
        /// energy pickup and 240 a health pickup, while other values stay as tiles. First indices 0
        /// to 7, the end zone and the capsules are not read from the data but rebuilt as in
        /// GenerateMap.
        /// </summary>
        private byte[,] RestoreMap(DifficultyMode mode)
        {
            int width = FrameSize * 12;
            int height = 20;
            Configuration config = ConfigurationManager.ModesConfiguration[gameDifficultyLevel];
            BossKind[] boss = new BossKind[]{
                config.BossKind1,
                config.BossKind2
            };
            this.ScreenManager.Difficulty = mode;
            byte[,] returnMatrix = new byte[width, height];
            saveFloorMatrix = new byte[width, height];

            for (int i = 0; i < 8; i++)
            {
                for (int j = 0; j < height; j++)
                {
                    returnMatrix[i, j] = 0;
                    saveFloorMatrix[i, j] = 0;
                }
            }
            // matrixIndex moves one byte per pair of second indices, so each first index from 8
            // upward takes 10 bytes. Reading stops at 2280 bytes, which is 228 first indices:
            // exactly 8 to 235 when FrameSize is 20 (width 240).
            int matrixIndex = 0;
            byte[] targetData = HighScoreScreen.TargetMapData;
            // 13 equals pocketBottom (11 + 3 - 1) in GenerateMap, the row where the two bosses were
            // stored. Monster markers on this row take boss kinds in turn, and any other row gets
            // boss[0].
            const int BossRow = 13;
            int bossKindIndex = 0;
            for (int i = 8; i < width - 4; i++)
            {
                for (int j = 0; j < height; j += 2)
                {
                    for (int k = 0; k < 2; k++)
                    {
                        byte data = 0;
                        if (k == 0)
                        {
                            // The high nibble is the cell at j, and the low nibble, shifted up, is
                            // the cell at j+1, so each value read is a multiple of 16. Example:
                            // byte 0x1B gives 16 at j and 176 at j+1.
                            data = (byte)(targetData[matrixIndex] & 0xF0);
                        }
                        else
                        {
                            data = (byte)((targetData[matrixIndex] << 4) & 0xF0);
                        }
                        // Both matrices first get the raw value. The branches below adjust
                        // returnMatrix only, so saveFloorMatrix keeps each marker while the
                        // playable cell is cleared.
                        returnMatrix[i, j + k] = data;
                        saveFloorMatrix[i, j + k] = data;

                        if (data == 0)
                        {
                            // As in the fill pass, about one empty cell in ten gets 1 in
                            // returnMatrix, drawn anew on each restore.
                            if (random.Next(0, 10) == 0)
                            {
                                returnMatrix[i, j + k] = 0x01;
                            }
                        }
                        else if (data == 16)
                        {
                            // Reapplies the edge flag. It needs only the previous first index,
                            // which the outer loop has already filled.
                            if ((returnMatrix[i - 1, j + k] & 0xF0) == 0)
                            {
                                returnMatrix[i, j + k] = 17;
                            }
                        }
                        else if (data == 192)
                        {
                            returnMatrix[i, j + k] = 0;
                            // Example: two markers on index 13 get boss[0] and then boss[1]. A
                            // third would also get boss[1] because the index is held at 1.
                            if (i == BossRow)
                            {
                                CreateMonster(j + k, i, true, boss[bossKindIndex]);
                                bossKindIndex++;
                                if (bossKindIndex > 1)
                                {
                                    bossKindIndex = 1;
                                }
                            }
                            else
                            {
                                CreateMonster(j + k, i, true, boss[0]);
                            }
                        }
                        else if (data == 176)
                        {
                            returnMatrix[i, j + k] = 0;
                            // Restored pickups take config.EnergyBulletNum bullets.
                            CreateEnergy(j + k, i, config.EnergyBulletNum);
                        }
                        else if (data == 240)
                        {
                            returnMatrix[i, j + k] = 0;
                            CreateHealth(j + k, i);
                        }
                    }
                    matrixIndex++;
                    if (matrixIndex >= 2280)
                    {
                        break;
                    }
                }
                if (matrixIndex >= 2280)
                {
                    break;
                }
            }

            //Floor Green zone
            for (int j = 0; j < height; j++)
            {
                // Same fixed end zone as GenerateMap, in both matrices.
                returnMatrix[width - 4, j] = 0;
                returnMatrix[width - 3, j] = 0;
                returnMatrix[width - 2, j] = 0;
                returnMatrix[width - 1, j] = 32;
                saveFloorMatrix[width - 4, j] = 0;
                saveFloorMatrix[width - 3, j] = 0;
                saveFloorMatrix[width - 2, j] = 0;
                saveFloorMatrix[width - 1, j] = 32;
            }


            this.capsulePoints = new Point[]{
                new Point(8, width - 3),
                new Point(9, width - 3),
                new Point(8, width - 2),
                new Point(9, width - 2)};
            for (int i = 0; i < 4; i++)
            {
                returnMatrix[capsulePoints[i].Y, capsulePoints[i].X] = capsuleKind[i];
            }
            //playing capsule
            CreateEnergy(6, width - 2, 10);
            saveFloorMatrix[width - 2, 6] = 176; //backup
            return returnMatrix;
        }

        /// <summary>
        /// Reports whether the cell at (x, y) overlaps any energy, including a teleporter kept in
        /// energyList, or any creature, as judged by Bounds.HasCollision. It returns true on the
        /// first hit and false when neither list has one. The rectangle is cell-sized from
        /// wallWidth and wallHeight with x horizontal, so callers pass the second matrix index as
        /// x.
        /// </summary>
        private bool HasCollisionEnergy(int x, int y)
        {
            Rectangle rect = new Rectangle((int)(x * wallWidth), (int)(y * wallHeight), (int)wallWidth, (int)wallHeight);
            foreach (Energy energy in energyList)
            {
                if (energy.Bounds.HasCollision(rect))
                {
                    return true;
                }
            }
            foreach (Creature creature in creatures)
            {
                if (creature.Bounds.HasCollision(rect))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Builds a 13 by 20 tile matrix for an edited layout and, when
        /// HighScoreScreen.TargetEditData is set, loads editMatrix from it. editMatrix is created
        /// once and reused, so when TargetEditData is null it keeps whatever it held before.
        /// </summary>
        private byte[,] SetupMap(string sameName)
        {
            int height = 13;
            int width = 20;
            byte[,] returnMatrix = new byte[height, width];
            if (editMatrix == null)
            {
                editMatrix = new byte[height, width];
            }
            if (HighScoreScreen.TargetEditData == null)
            {
                for (int i = 0; i < (height - 1); i++)
                {
                    for (int j = 0; j < width; j++)
                    {
                        returnMatrix[i, j] = 0;
                    }
                }
            }
            else
            {
                // Rows 1 to 10 take 200 bytes starting at offset 16, read row by row. Example: the
                // byte at offset 16 + 25 lands in row 2, column 5.
                int index = 0;
                int maxIndex = 10 * 20 /* 10:maximum file rows, 20:maximum file columns */;
                for (int i = 1; i < (10 + 1); i++)
                {
                    for (int j = 0; j < 20; j++)
                    {
                        if (index < maxIndex)
                        {
                            byte data = HighScoreScreen.TargetEditData[16 + index];
                            editMatrix[i, j] = data;
                            // Bytes below 128 are tiles and go into both matrices. Bytes of 128 or
                            // more are object markers kept only in editMatrix, leaving the tile
                            // empty for CreateEditObject to fill with an object.
                            if (data < 128)
                            {
                                returnMatrix[i, j] = data;
                            }
                            else
                            {
                                returnMatrix[i, j] = 0;
                            }
                            index++;
                        }
                    }
                }
            }
            // Rows 0, 11 and 12 become 32, framing the ten loaded rows.
            for (int j = 0; j < width; j++)
            {
                returnMatrix[0, j] = 32;
                returnMatrix[height - 2, j] = 32;
                returnMatrix[height - 1, j] = 32;
            }
            return returnMatrix;
        }

        /// <summary>
        /// Turns the marker bytes SetupMap stored in editMatrix into objects, so SetupMap must run
        /// first to create editMatrix. The high nibble picks the kind and the low nibble carries a
        /// count. Example: 0xB3 makes an energy with 3 bullets, 0x92 a teleporter needing 2, 0xA0 a
        /// battery, 0xC0 a monster with BossKind.None, and 0x80 moves the first player when player
        /// is set. Other high nibbles, including every tile value below 128, create nothing. The
        /// column is passed as x and the row as y.
        /// </summary>
        private void CreateEditObject()
        {
            for (int i = 1; i < (10 + 1); i++)
            {
                for (int j = 0; j < 20; j++)
                {
                    if ((editMatrix[i, j] & 0xF0) == 0xB0)
                    {
                        //energy
                        CreateEnergy(j, i, editMatrix[i, j] & 0x0F);
                    }
                    else if ((editMatrix[i, j] & 0xF0) == 0x90)
                    {
                        //teleporter
                        CreateTeleporter(j, i, editMatrix[i, j] & 0x0F);
                    }
                    else if ((editMatrix[i, j] & 0xF0) == 0xA0)
                    {
                        //battery
                        CreateBattery(j, i);
                    }
                    else if ((editMatrix[i, j] & 0xF0) == 0xC0)
                    {
                        //monster
                        CreateMonster(j, i, false, BossKind.None);
                    }
                    else if ((editMatrix[i, j] & 0xF0) == 0x80 && player != null)
                    {
                        // The position is the cell's top-left in pixels, and DefaultPoint records
                        // the cell itself.
                        player[0].SetPosition(new Vector2(j * BlockPixel, i * BlockPixel));
                        player[0].DefaultPoint = new Point(j, i);
                    }
                }
            }
        }

        /// <summary>
        /// Shorthand for a pickup without the second-half flag.
        /// </summary>
        private void CreateEnergy(int x, int y, int bulletNum)
        {
            CreateEnergy(x, y, bulletNum, false);
        }

        /// <summary>
        /// Places the sprite inside cell (x, y): it is shifted right by (BlockPixel - Width/2)/2,
        /// and shifted down by BlockPixel - Height so its lower edge meets the cell's lower edge.
        /// Example: BlockPixel 32 with a 32 by 20 texture gives offsets of 8 and 12. The pickup
        /// joins energyList, which HasCollisionEnergy and GenerateMap's end check read, and is
        /// added to the game's component collection.
        /// </summary>
        private void CreateEnergy(int x, int y, int bulletNum, bool isSecond)
        {
            Vector2 position = new Vector2(x * BlockPixel + (BlockPixel - energyTexture.Width / 2) / 2, y * BlockPixel + (BlockPixel - energyTexture.Height));
            Energy energy = new Energy(this.ScreenManager.Game, this, energyTexture, position, new Point(x, y));
            energy.BulletNum = bulletNum;
            energy.IsSecond = isSecond;
            energyList.Add(energy);
            this.ScreenManager.Game.Components.Add(energy);
        }

        private void CreateTeleporter(int x, int y, int requiredNum)
        {
            Vector2 position = new Vector2(x * BlockPixel, y * BlockPixel);
            // Only one teleporter exists. A later one moves it, clearing its old cell in
            // editMatrix, writing the new marker and count and resetting its battery count.
            if (teleporter == null)
            {
                // A new teleporter also joins energyList, so HasCollisionEnergy and other scans of
                // that list see it.
                teleporter = new Teleporter(this.ScreenManager.Game, this, teleporterTexture, position, new Point(x, y));
                teleporter.RequiredNum = requiredNum;
                energyList.Add(teleporter);
                this.ScreenManager.Game.Components.Add(teleporter);
            }
            else
            {
                // Example: with DefaultPoint (3, 4), moving to (7, 2) with requiredNum 2 zeroes
                // editMatrix[4, 3] and writes 0x92 to editMatrix[2, 7], the form CreateEditObject
                // reads back.
                editMatrix[teleporter.DefaultPoint.Y, teleporter.DefaultPoint.X] = 0;
                teleporter.SetPosition(position, new Point(x, y));
                editMatrix[y, x] = (byte)(0x90 + requiredNum);
                teleporter.RequiredNum = requiredNum;
                teleporter.BatteryNum = 0;
            }
        }
    }
}
