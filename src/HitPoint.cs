/*
 * Shows a number that floats upward and fades out over a set display time, then removes itself
 * from the game's components. Update advances a private clock only while the screen is active and
 * turns it into a progress rate from 0 to 1. Draw uses that rate to lift the text by up to Height
 * and to fade its pink colour from full alpha toward zero.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
namespace Quarriers
{
    class HitPoint : TexturedDrawableGameComponent
    {
        int Point;
        TimeSpan UpdateTime = TimeSpan.Zero;
        TimeSpan DispTime = TimeSpan.Zero;
        float Height;
        float rate;

        SpriteFont Font;
        public HitPoint(Game game, GameplayScreen gamePlayScreen, Vector2 position, int point, TimeSpan time, float height, bool isSecond)
            : base(game, gamePlayScreen)
        {
            this.position = position;
            this.Point = point;
            this.Font = gamePlayScreen.font24px;
            this.DispTime = time;
            this.Height = height;
            // The highest possible draw order places this number after any component with a lower
            // order.
            DrawOrder = int.MaxValue;
            this.isSecond = isSecond;

        }

        float fadeAlpha = 1.0f;

        public override void Update(GameTime gameTime)
        {
            if (!gamePlayScreen.IsActive)
            {
                base.Update(gameTime);
                return;
            }

            // Time only accumulates past the inactive check above, so the rise and fade pause
            // while the screen is inactive.
            UpdateTime += gameTime.ElapsedGameTime;

            // A zero display time removes the number on its first active update, before the tick
            // division below could divide by zero.
            if (UpdateTime >= DispTime)
            {
                gamePlayScreen.ScreenManager.Game.Components.Remove(this);
                base.Dispose();
                return;
            }

            // Example: with a 2-second display time, after 0.5 s the rate is 0.25 and alpha is
            // 0.75, so the text is drawn Height × 0.25 above its position.
            rate = ((float)UpdateTime.Ticks / (float)DispTime.Ticks);
            fadeAlpha = 1.0f - rate;

            base.Update(gameTime);
        }
        public override void Draw(GameTime gameTime)
        {
            DifficultyMode mode = gamePlayScreen.GameDifficultyLevel;
            if (!gamePlayScreen.IsActive ||
                 !gamePlayScreen.IsStarted ||
                 mode == DifficultyMode.Editor ||
                 gamePlayScreen.IsMatch)
            {
                base.Draw(gameTime);
                return;
            }

            scaledSpriteBatch.Begin();

            string point = Point.ToString();
            Vector2 displayPosition = gamePlayScreen.GetDisplayPosition(position, isSecond);
            scaledSpriteBatch.DrawString(Font, point, new Vector2(displayPosition.X, displayPosition.Y - Height * rate), Color.Pink * fadeAlpha);
            scaledSpriteBatch.End();
            base.Draw(gameTime);
        }
    }
}
