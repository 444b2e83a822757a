/*
 * Runs the screen shown between the main menu and play, in one of three layouts chosen by the mode
 * passed to the constructor: a floor list for the tutorial, a grid of edit save slots for the
 * editor, and a story page with player settings for the other modes. LoadContent builds the
 * gameplay screen up front. HandleInput routes keys and pads to the current layout's handler,
 * which edits shared fields such as SelectIndex, playerNum, frameSelect and colorSelect.
 * Confirming a choice outside the editor's save mode calls LoadResources, which hands those
 * settings to the gameplay screen and starts its asset loading on a worker thread. Update polls
 * that thread and, once it has stopped, replaces every screen with the gameplay screen, while Draw
 * renders the same fields each frame.
 */
using System;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using PlayerIndex = Microsoft.Xna.Framework.PlayerIndex;

namespace Quarriers
{
    /// <summary>
    /// Shows the story or instructions before a game starts, lets the players
    /// choose their settings (or a tutorial floor / edit data), and loads the
    /// gameplay screen's assets on a background thread.
    /// </summary>
    class LoadingAndInstructionScreen : MenuScreen
    {
        /// <summary>
        /// Menu font for labels, editor slot names, option values and the Loading and Saving
        /// messages; also handed to the replace prompt.
        /// </summary>
        SpriteFont font;
        /// <summary>
        /// Story lines use this font when ScreenManager.language is English, and storyFontJpn for
        /// every other language.
        /// </summary>
        SpriteFont storyFont;
        SpriteFont storyFontJpn;
        /// <summary>
        /// Used only for the two player names in the two-player settings.
        /// </summary>
        SpriteFont nameFont;
        /// <summary>
        /// Set by LoadResources right after the asset thread starts; while true HandleInput reads
        /// nothing and Draw shows the Loading message.
        /// </summary>
        bool isLoading = false;
        bool isLoadingHighScores = false;
        /// <summary>
        /// Picks the layout: Editor shows the slot grid, Tutorial the floor menu, and every other
        /// mode the story page, with Alpha to Delta also taking the player settings input.
        /// </summary>
        DifficultyMode difficultyMode;
        /// <summary>
        /// Built in LoadContent before any choice is made, so the handlers only set its floor and
        /// LoadResources its start info.
        /// </summary>
        GameplayScreen gameplayScreen;
        /// <summary>
        /// Worker running gameplayScreen.LoadAssets; null until LoadResources, and Update adds the
        /// gameplay screen once its state is Stopped.
        /// </summary>
        Thread thread;

        /// <summary>
        /// One name per edit slot, read from HighScoreScreen.EditData in Update; it stays null
        /// until that data exists, and Draw shows Loading while it is null and a save file exists.
        /// </summary>
        string[] editDataName;
        /// <summary>
        /// Cursor for the Target row and for a selected slot when not in save mode.
        /// </summary>
        Texture2D targetTexture;
        /// <summary>
        /// Cursor for a slot in save mode, also used as the highlight bar for the selected settings
        /// row.
        /// </summary>
        Texture2D saveTexture;
        Texture2D messageTexture;
        Texture2D instructionTexture;
        Texture2D storyTexture;
        Texture2D storyAnimationTexture;
        Texture2D startTexture;
        Texture2D playerListTexture;
        /// <summary>
        /// Holds five equal-height bands, of which Draw shows one chosen by the editor state.
        /// </summary>
        Texture2D guideTexture;

        /// <summary>
        /// True while the editor is choosing a slot to save the target into; the cursor then cannot
        /// move up onto the Target row.
        /// </summary>
        bool isSaveDataSelect = false;
        /// <summary>
        /// Set when a copy into a slot is requested and cleared in Update once
        /// HighScoreScreen.IsSaving turns false; that change, with ChangeIndex set, triggers the
        /// slot name refresh.
        /// </summary>
        bool isSaving = false;

        /// <summary>
        /// 1 or 2; ControllerSetting and the thumbstick handler change it, and LoadResources forces
        /// the largest frame option when it is 1.
        /// </summary>
        int playerNum = 1;
        /// <summary>
        /// Frame options shown in the two-player settings, indexed by frameSelect from 0 to 2; for
        /// example frameSelect 1 sends 10 to the gameplay screen.
        /// </summary>
        int[] frameNum = { 3, 10, 20 };
        int[] fields = { 0, 1, 2 };
        /// <summary>
        /// Counts down by elapsed game time; each time it reaches zero it is reset to
        /// AnimationInterval and storyCount steps, so the story animation changes frame about once
        /// a second.
        /// </summary>
        TimeSpan AnimationTimer = TimeSpan.FromSeconds(1);
        TimeSpan AnimationInterval = TimeSpan.FromSeconds(1);

        /// <summary>
        /// Whether IsTwoController reported a connected pad on the previous check, so
        /// ControllerSetting only reassigns pads when that result changes.
        /// </summary>
        bool isTwoController = false;
        DifficultyMode[] playerColor = { DifficultyMode.Alpha, DifficultyMode.Alpha };
        /// <summary>
        /// Per-player colour choice kept within 1 to 4; it picks the icon cell in Draw and is cast
        /// to DifficultyMode for SetStartInfo.
        /// </summary>
        int[] colorSelect = { 1, 1 };

        /// <summary>
        /// Pad index for player 1 and player 2; cast to PlayerIndex in LoadResources, and slot 1
        /// also decides whose colour a thumbstick press changes.
        /// </summary>
        int[] playerIndex = new int[2];
        GamePadState[] gamePadState = new GamePadState[InputState.MaxInputs];

        /// <summary>
        /// Story animation frame, 0 to 4, which selects a row of storyAnimationTexture.
        /// </summary>
        int storyCount = 0;
        /// <summary>
        /// Editor cursor: 0 is the Target row and 1 to 16 are save slots, where slot index is
        /// SelectIndex - 1; 1 to 8 form the left column and 9 to 16 the right.
        /// </summary>
        int SelectIndex = 0;
        /// <summary>
        /// Non-zero after a save request; Update rereads the slot names once saving has finished
        /// and then resets it to 0.
        /// </summary>
        int ChangeIndex = 0;
        /// <summary>
        /// Index into frameNum, clamped to 0..2 by the thumbstick handler.
        /// </summary>
        int frameSelect = 0;
        bool swapSelect = false;
        /// <summary>
        /// Highlighted row of the two-player settings: 1 Frame, 2 Swap Monster, 3 Color, and 0 for
        /// the player count, which has no labelled row.
        /// </summary>
        int fieldSelect = 0;
        /// <summary>
        /// Replace prompt for an occupied slot; while it is enabled in save mode it takes all
        /// editor input.
        /// </summary>
        Message messageBox;
        /// <summary>
        /// Names drawn above the colour icons; ControllerSetting rewrites them when pads are
        /// reassigned.
        /// </summary>
        string[] playerNames = { "Player1", "Player2" };
        /// <summary>
        /// Labels for the tutorial entries; the six floor entries use indices 0 to 5.
        /// </summary>
        string[] tutorialString = { "Jump", "Block 1", "Block 2", "Monster 1", "Monster 2", "Monster 3", "Extra" };

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public LoadingAndInstructionScreen(DifficultyMode mode )
            : base("")
        {
            // A zero on-time shows the screen at once; the half-second off-time is the fade used
            // when Update or GoTitleScreen exits it.
            TransitionOnTime = TimeSpan.FromSeconds(0.0);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);

