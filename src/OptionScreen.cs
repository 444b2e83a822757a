/*
 * A pop-up options menu with six rows (high scores, sound effect volume, music volume, music
 * track, fall animation, exit) edits the shared HighScoreScreen.saveData.config in place.
 * HandleInput moves a wrapping cursor with keys or the left stick, steps the selected setting with
 * Left and Right, and plays a preview sound for each change. Leaving through Exit or cancel saves
 * the high score file when the snapshot taken in the constructor differs from the live config,
 * then replaces every screen with the title menu. Draw lays the rows out on a fixed grid of line
 * slots scaled by the sprite batch.
 */
using System;
using System.Xml.Serialization;
using System.Reflection;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;

namespace Quarriers
{
    #region OptionScreen
    /// <summary>
    /// The options screen is brought up over the top of the main menu
    /// screen, and gives the user a chance to configure the game
    /// in various hopefully useful ways.
    /// </summary>
    class OptionScreen : MenuScreen
    {
        #region Fields

        /// <summary>
        /// The background texture is chosen by name in LoadContent; selectTexture is stretched
        /// behind the selected row as the cursor.
        /// </summary>
        Texture2D background, selectTexture;
        string backgroundName;
        SpriteFont font14px;
        Rectangle safeArea;
        float textAlpha = 0;
        string version;

        /// <summary>
        /// Set by any navigation input so a held stick moves the cursor or a value only once; it
        /// clears only when the stick reads exactly zero.
        /// </summary>
        bool isThumbSelect = false;
        /// <summary>
        /// Row index 0 to 5, matching the order of rows in Draw; up and down wrap at both ends.
        /// </summary>
        int selectIndex = 0;

        /// <summary>
        /// Snapshot of language and both volumes at open time, compared with the live config on
        /// leaving to decide whether to save.
        /// </summary>
        SaveConfig beforeConfig;
        #endregion

        #region Initialization

        public OptionScreen(string backgroundName, PlayerIndex playerIndex)
            : base(string.Empty)
        {
            IsPopup = true;

            this.backgroundName = backgroundName;

            ControllingPlayer = playerIndex;

            // Values are copied field by field into a new SaveConfig, so later edits to the live
            // config do not change this snapshot.
            beforeConfig = new SaveConfig();
            beforeConfig.language = HighScoreScreen.saveData.config.language;
            beforeConfig.seVolume = HighScoreScreen.saveData.config.seVolume;
            beforeConfig.bgmVolume = HighScoreScreen.saveData.config.bgmVolume;

            // The assembly version is formatted by Version.ToString as dotted numbers and shown at
            // the bottom of the menu.
            version = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();
        }

        /// <summary>
        /// Load graphics content for the screen
        /// </summary>
        public override void LoadContent()
        {
            // The menu sound plays as the screen loads, before its textures are fetched.
            AudioManager.PlaySound("menu");

            // The background path is built from the name given to the constructor under
            // Textures/Backgrounds/.
            background = ScreenManager.Game.Content.Load<Texture2D>("Textures/Backgrounds/" + backgroundName);
            font14px = ScreenManager.Game.Content.Load<SpriteFont>("Fonts/GameScreenFont14px");

            safeArea = SafeArea;

            selectTexture = ScreenManager.Game.Content.Load<Texture2D>("Textures/SaveCursor");

            base.LoadContent();
        }

        #endregion

        #region Handle Input

