/*
 * Ends a one-player stage by drawing the stage message above the score and time, then deciding
 * where the game goes on an enter action. HandleInput calls EnterHighScoreOrExit, which checks
 * GameplayScreen.FinalScore and FinalTime against the table for the current difficulty. A
 * qualifying score is stored through HighScoreScreen, under the player's name or under "PLAYER",
 * and every screen is then replaced by the high-score screen. Otherwise Exit replaces every screen
 * with the title background and main menu.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;

namespace Quarriers
{
    /// <summary>
    /// Shown at the end of a one-player stage: the message with the stage's score and time.
    /// Enter puts a final score into the high-score table and shows it; otherwise the game goes
    /// back to the title menu.
    /// </summary>
    class LevelOverScreen : GameScreen
    {
        string message;
        Score score;
        SpriteFont font;
        SpriteFont font36px;

        /// <summary>
        /// The network session is not used on this build; callers pass null.
        /// </summary>
        public LevelOverScreen(string message, NetworkSession networkSession, Score score, FloorIndex floorIndex)
        {
            this.message = message;
            this.score = score;
            // Half-second fades; Draw multiplies its color by TransitionAlpha, so the text fades
            // in and out with them.
            TransitionOnTime = TimeSpan.FromSeconds(0.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);
        }

        public override void LoadContent()
        {
            font = Load<SpriteFont>(@"Fonts\MenuFont");
            font36px = Load<SpriteFont>("Fonts/GameScreenFont36px");
            base.LoadContent();
        }

        public override void HandleInput(GameTime gameTime, InputState input)
        {
            PlayerIndex playerIndex;
            // Reads only the controlling player, or any player when ControllingPlayer is null.
            if (input.IsEnter(ControllingPlayer) ||
                input.IsNewButtonPress(Buttons.A, ControllingPlayer, out playerIndex) ||
                input.IsNewButtonPress(Buttons.Start, ControllingPlayer, out playerIndex))
            {
                EnterHighScoreOrExit(input);
            }
        }

        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;
            Color color = Color.White * TransitionAlpha;
            // The score line comes from the Score passed in, while the time comes from
            // GameplayScreen.FinalTime.
            string[] lines = { "[Score] " + score.TotalScore, "[Time] " + HighScoreScreen.GetTimeString(GameplayScreen.FinalTime) };

            spriteBatch.Begin();
            Vector2 size = font36px.MeasureString(message);
            // Centred horizontally: on a 1280-wide viewport a 300-wide message starts at x = (1280
            // - 300) / 2 = 490, a third of the way down.
            Vector2 pos = new Vector2((viewport.Width - size.X) / 2, viewport.Height / 3);
            spriteBatch.DrawString(font36px, message, pos, color);
            for (int i = 0; i < lines.Length; i++)
            {
                size = font.MeasureString(lines[i]);
                pos = new Vector2((viewport.Width - size.X) / 2, viewport.Height / 2 + size.Y * i);
                spriteBatch.DrawString(font, lines[i], pos, color);
            }
            spriteBatch.End();
        }

        void Exit()
        {
            // ExitScreen is called on every screen, this one included, before the title screens
            // are added.
            foreach (GameScreen screen in ScreenManager.GetScreens())
                screen.ExitScreen();

            ScreenManager.AddScreen(new BackgroundScreen("titleScreen"), ControllingPlayer);
            ScreenManager.AddScreen(new MainMenuScreen(), ControllingPlayer);
        }

        void EnterHighScoreOrExit(InputState input)
        {
            int highScoreIndex = -1;
            // A zero final score never enters the table, even when the table would accept it.
            if (GameplayScreen.FinalScore != 0 &&
                HighScoreScreen.IsInHighscores(GameplayScreen.FinalScore, GameplayScreen.FinalTime, ScreenManager.Difficulty))
            {
                if (ScreenManager.IsOnlineHiscore)
                {
                    string name = ScreenManager.PlayerName;
                    if (!string.IsNullOrEmpty(name))
                    {
                        // Names longer than 15 characters keep only their first 15; an empty name
                        // stores nothing but still opens the table.
                        if (name != null && name.Length > 15)
                            name = name.Substring(0, 15);
                        HighScoreScreen.PutHighScore(name,
                            GameplayScreen.FinalScore, GameplayScreen.FinalTime, ScreenManager.Difficulty, true);
                        HighScoreScreen.HighScoreChanged();
                    }

                    // Passes -1 rather than a position in the table.
                    GoToHighScoreScreen(highScoreIndex);
                }
                else
                {
                    AfterPlayerEnterName(null);
                }
            }
            else
            {
                Exit();
            }
        }

        void AfterPlayerEnterName(IAsyncResult result)
        {
            HighScoreScreen.PutHighScore("PLAYER",
                   GameplayScreen.FinalScore, GameplayScreen.FinalTime, ScreenManager.Difficulty, true);
            HighScoreScreen.HighScoreChanged();
            // Reads currentHighScoreIndex only after PutHighScore and HighScoreChanged have run.
            GoToHighScoreScreen(HighScoreScreen.currentHighScoreIndex[0]);
        }

        void GoToHighScoreScreen(int highScoreIndex)
        {
            foreach (GameScreen screen in ScreenManager.GetScreens())
                screen.ExitScreen();

            ScreenManager.AddScreen(new BackgroundScreen("highScoreScreen"), ControllingPlayer);

            // A null ControllingPlayer falls back to player one, since HighScoreScreen takes a
            // concrete PlayerIndex.
            if (ControllingPlayer != null)
            {
                ScreenManager.AddScreen(new HighScoreScreen(highScoreIndex, this, ControllingPlayer.Value),
                                        ControllingPlayer);
            }
            else
            {
                ScreenManager.AddScreen(new HighScoreScreen(highScoreIndex, this, PlayerIndex.One), ControllingPlayer);

            }

        }
    }
}