            // Update not to the Loading High Score Yet
            isLoadingHighScores = false;

            difficultyMode = mode;
        }

        public override void LoadContent()
        {
            // Loads every font and texture that Draw reads, so Draw depends on this method having
            // run.
            font = Load<SpriteFont>("Fonts/MenuFont");
            storyFont = Load<SpriteFont>("Fonts\\GameScreenFont14px");
            storyFontJpn = Load<SpriteFont>("Fonts\\GameScreenFont14pxJpn");
            nameFont = Load<SpriteFont>("Fonts/GameScreenFont16px");
            // The base menu's cursor starts on entry 1; the tutorial branch below moves it to the
            // first floor, entry 0.
            selectedEntry = 1;

            // Jump is only the default floor; each tutorial handler overwrites floorIndex before
            // loading starts.
            gameplayScreen = new GameplayScreen(difficultyMode, FloorIndex.Jump);
            gameplayScreen.ScreenManager = ScreenManager;

            targetTexture = ScreenManager.Game.Content.Load<Texture2D>("Textures/TargetCursor");
            saveTexture = ScreenManager.Game.Content.Load<Texture2D>("Textures/SaveCursor");
            messageTexture = ScreenManager.Game.Content.Load<Texture2D>("Textures/Message");
            storyTexture = ScreenManager.Game.Content.Load<Texture2D>("Textures/Backgrounds/Story");
            storyAnimationTexture = ScreenManager.Game.Content.Load<Texture2D>("Textures/Backgrounds/StoryAnimation");
            playerListTexture = ScreenManager.Game.Content.Load<Texture2D>("Textures/PlayerList");
            guideTexture = ScreenManager.Game.Content.Load<Texture2D>("Textures/loadSaveGuidePC");
            instructionTexture = ScreenManager.Game.Content.Load<Texture2D>("Textures/Backgrounds/instructionsPC");
            startTexture = ScreenManager.Game.Content.Load<Texture2D>("Textures/startGuidePC");


            // Registered in the game's component list; HandleInputEditData forwards input to it
            // while it is enabled.
            messageBox = new Message(ScreenManager.Game, messageTexture);
            messageBox.ControllingPlayer = this.ControllingPlayer;
            ScreenManager.Game.Components.Add(messageBox);

            // A default ClearInfo is used when no save data is loaded, so the tutorial list still
            // builds.
            ClearInfo clearInfo = new ClearInfo();
            if (HighScoreScreen.saveData != null) {
                clearInfo = HighScoreScreen.saveData.clearInfo;
            }
            if( difficultyMode == DifficultyMode.Tutorial ) {
                selectedEntry = 0;

                // Extras are listed only when all six floor flags are nonzero; for example flags
                // 1,1,1,1,0,1 stop the loop at index 4 and hide every extra.
                bool isExtraListed = true;
                for (int i = 0; i < 6; ++i) {
                    if (clearInfo.tutorial[i] == 0) {
                        isExtraListed = false;
                        break;
                    }
                }

                // Create menu entries.
                MenuEntry jumpMenuEntry = new MenuEntry(tutorialString[0], clearInfo.tutorial[0] == 1);
                // Each entry is enabled only when that floor's flag is exactly 1, in the same way
                // as the Jump entry above.
                MenuEntry block1MenuEntry = new MenuEntry(tutorialString[1], clearInfo.tutorial[1] == 1);
                MenuEntry block2MenuEntry = new MenuEntry(tutorialString[2], clearInfo.tutorial[2] == 1);
                MenuEntry monster1MenuEntry = new MenuEntry(tutorialString[3], clearInfo.tutorial[3] == 1);
                MenuEntry monster2MenuEntry = new MenuEntry(tutorialString[4], clearInfo.tutorial[4] == 1);
                MenuEntry monster3MenuEntry = new MenuEntry(tutorialString[5], clearInfo.tutorial[5] == 1);

                // Set menu position
                Viewport viewport = ScreenManager.GraphicsDevice.Viewport;
                // Entries form a column starting two button widths left of center at 20% of the
                // viewport height, with rows a third of a button height apart. For example, a 1280
                // by 720 viewport with a 200 by 90 button gives x 240, first row y 144 and rows 30
                // px apart.
                int centerX = viewport.Width / 2;
                int positionX = centerX - ScreenManager.ButtonBackground.Width * 2;
                int positionY = (int)(ScreenManager.GraphicsDevice.Viewport.Height * 0.2);
                int height = ScreenManager.ButtonBackground.Height / 3;
                // Each x adds half of the label's measured width to the column's left position.
                jumpMenuEntry.Position = new Vector2(positionX + ScreenManager.MenuFont.MeasureString(tutorialString[0]).X / 2, positionY);
                block1MenuEntry.Position = new Vector2(positionX + ScreenManager.MenuFont.MeasureString(tutorialString[1]).X / 2, positionY + height);
                block2MenuEntry.Position = new Vector2(positionX + ScreenManager.MenuFont.MeasureString(tutorialString[2]).X / 2, positionY + height*2);
                monster1MenuEntry.Position = new Vector2(positionX + ScreenManager.MenuFont.MeasureString(tutorialString[3]).X / 2, positionY + height * 3);
                monster2MenuEntry.Position = new Vector2(positionX + ScreenManager.MenuFont.MeasureString(tutorialString[4]).X / 2, positionY + height * 4);
                monster3MenuEntry.Position = new Vector2(positionX + ScreenManager.MenuFont.MeasureString(tutorialString[5]).X / 2, positionY + height * 5);

                // Hook up menu event handlers.
                jumpMenuEntry.Selected += JumpMenuEntrySelected;
                block1MenuEntry.Selected += Block1MenuEntrySelected;
                block2MenuEntry.Selected += Block2MenuEntrySelected;
                monster1MenuEntry.Selected += Monster1MenuEntrySelected;
                monster2MenuEntry.Selected += Monster2MenuEntrySelected;
                monster3MenuEntry.Selected += Monster3MenuEntrySelected;

                // Add entries to the menu.
                MenuEntries.Add(jumpMenuEntry);
                MenuEntries.Add(block1MenuEntry);
                MenuEntries.Add(block2MenuEntry);
                MenuEntries.Add(monster1MenuEntry);
                MenuEntries.Add(monster2MenuEntry);
                MenuEntries.Add(monster3MenuEntry);

                // The ten extras start at row 7, leaving row 6 empty below the six floors: i 0 to
                // 7 run down the first column and i 8 and 9 start a second column 180 px to the
                // right. For example, i = 9 lands at x + 180 and y = positionY + height * 8.
                if (isExtraListed) {
                    for (int i = 0; i < 10; ++i) {
                        bool isExtraOpen = false;
                        // Each extra entry is packed as one bit, eight to a byte, so i / 8 picks
                        // the byte and the column. i % 8 picks the bit and the row. For example, i
                        // = 9 gives byteIndex 1 and bit 1, which is the second column, second row,
                        // mask 0x02.
                        int byteIndex = i / 8;
                        int bit = i % 8;
                        byte mask = (byte)(1 << bit);
                        // Only the first four bytes of extra are read here, and with i < 10 byteIndex
                        // is only 0 or 1.
                        if (0 <= byteIndex && byteIndex < Constants.extraSize) {
                            if ((HighScoreScreen.saveData.clearInfo.extra[byteIndex] & mask) != 0) {
                                isExtraOpen = true;
                            }
                        }
                        // ExtraMenuEntrySelected finds the floor by matching this exact text, so
                        // both places must build the label the same way.
                        string name = "Extra " + (i + 1);
                        MenuEntry extraMenuEntry = new MenuEntry(name, isExtraOpen);
                        extraMenuEntry.Position = new Vector2(
                            positionX + ScreenManager.MenuFont.MeasureString(name).X / 2 + 180 * byteIndex, 
                            positionY + height * (7+bit));
                        extraMenuEntry.Selected += ExtraMenuEntrySelected;
                        MenuEntries.Add(extraMenuEntry);
                    }
                }

                base.LoadContent();
            }

            // The warning sound plays only for the four modes that use the player settings input.
            if (difficultyMode == DifficultyMode.Alpha || difficultyMode == DifficultyMode.Beta || difficultyMode == DifficultyMode.Gamma || difficultyMode == DifficultyMode.Delta) {
                AudioManager.PlaySound("warning", true);
            }
        }

