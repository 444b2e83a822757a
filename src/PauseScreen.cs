using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Quarriers
{
    /// <summary>
    /// ゲーム中の一時停止画面
    /// </summary>
    class PauseScreen : MenuScreen
    {
        private Texture2D instructionTexture;
        int playerNum = 1;
        DifficultyMode difficulty;

        public PauseScreen(int playerNum, DifficultyMode difficulty) : base(string.Empty)
        {
            IsPopup = true;
            this.playerNum = playerNum;
            this.difficulty = difficulty;
        }

        /// <summary>
        /// Load graphics content for the game screen.
        /// </summary>
        public override void LoadContent()
        {
            Horizontally = true;
            AudioManager.PlaySound("menu");
            if (difficulty == DifficultyMode.Tutorial && FloorManager.floorIndex == FloorIndex.Jump)
            {
                instructionTexture = ScreenManager.Game.Content.Load<Texture2D>("Textures/Backgrounds/TutorialJumpPC");
            }
            else if (difficulty == DifficultyMode.Tutorial && FloorManager.floorIndex == FloorIndex.Block1)
            {
                instructionTexture = ScreenManager.Game.Content.Load<Texture2D>("Textures/Backgrounds/TutorialBlockPC");
            }
            else if (difficulty == DifficultyMode.Tutorial && FloorManager.floorIndex == FloorIndex.Block2)
            {
                instructionTexture = ScreenManager.Game.Content.Load<Texture2D>("Textures/Backgrounds/TutorialBlock2");
            }
            else if (difficulty == DifficultyMode.Tutorial && FloorManager.floorIndex == FloorIndex.Monster1)
            {
                instructionTexture = ScreenManager.Game.Content.Load<Texture2D>("Textures/Backgrounds/TutorialMonster1");
            }
            else if (difficulty == DifficultyMode.Tutorial && FloorManager.floorIndex == FloorIndex.Monster2)
            {
                instructionTexture = ScreenManager.Game.Content.Load<Texture2D>("Textures/Backgrounds/TutorialMonster2");
            }
            else if (difficulty == DifficultyMode.Tutorial && FloorManager.floorIndex == FloorIndex.Monster3)
            {
                instructionTexture = ScreenManager.Game.Content.Load<Texture2D>("Textures/Backgrounds/TutorialMonster3");
            }
            else
            {
                instructionTexture = ScreenManager.Game.Content.Load<Texture2D>("Textures/Backgrounds/instructionsPC");
            }

#if WINDOWS_PHONE
            MenuEntry resumeGameMenuEntry = new MenuEntry("Resume",false);
			MenuEntry restartMenuEntry = new MenuEntry("Restart",false);
			MenuEntry exitMenuEntry = new MenuEntry("Exit",false);
#else
            MenuEntry resumeGameMenuEntry = new MenuEntry("Resume", true);
            MenuEntry restartMenuEntry = new MenuEntry("Restart", true);
            MenuEntry exitMenuEntry = new MenuEntry("Exit", true);
#endif
            int screenWidth = ScreenManager.GraphicsDevice.Viewport.Width;
            float positionY = ScreenManager.ButtonBackground.Height * 2.5f;

            resumeGameMenuEntry.Position = new Vector2(screenWidth / 4 - ScreenManager.ButtonBackground.Width / 2, positionY);
            restartMenuEntry.Position = new Vector2(screenWidth * 2 / 4 - ScreenManager.ButtonBackground.Width / 2, positionY);
            exitMenuEntry.Position = new Vector2(screenWidth * 3 / 4 - ScreenManager.ButtonBackground.Width / 2, positionY);

            resumeGameMenuEntry.Selected += ReturnGameMenuEntrySelected;
            if (playerNum == 1 && difficulty != DifficultyMode.Editor)
            {
                restartMenuEntry.Selected += RestartMenuEntrySelected;
            }

            exitMenuEntry.Selected += OnCancel;

            MenuEntries.Add(resumeGameMenuEntry);
            if (playerNum == 1 && difficulty != DifficultyMode.Editor)
            {
                MenuEntries.Add(restartMenuEntry);
            }
            MenuEntries.Add(exitMenuEntry);

            selectedEntry = 0;

            base.LoadContent();
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus,
                                                       bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
        }

        void ReturnGameMenuEntrySelected(object sender, EventArgs e)
        {
            AudioManager.PauseResumeSounds(true);
            foreach (GameScreen screen in ScreenManager.GetScreens())
            {
                if (!(screen is GameplayScreen))
                {
                    screen.ExitScreen();
                }
            }
        }



        void RestartMenuEntrySelected(object sender, EventArgs e)
        {
            AudioManager.PauseResumeSounds(true);                    
            foreach (GameScreen screen in ScreenManager.GetScreens())
            {
                if (screen is GameplayScreen)
                {                        
                        var gameplayScreen=screen as GameplayScreen;
                        if (difficulty == DifficultyMode.Tutorial)
                        {
                            gameplayScreen.ReplayTutorial();
                        }
                        else
                        {
                            gameplayScreen.Replay();
                        }
                }
                else
                {
                    screen.ExitScreen();
                }
            }
        }


        /// <summary>
        /// Event handler for when the Quit Game menu entry is selected.
        /// </summary>
        protected override void OnCancel(PlayerIndex playerIndex)
        {
                if (difficulty != DifficultyMode.Tutorial)
                {
                    foreach (GameScreen screen in ScreenManager.GetScreens())
                        screen.ExitScreen();

                    ScreenManager.AddScreen(new BackgroundScreen("titleScreen"), ControllingPlayer);

                    ScreenManager.AddScreen(new MainMenuScreen(), ControllingPlayer);
                }
                else
                {
                    foreach (GameScreen screen in ScreenManager.GetScreens())
                        screen.ExitScreen();
                    ScreenManager.AddScreen(new BackgroundScreen("pauseBackground"), ControllingPlayer);
                    ScreenManager.AddScreen(new LoadingAndInstructionScreen(DifficultyMode.Tutorial), ControllingPlayer); 
                }
        }

        public override void Draw(GameTime gameTime)
        {
            float centerX = (float)(ScreenManager.GraphicsDevice.Viewport.Width / 2);

            float centerY = (float)(ScreenManager.GraphicsDevice.Viewport.Height / 2);

            //テキスト矩形の横サイズ・縦サイズ
            int textureWidth = 960;
            int textureHeight = 251;

            SpriteFont font = ScreenManager.MenuFont;

            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            spriteBatch.Begin();
            //画像の場所（座標）を計算
            var instructionTexturePosition = new Vector2(
                                                         ScreenManager.GraphicsDevice.Viewport.Width / 2 -
                                                         instructionTexture.Width / 2,
                                                         centerY
                                                       );
            //画像を描く場所と大きさを計算
            var rectangle = new Rectangle(
                                    160,
                                    (int)centerY,
                                    textureWidth,
                                    textureHeight);

            //説明画像を描く
            spriteBatch.Draw(instructionTexture, rectangle, Color.White * TransitionAlpha);

            //最初のテキストを代入する
            string text = "";

            //Pauseの文字代入
            text = "Pause";

            //テキストを横方向の中央に描く
            spriteBatch.DrawString(
                                    font,
                                    text,
                                    new Vector2(
                                                centerX - font.MeasureString(text).X / 2.0f,
                                                150),
                                    Color.White);

            spriteBatch.End();

            base.Draw(gameTime);


        }
    }
}