        /// <summary>
        /// Responds to user input.
        /// </summary>
        public override void HandleInput(GameTime gameTime, InputState input)
        {
            PlayerIndex playerIndex;
            bool isCancel = false;

            // Cancel
            if (input.IsEnter(ControllingPlayer))
            {
                // Enter on the Exit row is handled like cancel; Enter on the HighScores row opens
                // high scores unless the game is a trial PC build, which Draw also shows by
                // graying that label.
                if (selectIndex == 5)
                {
                    isCancel = true;
                }
                else if (selectIndex == 0 && !ScreenManager.IsTrialPC)
                {
                    HighScoresMenuEntrySelected(null, null);
                }
            }
            if (input.IsCancel(ControllingPlayer))
            {
                isCancel = true;
            }

            if (isCancel)
            {
                // The comparison uses the != operator between the snapshot and the live config
                // object.
                if (beforeConfig != HighScoreScreen.saveData.config)
                {
                    // Save high score file
                    HighScoreScreen.SaveHighscore(ControllingPlayer);
                }
                // Leaving exits all screens and rebuilds the title menu.
                GoTitleScreen();
            }

            // Analog Stick
            Vector2 currentAnalogStick = input.LeftThumbstick(ControllingPlayer, out playerIndex);
            // Only a stick back at exactly zero re-arms stick input; a small drift keeps it
            // latched.
            if (isThumbSelect && currentAnalogStick == Vector2.Zero)
            {
                isThumbSelect = false;
            }

            // Down
            if (input.IsNewKeyPress(Keys.Down, ControllingPlayer, out playerIndex) ||
                !isThumbSelect && currentAnalogStick.Y < 0)
            {
                if (!isThumbSelect)
                {
                    isThumbSelect = true;
                }
                // Playing sounds are stopped so the select sound is heard alone, which also cuts a
                // music track being previewed.
                AudioManager.StopSounds();
                AudioManager.PlaySound("Select");
                selectIndex++;
                // Wrapping example: moving down from Exit (5) gives 6, which resets to HighScores
                // (0).
                if (selectIndex >= 6)
                {
                    selectIndex = 0;
                }
            }

            // Up
            if (input.IsNewKeyPress(Keys.Up, ControllingPlayer, out playerIndex) ||
                !isThumbSelect && currentAnalogStick.Y > 0)
            {
                if (!isThumbSelect)
                {
                    isThumbSelect = true;
                }
                AudioManager.StopSounds();
                AudioManager.PlaySound("Select");
                selectIndex--;
                // Moving up from HighScores (0) gives -1, which wraps to Exit (5).
                if (selectIndex < 0)
                {
                    selectIndex = 5;
                }
            }

            // Right
            if (input.IsNewKeyPress(Keys.Right, ControllingPlayer, out playerIndex) ||
                !isThumbSelect && currentAnalogStick.X > 0)
            {
                if (!isThumbSelect)
                {
                    isThumbSelect = true;
                }
                if (selectIndex == 1)
                {
                    // Both volumes are capped at 5; a sample sound plays at the new level so the
                    // change can be heard.
                    if (HighScoreScreen.saveData.config.seVolume < 5)
                    {
                        HighScoreScreen.saveData.config.seVolume++;
                        AudioManager.PlaySound("Jump", HighScoreScreen.saveData.config.seVolume);
                    }
                }
                else if (selectIndex == 2)
                {
                    if (HighScoreScreen.saveData.config.bgmVolume < 5)
                    {
                        HighScoreScreen.saveData.config.bgmVolume++;
                        AudioManager.PlaySound("warning", HighScoreScreen.saveData.config.bgmVolume);
                    }
                }
                else if (selectIndex == 3)
                {
                    // The track number stays in 0 to 2; changing it stops all sound and plays the
                    // newly selected track at the current music volume.
                    if (HighScoreScreen.saveData.config.bgmNo < 2)
                    {
                        HighScoreScreen.saveData.config.bgmNo++;
                        AudioManager.StopSounds();
                        AudioManager.PlaySound(AudioManager.GetBGMName(HighScoreScreen.saveData.config.bgmNo),
                        HighScoreScreen.saveData.config.bgmVolume);
                    }
                }
                else if (selectIndex == 4)
                {
                    // Right turns fall animation OFF (0), matching Draw, where OFF sits to the
                    // right of ON; Right on an OFF value does nothing.
                    if (HighScoreScreen.saveData.config.fallAnimation == 1)
                    {
                        HighScoreScreen.saveData.config.fallAnimation = 0;
                    }
                }
            }

            // Left
            if (input.IsNewKeyPress(Keys.Left, ControllingPlayer, out playerIndex) ||
                !isThumbSelect && currentAnalogStick.X < 0)
            {
                if (!isThumbSelect)
                {
                    isThumbSelect = true;
                }
                if (selectIndex == 1)
                {
                    // Volumes never go below 0, and each step down replays the same sample sound
                    // as Right.
                    if (HighScoreScreen.saveData.config.seVolume > 0)
                    {
                        HighScoreScreen.saveData.config.seVolume--;
                        AudioManager.PlaySound("Jump", HighScoreScreen.saveData.config.seVolume);
                    }
                }
                else if (selectIndex == 2)
                {
                    if (HighScoreScreen.saveData.config.bgmVolume > 0)
                    {
                        HighScoreScreen.saveData.config.bgmVolume--;
                        AudioManager.PlaySound("warning", HighScoreScreen.saveData.config.bgmVolume);
                    }
                }
                else if (selectIndex == 3)
                {
                    if (HighScoreScreen.saveData.config.bgmNo > 0)
                    {
                        HighScoreScreen.saveData.config.bgmNo--;
                        AudioManager.StopSounds();
                        AudioManager.PlaySound(AudioManager.GetBGMName(HighScoreScreen.saveData.config.bgmNo),
                        HighScoreScreen.saveData.config.bgmVolume);
                    }
                }
                else if (selectIndex == 4)
                {
                    // Left turns fall animation ON (1), the option drawn on the left.
                    if (HighScoreScreen.saveData.config.fallAnimation == 0)
                    {
                        HighScoreScreen.saveData.config.fallAnimation = 1;
                    }
                }
            }
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
        }