        /// <summary>
        /// Event handler for when the Jump menu entry is selected.
        /// </summary>
        void JumpMenuEntrySelected(object sender, EventArgs e)
        {
            PlayerIndexEventArgs playerIndexEventArgs = e as PlayerIndexEventArgs;
            PlayerIndex playerIndex = playerIndexEventArgs.PlayerIndex;
            // Sets the floor to play, stores the controlling pad as player 1 (pad 0 when no player
            // controls the screen), then starts loading through LoadResources.
            gameplayScreen.floorIndex = FloorIndex.Jump;

            if (!this.ControllingPlayer.HasValue) {
                this.playerIndex[0] = 0;
            } else {
                this.playerIndex[0] = (int)this.ControllingPlayer.Value;
            }

            LoadResources();
        }

        /// <summary>
        /// Event handler for when the Block1 menu entry is selected.
        /// </summary>
        void Block1MenuEntrySelected(object sender, EventArgs e)
        {
            PlayerIndexEventArgs playerIndexEventArgs = e as PlayerIndexEventArgs;
            PlayerIndex playerIndex = playerIndexEventArgs.PlayerIndex;
            // Same steps as the Jump handler, with the Block1 floor.
            gameplayScreen.floorIndex = FloorIndex.Block1;

            if (!this.ControllingPlayer.HasValue) {
                this.playerIndex[0] = 0;
            } else {
                this.playerIndex[0] = (int)this.ControllingPlayer.Value;
            }

            LoadResources();
        }

        /// <summary>
        /// Event handler for when the Block2 menu entry is selected.
        /// </summary>
        void Block2MenuEntrySelected(object sender, EventArgs e)
        {
            PlayerIndexEventArgs playerIndexEventArgs = e as PlayerIndexEventArgs;
            PlayerIndex playerIndex = playerIndexEventArgs.PlayerIndex;
            // Same steps as the Jump handler, with the Block2 floor.
            gameplayScreen.floorIndex = FloorIndex.Block2;

            if (!this.ControllingPlayer.HasValue) {
                this.playerIndex[0] = 0;
            } else {
                this.playerIndex[0] = (int)this.ControllingPlayer.Value;
            }

            LoadResources();
        }

        /// <summary>
        /// Event handler for when the Monster1 menu entry is selected.
        /// </summary>
        void Monster1MenuEntrySelected(object sender, EventArgs e)
        {
            PlayerIndexEventArgs playerIndexEventArgs = e as PlayerIndexEventArgs;
            PlayerIndex playerIndex = playerIndexEventArgs.PlayerIndex;
            // Same steps as the Jump handler, with the Monster1 floor.
            gameplayScreen.floorIndex = FloorIndex.Monster1;

            if (!this.ControllingPlayer.HasValue) {
                this.playerIndex[0] = 0;
            } else {
                this.playerIndex[0] = (int)this.ControllingPlayer.Value;
            }

            LoadResources();
        }

        /// <summary>
        /// Event handler for when the Monster2 menu entry is selected.
        /// </summary>
        void Monster2MenuEntrySelected(object sender, EventArgs e)
        {
            PlayerIndexEventArgs playerIndexEventArgs = e as PlayerIndexEventArgs;
            PlayerIndex playerIndex = playerIndexEventArgs.PlayerIndex;
            // Same steps as the Jump handler, with the Monster2 floor.
            gameplayScreen.floorIndex = FloorIndex.Monster2;

            if (!this.ControllingPlayer.HasValue) {
                this.playerIndex[0] = 0;
            } else {
                this.playerIndex[0] = (int)this.ControllingPlayer.Value;
            }

            LoadResources();
        }

        /// <summary>
        /// Event handler for when the Monster3 menu entry is selected.
        /// </summary>
        void Monster3MenuEntrySelected(object sender, EventArgs e)
        {
            PlayerIndexEventArgs playerIndexEventArgs = e as PlayerIndexEventArgs;
            PlayerIndex playerIndex = playerIndexEventArgs.PlayerIndex;
            // Same steps as the Jump handler, with the Monster3 floor.
            gameplayScreen.floorIndex = FloorIndex.Monster3;

            if (!this.ControllingPlayer.HasValue) {
                this.playerIndex[0] = 0;
            } else {
                this.playerIndex[0] = (int)this.ControllingPlayer.Value;
            }

            LoadResources();
        }

