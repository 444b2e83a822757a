/*
 * Runs the main play screen. The constructor picks the start delay and opening state from the
 * difficulty mode and loads configuration and floor data. SetStartInfo then adjusts the screen for
 * the player count and frame size, and LoadAssets builds the animations, textures and components.
 * HandleInput runs each frame and turns gamepad, keyboard and mouse input into jumps, shots, aim
 * drags, information toggles and, in Editor mode, edit-list actions. Replay and ReplayTutorial
 * rebuild the floor through ClearComponents and ClearLevelEnd. Per-player state is kept in
 * two-slot arrays, and playerNum decides how many slots are used.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System.Xml.Linq;

namespace Quarriers
{
    public partial class GameplayScreen : GameScreen
    {
        public SpriteFont font16px;
        public SpriteFont font14px;
        public SpriteFont font24px;
        SpriteFont fontMenuJpn;
        SpriteFont font36px;

        /// <summary>
        /// Texture handles are filled by LoadTextures during LoadAssets, so they stay null until
        /// LoadAssets has run.
        /// </summary>
        Texture2D background, baseBackGround;
        Texture2D messageTexture;

        Texture2D itemListTexture, bulletTexture, fireBallTexture, energyTexture;
        Texture2D monsterGTexture, monsterYTexture, monsterRTexture;
        Texture2D bossWingTexture, bossBigTexture, bossTurretTexture;
        Texture2D blockTexture, rockTexture, fragmentsTexture, lifeTexture;
        Texture2D healthTexture, lineTexture, teleporterTexture;
        Texture2D batteryTexture, gunTexture, scaleTexture, playerTexture;
        Texture2D informationTexture, signalTexture, capsuleTexture;
        Texture2D editGuideTexture, howToPlayGuideTexture;
        Texture2D barBlackTexture;
        /// <summary>
        /// Fixed screen positions for the on-screen stick and smoke button, set in the constructor.
        /// </summary>
        Vector2 controlstickStartupPosition;
        Vector2 controlstickBoundaryPosition;
        Vector2 smokeButtonPosition;
        Vector2 mapNamePosition;
        /// <summary>
        /// Movement result that SetMotion computes in HandleInput; it is left unchanged on frames
        /// where the editor name box has input focus.
        /// </summary>
        Vector2 movementVector;
        public  Vector2 debugStick;
        bool isInMotion;
        bool isAtStartupCountDown;
        bool isLevelEnd;
        bool levelEnded;
        bool userInputToExit;
        bool isLeftButtonDown;
        bool isMouseUse;
        bool isEndSet;
        bool isSwap;
        /// <summary>
        /// Number of active player slots (1 or 2); every per-player loop below runs only up to this
        /// count.
        /// </summary>
        int playerNum = 1;
        /// <summary>
        /// Per-player flags, indexed 0 and 1 to match playerNum; isActionButtonClicked is reset at
        /// the start of each HandleInput call.
        /// </summary>
        bool [] isUserWon = new bool[ 2 ];
        bool[] isActionButtonClicked = new bool [ 2 ];
        bool [] isDrag = new bool [ 2 ];
        bool [] isThumbDrag = new bool [ 2 ];

        /// <summary>
        /// capsuleDirection and capsuleKind are parallel four-entry arrays, so index k pairs a
        /// diagonal direction with a kind value.
        /// </summary>
        Point[] capsulePoints;
        Dictionary<string, ScaledAnimation> animations;       
        public List<Bullet> bullets = new List<Bullet>();
        public List<Creature> creatures = new List<Creature>();
        string BGMName;

        WalkingDirection[] capsuleDirection = {WalkingDirection.LeftUp, WalkingDirection.RightUp, WalkingDirection.LeftDown, WalkingDirection.RightDown };
        byte[] capsuleKind = { 2, 3, 4, 5 };
        public FloorIndex floorIndex;
        public int dayIndex;  
        public int waveIndex;
        public int waveEnemyCount;
        /// <summary>
        /// floorMatrix is the live grid; saveFloorMatrix keeps flag bytes that Replay expands back
        /// into blocks and spawned objects.
        /// </summary>
        byte[,] floorMatrix;
        byte[,] saveFloorMatrix;
        byte[,] editMatrix;
        int dropLineY;
        /// <summary>
        /// Twenty entries, the same as the 20 columns that Replay walks per row.
        /// </summary>
        byte [] dropLineState = new byte[ 20 ];
        List< Rectangle > dropLineRects = new List< Rectangle > ();
        Rectangle ScaleSrcRect = new Rectangle();

        TimeSpan startScreenTime;
        TimeSpan remainingTime;

        OrderList orderList;
        public List<Energy> energyList = new List<Energy>();
        List<TexturedDrawableGameComponent> Intersects = new List<TexturedDrawableGameComponent>();
        public List<TexturedDrawableGameComponent> fallenObjects = new List<TexturedDrawableGameComponent>();
        List<Health> healthList = new List<Health>();
        Player[] player;
        Message messageBox;
        Teleporter teleporter;
        InputBox inputBox;
        List<Creature> quarryingCreatures = new List<Creature>();
        /// <summary>
        /// Five-minute bonus window.
        /// </summary>
        TimeSpan bonusTime = TimeSpan.FromMinutes(5);
        private DifficultyMode gameDifficultyLevel;
        /// <summary>
        /// Static, so the final score and time are shared across every GameplayScreen instance and
        /// stay readable after this screen is gone; LoadAssets resets FinalTime to zero.
        /// </summary>
        public static int FinalScore;
        public static TimeSpan FinalTime;

        public Vector2 safeScale
        {
            // A fresh 0.8 scale on each read; safeVector uses it to inset the viewport.
            get { return new Vector2(0.8f, 0.8f); }
        }
         
        public Vector2 safeVector
        {
             // Half the margin left after scaling the viewport by safeScale, truncated to whole
             // pixels; for a 1280x720 viewport this gives ((1280-1024)/2, (720-576)/2) = (128,
             // 72).
             get {
                Rectangle titleSafeRect = ScreenManager.GraphicsDevice.Viewport.Bounds; 
                float x = (int)((titleSafeRect.Width - titleSafeRect.Width * safeScale.X) / 2);
                float y = (int)((titleSafeRect.Height - titleSafeRect.Height * safeScale.Y) / 2);
                return new Vector2(x, y);
             }
        }
        Vector2 DispScaleDetail = new Vector2(1f, 1f);
        public Vector2 DispScale = new Vector2(1f, 1f);
        /// <summary>
        /// Offset that centers a scaled 960x576 area inside 1280x720; at scale 1 it is (160, 72).
        /// </summary>
        public Vector2 DispLeftUp = new Vector2((1280f - 960f * dispScale.X) / 2f, (720f - 576f * dispScale.Y) / 2f);
        /// <summary>
        /// Size of one block on screen: the 48-pixel block times the horizontal display scale.
        /// </summary>
        public float DispBlockPixel = BlockPixel * dispScale.X;
        public DifficultyMode GameDifficultyLevel
        {
            get { return gameDifficultyLevel; }
        }

        public bool IsStarted
        {
            get { return !isAtStartupCountDown && !levelEnded; }
        }

        public bool IsUserWon
        {
            // Only false has an effect, and it clears both players' flags; setting true is
            // ignored, so a win can only be recorded through isUserWon directly.
            set
            {
                if (value == false)
                {
                    isUserWon[0] = false;
                    isUserWon[1] = false;
                }
            }
            // True when either player has won.
            get { return isUserWon[0] || isUserWon[1]; }
        }

        const int BlockPixel = 48;
        int FrameSize = GameConstants.NormalFrameSize;
        /// <summary>
        /// Grid height in blocks; Replay recomputes it as FrameSize * 12.
        /// </summary>
        int MaxBlockSizeY = 240;
        /// <summary>
        /// Top-left map offset per player slot; Replay places Y at the last 12 rows of the grid.
        /// </summary>
        public Vector2[] MapLeftUp = new Vector2[2];

        float capsuleOffsetY = 10f;
        OpeningState openingState = OpeningState.Fall;
 
        #region 方向や位置など
        /// <summary>
        /// Walls are one block wide and one block high, with no side margins.
        /// </summary>
        public float wallWidth
        {
            get { return BlockPixel; }
        }

        public float WallWidth
        {
            get { return wallWidth; }
        }

        public float WallHeight
        {
            get { return wallHeight; }
        }

        public float wallLeftMargin
        {
            get { return 0; }
        }

        public float wallRightMargin
        {
            get { return 0; }
        }

        public float wallHeight
        {
            get { return BlockPixel; }
        }
        
        private float TileWidth
        {
            // One tile on screen: 48 pixels times the display scale on each axis.
            get { return wallWidth*DispScale.X; }
        }
        private float TileHeight
        {
            get { return wallHeight*DispScale.Y; }
        }

        private bool IsInMotion
        {
            get { return isInMotion; }
            // Only player 0 receives the motion flag, and only once the player array exists,
            // because the constructor sets this before any players are created.
            set
            {
                isInMotion = value;
                if (player != null)
                {
                    player[0].IsInMotion = isInMotion;
                }
            }
        }
        public bool IsMatch
        {
            // A match is the two-player mode.
            get { 
                if( playerNum == 2 ){
                    return true;
                }else{
                    return false;
                }
            }
        }
        public OpeningState OpeningState
        {
            get { return openingState;}
        }
        
        /// <summary>
        /// Per-player acceleration state and speed, with the speed capped by SpeedMax.
        /// </summary>
        bool[] IsAcceleration = new bool[ 2 ];
        float[] Speed = new float [ 2 ];
        float SpeedMax = 5f;

        public bool[] IsDispInformation = new bool[2];
	    #endregion 方向や位置など

        #region 絵などの描画
        Rectangle lineDrawArea = Rectangle.Empty;
        Rectangle lineSrcArea = Rectangle.Empty;
        Vector2 lineCenter = Vector2.Zero;
        Vector2 [] dragPosition = new Vector2[] { Vector2.Zero, Vector2.Zero };
        Rectangle signalRect = Rectangle.Empty;
        /// <summary>
        /// Thickness of the drag line in pixels; LoadContent uses it for both the source square and
        /// the drawn height.
        /// </summary>
        int DrawLineWidth = 3;
        /// <summary>
        /// Aim angle in degrees per player; the shoulder buttons change it by one degree per frame
        /// held.
        /// </summary>
        float [] aimAngle = new float [2];
        TimeSpan longTapInterval = TimeSpan.FromSeconds(0.15);
        /// <summary>
        /// Each timer starts at the full interval, so no long-tap window is open until a new A
        /// press or right click resets it to zero.
        /// </summary>
        TimeSpan[] longTapTimer = new TimeSpan[] { TimeSpan.FromSeconds(0.15), TimeSpan.FromSeconds(0.15) };
        TimeSpan DragLineTimer = TimeSpan.Zero;
        TimeSpan[] upperDropTimer = new TimeSpan[] { TimeSpan.Zero, TimeSpan.Zero };
        Rectangle[] upperDropRect = new Rectangle[] { Rectangle.Empty, Rectangle.Empty };
        Point[] upperDropPoint = new Point[] { Point.Zero, Point.Zero };
        PlayerIndex[] playerIndex = new PlayerIndex[2];
        DifficultyMode[] playerColor = new DifficultyMode[]{ DifficultyMode.Alpha, DifficultyMode.Alpha};
        private string[] playerNames = new string[2] { "Player1", "Player2"};
        private JumpState[] jumpState = new JumpState[2];
        #endregion 絵などの描画
        public Rectangle[] moveArea = new Rectangle[2] { Rectangle.Empty, Rectangle.Empty };
        /// <summary>
        /// Eight directions clockwise from Up, each one 45 degrees on from the one before.
        /// </summary>
        public WalkingDirection[] directionArray = new WalkingDirection[] { WalkingDirection.Up, WalkingDirection.RightUp, WalkingDirection.Right, WalkingDirection.RightDown, WalkingDirection.Down, WalkingDirection.LeftDown, WalkingDirection.Left, WalkingDirection.LeftUp };

        #region デバッグ用途
        public Rectangle debugWallRect = Rectangle.Empty;
        public Rectangle debugPlayerRect = Rectangle.Empty;
        public Vector2 debugMoveVector = Vector2.Zero;
        public Vector2 debugMouseVector = Vector2.Zero;
        Vector2[] ScalePos = new Vector2[2];
        #endregion デバッグ用途

      
        public GameplayScreen(DifficultyMode gameDifficultyMode, FloorIndex floor)
        {
            // Editor and Tutorial start at once in the Wakeup state; the other modes wait two
            // seconds in Fall and run the startup countdown.
            TransitionOnTime = TimeSpan.FromSeconds(0.0);
            TransitionOffTime = TimeSpan.FromSeconds(0.0);
            if (gameDifficultyMode == DifficultyMode.Editor || gameDifficultyMode == DifficultyMode.Tutorial )
            {
                startScreenTime = TimeSpan.Zero;
                openingState = OpeningState.Wakeup;
            }
            else
            {
                startScreenTime = TimeSpan.FromSeconds(2);
                openingState = OpeningState.Fall;
            }
            // The configuration file is loaded before the difficulty is assigned, so the mode
            // applies to the data that was just read.
            ConfigurationManager.LoadConfiguration(XDocument.Load("Content/Configuration/Configuration.xml"));
            ConfigurationManager.DifficultyMode = gameDifficultyMode;
            gameDifficultyLevel = gameDifficultyMode;
            floorIndex = floor;
            // Clears the shared score at the start of each new screen.
            score.Clear();
            
            controlstickBoundaryPosition = new Vector2(34,347);
            smokeButtonPosition = new Vector2(664, 346);
            controlstickStartupPosition = new Vector2(55,369);
            IsInMotion = false;
            if (gameDifficultyLevel != DifficultyMode.Tutorial && gameDifficultyLevel != DifficultyMode.Editor)
            {
                isAtStartupCountDown = true;
            }
            isLevelEnd = false;
            FloorManager.LoadFloors(XDocument.Load("Content/Configuration/FloorInformation.xml"));
        }

        public override void LoadContent()
        {
            // The source rectangle is a 3x3 pixel square at the texture origin; only the height of
            // the draw area is fixed here.
            lineSrcArea.X = 0;
            lineSrcArea.Y = 0;
            lineSrcArea.Width = DrawLineWidth;
            lineSrcArea.Height = DrawLineWidth;
            lineDrawArea.Height = DrawLineWidth;
            base.LoadContent();
        }

        public void SetStartInfo(DifficultyMode difficulty, int num, PlayerIndex[] playerIndex, DifficultyMode [] playerColor, int frameNum, bool isSwap )
        {
            // Only Alpha to Delta replace the difficulty, so an Editor or Tutorial mode set by the
            // constructor is kept.
            if (difficulty == DifficultyMode.Alpha || difficulty == DifficultyMode.Beta || difficulty == DifficultyMode.Gamma || difficulty == DifficultyMode.Delta)
            {
                gameDifficultyLevel = difficulty;
            }

            playerNum = num;
            this.playerIndex = playerIndex;
            // In two-player mode the colors and swap flag are taken, and the start delay is
            // dropped.
            if (num == 2)
            {
                this.playerColor = playerColor;
                this.isSwap = isSwap;
                startScreenTime = TimeSpan.Zero;
            }
            // A saved setting with fallAnimation at 0 also skips the start delay.
            if (HighScoreScreen.saveData != null && HighScoreScreen.saveData.config.fallAnimation == 0)
            {
                startScreenTime = TimeSpan.Zero;
            }
            // Replay uses this frame count to decide how many rows it walks (FrameSize * 12).
            FrameSize = frameNum;
        }

        #region LoadAssets
        public void LoadAssets()
        {
            // The dictionary must exist before LoadAnimationFromXML fills it, and the components
            // are created only after the textures are loaded.
            animations = new Dictionary<string, ScaledAnimation>();
            LoadAnimationFromXML();
            LoadTextures();
            CreateGameComponents();
            isEndSet = false;
            // Moves the signal rectangle off screen so it is not visible at the start.
            signalRect = new Rectangle(-500, -500, 0, 0);
            FinalTime = TimeSpan.Zero;
            BGMName = "";
            PlayBGM("Normal");
        }
        #endregion

        public override void UnloadContent()
        {
            GameComponentCollection components = ScreenManager.Game.Components;
            // Removes every textured component and message from the shared game collection;
            // stepping i back after RemoveAt keeps the item that moves into slot i from being
            // skipped.
            for (int i = 0; i < components.Count; i++)
            {
                if (components[i] is TexturedDrawableGameComponent || components[i] is Message)
                {
                    components.RemoveAt(i);
                    i--;
                }
            }

            base.UnloadContent();
        }
        public override void HandleInput(GameTime gameTime, InputState input)
        {
            // Pause is handled only while the screen is active; in Editor mode with the edit list
            // shown it goes to the loading screen instead, and it is ignored while the name box
            // has its cursor or after the level has ended.
            if (IsActive)
            {
                if (input == null)
                    throw new ArgumentNullException("input");
                bool isInputBoxDispCursor = false;
                if (inputBox != null && inputBox.IsDispCursor)
                {
                    isInputBoxDispCursor = true;
                }
                if (input.IsPauseGame(null))
                {
                    if (!isInputBoxDispCursor)
                    {
                        if (gameDifficultyLevel == DifficultyMode.Editor && orderList.IsAppear)
                        {
                            GoToLoadingAndInstructionScreen();
                        }
                        else if (!levelEnded)
                        {
                            PauseCurrentGame();
                        }
                    }
                }
            }
            bool isInputBox = false;
            isActionButtonClicked[0] = false;
            isActionButtonClicked[1] = false;
            VirtualThumbsticks.Update(input);

            // Once the level-end state is set, Enter marks that the user wants to leave.
            if (isLevelEnd)
            {
                if (input.IsEnter(null))
                {
                    userInputToExit = true;
                }
                
            }
            int targetIndex;
            PlayerIndex playerIndexResult;
            // Long-tap jump: a new A press sets the timer to zero. Each later frame, if A, Space
            // and the right mouse button are all released, the window closes. Otherwise time adds
            // up, and when it reaches 0.15 s (about nine 60 fps frames) while the jump is Short,
            // it becomes a long jump.
            for (int i = 0; i < playerNum; i++)
            {
                if (longTapTimer[i] < longTapInterval)
                {
                    if (input.IsNotButtonPress(Buttons.A, playerIndex[i]) && input.IsNotKeyPress(Keys.Space) && input.CurrentMouseState.RightButton == ButtonState.Released)
                    {
                        longTapTimer[i] = longTapInterval + TimeSpan.FromSeconds(0);
                    }
                    else
                    {
                        longTapTimer[i] += gameTime.ElapsedGameTime;
                        if (longTapTimer[i] >= longTapInterval && jumpState[i] == JumpState.Short)
                        {
                            player[i].Jump(GameConstants.JumpSpeedLong);
                            jumpState[i] = JumpState.Long;
                        }
                    }
                }
            }
           
            
            
            // In Editor mode, while the name box has its cursor, keys go to it, a non-empty result
            // becomes the map name, and gamepad and motion input are suppressed for this frame.
            if (gameDifficultyLevel == DifficultyMode.Editor)
            {
                if (inputBox != null && inputBox.IsDispCursor)
                {
                    string name = inputBox.HandleInput(gameTime, input);
                    if (name != string.Empty)
                    {
                        HighScoreScreen.SetMapName(name);
                    }
                    isInputBox = true;
                }
            }
            if (!isInputBox)
            {
                #region GamepadComplex
                // A from any pad acts for the player mapped to that pad, unless that player is
                // stung.
                if (input.IsNewButtonPress(Buttons.A, null, out playerIndexResult))
                {
                    targetIndex = GetTargetIndex(playerIndexResult);
                    if (!player[targetIndex].IsStung)
                    {
                        isActionButtonClicked[targetIndex] = true;
                        longTapTimer[targetIndex] = TimeSpan.Zero;
                    }
                }

                // X or the right trigger shoots from the player's center toward its current drag
                // point in game coordinates; slot 1 is converted with the second player's offset.
                if (input.IsNewButtonPress(Buttons.X, null, out playerIndexResult) || input.IsNewButtonPress(Buttons.RightTrigger, null, out playerIndexResult))
                {
                    targetIndex = GetTargetIndex(playerIndexResult);
                    bool isSecond = false;
                    if (targetIndex == 1)
                    {
                        isSecond = true;
                    }
                    Shoot(null, player[targetIndex].Bounds.Center.GetVector(), GetGamePosition(dragPosition[targetIndex], isSecond), targetIndex);
                }
                #endregion GamepadComplex
            }
            
            if (gameDifficultyLevel == DifficultyMode.Editor)
            {
                // E or Y toggles the edit list. Opening it resets the player, redraws the edit
                // matrix and clears the end state; closing it drops the name cursor and sets every
                // creature moving.
                if (input.IsNewKeyPress(Keys.E, ControllingPlayer, out playerIndexResult) || input.IsNewButtonPress(Buttons.Y, ControllingPlayer, out playerIndexResult))
                {
                    orderList.IsAppear = !orderList.IsAppear;
                    if (orderList.IsAppear)
                    {
                        if (player[0].DefaultPoint != Point.Zero)
                        {
                            player[0].SetDefault();
                        }
                        DispEditMatrix();
                        isLevelEnd = false;
                        isUserWon[0] = false;
                        messageBox.SetString(false, "", "", null, true);
                        isEndSet = false;
                        player[0].SetStartState();
                    }
                    else
                    {
                        inputBox.IsDispCursor = false;
                        foreach (Creature creature in creatures)
                        {
                            creature.IsInMotion = true;
                        }
                    }
                }
                if (orderList.IsAppear && !isInputBox)
                {
                    if (input.IsNewKeyPress(Keys.N, ControllingPlayer, out playerIndexResult) || input.IsNewButtonPress(Buttons.X, ControllingPlayer, out playerIndexResult))
                    {
                        inputBox.IsDispCursor = !inputBox.IsDispCursor;
                    }
                }
                // While the edit list is shown, a non-zero point from the list places an item. The
                // return then skips the mouse, drag and motion handling and input.Update for the
                // rest of this frame.
                if (!isInputBox)
                {
                    if (orderList.IsAppear)
                    {
                        Point result = orderList.HandleInput(input, ControllingPlayer);
                        if (result != Point.Zero)
                        {
                            PutEditItem(input, result);
                        }
                        return;
                    }
                }
            }
            else
            {
                // F1 toggles player 0's information panel; Y toggles it for the player whose pad
                // pressed it.
                if (input.IsNewKeyPress(Keys.F1, null, out playerIndexResult))
                {
                    IsDispInformation[0] = !IsDispInformation[0];
                }
                if (input.IsNewButtonPress(Buttons.Y, null, out playerIndexResult))
                {
                    int index = GetTargetIndex(playerIndexResult);
                    IsDispInformation[index] = !IsDispInformation[index];
                }
                for (int i = 0; i < playerNum; i++)
                {
                    // Holding a shoulder button turns the aim one degree per frame and switches
                    // that player into drag mode.
                    if (input.IsShiftLeftOn(playerIndex[i]))
                    {
                        aimAngle[i] -= 1;
                        if (!isDrag[i])
                        {
                            isDrag[i] = true;
                        }
                    }
                    if (input.IsShiftRightOn(playerIndex[i]))
                    {
                        aimAngle[i] += 1;
                        if (!isDrag[i])
                        {
                            isDrag[i] = true;
                        }
                    }
                }
                
                if (input.IsNewKeyPress(Keys.R, ControllingPlayer, out playerIndexResult))
                {
                    // The tutorial has no saved stage matrix; it restarts its floor as Pause does.
                    if (gameDifficultyLevel == DifficultyMode.Tutorial)
                        ReplayTutorial();
                    else
                        Replay();

                }
            }
            // A right click starts an action for player 0 only when no long-tap window is open,
            // and it opens a new one.
            if (input.IsMouseRightClicked() != Vector2.Zero)
            {
                if (longTapTimer[0] >= longTapInterval)
                {
                    isActionButtonClicked[0] = true;
                    longTapTimer[0] = TimeSpan.Zero;
                }
            }

            #region MouseComplex

            

            // A left click within 30 screen pixels of player 0 starts an aim drag instead of an
            // edit click, except while the edit list is shown.
            if (input.IsMouseLeftClicked() != Vector2.Zero)
            {
                if (!isMouseUse)
                {
                    isMouseUse = true;
                }
                isLeftButtonDown = true;
                bool isInEditOrder = false;
                if (orderList != null && orderList.IsAppear)
                {
                    isInEditOrder = true;
                }
                debugMouseVector = input.IsMouseLeftClicked();
                Vector2 playerVector = GetDisplayPosition(player[0].Bounds.Center.GetVector());
                if (Vector2.Distance(playerVector, debugMouseVector) < 30 && !isInEditOrder)
                {
                    isLeftButtonDown = false;
                    isDrag[0] = true;
                }
            }

            // On release, a drag ends in a shot if the release point is more than 30 game units
            // from the player; a plain click places an edit item when the edit list is shown.
            if (input.IsMouseLeftReleased() != Vector2.Zero)
            {
                if (!isMouseUse)
                {
                    isMouseUse = true;
                }
                dragPosition[0] = Vector2.Zero;
                if (isDrag[0])
                {
                    isDrag[0] = false;
                    Vector2 gamePosition = GetGamePosition(new Vector2(input.CurrentMouseState.X, input.CurrentMouseState.Y));
                    Vector2 playerVector = player[0].Bounds.Center.GetVector();
                    if (Vector2.Distance(playerVector, gamePosition) > 30)
                    {
                        Shoot(null, playerVector, gamePosition, 0);
                    }
                }
                if (isLeftButtonDown)
                {
                    isLeftButtonDown = false;
                    if (gameDifficultyLevel == DifficultyMode.Editor && orderList.IsAppear)
                    {
                        PutEditItem(input);
                    }
                }
            }
            #endregion MouseComplex
            
            // With mouse input the drag point for slot 0 follows the cursor; with gamepads each
            // dragging player's point is 300 pixels from the player along its aim angle.
            for (int i = 0; i < playerNum; i++)
            {
                if (isDrag[i] || isThumbDrag[i])
                {
                    if (isMouseUse)
                    {
                        dragPosition[0] = new Vector2(input.CurrentMouseState.X, input.CurrentMouseState.Y);
                    }
                    else
                    {
                        bool isSecond = false;
                        if( i == 1 ){
                            isSecond = true;
                        }
                        dragPosition[i] = GetDragPosition(player[i].Bounds.Center.GetVector(), aimAngle[i], isSecond);
                    }
                }
            }
            // Motion is skipped while the name box has focus, so movementVector keeps its last
            // value.
            if (!isInputBox)
            {
                movementVector = SetMotion(input, gameTime);
            }

            // Input state is advanced last, after every check has read this frame's input.
            input.Update(this);
        }

        private Vector2 GetDragPosition(Vector2 playerPos, float angle, bool isSecond)
        {
            // The angle is in degrees: 90 gives radian pi/2, so x is about 0 and y is 300, which
            // puts the point 300 pixels below the player on screen; 0 puts it 300 pixels to the
            // right.
            Vector2 result = GetDisplayPosition(playerPos , isSecond);
            float distance = 300;
            double radian = 2 * Math.PI * (angle / 360);
            float y = (float)(distance * Math.Sin(radian));
            float x = (float)(distance * Math.Cos(radian));
            result = new Vector2(result.X + x, result.Y + y);
            return result;
        }
        public void Replay()
        {
           
            Configuration configuration = ConfigurationManager.ModesConfiguration[gameDifficultyLevel];
            // The row count comes from the current FrameSize, before it is reset below; there are
            // always 20 columns.
            int verticalBlock = FrameSize * 12;
            int horizontalBlock = 20;
            ClearComponents();
            BossKind[] bossKind = { configuration.BossKind1, configuration.BossKind2 };
            int bossRow = 13;
            int bossKindIndex = 0;
            for (int i = 0; i < verticalBlock; i++)
            {
                for (int j = 0; j < horizontalBlock; j++)
                {
                    // A byte with bit 128 clear is copied as terrain, and a 16 whose upper
                    // neighbor has a zero high nibble becomes 17. Bytes 192, 176 and 240 become
                    // empty cells holding a monster, energy or health.
                    if ((saveFloorMatrix[i, j] & 128) == 0)
                    {
                        floorMatrix[i, j] = saveFloorMatrix[i, j];
                        if (floorMatrix[i, j] == 16 && (floorMatrix[i - 1, j] & 0xF0) == 0)
                        {
                            floorMatrix[i, j] = 17;
                        }
                    }
                    else if (saveFloorMatrix[i, j] == 192)//Monster
                    {
                        floorMatrix[i, j] = 0;
                        // On row 13 the first monster uses BossKind1 and every later one uses
                        // BossKind2, because the index stays at 1; monsters on other rows all use
                        // BossKind1.
                        if (i == bossRow)
                        {
                            CreateMonster(j, i, true, bossKind[bossKindIndex]);
                            bossKindIndex++;
                            if (bossKindIndex > 1)
                            {
                                bossKindIndex = 1;
                            }
                        }
                        else
                        {
                            CreateMonster(j, i, true, bossKind[0]);
                        }
                    }
                    else if (saveFloorMatrix[i, j] == 176)
                    {
                        floorMatrix[i, j] = 0;
                        CreateEnergy(j, i, configuration.EnergyBulletNum);
                    }
                    else if (saveFloorMatrix[i, j] == 240)
                    {
                        floorMatrix[i, j] = 0;
                        CreateHealth(j, i);
                    }
                }
            }
            // The grid is reset to the normal frame size; for example a FrameSize of 2 gives
            // MaxBlockSizeY 24 and MapLeftUp Y of (24-12)*48 = 576.
            FrameSize = GameConstants.NormalFrameSize;
            MaxBlockSizeY = FrameSize * 12;
            MapLeftUp[0].Y = (MaxBlockSizeY - 12) * BlockPixel;
            MapLeftUp[1].Y = (MaxBlockSizeY - 12) * BlockPixel;

            player[0].SetDefault();

            ClearLevelEnd();
        }

        /// <summary>
        /// A restart begins unfinished: no win, no end message, and the end steps run again.
        /// </summary>
        private void ClearLevelEnd()
        {
            levelEnded = false;
            isLevelEnd = false;
            userInputToExit = false;
            // The setter clears both players' win flags.
            IsUserWon = false;
            messageBox.SetString(false, "", "", null, true);
            isEndSet = false;
        }

        private void StartTutorial()
        {
            // The map name is the floor index's text; it selects the target data, then SetupMap
            // and CreateEditObject rebuild the floor and its objects before the creatures are set
            // moving.
            string mapName = FloorManager.floorIndex.ToString();
            HighScoreScreen.SetTargetFromXMLData(mapName, FloorManager.FloorInfo[(FloorIndex)FloorManager.floorIndex].FloorInfo);
            floorMatrix = SetupMap(string.Empty);
            CreateEditObject();
            foreach (Creature creature in creatures)
            { 
                creature.IsInMotion = true; 
            }
        }

        public void ReplayTutorial()
        {
            // Old objects are removed before StartTutorial creates new ones, and the end state is
            // cleared after the player is reset.
            ClearComponents();
            StartTutorial();
            player[0].SetDefault();
            ClearLevelEnd();
        }

        private void ClearComponents()
        {
            // Each list's objects are removed from the game's component collection before the list
            // is cleared, so nothing stays updated or drawn; a teleporter found among the energies
            // also drops the teleporter reference.
            if (creatures.Count > 0)
            {
                foreach (Creature c in creatures)
                {
                    ScreenManager.Game.Components.Remove(c);
                }
                creatures.Clear();
            }
            if (quarryingCreatures.Count > 0)
            {
                foreach (Creature q in quarryingCreatures)
                {
                    ScreenManager.Game.Components.Remove(q);
                }
                quarryingCreatures.Clear();
            }
            if (energyList.Count > 0)
            {
                foreach (Energy en in energyList)
                {
                    if (en is Teleporter)
                    {
                        teleporter = null;
                    }
                    ScreenManager.Game.Components.Remove(en);
                }
                energyList.Clear();
            }
            if (fallenObjects.Count > 0)
            {
                foreach (TexturedDrawableGameComponent t in fallenObjects)
                {
                    ScreenManager.Game.Components.Remove(t);

                }
                fallenObjects.Clear();
            }
        }
    }
}
