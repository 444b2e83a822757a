/*
 * Draws the in-game HUD, the scrolling tile floor, the signal sprite and the aiming lines, shows
 * the end-of-level result, and builds the level's components when the screen loads.
 * CreateGameComponents sets up per-player move areas, the players, the map height (MaxBlockSizeY)
 * and FrameSize, plus the editor palette, then calls CreateWalls to pick how floorMatrix is
 * produced. The draw methods read the state it leaves behind: playerNum, player, floorMatrix,
 * DispLeftUp, FrameSize, MaxBlockSizeY, ScalePos and IsDispInformation. DrawLevelEndIfNecessary
 * uses isEndSet so its sound and message box run once per level end.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using System.Xml.Linq;

namespace Quarriers
{
	public partial class GameplayScreen : GameScreen
	{
		#region Drawing
		/// <summary>
		/// Draws one HUD block per player. When IsDispInformation is set, it shows hearts, ammo
		/// and, outside the editor, the height scale and a panel. Otherwise it shows only a
		/// different panel slice with the player's name.
		/// </summary>
		private void DrawInformation(ScaledSpriteBatch spriteBatch)
		{
			int halfScreenWidth = spriteBatch.GraphicsDevice.Viewport.Width / 2;
			
			for (int i = 0; i < playerNum; i++)
			{
				// The panel sits flush with the right edge of the 960-pixel play area. With two
				// players, player 0's panel moves 480 left so that each half of the split screen
				// has its own panel.
				Vector2 panelPosition = new Vector2(DispLeftUp.X+960-informationTexture.Width, DispLeftUp.Y);

				if (playerNum == 2 && i == 0) panelPosition.X -= 480;

				int ofs = i * BlockPixel * 10;
				//タイル数が20なので　10タイルあたりの描画のため
				// なので算出式が　20 * 48 / 2 / 48　なので　

				if (IsDispInformation[i])
				{
					Rectangle dispLifeRect = Rectangle.Empty;
					float hPos = DispLeftUp.Y + 10;
					// One heart per HP point, spaced 30 pixels apart. HP of zero or less draws no
					// hearts.
					for (int j = 0; j < player[i].HP; j++)
					{
						dispLifeRect = new Rectangle((int)DispLeftUp.X + 10 + 30 * j + ofs, (int)hPos, lifeTexture.Width, lifeTexture.Height);
						spriteBatch.Draw(lifeTexture, dispLifeRect, Color.White);
					}
					dispLifeRect = new Rectangle((int)DispLeftUp.X + 160 + ofs, (int)DispLeftUp.Y + 10, gunTexture.Width, gunTexture.Height);
					spriteBatch.Draw(gunTexture, dispLifeRect, Color.White);
					spriteBatch.DrawString(font16px, player[i].BulletNum.ToString(), new Vector2(DispLeftUp.X + 195 + ofs, hPos - 5), Color.White);
					if (gameDifficultyLevel != DifficultyMode.Editor)
					{
						// A single player uses ScalePos[1], the right-hand scale, because the lone
						// panel sits on the right edge.
						if (playerNum == 1)
						{
							spriteBatch.Draw(scaleTexture, ScalePos[1], ScaleSrcRect, Color.White);
							// The marker's Y is the player's world Y divided by FrameSize, which
							// squeezes the whole map height onto the scale. Only the right half of
							// playerTexture is drawn, at 0.7 scale.
							Vector2 pPos = new Vector2(ScalePos[1].X, DispLeftUp.Y + (int)(player[0].Position.Y / FrameSize) - playerTexture.Height / 2);
							int width = playerTexture.Width / 2;
							spriteBatch.Draw(playerTexture, pPos, new Rectangle(width, 0, width, playerTexture.Height), Color.White, 0,Vector2.Zero, 0.7f, SpriteEffects.None, 0.1f);

						}
						else
						{
							spriteBatch.Draw(scaleTexture, ScalePos[i], ScaleSrcRect, Color.White);
							Vector2 pPos = new Vector2(ScalePos[i].X, DispLeftUp.Y + (int)(player[i].Position.Y / FrameSize) - playerTexture.Height / 2);
							int width = playerTexture.Width / 2;
							spriteBatch.Draw(playerTexture, pPos, new Rectangle(width, 0, width, playerTexture.Height), Color.White, 0, Vector2.Zero, 0.7f, SpriteEffects.None, 0.1f);
						}

						
					}

					if (gameDifficultyLevel != DifficultyMode.Editor)
					{
						// informationTexture is cut into quarter-height strips. Panels with
						// information use the second strip, and the branch below uses the first.
						dispLifeRect = new Rectangle(0, informationTexture.Height / 4, informationTexture.Width, informationTexture.Height/4);
						spriteBatch.Draw(informationTexture, panelPosition, dispLifeRect, Color.White);
						if (playerNum == 2)
						{
							float nameWidth = font16px.MeasureString(playerNames[i]).X;
							// Centres the name horizontally on the panel, 40 pixels below its top.
							Vector2 pPos = new Vector2(panelPosition.X+ informationTexture.Width/2-nameWidth/2f, panelPosition.Y+40);
							spriteBatch.DrawString(font16px, playerNames[i], pPos, Color.White);

						}
					}
				}
				else
				{
					Rectangle dispLifeRect = new Rectangle(0,0, informationTexture.Width, informationTexture.Height / 4);
					spriteBatch.Draw(informationTexture, panelPosition, dispLifeRect, Color.White);
					if (playerNum == 2)
					{
						float nameWidth = font16px.MeasureString(playerNames[i]).X;
						Vector2 pPos = new Vector2(panelPosition.X + informationTexture.Width / 2 - nameWidth / 2f, panelPosition.Y + 40);
						spriteBatch.DrawString(font16px, playerNames[i], pPos, Color.White);
					}
				}
			}
		}
		/// <summary>
		/// leftup is the scroll position in pixels. It gives the first tile row and column and a
		/// sub-tile remainder that is subtracted so tiles move smoothly. For example, leftup.Y =
		/// 100 with 48-pixel tiles gives startTileY 2 and offsetY 4, so the first row is drawn 4
		/// pixels above basePos.Y.
		/// </summary>
		private void DrawBackGround(ScaledSpriteBatch spriteBatch,Vector2 basePos,Vector2 leftup,int matrixWidth)
		{
			float width = TileWidth;
			float height = TileHeight;

			int startTileX = (int)(leftup.X / (int)width);
			int startTileY = (int)(leftup.Y / (int)height);

			int hMax = matrixWidth;
			int vMax = 13;

			float offsetX = (leftup.X % (int)width);
			float offsetY = (leftup.Y % (int)height);

			if (startTileX + hMax > 20)hMax = matrixWidth - startTileX;
			// Up to 13 rows are drawn. Near the bottom, the count is clamped so that at most one
			// row past the end of floorMatrix is drawn, and that row gets the default tile below.
			if (startTileY + vMax > MaxBlockSizeY) vMax = MaxBlockSizeY - startTileY + 1;
			
			

			for (int x = startTileX; x < startTileX + hMax; x++)
			{
				for (int y = startTileY; y < startTileY + vMax; y++)
				{
					Rectangle dispRect = new Rectangle((int)(basePos.X + x * width - offsetX), (int)(basePos.Y  + (y - startTileY) * height - offsetY), (int)width, (int)height);
					int floorType = 2;										//マップチップの種類
					int floorTextureIndex = 0;								//マップチップの
					// Rows at or beyond MaxBlockSizeY have no matrix entry, so they keep floorType
					// 2 and index 0.
					if (y < MaxBlockSizeY)
					{
						floorType = (floorMatrix[y, x] & 0xF0) >> 4 ;	//上位4bitを取り出した値
						floorTextureIndex = (floorMatrix[y, x] & 0xF);	//下位4bit
					}

					// The high nibble picks the sheet row and the low nibble the column. A cell of
					// 0x23 takes the sheet cell at column 3, row 2. Sheet cells are sized by
					// wallWidth/wallHeight, while screen tiles use TileWidth/TileHeight.
					Rectangle cutRect = new Rectangle((int)(wallWidth * floorTextureIndex), (int)(wallHeight * floorType), (int)wallWidth, (int)wallHeight);//下位4bitが横のインデックスを示すように

					spriteBatch.Draw(background, dispRect, cutRect, Color.White, 0, Vector2.Zero, SpriteEffects.None, 1f);
				}
			}
		}

		/// <summary>
		/// Draws the signal sprite in screen space. In two-player mode it is clipped to the half
		/// that belongs to the relevant player, and it is hidden once either player has no HP left.
		/// </summary>
		private void DrawSignal(ScaledSpriteBatch spriteBatch)
		{
			if (playerNum == 2)
			{
				if (player[0].HP <= 0 || player[1].HP <= 0) return;

			}
			bool isSecond = false;
			if (isUserWon[1]) isSecond = true;
			Rectangle sourceRect = signalTexture.Bounds;
			// When player 2 has won, the position is mapped through the second player's view.
			Vector2 pos = GetDisplayPosition(new Vector2(signalRect.X, signalRect.Y), isSecond);
			
			
			float cutWidth = 0;
			float width = signalRect.Width;
				
			// When the second player has won, the signal is drawn in the right half. Any part left
			// of the screen centre is cut off, and the source rectangle is cropped by the same
			// proportion. For example, with a 100-wide signalRect, a 200-wide texture and 30
			// pixels past the centre, sourceRect.X becomes 60.
			if (isUserWon[1])
			{
				float centerX =spriteBatch.GraphicsDevice.Viewport.Width / 2;
				if (pos.X < centerX)
				{
					cutWidth = centerX - pos.X;
					sourceRect.X = (int)(signalTexture.Width * cutWidth / signalRect.Width);
					sourceRect.Width =sourceRect.Width- sourceRect.X;
					pos.X = centerX;
					width = signalRect.Width - cutWidth;
				}
			}
			else if (playerNum == 2)
			{
				// In two-player mode without a player-2 win, any part past the centre line is cut.
				// For example, a 100-wide signalRect starting 40 pixels left of centre with a
				// 200-wide texture gives width 40 and a source width of 80.
				float centerX = spriteBatch.GraphicsDevice.Viewport.Width / 2;
				if (pos.X + signalRect.Width > centerX)
				{
					width=centerX-pos.X;
					sourceRect.Width = (int)(signalTexture.Width * width / signalRect.Width);
				}

			}
			spriteBatch.Draw(signalTexture, new Rectangle((int)pos.X, (int)pos.Y, (int)width, signalRect.Height), sourceRect, Color.White);
		}

		private void DrawLine(ScaledSpriteBatch spriteBatch,Vector2 startPos, Vector2 endPos,int targetPlayer)
		{
			if (endPos != Vector2.Zero)//ゼロだと線がたくさん描かれてしまった。
			{
				bool isSecond = false;
				if (targetPlayer == 1) isSecond = true;
				Vector2 pos = GetDisplayPosition(startPos, isSecond);
				// Only the start point is converted to display coordinates, and endPos is passed
				// unchanged. The returned angle is stored in the player's RA.
				player[targetPlayer].RA=DrawRotatedLine(spriteBatch,(int)pos.X , (int)pos.Y , (int)endPos.X , (int)endPos.Y , Color.White, DrawLineWidth);
			}
		}

		/// <summary>
		/// Draws the line by stretching lineTexture to length × lineWidth and rotating it about
		/// lineCenter. It returns the rotation in radians.
		/// </summary>
		private double DrawRotatedLine(ScaledSpriteBatch spriteBatch,int x1, int y1, int x2, int y2, Color lineColor, int lineWidth)
		{
			double length = 0;
			double angle = 0;
			int dx = 0;
			int dy = 0;
			dx = x2 - x1;
			dy = y2 - y1;
			length = Math.Sqrt(dx * dx + dy * dy);//斜辺を求めます。

			// Asin alone only covers -π/2..π/2, so leftward lines use π − asin. For dx = -3, dy =
			// 4: length 5, asin(0.8) ≈ 0.927, angle ≈ 2.214.
			if (dx <= 0)
			{
				angle = Math.PI - Math.Asin(dy/length);
			}
			else
			{
				angle = Math.Asin(dy / length);
			}
			// lineDrawArea is a shared field, overwritten on every call.
			lineDrawArea.X = x1;
			lineDrawArea.Y = y1;
			lineDrawArea.Width = (int)(length);
			lineDrawArea.Height = lineWidth;

			spriteBatch.Draw(lineTexture, lineDrawArea,lineSrcArea, lineColor,(float)angle, lineCenter,SpriteEffects.None, 0.0f);
			

			return angle;
		}

		#endregion

		#region Level End


		

		/// <summary>
		/// Runs every frame while the level has ended and the user hasn't asked to exit. It
		/// rebuilds the result text each time, but sounds and the message box are set up only on
		/// the first pass through isEndSet.
		/// </summary>
		private void DrawLevelEndIfNecessary()
		{
			if (isLevelEnd)
			{
				string resultStr = String.Empty;
				if (!userInputToExit)
				{
					if (IsUserWon)
					{
						if (ScreenManager.language == Language.English)
						{
							resultStr = "LEVEL CLEARED!";
						}
						else
						{
							resultStr = "ステージクリア！";
						}
						//クリアしたことを知らせる処理
						SetClearInfo(gameDifficultyLevel, floorIndex);
					}
					else
					{
						if (ScreenManager.language == Language.English)
						{
							resultStr = "You are defeated.";
						}
						else
						{
							resultStr = "脱出に失敗した。";
						}

					}
					if (playerNum == 2)
					{
						string winnerName = "";
						
						// The first player found with HP ≤ 0 makes the other one the winner and
						// stops the search. Otherwise, a player whose isUserWon flag is set wins.
						// If neither applies, winnerName stays empty.
						for (int i = 0; i < 2; i++)
						{

							if (player[i].HP <= 0)
							{
								if (i == 0) winnerName = playerNames[1];
								if (i == 1) winnerName = playerNames[0];
								break;
							}
							else if (isUserWon[i])
							{
								winnerName = playerNames[i];
							}
							
						}
						if (ScreenManager.language == Language.English)
						{
							resultStr = "Winner is " + winnerName + "!";
						}
						else
						{
							resultStr = winnerName+"の勝利！";
						}
					}
					if (!isEndSet)
					{
						
						isEndSet = true;
						AudioManager.StopSounds();
						if (IsUserWon)
						{
							// Tutorial and Editor clears share the ClearTutorial jingle. In
							// two-player mode a loss also plays ClearTutorial rather than Defeat.
							if (gameDifficultyLevel == DifficultyMode.Tutorial || gameDifficultyLevel == DifficultyMode.Editor)
							{
								AudioManager.PlaySound("ClearTutorial");
							}
							else
							{
								AudioManager.PlaySound("Clear");
							}
						}
						else
						{
							if (playerNum == 2)
							{
								AudioManager.PlaySound("ClearTutorial");
							}
							else
							{
								AudioManager.PlaySound("Defeat");
							}
						}
						// Japanese text uses fontMenuJpn; every other language uses font36px.
						if (ScreenManager.language == Language.Japanese)
						{
							messageBox.SetString(true, resultStr, null, fontMenuJpn, false);
						}
						else
						{
							messageBox.SetString(true, resultStr, null, font36px, false);
						}
					}
				}
			}
		}

		

		/// <summary>
		/// Records a clear in the save data. Nothing happens when saveData is null. For Alpha, Beta
		/// and Gamma, the flag is set and saved only on the first clear, when it is still 0.
		/// </summary>
		private void SetClearInfo(DifficultyMode difficulty,FloorIndex floorIndex)
		{
			
			if (HighScoreScreen.saveData != null)
			{
				if (difficulty == DifficultyMode.Tutorial)
				{
					HighScoreScreen.SetTutorialClearInfo(floorIndex);
				}
				if (difficulty == DifficultyMode.Alpha && HighScoreScreen.saveData.clearInfo.alpha == 0)
				{
					HighScoreScreen.saveData.clearInfo.alpha = 1;
					HighScoreScreen.SaveHighscore(ControllingPlayer);
				}

				if (difficulty == DifficultyMode.Beta && HighScoreScreen.saveData.clearInfo.beta == 0)
				{
					HighScoreScreen.saveData.clearInfo.beta = 1;
					HighScoreScreen.SaveHighscore(ControllingPlayer);
				}

				if (difficulty == DifficultyMode.Gamma && HighScoreScreen.saveData.clearInfo.gamma == 0)
				{
					HighScoreScreen.saveData.clearInfo.gamma = 1;
					HighScoreScreen.SaveHighscore(ControllingPlayer);
				}

				if (gameDifficultyLevel == DifficultyMode.Delta && HighScoreScreen.saveData.clearInfo.delta == 0)
				{
					HighScoreScreen.saveData.clearInfo.delta = 1;
					HighScoreScreen.SaveHighscore(ControllingPlayer);
				}
			}
			
		}
		#endregion

		#region Handle Input

		/// <summary>
		/// Pauses the running sounds, then pushes the pause background before the pause screen. It
		/// also disables the message box while paused.
		/// </summary>
		private void PauseCurrentGame()
		{
			AudioManager.PauseResumeSounds(false);
			AudioManager.PlaySound("Pause");
			ScreenManager.AddScreen(new BackgroundScreen("pauseBackground"), ControllingPlayer);
			ScreenManager.AddScreen(new PauseScreen(playerNum, gameDifficultyLevel), ControllingPlayer);
			messageBox.isEnable = false;
		}

		#endregion

		#region Private Methods

		/// <summary>
		/// Each Definition element gives an alias, a sheet asset, the frame size and the sheet
		/// grid. SubDefinition (frame range), Speed (milliseconds per frame) and OffsetX/OffsetY
		/// together are optional. A missing required attribute or a non-numeric value throws.
		/// </summary>
		private void LoadAnimationFromXML()
		{
			XDocument levelAnimationsDefinition = XDocument.Load("Content/Textures/AnimationsDefinition.xml");
			XName xName = XName.Get("Definition");
			IEnumerable<XElement> xDefinitions = levelAnimationsDefinition.Document.Descendants(xName);
			foreach (XElement definition in xDefinitions)
			{
				String aliasName = definition.Attribute("Alias").Value;
				Texture2D animationTexture = ScreenManager.Game.Content.Load<Texture2D>(definition.Attribute("SheetName").Value);
				Point frameSize = new Point();
				frameSize.X = int.Parse(definition.Attribute("FrameWidth").Value);
				frameSize.Y = int.Parse(definition.Attribute("FrameHeight").Value);
				Point sheetSize = new Point();
				sheetSize.X = int.Parse(definition.Attribute("SheetColumns").Value);
				sheetSize.Y = int.Parse(definition.Attribute("SheetRows").Value);
				ScaledAnimation animation = new ScaledAnimation(animationTexture, frameSize, sheetSize);
				if (definition.Element("SubDefinition") != null)
				{
					int startFrame = int.Parse(definition.Element("SubDefinition").Attribute("StartFrame").Value);
					int endFrame = int.Parse(definition.Element("SubDefinition").Attribute("EndFrame").Value);
					animation.SetSubAnimation(startFrame, endFrame);
				}
				if (definition.Attribute("Speed") != null)
				{
					animation.SetFrameInterval(TimeSpan.FromMilliseconds(Double.Parse(definition.Attribute("Speed").Value)));
				}
				if (definition.Attribute("OffsetX") != null && definition.Attribute("OffsetY") != null)
				{
					animation.Offset = new Vector2(Int32.Parse(definition.Attribute("OffsetX").Value), Int32.Parse(definition.Attribute("OffsetY").Value));
				}
				this.animations.Add(aliasName, animation);
			}
		}


		private void CreateGameComponents()
		{
			ScaledSpriteBatch spriteBatch = ScreenManager.SpriteBatch;
			Vector2 sFactor = spriteBatch.ScaleVector * safeScale;

			Rectangle dispArea = new Rectangle((int)safeVector.X, (int)safeVector.Y,
				(int)(SafeArea.Width * safeScale.X / DispScale.X), (int)(SafeArea.Height * safeScale.Y / DispScale.Y));
			int width = 960;
			
			// Splits the 960-pixel width among players. With two players the slices are 480 wide
			// at x 0 and 480. With one player there is a single 960 slice at x 0.
			int sliceWidth = 960 / playerNum;


			for (int i = 0; i < playerNum; i++)
			{
				
				moveArea[i] = new Rectangle(i * (width - sliceWidth), (int)DispLeftUp.Y, sliceWidth, 576);
				
				
			}


			bool moveable = true;
			// In Editor and Tutorial the player starts unable to move, and the opening sequence
			// skips straight to StartMusic.
			if(gameDifficultyLevel == DifficultyMode.Editor || gameDifficultyLevel == DifficultyMode.Tutorial)
			{
				moveable = false;
				openingState = OpeningState.StartMusic;
			}
			player = new Player[playerNum];
			for (int i = 0; i < playerNum; i++)
			{
				if (playerNum == 1)
				{
					// In single-player mode the player's colour comes from the difficulty level.
					playerColor[i] = gameDifficultyLevel;
				}
				
				player[i] = new Player(ScreenManager.Game, this, playerTexture, moveable,i,playerColor[i]);
				player[i].AnimationDefinitions = animations;
				player[i].HP = 4;

				ScreenManager.Game.Components.Add(player[i]);
			}

			if (gameDifficultyLevel == DifficultyMode.Editor)
			{
				// Editor and Tutorial place player 0 at tile (3, 10) and use a fixed 13-row map
				// with FrameSize 1.
				player[0].SetPosition(new Vector2(WallWidth * 3 , WallHeight *  10));//プレイヤーの位置設定
				MapLeftUp[0].Y = 0;
				FrameSize = 1;
				MaxBlockSizeY = 13;

				// Builds the editor's item palette in the order the items are added, drawn above
				// other components at DrawOrder 12000.
				orderList = new OrderList(ScreenManager.Game, this, itemListTexture, DispLeftUp);
				orderList.DrawOrder =12000;
				orderList.Add(OrderKind.Player); 
				orderList.Add(OrderKind.Teleporter);
				orderList.Add(OrderKind.Battery);
				orderList.Add(OrderKind.Energy);
				orderList.Add(OrderKind.Monster);
				orderList.Add(OrderKind.Block);
				orderList.Add(OrderKind.HardBlock);
				orderList.Add(OrderKind.None);
				orderList.Add(OrderKind.Rock);
				orderList.Add(OrderKind.Increase);
				orderList.IsAppear = true;

				IsDispInformation[0] = true;
				ScreenManager.Game.Components.Add(orderList);
			}
			else if (gameDifficultyLevel == DifficultyMode.Tutorial)
			{
				player[0].SetPosition(new Vector2(WallWidth * 3, WallHeight * 10));//プレイヤーの位置設定
				MapLeftUp[0].Y = 0;
				FrameSize = 1;
				MaxBlockSizeY = 13;
				IsDispInformation[0] = true;
			}
			else
			{
				// The map is 12 × FrameSize rows tall. Players start two rows above the bottom, in
				// columns 3 and 13. For example, FrameSize 2 gives 24 rows, a start row of 22, and
				// DefaultPoints (3,22) and (13,22).
				MaxBlockSizeY = 6 * FrameSize * 2;
				for (int i = 0; i < playerNum; i++)
				{
					
					player[i].SetPosition(new Vector2(WallWidth * (3 + i * 10), WallHeight * ((FrameSize * 6) * 2 - 2)));
					player[i].DefaultPoint = new Point(3 + i * 10, FrameSize * 6 * 2 - 2);
				}
				MapLeftUp[0].Y = 576;
				MapLeftUp[1].Y = 576;
				MapLeftUp[1].X = 480;
				IsDispInformation[0] = false;
				IsDispInformation[1] = false;
				float y = 576;
				// The scale image skips its top 384/FrameSize pixels and is shifted down by the
				// same amount. With FrameSize 2, the source starts at y 192 and is 384 tall.
				// ScalePos[0] is 480 left of ScalePos[1].
				float height = 384 / FrameSize;
				ScaleSrcRect = new Rectangle(0, (int)height, scaleTexture.Width, (int)(y - height));
				ScalePos[0] = new Vector2(DispLeftUp.X + 960 - scaleTexture.Width - 480, DispLeftUp.Y + height);
				ScalePos[1] = new Vector2(DispLeftUp.X + 960 - scaleTexture.Width , DispLeftUp.Y + height);

			}
			// Called after FrameSize and MaxBlockSizeY are set, so the map setup sees the final
			// values.
			CreateWalls(dispArea);
			messageBox = new Message(ScreenManager.Game, baseBackGround);
			messageBox.IsDispFrame = true;
			ScreenManager.Game.Components.Add(messageBox);
			if (gameDifficultyLevel == DifficultyMode.Editor)
			{
				// The editor shows an input box for the map name, 100 pixels right of centre, with
				// its cursor hidden.
				this.mapNamePosition = new Vector2(ScreenManager.GraphicsDevice.Viewport.Width / 2 + 100, 90);
				inputBox = new InputBox(ScreenManager.Game, mapNamePosition, HighScoreScreen.GetEditMapName(), font16px, ControllingPlayer, Language.English);
				ScreenManager.Game.Components.Add(inputBox);
				inputBox.IsDispCursor = false;
			}
}

		/// <summary>
		/// Sets the floor index, falling back to FloorIndex.Jump when FloorInfo has no entry for
		/// it. It then fills floorMatrix according to the mode: an empty editor map with edit
		/// objects, the tutorial, saved map data when present, a match map for two players, or a
		/// generated map.
		/// </summary>
		private void CreateWalls(Rectangle safeArea)
		{
			ScaledSpriteBatch spriteBatch = (ScaledSpriteBatch)ScreenManager.Game.Services.GetService(typeof(ScaledSpriteBatch));
			Vector2 sFactor = ScreenManager.SpriteBatch.ScaleVector * safeScale;
			FloorManager.floorIndex = floorIndex;
			if (!FloorManager.FloorInfo.ContainsKey((FloorIndex)FloorManager.floorIndex))
			{
				FloorManager.floorIndex = FloorIndex.Jump;//適当に入れた
			}
			if (gameDifficultyLevel == DifficultyMode.Editor)
			{
				 floorMatrix = SetupMap("");
				CreateEditObject();
			}
			else if (gameDifficultyLevel == DifficultyMode.Tutorial)
			{

				StartTutorial();
			}
			else
			{
				//2バイト データが入ってる
				if (HighScoreScreen.TargetMapData != null)
				{
					floorMatrix = RestoreMap(gameDifficultyLevel);
				}
				else if (playerNum == 2)
				{
					floorMatrix = GenerateMapMatch(gameDifficultyLevel);
				}
				else
				{
					floorMatrix = GenerateMap(gameDifficultyLevel);
				}
			
			}

		}

		#endregion

	}
}