        /// <summary>
        /// Event handler for when the Extra menu entry is selected.
        /// </summary>
        void ExtraMenuEntrySelected(object sender, EventArgs e)
        {
            // The floor number is taken from the entry text: "Extra 3" matches at i = 2 and
            // selects FloorIndex.Extra1 + 2. Labels up to "Extra 32" are checked; when no text
            // matches, floorIndex keeps its previous value and loading still starts.
            MenuEntry menuEntry = sender as MenuEntry;

            for (int i = 0; i < 32; ++i) {
                string name = "Extra " + (i + 1);
                if (menuEntry.Text == name) {
                    // Relies on the Extra floors being consecutive enum values after Extra1.
                    gameplayScreen.floorIndex = FloorIndex.Extra1 + i;
                    if (!this.ControllingPlayer.HasValue) {
                        this.playerIndex[0] = 0;
                        break;
                    } else {
                        this.playerIndex[0] = (int)this.ControllingPlayer.Value;
                        break;
                    }
                }
            }

            LoadResources();
        }
        /// <summary>
        /// Refreshes the edit slot names after a save, advances the story animation, and adds the
        /// gameplay screen once its asset thread has stopped.
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus,
                                                       bool coveredByOtherScreen)
        {
            // Names are read on the first Update after EditData exists, and again after a save.
            // ChangeIndex is set on the request, but this test waits for isSaving to be false,
            // which the reset below clears only later in the same frame, so the reread happens the
            // frame after saving ends.
            if (editDataName == null || (ChangeIndex > 0 && isSaving == false))
            {
                if (HighScoreScreen.EditData != null)
                {
                    editDataName = new string[Constants.editNum];
                    for (int i = 0; i < Constants.editNum; i++)
                    {
                        // Each name is read from its slot's block at offset i * editDataSize,
                        // editNameSize long; for example slot 2 starts at 2 * editDataSize.
                        editDataName[i] = HighScoreScreen.GetName(HighScoreScreen.EditData, i * Constants.editDataSize, Constants.editNameSize);
                    }
                }
                // Reset even when EditData is null; the name array then stays null, which keeps
                // this block running each frame until the data arrives.
                ChangeIndex = 0;
            }

            if (isSaving && !HighScoreScreen.IsSaving)
            {
                isSaving = false;
                isSaveDataSelect = false;
            }

            AnimationTimer -= gameTime.ElapsedGameTime;
            if (AnimationTimer <= TimeSpan.Zero)
            {
                AnimationTimer = AnimationInterval;
                // Wraps at 5 to match the five frame rows Draw cuts from storyAnimationTexture: 0,
                // 1, 2, 3, 4, 0.
                storyCount = (storyCount + 1) % 5;
            }

            // The thread is polled each frame rather than joined, so the screen keeps updating and
            // drawing Loading while LoadAssets runs.
            if ((thread != null) &&
                (thread.ThreadState == ThreadState.Stopped) &&
                (!IsExiting))
            {
                // Every screen, this one included, is told to exit before the gameplay screen is
                // added with the same controlling player; the IsExiting test keeps it from being
                // added again on later frames of this screen's exit.
                foreach (GameScreen screen in ScreenManager.GetScreens())
                    screen.ExitScreen();

                ScreenManager.AddScreen(gameplayScreen, ControllingPlayer);
            }

            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
        }

        /// <summary>
        /// Responds to user input, changing the selected entry and accepting
        /// or cancelling the menu.
        /// </summary>
        public override void HandleInput(GameTime gameTime, InputState input)
        {
            // Nothing is read once loading has started, so a second confirm cannot start another
            // thread.
            if (!isLoading) {
                if (difficultyMode == DifficultyMode.Editor) {
                    // A true result means the replace prompt consumed the input this frame.
                    if (HandleInputEditData(gameTime, input)) { return; }
                } else if (difficultyMode == DifficultyMode.Alpha || difficultyMode == DifficultyMode.Beta || difficultyMode == DifficultyMode.Gamma || difficultyMode == DifficultyMode.Delta ) {
                    HandleInputStart(input);
                } else {
                    // Modes other than Editor and Alpha to Delta only offer back and confirm;
                    // Tutorial also reaches this branch, where confirm does nothing because its
                    // floors start from the menu entries.
                    PlayerIndex playerIndex;
                    if (input.IsNewKeyPress(Keys.Escape, ControllingPlayer, out playerIndex) ||
                        input.IsNewButtonPress(Buttons.B, ControllingPlayer, out playerIndex)) {

                        GoTitleScreen();
                    } else if (input.IsNewKeyPress(Keys.Enter, ControllingPlayer, out playerIndex) ||
                        input.IsNewKeyPress(Keys.Space, ControllingPlayer, out playerIndex) ||
                        input.IsNewButtonPress(Buttons.A, ControllingPlayer, out playerIndex) ||
                        input.IsNewButtonPress(Buttons.Start, ControllingPlayer, out playerIndex) ) {
                        if (difficultyMode != DifficultyMode.Tutorial) {
                            LoadResources();
                        }
                    }
                }
            }

            // Only the tutorial passes input to the base menu, whose entries carry the floor
            // handlers.
            if (difficultyMode == DifficultyMode.Tutorial && !isLoading) {
                base.HandleInput(gameTime, input);
            }
        }

        /// <summary>
        /// Editorの入力処理(戻り値は、trueで処理を終える)
        /// </summary>
        bool HandleInputEditData(GameTime gameTime, InputState input) {
            PlayerIndex playerIndex;
            // Lowest index Up may reach: 0 normally, and 1 in save mode so the cursor stays on the
            // slots.
            int minSelect = 0;

            // While the replace prompt is open, all input goes to it; a true return confirms the
            // overwrite, requests the copy of the target into slot SelectIndex - 1 and returns the
            // cursor to 0.
            if (isSaveDataSelect) {
                minSelect = 1;
                if (messageBox.isEnable) {
                    if (messageBox.HandleInput(gameTime, input)) {
                        isSaving = true;
                        HighScoreScreen.CopyTargetToSaveData(SelectIndex - 1);
                        ChangeIndex = SelectIndex;
                        SelectIndex = 0;
                    }
                    return true;
                }
            }

            // Back leaves save mode first; only a press outside save mode returns to the title.
            if (input.IsNewKeyPress(Keys.Escape, ControllingPlayer, out playerIndex) ||
                input.IsNewButtonPress(Buttons.B, ControllingPlayer, out playerIndex)) {
                if (isSaveDataSelect) {
                    isSaveDataSelect = false;
                    SelectIndex = 0;
                    minSelect = 0;
                } else {
                    GoTitleScreen();
                }
            }

            // S or X toggles save mode; entering it puts the cursor on the first slot, and leaving
            // it puts the cursor back on the Target row.
            if (input.IsNewKeyPress(Keys.S, ControllingPlayer, out playerIndex) ||
                input.IsNewButtonPress(Buttons.X, ControllingPlayer, out playerIndex)) {
                isSaveDataSelect = !isSaveDataSelect;
                if (isSaveDataSelect) {
                    SelectIndex = 1;
                } else {
                    SelectIndex = 0;
                }
            }

            if (SelectIndex >= 0) {
                if (input.IsNewKeyPress(Keys.Down, ControllingPlayer, out playerIndex) ||
                    input.IsNewButtonPress(Buttons.DPadDown, ControllingPlayer, out playerIndex) ||
                    input.IsNewButtonPress(Buttons.LeftThumbstickDown, ControllingPlayer, out playerIndex)) {

                    // Down stops at the bottom of each column: 8 and 16 cannot move, and 0 moves
                    // from Target to the first slot.
                    if (0 <= SelectIndex && SelectIndex < 8 ||
                        8 < SelectIndex && SelectIndex < 16) {
                        AudioManager.PlaySound("Select");
                        ++SelectIndex;
                    }
                }

                if (input.IsNewKeyPress(Keys.Up, ControllingPlayer, out playerIndex) ||
                    input.IsNewButtonPress(Buttons.DPadUp, ControllingPlayer, out playerIndex) ||
                    input.IsNewButtonPress(Buttons.LeftThumbstickUp, ControllingPlayer, out playerIndex)) {

                    // Up stops at the top of each column: 9 cannot move, and 1 reaches Target only
                    // when minSelect is 0.
                    if (minSelect < SelectIndex && SelectIndex <= 8 ||
                        9 < SelectIndex && SelectIndex <= 16) {
                        AudioManager.PlaySound("Select");
                        --SelectIndex;
                    }
                }

                if (input.IsNewKeyPress(Keys.Right, ControllingPlayer, out playerIndex) ||
                    input.IsNewButtonPress(Buttons.DPadRight, ControllingPlayer, out playerIndex) ||
                    input.IsNewButtonPress(Buttons.LeftThumbstickRight, ControllingPlayer, out playerIndex)) {

                    // Right moves across a row: slot 3 becomes 11, and both are drawn on the third
                    // row. Target and the right column do not move.
                    if (1 <= SelectIndex && SelectIndex <= 8) {
                        AudioManager.PlaySound("Select");
                        SelectIndex += 8;
                    }
                }

                if (input.IsNewKeyPress(Keys.Left, ControllingPlayer, out playerIndex) ||
                    input.IsNewButtonPress(Buttons.DPadLeft, ControllingPlayer, out playerIndex) ||
                    input.IsNewButtonPress(Buttons.LeftThumbstickLeft, ControllingPlayer, out playerIndex)) {

                    // Left is the inverse, moving 9..16 back to 1..8.
                    if (8 < SelectIndex && SelectIndex <= 16) {
                        AudioManager.PlaySound("Select");
                        SelectIndex -= 8;
                    }
                }
            }

            if (input.IsNewKeyPress(Keys.Enter, ControllingPlayer, out playerIndex) ||
                input.IsNewKeyPress(Keys.Space, ControllingPlayer, out playerIndex) ||
                input.IsNewButtonPress(Buttons.A, ControllingPlayer, out playerIndex) ||
                input.IsNewButtonPress(Buttons.Start, ControllingPlayer, out playerIndex)) {

                // A slot whose first data byte is zero is written at once; any other value opens
                // the replace prompt and waits for its answer. For example, SelectIndex 3 checks
                // EditData at 2 * editDataSize.
                if (isSaveDataSelect) {
                    if (HighScoreScreen.saveData.editData != null) {
                        if (HighScoreScreen.EditData[(SelectIndex - 1)*Constants.editDataSize] == 0) {
                            isSaving = true;
                            HighScoreScreen.CopyTargetToSaveData(SelectIndex - 1);
                            ChangeIndex = SelectIndex;
                            SelectIndex = 0;
                        } else {
                            messageBox.SetString(true, "Would you like to replace the existing data?", "", font, true);
                        }
                    }
                } else {
                    // Outside save mode the selected row becomes the target before loading; the
                    // Target row passes -1.
                    if (difficultyMode == DifficultyMode.Editor) {
                        HighScoreScreen.SetTargetData(SelectIndex - 1);
                    }
                    if (difficultyMode != DifficultyMode.Tutorial) {
                        LoadResources();
                    }
                }
            }

            // False lets HandleInput continue, though nothing else there acts in editor mode.
            return false;
        }

        /// <summary>
        /// スタートの入力処理
        /// </summary>
        void HandleInputStart(InputState input) {

            // Pads are reassigned before any press is read, so the colour slot test below compares
            // against the current player 2 pad.
            ControllerSetting(input);
            PlayerIndex playerIndex;
            // Left and right are read from any player (null), so both pads can change settings;
            // fieldSelect decides what they change.
            if ( input.IsNewButtonPress( Buttons.LeftThumbstickRight, null, out playerIndex ) ) {
                // The count only moves to 2 players while a pad is seen as connected.
                if ( fieldSelect == 0 && isTwoController && playerNum == 1 ) {
                    playerNum = 2;
                    AudioManager.PlaySound("Select");
                }

                if ( fieldSelect == 1 ) {
                    // The frame choice is clamped to 0..2, and the sound plays only when it
                    // actually moved.
                    frameSelect++;
                    if (frameSelect > 2) {
                        frameSelect = 2;
                    } else {
                        AudioManager.PlaySound("Select");
                    }
                }

                if ( fieldSelect == 2 && swapSelect == false ) {
                    swapSelect = true;
                    AudioManager.PlaySound("Select");
                }

                if ( fieldSelect == 3 ) {
                    // The pad that pressed decides whose colour changes: the player 2 pad edits
                    // slot 1 and any other pad edits slot 0. Values wrap, so 4 moved right becomes
                    // 1 and 1 moved left becomes 4.
                    int colorSlot = 0;
                    if ((int)playerIndex == this.playerIndex[1]) {
                        colorSlot = 1;
                    }
                    colorSelect[colorSlot]++;
                    if ( colorSelect[colorSlot] > 4 ) {
                        colorSelect[colorSlot] = 1;
                    }
                    AudioManager.PlaySound("Select");
                }
            }

            if ( input.IsNewButtonPress( Buttons.LeftThumbstickLeft, null, out playerIndex ) ) {
                if ( fieldSelect == 0 && isTwoController && playerNum == 2 ) {
                    playerNum = 1;
                    AudioManager.PlaySound("Select");
                }

                if ( fieldSelect == 1 ) {
                    frameSelect--;
                    if (frameSelect < 0) {
                        frameSelect = 0;
                    } else {
                        AudioManager.PlaySound("Select");
                    }
                }

                if ( fieldSelect == 2 && swapSelect ) {
                    swapSelect = false;
                    AudioManager.PlaySound("Select");
                }

                if ( fieldSelect == 3 ) {
                    int colorSlot = 0;
                    if ((int)playerIndex == this.playerIndex[1]) {
                        colorSlot = 1;
                    }
                    colorSelect[colorSlot]--;
                    if ( colorSelect[colorSlot] < 1 ) {
                        colorSelect[colorSlot] = 4;
                    }
                    AudioManager.PlaySound("Select");
                }
            }

            // Rows can only be walked in two-player mode and only by the controlling player;
            // fieldSelect is clamped to 0..3.
            if ( playerNum == 2 ) {
                if ( input.IsNewButtonPress( Buttons.LeftThumbstickUp, ControllingPlayer, out playerIndex ) ) {
                    fieldSelect--;
                    if ( fieldSelect < 0 ) {
                        fieldSelect = 0;
                    } else {
                        AudioManager.PlaySound("Select");
                    }
                }
                if ( input.IsNewButtonPress( Buttons.LeftThumbstickDown, ControllingPlayer, out playerIndex ) ) {
                    fieldSelect++;
                    if ( fieldSelect > 3 ) {
                        fieldSelect = 3;
                    } else {
                        AudioManager.PlaySound("Select");
                    }
                }
            }
            
            PlayerIndex playerIndex2;
            // Back returns to the title at once; confirm starts loading with the current settings.
            if ( input.IsNewKeyPress( Keys.Escape, ControllingPlayer, out playerIndex2 ) ||
                 input.IsNewButtonPress( Buttons.B, ControllingPlayer, out playerIndex2 ) ) {
                GoTitleScreen();
                return ;
            } else if ( input.IsNewKeyPress( Keys.Enter, ControllingPlayer, out playerIndex2 ) ||
                 input.IsNewKeyPress( Keys.Space, ControllingPlayer, out playerIndex2 ) ||
                 input.IsNewButtonPress( Buttons.A, ControllingPlayer, out playerIndex2 ) ||
                 input.IsNewButtonPress( Buttons.Start, ControllingPlayer, out playerIndex2 ) ) {
                if (difficultyMode != DifficultyMode.Tutorial) {
                    LoadResources();
                }
            }
        }

        /// <summary>
        /// コントローラーの設定(2Pを最優先で採用)
        /// </summary>
        void ControllerSetting( InputState input ) {

            // Runs on every HandleInputStart call. A controlling player fills player 2's pad
            // index; without one, player 1's index is set to 1.
            if(ControllingPlayer != null) {
                playerIndex[1] = (int)ControllingPlayer;
            } else {
                playerIndex[0] = 1;
            }
            

            // 2Pのコントローラーが新たに刺されたとき
            if ( !isTwoController && IsTwoController( input ) ) {
                isTwoController = true;
                // The first connected pad becomes player 2, and the count switches to two players.
                for ( int i = 0; i < InputState.MaxInputs; ++i ) {
                    if ( input.CurrentGamePadStates[i].IsConnected ) {
                        playerIndex[1] = i;
                        playerNum = 2;
                        break;
                    }
                }
            }

            // 2Pを差している
            if ( isTwoController ) {
                // 2Pが抜かれたとき
                if ( !IsTwoController( input ) ) {
                    isTwoController = false;

                    // 2Pをプレイしていたら
                    if ( playerNum == 2 ) {
                        playerNum = 1;

                        // 1Pのコントローラーを採用する
                        for ( int i = 0; i < InputState.MaxInputs; ++i ) {
                            if ( input.CurrentGamePadStates[i].IsConnected ) {
                                playerIndex[0] = i;
                                playerIndex[1] = -1;
                                playerNames[1] = "Player2";
                                break;
                            }
                        }
                    }
                } else {
                    // Otherwise each stored index is checked against the pad states; an index of
                    // -1 matches no pad, so it never counts as unplugged.
                    bool isPadUnplugged = false;
                    for ( int i = 0; i < InputState.MaxInputs; ++i ) {
                        for ( int j = 0; j < 2; ++j ) {
                            // When a stored pad is found disconnected, both slots are reassigned
                            // from the connected pads, in pad order.
                            if ( playerIndex[j] == i && !input.CurrentGamePadStates[i].IsConnected ) {
                                isPadUnplugged = true;
                                break;
                            }
                        }
                    }
                    if ( isPadUnplugged ) {
                        // Connected pads fill the slots in pad order; for example pads 1 and 3
                        // give playerIndex {1, 3} with names Player1 and Player2. With only one
                        // connected pad, only slot 0 is rewritten.
                        int assignedNum = 0;
                        for ( int i = 0; i < InputState.MaxInputs; ++i ) {
                            if ( input.CurrentGamePadStates[i].IsConnected ) {
                                playerIndex[assignedNum] = i;
                                playerNames[assignedNum] = "Player" + (assignedNum + 1);
                                assignedNum++;
                                if (assignedNum >= 2) {
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            return;
        }

        /// <summary>
        /// コントローラーを2つさしているか
        /// </summary>
        bool IsTwoController( InputState input ) {
            bool isTwoController = false;

            // Counts connected pads across all MaxInputs slots.
            int connectedControllerNum = 0;

            for ( int i = 0; i < InputState.MaxInputs; ++i ) {
                if ( input.CurrentGamePadStates[i].IsConnected ) {
                    connectedControllerNum++;
                }
            }

            // The threshold is one pad, so a single connected pad already returns true.
            if ( connectedControllerNum >= 1 ) {
                isTwoController = true;
            }
            return isTwoController;
        }

        /// <summary>
        /// 起動時のタイトルに変更
        /// </summary>
        void GoTitleScreen() {
            // Sounds stop first, then every screen exits before the title background and main menu
            // are added; the background takes no controlling player, and the menu keeps this
            // screen's.
            AudioManager.StopSounds();

            foreach (GameScreen screen in ScreenManager.GetScreens()) {
                screen.ExitScreen();
            }

            ScreenManager.AddScreen(new BackgroundScreen("titleScreen"), null);
            ScreenManager.AddScreen(new MainMenuScreen(), ControllingPlayer);
        }


        /// <summary>
        /// Draws the loading screen.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            spriteBatch.Begin();

            Vector2 position = Vector2.Zero;
            Vector2 size = Vector2.Zero;

            Color disabledColor = Color.Gray;
            Color labelColor = Color.LightBlue;

            if (difficultyMode == DifficultyMode.Editor) {

                string tempString = "Target";
                int dispCount = 0;
                // The width of a fixed 16-letter string sets every slot box and name width. The
                // slot column starts at (viewport width - box width) / 2.5, for example (1280 -
                // 400) / 2.5 = 352, and labels start twice the label's width further left.
                size = font.MeasureString("ABCDEFGHIJKJMNOP");
                float startPositionX = (ScreenManager.GraphicsDevice.Viewport.Width - size.X) / 2.5f;
                float dispPositionX = startPositionX - font.MeasureString(tempString).X * 2;
                float dispPositionY = ScreenManager.GraphicsDevice.Viewport.Height / 7;

                spriteBatch.DrawString(font, tempString, new Vector2((int)dispPositionX, (int)dispPositionY), labelColor);

                // The Target row shows the cursor when it is selected and also throughout save
                // mode, marking the data being saved.
                if (SelectIndex == 0 || isSaveDataSelect) {
                    Rectangle targetRectangle = new Rectangle((int)startPositionX, (int)dispPositionY, (int)size.X, (int)size.Y);
                    spriteBatch.Draw(targetTexture, targetRectangle, Color.White);
                }

                // dispCount counts shown names, the target included, to choose the guide band
                // below.
                string targetName = HighScoreScreen.GetEditMapName();
                if (targetName != "") {
                    dispCount++;
                }

                spriteBatch.DrawString(font, GetDispString(targetName, font, (int)size.X), new Vector2((int)startPositionX, (int)dispPositionY), Color.White);

                dispPositionY = ScreenManager.GraphicsDevice.Viewport.Height / 4;
                tempString = "Save Data";
                spriteBatch.DrawString(font, tempString, new Vector2((int)dispPositionX, (int)dispPositionY), labelColor);

                // Slots 0..7 fill the left column; slots 8 and up start a second column 1.3 box
                // widths to the right and restart at row 0.
                for (int i = 0; i < Constants.editNum; ++i) {
                    tempString = "-";
                    float columnPositionX = startPositionX;
                    int row = i;
                    if (i >= 8) {
                        columnPositionX = startPositionX + size.X * 1.3f;
                        row = i - 8;
                    }

                    // The cursor is drawn before the text so the name shows on top; save mode uses
                    // saveTexture in place of targetTexture.
                    if (SelectIndex == i + 1) {
                        Rectangle targetRectangle = new Rectangle((int)columnPositionX, (int)(dispPositionY + size.Y * row), (int)size.X, (int)size.Y);
                        if (isSaveDataSelect) {
                            spriteBatch.Draw(saveTexture, targetRectangle, Color.White);
                        } else {
                            spriteBatch.Draw(targetTexture, targetRectangle, Color.White);
                        }
                    }

                    position = new Vector2(columnPositionX, dispPositionY + size.Y * row);

                    // Missing or empty names are shown as "-", which also keeps them out of
                    // dispCount.
                    if (editDataName != null) {
                        if (editDataName[i] != null) {
                            tempString = editDataName[i];
                            if (tempString == string.Empty) {
                                tempString = "-";
                            }
                        } else {
                            tempString = "-";
                        }
                    }

                    if (tempString != "-") {
                        ++dispCount;
                    }

                    spriteBatch.DrawString(font, GetDispString(tempString, font, (int)size.X), position, Color.White);
                }

                // 操作説明テクスチャ
                float centerX = ScreenManager.GraphicsDevice.Viewport.Width / 2;
                Vector2 guideTexturePosition = new Vector2(centerX - guideTexture.Width / 2, ScreenManager.GraphicsDevice.Viewport.Height - 110);
                // The guide texture holds five equal bands: band 2 is drawn normally, band 3 when
                // no name is shown, and band 4 in save mode, which wins because it is tested last.
                // For a 500 px texture, save mode reads from y = 400.
                int guideHeight = guideTexture.Bounds.Height / 5;
                int guideSelect = guideHeight * 2;  // 両方選択可能
                if (dispCount == 0) {
                    guideSelect = guideHeight * 3;  // 編集データが無い
                }
                if ( isSaveDataSelect ) {
                    guideSelect = guideHeight * 4;  // 編集データのsave時
                }
                spriteBatch.Draw(
                    guideTexture,
                    guideTexturePosition,
                    new Rectangle(0, guideSelect, guideTexture.Bounds.Width, guideHeight),
                    Color.White * TransitionAlpha);

                // Shown from the save request until Update sees HighScoreScreen.IsSaving end.
                if (isSaving) {
                    tempString = "Saving...";
                    size = font.MeasureString(tempString);
                    position = new Vector2((ScreenManager.GraphicsDevice.Viewport.Width - size.X) / 2, ScreenManager.GraphicsDevice.Viewport.Height - size.Y * 4);
                    spriteBatch.DrawString(font, tempString, position, Color.White);
                }
            } else if( difficultyMode != DifficultyMode.Tutorial ) {
                float halfWidth = ScreenManager.GraphicsDevice.Viewport.Width / 2;
                float halfHeight = ScreenManager.GraphicsDevice.Viewport.Height / 2;
                Color color = Color.LightCyan;

                Language language = ScreenManager.language;
                // Story text starts at (120, 100), and each line moves down 30 px whether or not a
                // line was drawn, so both languages keep the same spacing.
                Vector2 textPos = new Vector2(120, 100);

                // English uses storyFont; any other language uses storyFontJpn.
                if (language == Language.English) {
                    string storyLine = "The collision between a spacecraft and a comet";
                    spriteBatch.DrawString(storyFont, storyLine, textPos, color * TransitionAlpha);
                } else {
                    string storyLine = "宇宙船と彗星との衝突が発生した。";
                    spriteBatch.DrawString(storyFontJpn, storyLine, textPos, color * TransitionAlpha);

                }
                textPos.Y += 30;

                if ( language == Language.English ) {
                    string storyLine = "happened.";
                    if (language == Language.Japanese) storyLine = "";
                    spriteBatch.DrawString(storyFont, storyLine, textPos, color * TransitionAlpha);
                } else {
                    string storyLine = "脱出カプセルは、ある惑星の深い裂け目に落ちてしまった。";
                    spriteBatch.DrawString(storyFontJpn, storyLine, textPos, color * TransitionAlpha);

                }
                textPos.Y += 30;

                // Only English draws this line; the other language has three lines, and this row
                // stays blank.
                if ( language == Language.English ) {
                    string storyLine = "Escape pods fell into a chasm on a planet.";
                    spriteBatch.DrawString(storyFont, storyLine, textPos, color * TransitionAlpha);
                }
                textPos.Y += 30;

                if ( language == Language.English ) {
                    string storyLine = "Place a radio beacon to call for help on the ground.";
                    spriteBatch.DrawString(storyFont, storyLine, textPos, color * TransitionAlpha);
                } else {
                    string storyLine = "助けを呼ぶためのビーコンを地上に設置しなければならない。";
                    spriteBatch.DrawString(storyFontJpn, storyLine, textPos, color * TransitionAlpha);
                }

                textPos.Y += 30;

                // The story picture sits 30 px right of center; the animation frame overlays it 60
                // px right of and 30 px below its top-left corner.
                Vector2 textureTopLeftPos = new Vector2(halfWidth + 30, 70);

                spriteBatch.Draw(
                    storyTexture,
                    textureTopLeftPos,
                    storyTexture.Bounds,
                    Color.White * TransitionAlpha);

                // The animation strip holds five stacked frames and storyCount picks the row; for
                // example, frame 2 of a 500 px strip reads from y = 200.
                int animationHeight = storyAnimationTexture.Height / 5;
                Rectangle animationFrame = new Rectangle(0, storyCount * animationHeight, storyAnimationTexture.Width, animationHeight);
                spriteBatch.Draw(
                    storyAnimationTexture,
                    new Vector2(textureTopLeftPos.X + 60, textureTopLeftPos.Y + 30),
                    animationFrame,
                    Color.White * TransitionAlpha
                );

                // Only the top half of the start guide texture is drawn.
                Vector2 guideTexturePosition = new Vector2(halfWidth - startTexture.Width / 2, ScreenManager.GraphicsDevice.Viewport.Height - 110);
                spriteBatch.Draw(
                    startTexture,
                    guideTexturePosition,
                    new Rectangle(0, 0, startTexture.Width, startTexture.Height / 2),
                    Color.White * TransitionAlpha);

                // The label column uses the same placement formula as the editor, based on the
                // width of this fixed string.
                string tempString = "1Player   ";
                size = font.MeasureString(tempString);
                float startPositionX = (ScreenManager.GraphicsDevice.Viewport.Width - size.X) / 2.5f;
                float positionX = startPositionX - font.MeasureString(tempString).X * 2;
                float positionY = halfHeight - size.Y * 1.5f;

                // With one player, the instruction picture is drawn with four copies of the mode's
                // icon at fixed offsets inside it; the icon cell starts at x = (mode value - 1) *
                // 48.
                if ( playerNum == 1 ) {
                    Vector2 instructionPosition = new Vector2(ScreenManager.GraphicsDevice.Viewport.Width / 2 - instructionTexture.Width / 2, halfHeight - 20);
                    spriteBatch.Draw(instructionTexture, instructionPosition,
                        new Rectangle(instructionTexture.Bounds.X, instructionTexture.Bounds.Y, instructionTexture.Bounds.Width, instructionTexture.Bounds.Height),
                        Color.White * TransitionAlpha);

                    int iconSize = 48;
                    Vector2[] iconPositions = 
                    {
                        new Vector2(instructionPosition.X + 126, instructionPosition.Y + 199),
                        new Vector2(instructionPosition.X + 288, instructionPosition.Y + 66 ),
                        new Vector2(instructionPosition.X + 369, instructionPosition.Y + 200),
                        new Vector2(instructionPosition.X + 911, instructionPosition.Y + 38 ),
                    };

                    for ( int i = 0; i < 4; ++i ) {
                        spriteBatch.Draw( playerListTexture, iconPositions[i],
                            new Rectangle( ((int)difficultyMode - 1) * iconSize, 0, iconSize, iconSize ),
                            Color.White * TransitionAlpha );
                    }
                } else {
                    // With two players, the highlight bar width comes from the "Swap Monster"
                    // label, so the bar is the same width on every row.
                    int swapTextMaxWidth = (int)(font.MeasureString("Swap Monster").X);
                    // 選択フィールド背景表示
                    tempString = "Frame";
                    positionY = halfHeight + size.Y;
                    if (fieldSelect == 1) {
                        Rectangle targetRectangle = new Rectangle((int)positionX, (int)positionY, swapTextMaxWidth, (int)size.Y);
                        spriteBatch.Draw(saveTexture, targetRectangle, Color.White);
                    }
                    
                    spriteBatch.DrawString(font, tempString, new Vector2(positionX, positionY), labelColor);

                    tempString = "Swap Monster";
                    positionY = halfHeight + size.Y * 2;
                    if (fieldSelect == 2) {
                        Rectangle targetRectangle = new Rectangle((int)positionX, (int)positionY, swapTextMaxWidth, (int)size.Y);
                        spriteBatch.Draw(saveTexture, targetRectangle, Color.White);
                    }
                    spriteBatch.DrawString(font, tempString, new Vector2(positionX, positionY), labelColor);

                    // Options start 30 px past the Swap Monster label, and the frame values sit 80
                    // px apart; the chosen value is white and the others gray.
                    size = font.MeasureString(tempString);
                    float positionX2 = positionX + size.X + 30;
                    positionY = halfHeight+size.Y;

                    Color optionColor;
                    for (int i = 0; i < 3; ++i) {
                        optionColor = disabledColor;
                        if(frameSelect == i) {
                            optionColor = Color.White;
                        }
                        tempString = frameNum[i].ToString();
                        spriteBatch.DrawString(font, tempString, new Vector2(positionX2 + i * 80, positionY), optionColor);
                    }
                    
                    positionY = halfHeight + size.Y*2;
                    // Off is drawn white when swap is off, and On is drawn white when it is on.
                    tempString = "Off";
                    optionColor = Color.White;
                    if (swapSelect) {
                        optionColor = disabledColor;
                    }
                    spriteBatch.DrawString(font, tempString, new Vector2(positionX2, positionY), optionColor);

                    tempString = "On";
                    optionColor = Color.White;
                    if (!swapSelect) {
                        optionColor = disabledColor;
                    }
                    spriteBatch.DrawString(font, tempString, new Vector2(positionX2 + 80, positionY), optionColor);

                    tempString = "Color";
                    positionY = halfHeight + size.Y * 3;
                    if (fieldSelect == 3) {
                        Rectangle targetRectangle = new Rectangle((int)positionX, (int)positionY, swapTextMaxWidth, (int)size.Y);
                        spriteBatch.Draw(saveTexture, targetRectangle, Color.White);
                    }
                    
                    spriteBatch.DrawString(font, tempString, new Vector2(positionX, positionY), labelColor);
                    
                    // Player names are centered at x 550 and 850, and each colour icon starts 24
                    // px left of that so its 48 px cell sits under the name; colorSelect 3 reads
                    // the cell at x 96.
                    int iconSize = 48;
                    for ( int i = 0; i < 2; ++i ) {
                        swapTextMaxWidth = (int)(nameFont.MeasureString(playerNames[i]).X);

                        int dispPositionX = 550 + 300*i;
                        spriteBatch.DrawString(nameFont, playerNames[i],
                            new Vector2(dispPositionX - swapTextMaxWidth / 2, positionY), Color.White * TransitionAlpha);

                        Vector2 iconPosition = new Vector2( dispPositionX - 24, positionY + size.Y );
                        Rectangle iconRectangle = new Rectangle( (colorSelect[i] - 1) * iconSize, 0, iconSize, iconSize );
                        spriteBatch.Draw( playerListTexture, iconPosition,
                            iconRectangle,
                            Color.White * TransitionAlpha );
                    }
                }
            }

            // If we are switching to a new screen that will take a while to load,
            // display a loading message.
            if(isLoading || (editDataName == null && HighScoreScreen.IsFileExist)) {
                // Loading shows while the asset thread runs, and in any mode while a save file
                // exists but the edit names have not been read yet.
                string tempString = "Loading...";
                size = font.MeasureString(tempString);
                position = new Vector2((ScreenManager.GraphicsDevice.Viewport.Width - size.X) / 2, ScreenManager.GraphicsDevice.Viewport.Height - (int)(size.Y * 3.3f));

                spriteBatch.DrawString(font, tempString, position, Color.White);
            }

            spriteBatch.End();

            // Only the tutorial draws the base menu entries, after this screen's own batch has
            // ended.
            if (difficultyMode == DifficultyMode.Tutorial) {
                base.Draw(gameTime);
            }
        }

        void LoadResources() {
            HighScoreScreen.ClearTarget();

            // One player always gets frameNum[2], which is 20; with two players the chosen option
            // is used, for example frameSelect 0 sends 3.
            int frameChoice = frameSelect;
            if (playerNum == 1) {
                frameChoice = 2;
            }
            // Each stored pad index is cast to PlayerIndex for the gameplay screen, and the colour
            // choices are cast straight to DifficultyMode.
            PlayerIndex[] playerIndices = { (PlayerIndex)playerIndex[0], (PlayerIndex)playerIndex[1] };

            gameplayScreen.SetStartInfo(
                difficultyMode,
                playerNum,
                playerIndices,
                new DifficultyMode[] { (DifficultyMode)colorSelect[0], (DifficultyMode)colorSelect[1] },
                frameNum[frameChoice],
                swapSelect
            );

            // LoadAssets runs on a new thread while this screen keeps updating, and Update watches
            // for it to stop. Setting isLoading afterwards blocks further input, so each confirm
            // path starts at most one thread.
            thread = new System.Threading.Thread(new System.Threading.ThreadStart(gameplayScreen.LoadAssets));
            thread.Start();
            isLoading = true;
        }

        /// <summary>
        /// Returns the text unchanged when it fits widthMax; otherwise it drops characters from the
        /// end, two at first, and appends "..", until the result is narrower than widthMax. For
        /// example, "ABCDEFG" tries "ABCDE..", then "ABCD..", and so on. If nothing fits, it ends
        /// at the first character plus "..", and text of two characters or fewer is returned
        /// unchanged.
        /// </summary>
        string GetDispString(string targetStr, SpriteFont font, int widthMax) {
            string dispStr = targetStr;
            if (font.MeasureString(targetStr).X > widthMax) {
                for (int i = 2; i < targetStr.Length; ++i) {
                    dispStr = targetStr.Substring(0, targetStr.Length - i) + "..";
                    if (font.MeasureString(dispStr).X < widthMax) {
                        break;
                    }
                }
            }
            return dispStr;
        }
    }
}
