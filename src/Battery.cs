/*
 * Battery is an Energy pickup that draws its own texture while the gameplay screen is active and
 * falls back to the Energy drawing otherwise. It converts its world position to screen space
 * through the gameplay screen and skips the sprite when that position's Y is off the 720-row
 * display.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace Quarriers
{
    public class Battery : Energy
    {
        /// <summary>
        /// The base constructor already receives these arguments; texture, position and the default
        /// point are assigned again here, and DrawOrder is fixed at 12000.
        /// </summary>
        public Battery(Game game, GameplayScreen gamePlayScreen, Texture2D texture, Vector2 position,Point point)
            :base(game, gamePlayScreen, texture, position, point)
        {
            this.texture = texture;
            this.position = position;
            this.defaultPoint = point;
            this.DrawOrder = 12000;
        }

        public override void Draw(GameTime gameTime)
        {
            // An inactive gameplay screen hands drawing to Energy.Draw and skips the code below.
            if (!gamePlayScreen.IsActive)
            {
                base.Draw(gameTime);
                return;
            }
            scaledSpriteBatch.Begin();
            Vector2 displayPosition = gamePlayScreen.GetDisplayPosition(position);
            // Only display rows 0 through 719 are drawn, so a Y of -10 or 720 skips the sprite
            // while Begin and End still run.
            if (0 <= displayPosition.Y && displayPosition.Y < 720)
            {
                // The source rectangle spans the whole texture, drawn unscaled from its top-left
                // corner.
                Rectangle srcRect = new Rectangle(0, 0, texture.Width, texture.Height);
                scaledSpriteBatch.Draw(texture, displayPosition, srcRect, Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 0);
            }
            scaledSpriteBatch.End();
        }
    }
}
