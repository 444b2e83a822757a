/*
 * Runs the gameplay screen's update and draw for one or two players. Each Update first advances
 * the opening sequence and any armed upper-drop timers. It then either stops early, when the game
 * has finished or the screen is inactive or not started, or runs the fixed chain of input,
 * collision, drop and pickup handlers and counts down the remaining time. Falling blocks,
 * creatures and energy items in fallenObjects are tested against floorMatrix each frame, and those
 * that land are taken out of that list. The random-target helpers pick a column on the 20-column
 * grid, limited to the player's own half in two-player play. Screen changes exit every current
 * screen before adding the new background and screen pair.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Quarriers
{
	public partial class GameplayScreen : GameScreen
	{
		/// <summary>
		/// Restarts the loading and instruction screen for the current mode; in Editor mode the
		/// edited grid is first flattened and saved under the current map name, and the input box
		/// component is detached.
		/// </summary>
		private void GoToLoadingAndInstructionScreen()
		{
			if (gameDifficultyLevel == DifficultyMode.Editor)
			{
				int index = 0;
				// Rows 1 to 10 of editMatrix are copied row by row, 20 cells each: row 1 fills
				// indices 0 to 19, row 2 fills 20 to 39, and so on up to 199; row 0 is not copied.
				byte[] editData = new byte[10 * 20];

				for (int i = 1; i <= 10; i++)
				{
					for (int j = 0; j < 20; j++)
					{
						editData[index] = editMatrix[i, j];
						index++;
					}
				}

				HighScoreScreen.SetEditData(HighScoreScreen.GetEditMapName(), editData, (10 * 20));

				// The input box is a game component, so it is removed from Game.Components here or
				// it would stay registered after this screen exits.
				if (inputBox != null)
				{
					this.ScreenManager.Game.Components.Remove(inputBox);
				}

				foreach (GameScreen screen in this.ScreenManager.GetScreens())
				{
					screen.ExitScreen();
				}

				// Editor passes a null controlling player to the new screens, while the other two
				// branches pass ControllingPlayer on.
				this.ScreenManager.AddScreen(new BackgroundScreen("pauseBackground"), null);
				this.ScreenManager.AddScreen(new LoadingAndInstructionScreen(DifficultyMode.Editor), null);
			}
			else if (gameDifficultyLevel == DifficultyMode.Tutorial)
			{
				foreach (GameScreen screen in this.ScreenManager.GetScreens())
				{
					screen.ExitScreen();
				}

				this.ScreenManager.AddScreen(new BackgroundScreen("pauseBackground"), ControllingPlayer);
				this.ScreenManager.AddScreen(new LoadingAndInstructionScreen(DifficultyMode.Tutorial), ControllingPlayer);
			}
			else
			{
				foreach (GameScreen screen in this.ScreenManager.GetScreens())
				{
					screen.ExitScreen();
				}

				// Every mode other than Editor and Tutorial gets the black background and keeps
				// its own difficulty.
				this.ScreenManager.AddScreen(new BackgroundScreen("blackBackground"), ControllingPlayer);
				this.ScreenManager.AddScreen(new LoadingAndInstructionScreen(gameDifficultyLevel), ControllingPlayer);
			}
		}

		/// <summary>
		/// Ends a won floor: stores the save data when only one player is playing, replaces all
		/// screens with a LevelOverScreen carrying the score, then stops the music.
		/// </summary>
		private void MoveToNextScreen()
		{
			if (playerNum == 1)
			{
				HighScoreScreen.SetTargetSaveData(DateTime.Now, saveFloorMatrix, gameDifficultyLevel);
			}

			foreach (GameScreen screen in this.ScreenManager.GetScreens())
			{
				screen.ExitScreen();
			}

			this.ScreenManager.AddScreen(new BackgroundScreen("pauseBackground"), null);
            this.ScreenManager.AddScreen(new LevelOverScreen("You Win", null, score, FloorIndex.FloorEnd), ControllingPlayer);
			AudioManager.StopMusic();
		}

		public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
		{
			UpdateOpening(gameTime);

			// A drop timer counts down only while positive; on the frame it reaches zero or below,
			// that player's drop fires once, and the timer is not decremented again while it stays
			// non-positive. These timers run even when the early returns below are taken.
			for (int i = 0; i < playerNum; i++)
			{
				if (upperDropTimer[i] > TimeSpan.Zero)
				{
					upperDropTimer[i] -= gameTime.ElapsedGameTime;

					if (upperDropTimer[i] <= TimeSpan.Zero)
					{
						bool isSecond = false;

						if (i == 1)
						{
							isSecond = true;
						}

						DropUpperObjectCreature(upperDropPoint[i], upperDropRect[i], isSecond);
					}
				}
			}

			// Once the game is finished, only the base update runs and none of the gameplay
			// handlers below.
			if (CheckIfCurrentGameFinished(gameTime))
			{
				base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
				return;
			}
			else if (!this.IsActive || !IsStarted)
			{
				UpdateSignal(gameTime);
				base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
				return;
			}

			HandleAction(gameTime);
			SetPlayerInfo(gameTime);
			SetDirectionEnable();
			HandleEnemyFound();
			HandleHitBullet(gameTime);
			HandleDropObject();
			HandleDropLine();
			HandleHitBlockEnemy(gameTime);
			HandleGetEnergy();

			// The remaining time is clamped at zero: with 10 ms left and a 16 ms frame the result
			// of -6 ms is stored as zero.
			remainingTime -= gameTime.ElapsedGameTime;

			if (remainingTime < TimeSpan.Zero)
			{
				remainingTime = TimeSpan.Zero;
			}

			base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
		}

		/// <summary>
		/// Async callback whose result is not read; if the controlling pad is no longer connected
		/// it stops sounds, clears storage and returns to the title and start screens. It does
		/// nothing when no controlling player is set.
		/// </summary>
		protected void GamePlayDisconnectCallback(IAsyncResult asyncResult)
		{
			if (ControllingPlayer == null)
				return;

			if (!GamePad.GetState(ControllingPlayer.Value).IsConnected)
			{
				AudioManager.StopSounds();
				HighScoreScreen.ClearStorage();
				foreach (GameScreen screen in this.ScreenManager.GetScreens())
				{
					screen.ExitScreen();
				}

				this.ScreenManager.AddScreen(new BackgroundScreen("titleScreen"), null);
				this.ScreenManager.AddScreen(new StartScreen(), null);
			}
		}

		/// <summary>
		/// Steps the opening through Fall, Collision, Wakeup, StartMusic and None. A stage ends
		/// when startScreenTime.Seconds is 0, and since Seconds is the truncated whole-second part,
		/// 0.9 s or -0.5 s both already count as 0.
		/// </summary>
		private void UpdateOpening(GameTime gameTime)
		{
			if (isAtStartupCountDown)
			{
				if (openingState == OpeningState.Fall)
				{
					// The fall sound plays only on a frame where startScreenTime is exactly 2
					// seconds before this frame's decrement.
					if (startScreenTime == TimeSpan.FromSeconds(2))
					{
						AudioManager.PlaySound("Fall");
					}
				}

				startScreenTime = startScreenTime - gameTime.ElapsedGameTime;

				if (openingState == OpeningState.Fall)
				{
					// Both maps slide down 20 pixels per frame, but only the first map's Y is
					// compared with the limit FrameSize * 12 * BlockPixel.
					if (MapLeftUp[0].Y < (FrameSize * 12 * BlockPixel))
					{
						MapLeftUp[0].Y += 20;
						MapLeftUp[1].Y += 20;
					}
				}
			}

			// FinalTime accumulates once the countdown's whole-second part is zero or negative and
			// the level has not ended, so it keeps running after the opening finishes.
			if ((startScreenTime.Seconds <= 0) && isLevelEnd == false)
			{
				FinalTime += gameTime.ElapsedGameTime;
			}

			// Each transition returns at once, so at most one stage change happens per frame.
			if (startScreenTime.Seconds == 0)
			{
				if (openingState == OpeningState.Fall)
				{
					openingState = OpeningState.Collision;
					startScreenTime = TimeSpan.FromSeconds(3);
					AudioManager.PlaySound("Collision");
					return;
				}
				else if (openingState == OpeningState.Collision)
				{
					openingState = OpeningState.Wakeup;
					startScreenTime = TimeSpan.FromSeconds(3);
					// The maps are snapped to (MaxBlockSizeY - 12) * BlockPixel; with FrameSize 1,
					// MaxBlockSizeY is 12 and both map Y offsets become 0.
					MaxBlockSizeY = 12 * FrameSize;

					MapLeftUp[0].Y = (MaxBlockSizeY - 12) * BlockPixel;
					MapLeftUp[1].Y = (MaxBlockSizeY - 12) * BlockPixel;
					return;
				}
				else if (openingState == OpeningState.Wakeup)
				{
					isAtStartupCountDown = false;
					// Startup countdown stops here, so startScreenTime is no longer decremented;
					// 0.2 s already has Seconds 0, so the StartMusic branch runs on the next
					// frame.
					startScreenTime = TimeSpan.FromSeconds(0.2);
					openingState = OpeningState.StartMusic;

					for (int i = 0; i < playerNum; i++)
					{
						player[i].Wakeup();
					}
					return;
				}
				else if (openingState == OpeningState.StartMusic)
				{
					openingState = OpeningState.None;

					// Background music starts only for the Alpha, Beta, Gamma and Delta
					// difficulties.
					if (gameDifficultyLevel == DifficultyMode.Alpha ||
						gameDifficultyLevel == DifficultyMode.Beta ||
						gameDifficultyLevel == DifficultyMode.Gamma ||
						gameDifficultyLevel == DifficultyMode.Delta)
					{
						AudioManager.PlaySound(AudioManager.GetCurrentBGM(), true);
					}
				}
			}
		}

		/// <summary>
		/// Animates the win signal toward the winner's beacon; player 1's beacon is used whenever
		/// that player is flagged, even if both are.
		/// </summary>
		private void UpdateSignal(GameTime gameTime)
		{
			if (!isUserWon[0] && !isUserWon[1])
			{
				return;
			}

			Vector2 position = player[0].BeaconPosition;

			if (isUserWon[1])
			{
				position = player[1].BeaconPosition;
			}

			// The target is one block below the beacon; the rectangle's top-left starts from where
			// signalRect was left last frame.
			Vector2 target = new Vector2(position.X, position.Y + BlockPixel);
			Vector2 move = new Vector2(5, 5);

			Vector2 newPosition = new Vector2(signalRect.X, signalRect.Y);

			// A top-left 500 pixels or more from the target jumps back onto it, which restarts the
			// growth cycle.
			if (Vector2.Distance(newPosition, target) >= 500)
			{
				newPosition = target;
			}

			// Math.Sin and Math.Cos take radians, so the per-frame step is about 5 * -0.745 =
			// -3.73 in X and 5 * -0.667 = -3.33 in Y, moving the corner up and left each frame.
			newPosition.X = (float)(newPosition.X + move.X * Math.Sin(-40));
			newPosition.Y = (float)(newPosition.Y + move.Y * Math.Cos(-40));

			// Width is twice the horizontal gap, so the rectangle's left edge sits the gap left of
			// target.X and its right edge the same gap right of it.
			int w = ((int)(target.X - newPosition.X)) * 2;
			int h = ((int)(target.Y - newPosition.Y));

			signalRect = new Rectangle((int)newPosition.X, (int)newPosition.Y, w, h);
		}

		/// <summary>
		/// Lands falling objects on the grid; landed ones are collected in landedObjects and
		/// removed after the loop, so fallenObjects is not modified while it is being enumerated.
		/// </summary>
		private void HandleDropObject()
		{
			TexturedDrawableGameComponent[] landedObjects = new TexturedDrawableGameComponent[fallenObjects.Count];
			int landedCount = 0;
			int removeIndex = 0;

			foreach (TexturedDrawableGameComponent d in fallenObjects)
			{
				if (d is Block || d is Creature)
				{
					Rectangle collisionRect = Rectangle.Empty;

					if (d is Block)
					{
						Block block = d as Block;
						collisionRect = block.Bounds;
						// The right probe uses Right - 1 so a block flush with a cell edge does
						// not probe the next column; either bottom corner touching a cell with the
						// Health bit stops the block.
						Vector2 underleft = new Vector2(block.Bounds.Left, block.Bounds.Bottom);
						Vector2 underright = new Vector2(block.Bounds.Right - 1, block.Bounds.Bottom);
						OrderKind kindLeft = GetBlockKind(underleft);
						OrderKind kindRight = GetBlockKind(underright);

						if (((kindLeft & OrderKind.Health) != 0) || ((kindRight & OrderKind.Health) != 0))
						{
							// IsDrop is cleared whenever support is found, but the block is
							// written into floorMatrix and treated as landed only when IsCutOff is
							// set; otherwise it stays in fallenObjects.
							block.IsDrop = false;

							if (block.IsCutOff == true)
							{
								if (block.NoDrop == false)
								{
									AudioManager.PlaySound("Drop");
								}

								// The cell comes from the block's centre, and floorMatrix is
								// indexed row first, so Y comes before X.
								Point cutOffPosition = GetBlockPoint(block.Bounds.Center.GetVector());

								if (block.IsRock == true)
								{
									floorMatrix[cutOffPosition.Y, cutOffPosition.X] = BlockPixel;
								}
								else
								{
									floorMatrix[cutOffPosition.Y, cutOffPosition.X] = 18;
								}

								landedObjects[landedCount] = d;
								landedCount++;
							}
						}
					}

					if (d is Creature)
					{
						Creature creature = d as Creature;

						// A creature's rectangle is used to destroy energy only while it is
						// quarrying; otherwise collisionRect stays empty and the energy check
						// below is skipped. A block's rectangle is always used.
						if (creature.IsQuarrying == true)
						{
							collisionRect = creature.Bounds;
						}

						// BossBig is probed as two halves so either half can land it: with width
						// 96 the halves are X to X+47 and X+48 to X+95.
						int probeCount = 1;

						if (creature is BossBig)
						{
							probeCount = 2;
						}

						Rectangle[] bounds = { creature.Bounds, creature.Bounds };

						if (creature is BossBig)
						{

							int subwidth = creature.Bounds.Width / 2;

							bounds[0].Width = subwidth;
							bounds[1].X += subwidth;
							bounds[1].Width = subwidth;
						}

						for (int j = 0; j < probeCount; j++)
						{
							// Probes sit DropSpeed pixels below the bottom edge so the creature
							// stops before entering a solid cell; any nonzero kind counts as solid
							// here, unlike the Health test used for blocks.
							Vector2 underleft = new Vector2((float)bounds[j].Left, (float)bounds[j].Bottom + creature.DropSpeed);
							Vector2 underright = new Vector2((float)(bounds[j].Right - 1), (float)bounds[j].Bottom + creature.DropSpeed);
							Rectangle underRect = Rectangle.Empty;

							if ((int)GetBlockKind(underleft) != 0)
							{
								creature.IsDrop = false;
								underRect = GetCollisionBlockRect(underleft);
							}
							else if ((int)GetBlockKind(underright) != 0)
							{
								creature.IsDrop = false;
								underRect = GetCollisionBlockRect(underright);
							}

							if (creature.IsDrop == false)
							{
								// The creature is snapped onto the top of the probed cell, and the
								// break skips the other half once it has landed.
								creature.SetDropPosition(underRect.Top);
								landedObjects[landedCount] = d;
								landedCount++;
								break;
							}
						}

					}

					// Each non-Teleporter energy item overlapping the block or quarrying creature
					// is destroyed with its own sound; items are gathered first and removed after
					// the foreach.
					if (energyList.Count > 0 && collisionRect != Rectangle.Empty)
					{
						Energy[] removeItem = new Energy[energyList.Count];
						removeIndex = 0;

						foreach (Energy energyItem in energyList)
						{
							if (collisionRect.HasCollision(energyItem.Bounds))
							{
								if (!(energyItem is Teleporter))
								{
									removeItem[removeIndex] = energyItem;
									removeIndex++;

									AudioManager.PlaySound("EnergyLost");
								}
							}
						}

						for (int i = 0; i < removeIndex; i++)
						{
							energyList.Remove(removeItem[i]);
							this.ScreenManager.Game.Components.Remove(removeItem[i]);
						}
					}
				}

				if (d is Energy) // 落ちているエネルギー
				{
					Energy energy = d as Energy;
					Rectangle energyBounds = energy.Bounds;

					if (d is Teleporter)
					{
						Teleporter tp = d as Teleporter;
						energyBounds = tp.Bounds;
					}

					if (d is Health)
					{
						Health h = d as Health;
						energyBounds = h.Bounds;
					}

					// Energy uses a single probe at its bottom centre, looked ahead by DropSpeed.
					Vector2 under = new Vector2((float)((energyBounds.Left + energyBounds.Right) / 2), (float)energyBounds.Bottom + energy.DropSpeed);

					if ((int)GetBlockKind(under) != 0)
					{
						energy.IsDrop = false;
						Rectangle underRect = GetCollisionBlockRect(under);
						energy.SetDropPosition(underRect.Top);
						landedObjects[landedCount] = d;
						landedCount++;

						// Energy flagged as overlapping is removed from energyList and from the
						// components after the loop; otherwise it stays in energyList and only
						// leaves fallenObjects.
						int dieLine = (BlockPixel * FrameSize * 12);
						if (energy.Drop(dieLine, energyList, true)) // 制限ライン越え
						{
							energy.IsOverlap = true;
						}
					}
				}

				// Called for every fallen object, but SetFallenCollision acts only when the object
				// is a Block.
				SetFallenCollision(d);
			}

			for (int i = 0; i < landedCount; i++)
			{
				// Landed blocks leave the components because their cell now lives in floorMatrix;
				// creatures stay registered as components.
				if (landedObjects[i] is Block)
				{
					this.ScreenManager.Game.Components.Remove(landedObjects[i]);
				}

				if (landedObjects[i] is Energy)
				{
					Energy energy = landedObjects[i] as Energy;

					if (energy.IsOverlap)
					{
						this.ScreenManager.Game.Components.Remove(landedObjects[i]);
						energyList.Remove(energy);
					}
				}

				fallenObjects.Remove(landedObjects[i]);
			}
		}

		/// <summary>
		/// Sets IsFallenCollision when a point 5 pixels below the block's bottom centre lies inside
		/// another falling block, and clears it against a block that point misses when IsNextBlock
		/// finds nothing between the two.
		/// </summary>
		private void SetFallenCollision(TexturedDrawableGameComponent targetObject)
		{
			foreach (TexturedDrawableGameComponent d in fallenObjects)
            {
				if (targetObject != d && targetObject is Block && d is Block)
				{
					Block currentBlock = targetObject as Block;

					if (d.Bounds.Contains(currentBlock.Bounds.Center.X, currentBlock.Bounds.Bottom + 5) == true)
					{
						if (currentBlock.IsFallenCollision == false)
						{
							currentBlock.IsFallenCollision = true;
						}
					}
					else if (currentBlock.IsFallenCollision == true)
                    {
						if (IsNextBlock(currentBlock.Bounds, d.Bounds))
						{
							currentBlock.IsFallenCollision = false;
						}
                    }
                }
            }
		}

		/// <summary>
		/// Returns false if any other fallen object, whose bounds equal neither rectangle, has its
		/// centre inside upperRect's column span and strictly between the two tops. With the tops
		/// at 0 and 96, a centre at Y 48 in that span gives false.
		/// </summary>
		private Boolean IsNextBlock(Rectangle upperRect, Rectangle lowerRect)
        {
			Boolean retVal = true;

			foreach (TexturedDrawableGameComponent d in fallenObjects)
			{
				if (!(d.Bounds == upperRect)
					&& !(d.Bounds == lowerRect))
				{
					Vector2 vec = d.Bounds.Center.GetVector();

					if ((upperRect.Left <= vec.X) && (vec.X < upperRect.Right)
						&& (upperRect.Y < vec.Y) && (vec.Y < lowerRect.Y))
					{
						retVal = false;
						break;
					}
				}
			}

			return retVal;
		}

		/// <summary>
		/// Reverse of SetFallenCollision: every other block whose below-bottom point lands inside
		/// targetObject has its IsFallenCollision cleared.
		/// </summary>
		private void SetFallenCollisionUpper(TexturedDrawableGameComponent targetObject)
		{
			foreach (TexturedDrawableGameComponent d in fallenObjects)
			{
				if (targetObject != d && targetObject is Block && d is Block)
				{
					Block currentBlock = targetObject as Block;
					Block other = d as Block;

					if (currentBlock.Bounds.Contains(other.Bounds.Center.X, other.Bounds.Bottom + 5) == true)
					{
						if (other.IsFallenCollision == true)
						{
							other.IsFallenCollision = false;
						}
						
					}
				}
			}
		}

		public Vector2 GetRandomTarget(Vector2 defaultPosition, bool isSecond)
		{
			Vector2 retValue = defaultPosition;
            // The divisor is BlockPixel, the same size the result is rebuilt with, so the cell
            // maps back correctly.
            int blockX = (int)(defaultPosition.X / BlockPixel);
            int blockY = (int)(defaultPosition.Y / BlockPixel);
            // The pick range starts as the whole scan range: columns 0 to 20 for one player, 0 to
            // 10 for the first player and 10 to 20 for the second.
            int pickEnd = 20, pickStart = 0;
			int scanEnd = 20, scanStart = 0;

            if (playerNum == 2)
            {
                if (isSecond == true)
                {
                    scanStart = 10;
                    pickStart = 10;
                }
                else
                {
                    scanEnd = 10;
                    pickEnd = 10;
                }
            }

			// Each scan stops at the first column whose cell has any of bits 0xf0 set or whose
			// cell below has none; blockY + 1 must therefore be a valid row.
			for (int i = blockX; i < scanEnd; i++)
			{
				if (((floorMatrix[blockY, i] & 0xf0) != 0) ||
					((floorMatrix[(blockY + 1), i] & 0xf0) == 0))
				{
					pickEnd = i;
					break;
				}
			}

			for (int i = blockX; i >= scanStart; i--)
			{
				if (((floorMatrix[blockY, i] & 0xf0) != 0) ||
					((floorMatrix[(blockY + 1), i] & 0xf0) == 0))
				{
					pickStart = (i + 1);
					break;
				}
			}

			// If the start column itself fails the test, the scans give pickEnd = blockX and
			// pickStart = blockX + 1, so both are reset to blockX.
			if (pickStart > pickEnd)
			{
				pickStart = blockX;
				pickEnd = blockX;
			}

			// Random.Next excludes its upper bound, so with pickStart 3 and pickEnd 8 columns 3 to
			// 7 can be picked; equal bounds return that column. The point is the centre of the
			// cell.
			retValue = new Vector2(random.Next(pickStart, pickEnd) * BlockPixel + BlockPixel / 2, blockY * BlockPixel + BlockPixel / 2);

			return retValue;
		}

		/// <summary>
		/// Same scan as GetRandomTarget, but by exact values: a cell blocks when it is neither 0
		/// nor 1, and the run ends where the cell below is 0 or 1. The returned Y is the row's
		/// bottom edge rather than its centre.
		/// </summary>
		public Vector2 GetRandomTargetBossTurret(Vector2 defaultPosition, bool isSecond)
		{
			Vector2 retValue = defaultPosition;
            int blockX = (int)(defaultPosition.X / BlockPixel);
            int blockY = (int)(defaultPosition.Y / BlockPixel);
			int pickEnd = 20, pickStart = 0;
			int scanEnd = 20, scanStart = 0;

			if (playerNum == 2)
			{
				if (isSecond == true)
				{
					scanStart = 10;
					pickStart = 10;
				}
				else
				{
					scanEnd = 10;
					pickEnd = 10;
				}
			}

			for (int i = blockX; i < scanEnd; i++)
			{
				if ((floorMatrix[blockY, i] != 0 && floorMatrix[blockY, i] != 1) ||
					floorMatrix[(blockY + 1), i] == 0 || floorMatrix[(blockY + 1), i] == 1)
				{
					pickEnd = i;
					break;
				}
			}

			for (int i = blockX; i >= scanStart; i--)
			{
				if ((floorMatrix[blockY, i] != 0 && floorMatrix[blockY, i] != 1) ||
					floorMatrix[(blockY + 1), i] == 0 || floorMatrix[(blockY + 1), i] == 1)
				{
					pickStart = (i + 1);
					break;
				}
			}

			if (pickStart > pickEnd)
			{
				pickStart = blockX;
				pickEnd = blockX;
			}

			retValue = new Vector2(random.Next(pickStart, pickEnd) * BlockPixel + BlockPixel / 2, blockY * BlockPixel + BlockPixel);

			return retValue;
		}

        public Vector2 GetRandomTargetBossBig(Vector2 defaultPosition, Boolean isSecond)
        {
            Vector2 retValue = defaultPosition;
            int blockX = (int)(defaultPosition.X / BlockPixel);
            // The row is taken below the boss: for Y equal to 0 the expression gives 2.5,
            // truncated to row 2.
            int blockY = (int)((defaultPosition.Y + (BlockPixel * 3) / 2) / BlockPixel + 1);
            int pickEnd = 20, pickStart = 0;
            int scanEnd = 20, scanStart = 0;

            if (playerNum == 2)
            {
                if (isSecond == true)
                {
                    scanStart = 10;
                    pickStart = 10;
                }
                else
                {
                    scanEnd = 10;
                    pickEnd = 10;
                }
            }

            // Scans stop at the first pair of adjacent cells that both lack bits 0xf0; the right
            // scan ends at scanEnd - 2 and the left at scanStart + 1 so the neighbour index stays
            // in range.
            for (int i = blockX; i < scanEnd - 1; i++)
            {
                if ((floorMatrix[blockY, i] & 0xf0) == 0x00 &&
                    (floorMatrix[blockY, (i + 1)] & 0xf0) == 0x00)
                {
                    pickEnd = i;
                    break;
                }
            }

            for (int i = blockX; i >= (scanStart + 1); i--)
            {
                if ((floorMatrix[blockY, i] & 0xf0) == 0x00 &&
                    (floorMatrix[blockY, (i - 1)] & 0xf0) == 0x00)
                {
                    pickStart = (i + 1);
                    break;
                }
            }

            if (pickStart > pickEnd)
            {
                pickStart = blockX;
                pickEnd = blockX;
            }

            // X is the right edge of the chosen column and Y the top of the row above blockY.
            retValue = new Vector2(random.Next(pickStart, pickEnd) * BlockPixel + BlockPixel, (blockY - 1) * BlockPixel);
            return retValue;
        }

        public Vector2 GetRandomTargetBossWing(Vector2 defaultPosition, Boolean isSecond)
		{
			Vector2 retValue = defaultPosition;
            float distance = 100f;
            // Random.Next gives whole numbers 0 to 359, which Math.Sin and Math.Cos read as
            // radians; the offset of length 100 is truncated to whole pixels.
            double angle = random.Next(0, 360);
            float x = distance * (float)Math.Sin(angle);
            float y = distance * (float)Math.Cos(angle);

            retValue.X += (int)x;
            retValue.Y += (int)y;

            Vector2 displayPos = GetDisplayPosition(retValue, isSecond);
            Rectangle area = moveArea[0];

            if (isSecond)
            {
                area = moveArea[1];
            }

            // Only X is shifted by DispLeftUp, so moveArea's Y is compared directly with the
            // display Y; a point outside the area returns defaultPosition unchanged.
            area.X += (int)DispLeftUp.X;

            if (!area.Contains((int)displayPos.X, (int)displayPos.Y))
            {
                return defaultPosition;
            }
            
			return retValue;
		}

        /// <summary>
        /// Returns the first of the four neighbour cells, up, down, right and left, in the
        /// preference order for the direction to the target, whose kind has none of bits 0xf0 set;
        /// if all four are blocked, position is returned unchanged.
        /// </summary>
        public Vector2 GetDetourPos(Vector2 position, Vector2 targetPosition)
		{
			Vector2 retValue = position;
			int directionIndex = GetDirectionIndex(targetPosition - position);
			Vector2[] neighbourPositions = new Vector2[]{
				new Vector2(position.X, position.Y - BlockPixel), 
                new Vector2(position.X, position.Y + BlockPixel),
                new Vector2(position.X + BlockPixel, position.Y), 
                new Vector2(position.X - BlockPixel, position.Y) };

			// Each row is indexed by GetDirectionIndex and lists the indices into neighbourPositions
			// in order of preference; its 8 rows must match that method's range.
			int[,] checkOrder = {
                { 0, 2, 3, 1 },
                { 0, 2, 3, 1 },
                { 2, 0, 1, 3 },
                { 2, 1, 3, 0 },
				{ 1, 2, 3, 0 },
                { 1, 3, 2, 0 },
				{ 3, 1, 0, 2 },
				{ 3, 0, 2, 1 }
			};

			for (int i = 0; i < 4; i++)
			{
				byte cellKind = (byte)GetBlockKind(neighbourPositions[checkOrder[directionIndex, i]]);

				if ((cellKind & 0xf0) == 0)
				{
					retValue = neighbourPositions[checkOrder[directionIndex, i]];
					break;
				}
			}

			return retValue;
		}

        public override void Draw(GameTime gameTime)
        {
            // BackToFront sorts sprites by layerDepth, so the editor name bar at 0.5 is drawn
            // behind sprites that use the default depth of 0.
            this.ScreenManager.SpriteBatch.Begin(SpriteSortMode.BackToFront, null);

            // During the Collision stage a 100 by 100 region of the base background is stretched
            // over the whole viewport, and the information panel below is not drawn.
            if (openingState == OpeningState.Collision)
            {
                this.ScreenManager.SpriteBatch.Draw(baseBackGround, new Rectangle(0, 0, this.ScreenManager.SpriteBatch.GraphicsDevice.Viewport.Width, this.ScreenManager.SpriteBatch.GraphicsDevice.Viewport.Height), new Rectangle(0, 0, 100, 100), Color.White);
            }

            // Each half of a two-player game draws 10 columns; a single player gets all 20.
            if (playerNum == 2)
            {
                DrawBackGround(this.ScreenManager.SpriteBatch, DispLeftUp, MapLeftUp[0], 10);
                DrawBackGround(this.ScreenManager.SpriteBatch, DispLeftUp, MapLeftUp[1], 10);
            }
            else
            {
                DrawBackGround(this.ScreenManager.SpriteBatch, DispLeftUp, MapLeftUp[0], 20);

                if (gameDifficultyLevel == DifficultyMode.Editor)
                {
                    var size = barBlackTexture.Bounds;
                    var r = new Rectangle((int)mapNamePosition.X - 5, (int)mapNamePosition.Y, size.Width, size.Height);
                    this.ScreenManager.SpriteBatch.Draw(barBlackTexture, r, size, Color.White, 0, Vector2.Zero, SpriteEffects.None, 0.5f);
                }
            }

            for (int i = 0; i < playerNum; i++)
            {
                // A drag line runs from the player's centre to the drag point while a touch drag
                // or thumbstick drag is active.
                if (isDrag[i] || isThumbDrag[i])
                {
                    DrawLine(this.ScreenManager.SpriteBatch, player[i].Bounds.Center.GetVector(), dragPosition[i], i);
                }
            }

            // inputBox is dereferenced whenever the mode is Editor, so it must exist for any
            // editor frame; the map name is hidden while the box shows its cursor.
            if (gameDifficultyLevel == DifficultyMode.Editor && !inputBox.IsDispCursor)
            {
                this.ScreenManager.SpriteBatch.DrawString(font16px, HighScoreScreen.GetEditMapName(), mapNamePosition, Color.White);
            }

            if (openingState != OpeningState.Collision)
            {
                DrawInformation(this.ScreenManager.SpriteBatch);
            }

            // The guide sheet is drawn in the editor, and in the tutorial before Floor6. The
            // editor texture holds two stacked halves, and the lower half is shown while orderList
            // is hidden; the tutorial texture is drawn whole.
            if (gameDifficultyLevel == DifficultyMode.Editor || (gameDifficultyLevel == DifficultyMode.Tutorial && FloorManager.floorIndex < FloorIndex.Monster3))
            {
                var tex = editGuideTexture;
                int height = tex.Height / 2;

                if (gameDifficultyLevel == DifficultyMode.Tutorial)
                {
                    tex = howToPlayGuideTexture;
                    height = tex.Height;
                }

                int sourceY = 0;

                if (gameDifficultyLevel == DifficultyMode.Editor && orderList != null && !orderList.IsAppear)
                {
                    sourceY = height;
                }

                var viewport = this.ScreenManager.SpriteBatch.GraphicsDevice.Viewport;
                float centerX = viewport.Width / 2;

                var rect = new Rectangle(0, sourceY, tex.Width, height);
                // The guide is centred horizontally and drawn 120 pixels above the viewport's
                // bottom edge.
                var pos = new Vector2(centerX - tex.Width / 2, this.ScreenManager.GraphicsDevice.Viewport.Height - 120);
                this.ScreenManager.SpriteBatch.Draw(tex, pos, rect, Color.White);
            }

            if (playerNum == 2)
            {
                // In two-player play a 576-pixel vertical divider is drawn 480 pixels right of the
                // display's left edge.
                int x = (int)(DispLeftUp.X + 480);
                DrawRotatedLine(this.ScreenManager.SpriteBatch, x, (int)DispLeftUp.Y, x, (int)DispLeftUp.Y + 576, Color.White, 1);
            }

            // The win signal is drawn only in the ranked modes, never in Tutorial or Editor.
            if (IsUserWon && gameDifficultyLevel != DifficultyMode.Tutorial && gameDifficultyLevel != DifficultyMode.Editor)
            {
                DrawSignal(this.ScreenManager.SpriteBatch);
            }

            if (isAtStartupCountDown == true)
            {
                DrawStartupString(this.ScreenManager.SpriteBatch);
            }

            DrawLevelEndIfNecessary();

            // End flushes the sorted batch before base.Draw runs, so everything above appears
            // under anything the base class draws.
            this.ScreenManager.SpriteBatch.End();

            base.Draw(gameTime);
        }
    }
}
