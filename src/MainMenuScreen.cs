/*
 * Builds the title menu of nine entries. Later difficulty levels and the editor are enabled only
 * when the save data records the earlier level as cleared, with tighter limits when
 * ScreenManager.IsTrialPC is set. Each selection handler tells every open screen to exit, this
 * menu included, then adds a background and the next screen, so the stack is replaced rather than
 * grown. Quit and Back do not close at once. They set isExiting, after which input is ignored and
 * Update saves the high scores, reloads them if needed, and exits the game only once both
 * HighScoreScreen flags report done.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Quarriers
{
    /// <summary>
    /// MainMenuScreen
    /// </summary>
    class MainMenuScreen : MenuScreen
    {
        /// <summary>
        /// Set by OnCancel. While true, HandleInput returns early and Update advances the
        /// save-then-exit sequence by one step per frame.
        /// </summary>
        bool isExiting = false;

        public MainMenuScreen()
            : base("Quarriers")
        {
        }

        /// <summary>
        /// Load graphics content for the game.
        /// </summary>
        public override void LoadContent()
        {
            // A vertical layout makes MenuScreen.HandleInput move the selection with up and down
            // rather than left and right.
            Horizontally = false;
            // Each clearInfo field is compared with 1 below; a 1 for a level enables the entry for
            // the next level.
            ClearInfo clearInfo = HighScoreScreen.saveData.clearInfo;
            // k indexes the menu array while positions are set and advances once per entry, so
            // each entry is offset by half of its own label width.
            int k = 0;
            SpriteFont font = ScreenManager.MenuFont;

            // The index of each string matches the entry built from it and the order entries are
            // added, so selectedEntry 0 is "Start Alpha" and 8 is "Quit".
            string[] menu = { "Start Alpha", "Start Beta", "Start Gamma", "Start Delta", "How To Play", "Load & Save", "HighScores & Setting", "Editor", "Quit" };
            if (!HighScoreScreen.HighscoreLoaded)
                HighScoreScreen.LoadHighscores(PlayerIndex.One);

            // Trial builds only relabel entry 6; the same handler is attached to it.
            if(ScreenManager.IsTrialPC)
                menu[6] = "Setting";

            // The second MenuEntry argument is an enabled flag. Alpha is always enabled, Beta
            // needs Alpha cleared, and Gamma and Delta need the previous level cleared and a
            // non-trial build.
            MenuEntry startAlphaMenuEntry = new MenuEntry(menu[0], true);
            MenuEntry startBetaMenuEntry = new MenuEntry(menu[1], clearInfo.alpha == 1);
            MenuEntry startGammaMenuEntry = new MenuEntry(menu[2], clearInfo.beta == 1 && !ScreenManager.IsTrialPC);
            MenuEntry startDeltaMenuEntry = new MenuEntry(menu[3], clearInfo.gamma == 1 && !ScreenManager.IsTrialPC);
            MenuEntry tutorialMenuEntry = new MenuEntry(menu[4], true);
            MenuEntry loadMenuEntry = new MenuEntry(menu[5], true);
            MenuEntry optionMenuEntry = new MenuEntry(menu[6], true);
            bool isEditorEnabled = false;

            // Full builds unlock the editor after Delta is cleared. Trial builds cannot enable
            // Gamma or Delta, so for them the editor unlocks after Beta.
            if(!ScreenManager.IsTrialPC && clearInfo.delta == 1)
                isEditorEnabled = true;
            else if(ScreenManager.IsTrialPC && clearInfo.beta == 1)
                isEditorEnabled = true;

            MenuEntry editorMenuEntry = new MenuEntry(menu[7], isEditorEnabled);
            MenuEntry exitMenuEntry = new MenuEntry(menu[8], true);

            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;
            int screenCenterX = viewport.Width / 2;
            // The left anchor is one button width left of centre; with a 1280-wide viewport and a
            // 200-wide button, menuPos is 440.
            int menuPos = screenCenterX - ScreenManager.ButtonBackground.Width;
            // Rows start at half the viewport height and step by a third of the button height. A
            // 720-high viewport and a 90-high button give rows at 360, 390, 420 and so on, down to
            // 600 for the ninth entry.
            int menuPosY = (int)(ScreenManager.GraphicsDevice.Viewport.Height * 0.5);
            int menuSizeY = ScreenManager.ButtonBackground.Height / 3;

            // X is menuPos plus half the measured label width, so with menuPos 440 a label 120
            // pixels wide is placed at 500.
            startAlphaMenuEntry.Position = new Vector2(menuPos + (font.MeasureString(menu[k++]).X) / 2, menuPosY);
            startBetaMenuEntry.Position = new Vector2(menuPos + (font.MeasureString(menu[k++]).X) / 2, menuPosY + (menuSizeY * 1));
            startGammaMenuEntry.Position = new Vector2(menuPos + (font.MeasureString(menu[k++]).X) / 2, menuPosY + (menuSizeY * 2));
            startDeltaMenuEntry.Position = new Vector2(menuPos + (font.MeasureString(menu[k++]).X) / 2, menuPosY + (menuSizeY * 3));
            tutorialMenuEntry.Position = new Vector2(menuPos + (font.MeasureString(menu[k++]).X) / 2, menuPosY + (menuSizeY * 4));
            loadMenuEntry.Position = new Vector2(menuPos + (font.MeasureString(menu[k++]).X) / 2, menuPosY + (menuSizeY * 5));
            optionMenuEntry.Position = new Vector2(menuPos + (font.MeasureString(menu[k++]).X) / 2, menuPosY + (menuSizeY * 6));
            editorMenuEntry.Position = new Vector2(menuPos + (font.MeasureString(menu[k++]).X) / 2, menuPosY + (menuSizeY * 7));
            exitMenuEntry.Position = new Vector2(menuPos + (font.MeasureString(menu[k++]).X) / 2, menuPosY + (menuSizeY * 8));

            // hook up menu event handlers
            startAlphaMenuEntry.Selected += StartAlphaMenuEntrySelected;
            startBetaMenuEntry.Selected += StartBetaMenuEntrySelected;
            startGammaMenuEntry.Selected += StartGammaMenuEntrySelected;
            startDeltaMenuEntry.Selected += StartDeltaMenuEntrySelected;
            tutorialMenuEntry.Selected += TutorialMenuEntrySelected;
            optionMenuEntry.Selected += OptionMenuEntrySelected;
            loadMenuEntry.Selected += LoadMenuEntrySelected;
            editorMenuEntry.Selected += EditorMenuEntrySelected;
            // Quit uses MenuScreen's event-shaped OnCancel overload, which calls the OnCancel
            // override below, so choosing Quit starts the same exit sequence as the Back button.
            exitMenuEntry.Selected += OnCancel;

            // add entries to the menu
            MenuEntries.Add(startAlphaMenuEntry);
            MenuEntries.Add(startBetaMenuEntry);
            MenuEntries.Add(startGammaMenuEntry);
            MenuEntries.Add(startDeltaMenuEntry);
            MenuEntries.Add(tutorialMenuEntry);
            MenuEntries.Add(loadMenuEntry);
            MenuEntries.Add(optionMenuEntry);
            MenuEntries.Add(editorMenuEntry);
            MenuEntries.Add(exitMenuEntry);

            // Sounds are loaded here because MenuScreen.HandleInput plays the "Select" sound on
            // every selection move.
            AudioManager.LoadSounds();
            AudioManager.LoadMusic();

            // Every load starts with the first entry highlighted.
            selectedEntry = 0;

            base.LoadContent();
        }

        /// <summary>
        /// Updates the menu. While exiting, saves the highscores before the game is closed.
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            // Each frame runs at most one branch: save if not yet saved, otherwise load if not
            // loaded, otherwise exit. The HighScoreScreen flags decide the branch, so the sequence
            // can span several frames. The high scores are saved for the controlling player,
            // falling back to player one when there is none.
            if(isExiting)
            {
                if (!HighScoreScreen.HighscoreSaved)
                {
                    PlayerIndex highScorePlayer = PlayerIndex.One;
                    if(ControllingPlayer != null)
                        highScorePlayer = (PlayerIndex)ControllingPlayer;
                    HighScoreScreen.SaveHighscore(highScorePlayer);
                }
                else if(!HighScoreScreen.HighscoreLoaded)
                {
                    HighScoreScreen.LoadHighscores(PlayerIndex.One);
                }
                else
                {
                    // Cleared before Exit so no further step of the sequence runs on later frames.
                    isExiting = false;
                    ScreenManager.Game.Exit();
                }
            }
            // The base update still runs while exiting, so menu entries keep updating.
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
        }

        public override void HandleInput(GameTime gameTime, InputState input)
        {
            // Once the exit has begun, all navigation and selection are blocked, including a
            // second Back press.
            if (isExiting)
                return;

            base.HandleInput(gameTime, input);
        }

        private void LoadMenuEntrySelected(object sender, EventArgs e)
        {
            PlayerIndex playerIndex = ((PlayerIndexEventArgs)e).PlayerIndex;

            // Exit Screens
            foreach (GameScreen screen in ScreenManager.GetScreens())
                screen.ExitScreen();

            // The load/save screen opens in Alpha mode under the controlling player, on top of the
            // pause background.
            ScreenManager.AddScreen(new BackgroundScreen("pauseBackground"), ControllingPlayer);
            ScreenManager.AddScreen(new SaveLoadScreen(DifficultyMode.Alpha, null, false, -1), ControllingPlayer);
        }

        private void TutorialMenuEntrySelected(object sender, EventArgs e)
        {
            PlayerIndex playerIndex = ((PlayerIndexEventArgs)e).PlayerIndex;

            // Exit Screens
            foreach (GameScreen screen in ScreenManager.GetScreens())
                screen.ExitScreen();

            // The tutorial goes through the same loading-and-instruction screen as the levels,
            // with the Tutorial mode.
            ScreenManager.AddScreen(new BackgroundScreen("pauseBackground"), ControllingPlayer);
            ScreenManager.AddScreen(new LoadingAndInstructionScreen(DifficultyMode.Tutorial), ControllingPlayer);
        }

        private void StartAlphaMenuEntrySelected(object sender, EventArgs e)
        {
            PlayerIndex playerIndex = ((PlayerIndexEventArgs)e).PlayerIndex;

            // Exit Screens
            foreach (GameScreen screen in ScreenManager.GetScreens())
                screen.ExitScreen();

            // The difficulty is stored on ScreenManager before the loading screen is created.
            ScreenManager.Difficulty = DifficultyMode.Alpha;

            ScreenManager.AddScreen(new BackgroundScreen("blackBackground"), ControllingPlayer);
            ScreenManager.AddScreen(new LoadingAndInstructionScreen(DifficultyMode.Alpha), ControllingPlayer);
        }

        private void StartBetaMenuEntrySelected(object sender, EventArgs e)
        {
            // This repeats the enabled rule from LoadContent. When saveData is null the check is
            // skipped and Beta starts.
            if (HighScoreScreen.saveData != null)
            {
                if(HighScoreScreen.saveData.clearInfo.alpha == 0)
                    return;
            }

            PlayerIndex playerIndex = ((PlayerIndexEventArgs)e).PlayerIndex;

            // Exit Screens
            foreach (GameScreen screen in ScreenManager.GetScreens())
                screen.ExitScreen();

            ScreenManager.Difficulty = DifficultyMode.Beta;

            ScreenManager.AddScreen(new BackgroundScreen("blackBackground"), ControllingPlayer);
            ScreenManager.AddScreen(new LoadingAndInstructionScreen(DifficultyMode.Beta), ControllingPlayer);
        }

        private void StartGammaMenuEntrySelected(object sender, EventArgs e)
        {
            if (HighScoreScreen.saveData != null)
            {
                // Both checks sit inside the saveData test, so with no save data neither one
                // applies.
                if(HighScoreScreen.saveData.clearInfo.beta == 0)
                    return;

                if(ScreenManager.IsTrialPC)
                    return;
            }
            PlayerIndex playerIndex = ((PlayerIndexEventArgs)e).PlayerIndex;

            // Exit Screens
            foreach (GameScreen screen in ScreenManager.GetScreens())
                screen.ExitScreen();

            ScreenManager.Difficulty = DifficultyMode.Gamma;

            ScreenManager.AddScreen(new BackgroundScreen("blackBackground"), ControllingPlayer);
            ScreenManager.AddScreen(new LoadingAndInstructionScreen(DifficultyMode.Gamma), ControllingPlayer);
        }

        private void StartDeltaMenuEntrySelected(object sender, EventArgs e)
        {
            if (HighScoreScreen.saveData != null)
            {
                // Delta follows the same rule as Gamma, but requires Gamma to be cleared.
                if(HighScoreScreen.saveData.clearInfo.gamma == 0)
                    return;

                if(ScreenManager.IsTrialPC)
                    return;
            }
            PlayerIndex playerIndex = ((PlayerIndexEventArgs)e).PlayerIndex;

            // Exit Screens
            foreach (GameScreen screen in ScreenManager.GetScreens())
                screen.ExitScreen();

            ScreenManager.Difficulty = DifficultyMode.Delta;

            ScreenManager.AddScreen(new BackgroundScreen("blackBackground"), ControllingPlayer);
            ScreenManager.AddScreen(new LoadingAndInstructionScreen(DifficultyMode.Delta), ControllingPlayer);
        }

        private void EditorMenuEntrySelected(object sender, EventArgs e)
        {
            if (HighScoreScreen.saveData != null)
            {
                // This mirrors the isEditorEnabled rule in LoadContent: full builds need Delta
                // cleared and trial builds need Beta cleared.
                if(!ScreenManager.IsTrialPC && HighScoreScreen.saveData.clearInfo.delta == 0)
                    return;
                else if(ScreenManager.IsTrialPC && HighScoreScreen.saveData.clearInfo.beta == 0)
                    return;
            }
            PlayerIndex playerIndex = ((PlayerIndexEventArgs)e).PlayerIndex;

            // Exit Screens
            foreach (GameScreen screen in ScreenManager.GetScreens())
                screen.ExitScreen();
            // The edit target is cleared before the editor's loading screen is added.
            HighScoreScreen.ClearTargetEditData();

            ScreenManager.AddScreen(new BackgroundScreen("pauseBackground"), ControllingPlayer);
            ScreenManager.AddScreen(new LoadingAndInstructionScreen(DifficultyMode.Editor), ControllingPlayer);
        }

        private void OptionMenuEntrySelected(object sender, EventArgs e)
        {
            PlayerIndex playerIndex = ((PlayerIndexEventArgs)e).PlayerIndex;

            // High scores are loaded before the option screen opens, for the controlling player or
            // player one when there is none.
            if (!HighScoreScreen.HighscoreLoaded)
            {
                PlayerIndex highScorePlayer = PlayerIndex.One;
                if(ControllingPlayer != null)
                    highScorePlayer = (PlayerIndex)ControllingPlayer;
                HighScoreScreen.LoadHighscores(highScorePlayer);
            }

            // Exit Screens
            foreach (GameScreen screen in ScreenManager.GetScreens())
                screen.ExitScreen();

            // Unlike the other handlers, this one adds the option screen for the index of the
            // player who made the selection, not for ControllingPlayer.
            ScreenManager.AddScreen(new OptionScreen("pauseBackground", playerIndex), playerIndex);
        }

        protected override void OnCancel(PlayerIndex playerIndex)
        {
            // Replaces MenuScreen's ExitScreen call. The screen stays open until Update has
            // finished the high-score steps.
            isExiting = true;
        }
    }
}
