/*
 * Lets the player pick a map to play or a slot to save it in: cursor index 0 is the current target
 * map, and indexes from 1 up are save slots read through the static HighScoreScreen state.
 * HandleInput moves the cursor and toggles between load and save mode. In save mode it copies the
 * target into a slot, asking first when the slot is used; in load mode it copies a slot into the
 * target and starts GameplayScreen.LoadAssets on a background thread. Each frame Update polls the
 * shared save state to refresh slot names after a save, requests high scores once, and swaps in
 * the gameplay screen when the load thread stops. Draw shows either the slot list or, when a
 * high-score index is given, a single score summary.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Storage;
using System.Threading;

using XnaViewport = Microsoft.Xna.Framework.Graphics.Viewport;

namespace Quarriers
{
    class SaveLoadScreen : GameScreen
    {
        #region Private Values
        SpriteFont font;

        /// <summary>
        /// Set once a gameplay asset load starts; from then on HandleInput ignores all input and
        /// Draw shows the loading text.
        /// </summary>
        bool isLoading = false;

        /// <summary>
        /// Guards Update so HighScoreScreen.LoadHighscores is requested only once while the scores
        /// are not yet loaded.
        /// </summary>
        bool isLoadingHighScores = false;

        /// <summary>
        /// Built in LoadContent and loaded on the background thread; it is added to the
        /// ScreenManager only after that thread stops.
        /// </summary>
        GameplayScreen gameplayScreen;
        DifficultyMode difficultyMode;
        /// <summary>
        /// Runs gameplayScreen.LoadAssets; it is null until LoadResources starts it, and Update
        /// watches its ThreadState.
        /// </summary>
        Thread thread;


        /// <summary>
        /// Cached slot names, one per save slot, refilled from HighScoreScreen in Update; null
        /// until the save data is first available, which Draw shows as all slots empty.
        /// </summary>
        string[] editDataName;

        Texture2D targetTexture;
        Texture2D saveTexture;
        Texture2D messageTexture;
        Texture2D guideTexture;
        Texture2D startTexture;

        /// <summary>
        /// 直近のハイスコア画面のインデックス
        /// </summary>
        int highScoreIndex = -1; // if -1, no high score information. 

        /// <summary>
        /// ハイスコア画面に表示するスコア情報
        /// </summary>
        Score score = new Score();

        /// <summary>
        /// True in save mode, where choosing a slot writes the target map into it instead of
        /// loading from it.
        /// </summary>
        bool isSaveDataSelect = false;
        /// <summary>
        /// Set when this screen asks for a save, and cleared by Update once
        /// HighScoreScreen.IsSaving turns false.
        /// </summary>
        bool isSaving = false;
        /// <summary>
        /// Latch for the thumbstick: a tilt moves the cursor once, and no further move happens
        /// until the stick returns to exactly zero.
        /// </summary>
        bool isThumbSelect = false;

        /// <summary>
        /// Cursor position: 0 is the current target map and a value n from 1 up is save slot n - 1,
        /// so slot indexes are always SelectIndex - 1.
        /// </summary>
        int SelectIndex = 0;
        /// <summary>
        /// Nonzero after a save is requested; Update reads it to refresh the slot names and then
        /// resets it to 0.
        /// </summary>
        int ChangeIndex = 0;

        Message messageBox;

        #endregion

        #region Construction

        /// <summary>
        /// isSave opens the screen in save mode; a highScoreIndex of 0 or more makes Draw show only
        /// the high-score summary.
        /// </summary>
        public SaveLoadScreen(DifficultyMode difficultyMode, Score score, bool isSave, int highScoreIndex)
        {
            this.score = score;
            this.difficultyMode = difficultyMode;
            this.isSaveDataSelect = isSave;

            this.highScoreIndex = highScoreIndex;
        }

        SpriteFont fontScore;
        SpriteFont fontMessage;
        SpriteFont font36px;

        #endregion

        #region Update and Draw

        public override void LoadContent()
        {
            SpriteFont font16px = ScreenManager.Game.Content.Load<SpriteFont>("Fonts/GameScreenFont16px");
            SpriteFont font24px = ScreenManager.Game.Content.Load<SpriteFont>("Fonts/GameScreenFont24px");
            font36px = ScreenManager.Game.Content.Load<SpriteFont>("Fonts/GameScreenFont36px");
            font = Load<SpriteFont>(@"Fonts\MenuFont");

            messageTexture = ScreenManager.Game.Content.Load<Texture2D>("Textures/Message");
            targetTexture = ScreenManager.Game.Content.Load<Texture2D>("Textures/TargetCursor");
            saveTexture = ScreenManager.Game.Content.Load<Texture2D>("Textures/SaveCursor");

            // Built here so LoadResources can hand its LoadAssets to a thread; it is not yet added
            // to the ScreenManager.
            gameplayScreen = new GameplayScreen(difficultyMode, FloorIndex.Jump);
            gameplayScreen.ScreenManager = ScreenManager;

            guideTexture = ScreenManager.Game.Content.Load<Texture2D>("Textures/loadSaveGuidePC");
            startTexture = ScreenManager.Game.Content.Load<Texture2D>("Textures/startGuidePC");

            // Japanese messages use the smaller font.
            if (ScreenManager.language == Language.Japanese)
            {
                fontMessage = font16px;
            }
            else
            {
                fontMessage = font24px;
            }
            fontScore = font16px;

            safeArea = this.SafeArea;

            // The message box is a game component, so it is added to Game.Components to get its
            // own updates.
            messageBox = new Message(this.ScreenManager.Game, messageTexture);
            messageBox.ControllingPlayer = ControllingPlayer;
            this.ScreenManager.Game.Components.Add(messageBox);

            // Starting cursor: in save mode the first blank slot plus 1 for the slot offset (a
            // blank index of 2 puts the cursor on the third slot row); with no high score the
            // first slot; otherwise the target map entry.
            if (isSaveDataSelect)
            {
                SelectIndex = HighScoreScreen.GetBlankIndexSaveMap() + 1;
            }
            else if (highScoreIndex < 0)
            {
                SelectIndex = 1;
            }
            else
            {
                SelectIndex = 0;
            }

            base.LoadContent();
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus,
                                                       bool coveredByOtherScreen)
        {
            // Saveデータロード
            if (editDataName == null || (ChangeIndex > 0 && isSaving == false))
            {
                // While HighScoreScreen.EditData is null, editDataName stays null, so this block
                // runs again next frame until the data appears.
                if (HighScoreScreen.EditData != null)
                {
                    if (editDataName == null)
                    {
                        editDataName = new string[Constants.mapDataSize];
                    }

                    for (int i = 0; i < Constants.mapDataSize; i++)
                    {
                        editDataName[i] = HighScoreScreen.GetSaveMapName(i);
                    }
                }

                // Reset even when nothing was read, so one save request leads to at most one
                // refresh.
                ChangeIndex = 0;
            }

            // save check start

            if (isSaving && !HighScoreScreen.IsSaving)
            {
                isSaving = false;
                isSaveDataSelect = false;
            }

            // save check end


            if (!HighScoreScreen.HighscoreLoaded)
            {
                // High scores must be loaded before the thread check below, which sits in the else
                // branch, can start gameplay.
                if (!isLoadingHighScores)
                {
                    isLoadingHighScores = true;
                    // ControllingPlayer must be set, since Value on a null nullable PlayerIndex
                    // throws.
                    HighScoreScreen.LoadHighscores(ControllingPlayer.Value);
                }
            }
            else if ((thread != null) &&
                     (thread.ThreadState == ThreadState.Stopped) &&
                     (!IsExiting))
            {
                // Exit the Main Menu.
                foreach (GameScreen screen in ScreenManager.GetScreens())
                    screen.ExitScreen();

                // The preloaded gameplay screen replaces every screen that was open.
                ScreenManager.AddScreen(gameplayScreen, ControllingPlayer);
            }

            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
        }

        public override void HandleInput(GameTime gameTime, InputState input)
        {
            // Nothing reacts to input once a gameplay load has started.
            if (!isLoading)
            {
                if (input.IsPauseGame(ControllingPlayer) || 
                    input.IsCancel(ControllingPlayer))
                {
                    // Only outside save mode does this return to the title menu; leaving save mode
                    // is handled by the Escape or B branch below.
                    if (isSaveDataSelect == false)
                    {
                        Exit();
                    }
                }

                // Save If has Messagebox

                if (isSaveDataSelect && messageBox.isEnable)
                {
                    if (messageBox.HandleInput(gameTime, input))
                    {
                        isSaving = true;

                        HighScoreScreen.CopyTargetToSaveMapData(SelectIndex - 1);
                        // ChangeIndex makes Update reload the slot names once the save finishes.
                        ChangeIndex = SelectIndex;
                    }
                    return;
                }

                // normal

                PlayerIndex playerIndex;

                // Cancel

                if (input.IsNewKeyPress(Keys.Escape, ControllingPlayer, out playerIndex) ||
                    input.IsNewButtonPress(Buttons.B, ControllingPlayer, out playerIndex))
                {
                    // Leaving save mode puts the cursor back on the target map entry.
                    if (isSaveDataSelect)
                    {
                        isSaveDataSelect = false;
                        SelectIndex = 0;
                    }
                }

                // Decide

                else if (input.IsNewKeyPress(Keys.Enter, ControllingPlayer, out playerIndex) ||
                         input.IsNewKeyPress(Keys.Space, ControllingPlayer, out playerIndex) ||
                         input.IsNewButtonPress(Buttons.A, ControllingPlayer, out playerIndex))
                {
                    // Enter, Space or A writes to the selected slot in save mode, or loads the
                    // selection otherwise.
                    if (isSaveDataSelect)
                    {
                        if (HighScoreScreen.saveData != null && !isSaving)
                        {
                            // A year of 0 marks an empty slot. Empty slots are written at once,
                            // and used ones ask first. If saveData is null, or a save is still
                            // running, nothing happens.
                            if (HighScoreScreen.saveData.saveMapData[SelectIndex - 1].info.year == 0)
                            {
                                isSaving = true;

                                HighScoreScreen.CopyTargetToSaveMapData(SelectIndex - 1);
                                ChangeIndex = SelectIndex;
                                // After a save into an empty slot the cursor returns to the target
                                // entry.
                                SelectIndex = 0;
                            }
                            else
                            {
                                messageBox.SetString(true,
                                    "Would you like to replace the existing data?",
                                    "", font, true);
                            }
                        }
                    }
                    else
                    {
                        // Load mode copies the chosen slot into the target (index 0 keeps the
                        // current target) and starts the asset load.
                        LoadResources();
                    }
                }

                // Sub Decide

                else if (input.IsNewButtonPress(Buttons.X, ControllingPlayer, out playerIndex) ||
                         input.IsNewKeyPress(Keys.S, ControllingPlayer, out playerIndex))
                {
                    // X or S toggles save mode, putting the cursor on the first slot when entering
                    // and on the target map when leaving.
                    isSaveDataSelect = !isSaveDataSelect;

                    if (isSaveDataSelect)
                    {
                        SelectIndex = 1;
                    }
                    else
                    {
                        SelectIndex = 0;
                    }
                }

                Vector2 thumbstickLeft = input.LeftThumbstick(ControllingPlayer, out playerIndex);
                // The latch clears only when the stick is back at exactly zero, so holding a tilt
                // moves the cursor a single step.
                if (isThumbSelect && thumbstickLeft == Vector2.Zero)
                {
                    isThumbSelect = false;
                }

                if (SelectIndex >= 0)
                {
                    // Down

                    if (input.IsNewKeyPress(Keys.Down, ControllingPlayer, out playerIndex) ||
                        (isThumbSelect == false && thumbstickLeft.Y < 0))
                    {
                        if (!isThumbSelect)
                            isThumbSelect = true;

                        // Down goes no further than index 8.
                        if (SelectIndex < 8)
                        {
                            // Save mode steps through every slot, empty ones included, since any
                            // slot can be written.
                            if (isSaveDataSelect)
                            {
                                SelectIndex++;
                                AudioManager.PlaySound("Select");
                            }
                            else
                            {
                                // Load mode skips empty slots (year 0): it scans from the next
                                // index up to 8 and stays put if none is used. From 0, with
                                // indexes 1 and 2 empty and 3 used, the cursor jumps to 3. The
                                // sound plays only when the cursor moves.
                                int next = SelectIndex;
                                for (int i = SelectIndex + 1; i < 9; i++)
                                {
                                    if (HighScoreScreen.saveData.saveMapData[i - 1].info.year != 0)
                                    {
                                        next = i;
                                        AudioManager.PlaySound("Select");
                                        break;
                                    }
                                }
                                SelectIndex = next;
                            }
                        }
                    }

                    // Up
                    if (input.IsNewKeyPress(Keys.Up, ControllingPlayer, out playerIndex) ||
                        (isThumbSelect == false && thumbstickLeft.Y > 0))
                    {
                        if (!isThumbSelect)
                            isThumbSelect = true;

                        // Up acts only from index 2 upward, so it never reaches the target entry
                        // at 0; that entry is reached through cancel or the save-mode toggle.
                        if (SelectIndex > 1)
                        {
                            if (isSaveDataSelect)
                            {
                                SelectIndex--;
                                AudioManager.PlaySound("Select");
                            }
                            else
                            {
                                // Load mode scans down to index 1 for the nearest used slot, and
                                // stays put if every slot above is empty.
                                int next = SelectIndex;
                                for (int i = SelectIndex - 1; i >= 1; i--)
                                {
                                    if (HighScoreScreen.saveData.saveMapData[i - 1].info.year != 0)
                                    {
                                        next = i;
                                        AudioManager.PlaySound("Select");
                                        break;
                                    }
                                }
                                SelectIndex = next;
                            }
                        }
                    }
                }
            }
            base.HandleInput(gameTime, input);
        }

        /// <summary>
        /// Closes every screen, this one included, and rebuilds the title background and the main
        /// menu.
        /// </summary>
        void Exit()
        {
            foreach (GameScreen screen in ScreenManager.GetScreens())
                screen.ExitScreen();

            ScreenManager.AddScreen(new BackgroundScreen("titleScreen"), ControllingPlayer);
            ScreenManager.AddScreen(new MainMenuScreen(), ControllingPlayer);
        }


        /// <summary>
        /// Closes every screen, shows the win screen with the held score over the pause background,
        /// and stops the music.
        /// </summary>
        void MoveToNextScreen()
        {
            foreach (GameScreen screen in ScreenManager.GetScreens())
                screen.ExitScreen();

            ScreenManager.AddScreen(new BackgroundScreen("pauseBackground"), null);
            ScreenManager.AddScreen(new LevelOverScreen("You Win", null, score, FloorIndex.FloorEnd), ControllingPlayer);
            AudioManager.StopMusic();
        }

        public override void Draw(GameTime gameTime)
        {
            XnaViewport viewport = ScreenManager.GraphicsDevice.Viewport;
            // viewport.Width / 2 is integer division, so an odd width rounds down before becoming
            // a float.
            float halfWidth = viewport.Width / 2;

            var spriteBatch = ScreenManager.SpriteBatch;
            spriteBatch.Begin();

            Vector2 pos = Vector2.Zero;
            Vector2 size = Vector2.Zero;
            string text = "Resent Map Data";
            float posX;
            float left;

            {//一番最近に遊んだマップアウトの表示

                // A fixed sample string sets the cursor width and the row height; every cursor
                // rectangle and the slot row spacing use this size, not the measured name.
                size = font.MeasureString("2012.11.11 11:11(Gamma)");

                posX = viewport.Width / 2;
                // Labels end 30 pixels left of the screen center, where the value column begins.
                left = posX - font.MeasureString(text).X - 30;
                float posY = viewport.Height / 7;

                spriteBatch.DrawString(font, text, new Vector2((int)left, (int)posY), Color.LightBlue);

                // With no high score, the target map row is drawn, highlighted when selected or in
                // save mode, where it is the map being saved.
                if (highScoreIndex < 0)
                {
                    if (SelectIndex == 0 || isSaveDataSelect)
                    {
                        Rectangle cursorRectangle = new Rectangle((int)posX, (int)posY, (int)size.X, (int)size.Y);
                        spriteBatch.Draw(targetTexture, cursorRectangle, Color.White);
                    }

                    spriteBatch.DrawString(font, HighScoreScreen.GetTargetSaveMapName(), new Vector2((int)posX, (int)posY), Color.White);
                }
                else
                {
                    // Indexed by the difficulty's numeric value minus 1, so value 1 shows the
                    // first name; outside 1 to 4, text keeps "HighScore Data" and that label is
                    // drawn again 40 pixels lower.
                    string[] difficultyNames = { "Alpha", "Beta", "Gamma", "Delta" };

                    text = "HighScore Data";

                    spriteBatch.DrawString(font, text, new Vector2(((int)posX), ((int)posY)), Color.White);

                    string timeString = HighScoreScreen.GetTimeString(score.time);
                    int difficulty = (int)difficultyMode - 1;
                    if (0 <= difficulty && difficulty < 4)
                    {
                        text = difficultyNames[difficulty] + "  [Score] " + score.TotalScore + " [Time] " + timeString;
                    }

                    spriteBatch.DrawString(font, text, new Vector2(((int)posX), ((int)posY + 40)), Color.White);

                    // Only the top half of the start guide texture is drawn, centered 110 pixels
                    // above the bottom edge.
                    spriteBatch.Draw(startTexture, new Vector2(spriteBatch.GraphicsDevice.Viewport.Width / 2 - startTexture.Width / 2, spriteBatch.GraphicsDevice.Viewport.Height - 110),
new Rectangle(0,
    0,
    startTexture.Width, startTexture.Height / 2), Color.White);

                    // The high-score view ends the batch here and skips the slot list.
                    spriteBatch.End();
                    return;
                }
            }

            {//Save用 Text

                viewport = ScreenManager.GraphicsDevice.Viewport;
                // Slot rows start a quarter of the way down the screen and are size.Y apart, so
                // slot i sits at posY + size.Y * i.
                float posY = viewport.Height / 4;

                text = "Save Data";

                spriteBatch.DrawString(font, text, new Vector2((int)left, (int)posY), Color.LightBlue);

                // Names
                for (int i = 0; i < Constants.mapDataSize; i++)
                {
                    float x = posX;
                    float y = i;

                    text = "-";

                    // Slot i is selected when SelectIndex is i + 1; the save cursor texture marks
                    // save mode and the target cursor marks load mode.
                    if (SelectIndex == i + 1)
                    {
                        Rectangle cursorRectangle = new Rectangle((int)x, (int)(posY + size.Y * y), (int)size.X, (int)size.Y);
                        if (isSaveDataSelect)
                        {
                            spriteBatch.Draw(saveTexture, cursorRectangle, Color.White);
                        }
                        else
                        {
                            spriteBatch.Draw(targetTexture, cursorRectangle, Color.White);
                        }
                    }

                    pos = new Vector2(x, posY + size.Y * y);
                    // A missing array, a null entry or an empty name each show as "-".
                    if (editDataName != null)
                    {
                        if (editDataName[i] != null)
                        {
                            if (editDataName[i] != string.Empty)
                            {
                                text = editDataName[i];
                            }
                            else
                            {
                                text = "-";
                            }
                        }
                        else
                        {
                            text = "-";
                        }
                    }

                    spriteBatch.DrawString(font, text, pos, Color.White);

                    if (isSaving)
                    {
                        string saveText = "Saving...";

                        Vector2 saveSize = font.MeasureString(saveText);
                        // The saving text is centered and sits four text heights above the bottom
                        // edge.
                        pos = new Vector2((viewport.Width - saveSize.X) / 2, ScreenManager.GraphicsDevice.Viewport.Height - (saveSize.Y * 4));
                        spriteBatch.DrawString(font, saveText, pos, Color.White);
                    }
                }

                //Draw Guide
                Vector2 guideTexturePosition = new Vector2(halfWidth - (guideTexture.Width / 2), ScreenManager.GraphicsDevice.Viewport.Height - 110);
                // The guide texture holds five frames stacked vertically; the top one is used in
                // load mode and the second in save mode.
                int frameHeight = guideTexture.Height / 5;
                int frameTop = 0;
                if (isSaveDataSelect)
                {
                    frameTop = frameHeight;
                }
                // Scaling the color by TransitionAlpha fades the guide along with the screen
                // transition.
                spriteBatch.Draw(guideTexture, guideTexturePosition, new Rectangle(0, frameTop, guideTexture.Bounds.Width, frameHeight), Color.White * TransitionAlpha);

                // Loading shows during the asset load, and also while the slot names are not yet
                // read but a save file exists.
                if (isLoading || (editDataName == null && HighScoreScreen.IsFileExist))
                {
                    string loading = "Loading...";

                    size = font.MeasureString(loading);
                    pos = new Vector2((viewport.Width - size.X) / 2, ScreenManager.GraphicsDevice.Viewport.Height - (size.Y * 4));
                    spriteBatch.DrawString(font, loading, pos, Color.White);
                }

                spriteBatch.End();
            }
        }


        Rectangle safeArea;

        void LoadResources()
        {
            if (gameplayScreen != null)
            {
                bool isCopiable = true;

                // Indexes 1 to 8 are copied into the target first; index 0 leaves isCopiable true
                // and plays the current target as it is. A failed copy leaves isLoading false, so
                // the player can choose again.
                if (1 <= SelectIndex && SelectIndex <= 8)
                    isCopiable = HighScoreScreen.CopySaveMapDataToTarget(SelectIndex - 1);

                if (isCopiable)
                {
                    // TargetMapKind is read after the copy, so it reflects the slot just chosen.
                    gameplayScreen.SetStartInfo(HighScoreScreen.TargetMapKind, 1,
                        new PlayerIndex[1], new DifficultyMode[2] { DifficultyMode.Alpha, DifficultyMode.Beta }, 20, false);
                    // LoadAssets runs off the game thread; Update swaps screens when the thread
                    // stops, and isLoading blocks input until then.
                    thread = new Thread(new ThreadStart(gameplayScreen.LoadAssets));
                    thread.Start();
                    isLoading = true;
                }
            }
        }

        #endregion
    }
}