        /// <summary>
        /// When the user cancels the options screen, go back to the title screen.
        /// </summary>
        protected override void OnCancel(PlayerIndex playerIndex)
        {
            // Cancelling through this path goes straight to the title screen without the save
            // check done in HandleInput.
            GoTitleScreen();
        }

        /// <summary>
        /// Event handler for when the HighScores menu entry is selected.
        /// </summary>
        void HighScoresMenuEntrySelected(object sender, EventArgs e)
        {
            // High scores are loaded on demand with the controlling player, which must have a
            // value here; the screen only switches if HighscoreLoaded is true after the attempt.
            if (!HighScoreScreen.HighscoreLoaded)
            {
                HighScoreScreen.LoadHighscores(ControllingPlayer.Value);
            }
            if (HighScoreScreen.HighscoreLoaded)
            {
                GoHighScoreScreen();
            }
        }

        void MarketplaceMenuEntrySelected(object sender, EventArgs e)
        {

        }

        #endregion


        #region Draw

        /// <summary>
        /// Draws the menu.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {

            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            SpriteFont font = ScreenManager.MenuFont;
            Color color = Color.White * textAlpha;
            Color onTextColor = Color.White;
            Color offTextColor = Color.Gray;
            // Row spacing is 50 pixels scaled by the sprite batch's vertical scale, so the layout
            // follows the output resolution.
            int textSpace = (int)(50 * ScreenManager.SpriteBatch.ScaleVector.Y);
            float spaceY = ScreenManager.SpriteBatch.ScaleVector.Y;

            // The integer division by 4 puts the first row a quarter of the way down; labels start
            // a quarter across and values 30 pixels right of center.
            float startY = (ScreenManager.GraphicsDevice.Viewport.Height / 4);
            int labelX = (ScreenManager.GraphicsDevice.Viewport.Width / 4);
            int contentX = ScreenManager.GraphicsDevice.Viewport.Width / 2 + 30;
            int scrollX = SafeArea.Top;
            int selectY = ScreenManager.ButtonBackground.Height;
            float contentSpaceRateX = ScreenManager.GraphicsDevice.Viewport.Width / 2;
            // Maps the six rows plus the version text to line slots, leaving blank slots after
            // HighScores and before Exit; with a 720-high viewport at scale 1, startY is 180, so
            // Sound effects volume sits at 180 + 50 × 2 = 280 and Exit at 180 + 50 × 7 = 530.
            int[] textLine = new int[] { 0, 2, 3, 4, 5, 7, 8};

            spriteBatch.Begin();
            spriteBatch.Draw(background, ScreenManager.GraphicsDevice.Viewport.Bounds, Color.White * TransitionAlpha);

