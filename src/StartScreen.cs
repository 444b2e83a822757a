/*
 * A press-start screen draws one language band of a press-start image and waits for input. Start
 * or A on any controller, or high score data that is already loaded, replaces every screen with
 * the title background and main menu; B exits the game. Draw centers the image horizontally below
 * the middle of the viewport and picks its upper or lower half by the screen manager's language.
 */
using System;
using System.IO.IsolatedStorage;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Graphics.PackedVector;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;
using System.Xml.Serialization;

namespace Quarriers
{
    class StartScreen : GameScreen
    {
        #region Fields

        Texture2D pressStartTexture;

        PlayerIndex pressingPlayer;

        #endregion

        #region Initialization

        /// <summary>
        /// Half-second transitions on and off.
        /// </summary>
        public StartScreen()
        {
            TransitionOnTime = TimeSpan.FromSeconds(0.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);
        }

        /// <summary>
        /// Load graphics content for the screen.
        /// </summary>
        public override void LoadContent()
        {
            pressStartTexture = ScreenManager.Game.Content.Load<Texture2D>("Textures/pressStart");
        }

        #endregion

        #region Handle Input

        /// <summary>
        /// Responds to user input
        /// </summary>
        public override void HandleInput(GameTime gameTime, InputState input)
        {
            // A null player index accepts any controller, and pressingPlayer receives whichever
            // one pressed the button.
            if (input.IsNewButtonPress(Buttons.Start, null, out pressingPlayer) ||
                input.IsNewButtonPress(Buttons.A, null, out pressingPlayer))
            {
                GoTitleScreen();
                return;
            }

            //already loaded high score data
            if (HighScoreScreen.HighscoreLoaded)
            {
                GoTitleScreen();
                return;
            }

            // B is reached only when Start and A were not pressed and no scores were loaded.
            if (input.IsNewButtonPress(Buttons.B, null, out pressingPlayer))
            {
                ScreenManager.Game.Exit();
            }

        }

        public void GoTitleScreen()
        {
            // Every screen, this one included, is told to exit before the title screens are added;
            // unlike the options screen's version, the audio config is not reassigned.
            foreach (GameScreen screen in ScreenManager.GetScreens())
            {
                screen.ExitScreen();
            }
            ScreenManager.AddScreen(new BackgroundScreen("titleScreen"), ControllingPlayer);
            ScreenManager.AddScreen(new MainMenuScreen(), ControllingPlayer);
        }


        #endregion

        #region Draw

        public override void Draw(GameTime gameTime)
        {
            GraphicsDevice graphics = ScreenManager.GraphicsDevice;
            ScaledSpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            SpriteFont font = ScreenManager.TitleFont;
            spriteBatch.Begin();

            // The texture holds two bands of equal height stacked vertically; both the band height
            // and the width are multiplied by the sprite batch scale.
            int spriteHalfHeight = (int)(pressStartTexture.Height * spriteBatch.ScaleVector.Y / 2);
            int spriteWidth = (int)(pressStartTexture.Width * spriteBatch.ScaleVector.X);
            // Horizontally centered, with the top edge 120 scaled pixels below the vertical
            // center.
            Vector2 pos = new Vector2(ScreenManager.GraphicsDevice.Viewport.Width / 2 - spriteWidth / 2,
                graphics.Viewport.Height/2 + 120 * spriteBatch.ScaleVector.Y);
            int languageNo = 0;
            if (ScreenManager.language == Language.Japanese)
            {
                languageNo = 1;
            }
            // Japanese selects the lower band and any other language the upper one; with a
            // 200-pixel-high texture at scale 1, Japanese reads from Y = 100 with height 100.
            Rectangle srcRect = new Rectangle(0, languageNo * spriteHalfHeight, spriteWidth, spriteHalfHeight);
            spriteBatch.Draw(pressStartTexture, pos, srcRect, Color.White);
            spriteBatch.End();
        }

        #endregion
    }
}