            // The cursor is sized to this label's measured width for every row.
            Vector2 size = font.MeasureString("Sound effects volume");
            if (0 <= selectIndex && selectIndex < 6)
            {
                // The cursor uses the same textLine slot as its row's text, so rows and cursor
                // stay aligned when slots change.
                Rectangle cursorRect = new Rectangle(labelX, (int)(startY + (textSpace * textLine[selectIndex])), (int)size.X, (int)size.Y);
                spriteBatch.Draw(selectTexture, cursorRect, Color.White);
            }
            Color highScoreTextColor = Color.LightBlue;
            if (ScreenManager.IsTrialPC)
            {
                highScoreTextColor = Color.Gray;
            }
            spriteBatch.DrawString(font, "HighScores", new Vector2(labelX, startY + (textSpace * textLine[0])), highScoreTextColor, 0, Vector2.Zero, 1, SpriteEffects.None, 0);
            spriteBatch.DrawString(font, "Sound effects volume", new Vector2(labelX, startY + (textSpace * textLine[1])), Color.LightBlue, 0, Vector2.Zero, 1, SpriteEffects.None, 0);
            spriteBatch.DrawString(font, HighScoreScreen.saveData.config.seVolume.ToString(), new Vector2(contentX, startY + (textSpace * textLine[1])), Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 0);
            spriteBatch.DrawString(font, "Music volume", new Vector2(labelX, startY + (textSpace * textLine[2])), Color.LightBlue, 0, Vector2.Zero, 1, SpriteEffects.None, 0);
            spriteBatch.DrawString(font, HighScoreScreen.saveData.config.bgmVolume.ToString(), new Vector2(contentX, startY + (textSpace * textLine[2])), Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 0);
            spriteBatch.DrawString(font, "Music", new Vector2(labelX, startY + (textSpace * textLine[3])), Color.LightBlue, 0, Vector2.Zero, 1, SpriteEffects.None, 0);
            // The stored track index 0 to 2 is shown as 1 to 3.
            spriteBatch.DrawString(font, (HighScoreScreen.saveData.config.bgmNo + 1).ToString(), new Vector2(contentX, startY + (textSpace * textLine[3])), Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 0);
            spriteBatch.DrawString(font, "Fall Animation", new Vector2(labelX, startY + (textSpace * textLine[4])), Color.LightBlue, 0, Vector2.Zero, 1, SpriteEffects.None, 0);
            onTextColor = Color.White;
            offTextColor = Color.Gray;
            // The chosen state is drawn white and the other gray; fallAnimation 0 means OFF.
            if (HighScoreScreen.saveData.config.fallAnimation == 0)
            {
                onTextColor = Color.Gray;
                offTextColor = Color.White;
            }
            spriteBatch.DrawString(font, "ON", new Vector2(contentX, startY + (textSpace * textLine[4])), onTextColor, 0, Vector2.Zero, 1, SpriteEffects.None, 0);
            // OFF starts 50 pixels after the measured width of ON.
            spriteBatch.DrawString(font, "OFF", new Vector2(contentX + font.MeasureString("ON").X + 50, startY + (textSpace * textLine[4])), offTextColor, 0, Vector2.Zero, 1, SpriteEffects.None, 0);
            spriteBatch.DrawString(font, "Exit", new Vector2(labelX, startY + (textSpace * textLine[5])), Color.LightBlue, 0, Vector2.Zero, 1, SpriteEffects.None, 0);


            // The version string uses the smaller font in the last slot, 200 pixels right of the
            // value column.
            spriteBatch.DrawString(font14px, "Version " + this.version, new Vector2(contentX + 200, startY + (textSpace * textLine[6])), Color.LightBlue, 0, Vector2.Zero, 1, SpriteEffects.None, 0);
            spriteBatch.End();

            // The base menu drawing runs after this batch ends, so it draws over the options text.
            base.Draw(gameTime);
        }

        #endregion

        #region Helper

        private void GoTitleScreen()
        {
            // Stops all sounds, exits every screen on the stack (this one included), adds the
            // title background and main menu, then gives AudioManager the edited config.
            AudioManager.StopSounds();
            foreach (GameScreen screen in ScreenManager.GetScreens())
            {
                screen.ExitScreen();
            }
            ScreenManager.AddScreen(new BackgroundScreen("titleScreen"), ControllingPlayer);
            ScreenManager.AddScreen(new MainMenuScreen(), ControllingPlayer);
            AudioManager.Config = HighScoreScreen.saveData.config;
        }

        private void GoHighScoreScreen()
        {
            // Same screen replacement as GoTitleScreen, without stopping sounds; this screen is
            // passed to the high score screen along with -1 and the controlling player.
            foreach (GameScreen screen in ScreenManager.GetScreens())
            {
                screen.ExitScreen();
            }
            ScreenManager.AddScreen(new BackgroundScreen("highScoreScreen"), ControllingPlayer);
            ScreenManager.AddScreen(new HighScoreScreen(-1, this, ControllingPlayer.Value), ControllingPlayer);
            AudioManager.Config = HighScoreScreen.saveData.config;
        }
        #endregion
    }
    #endregion
}
