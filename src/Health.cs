/*
 * Health is an Energy subclass with no state or behavior of its own: its constructor passes every
 * argument to Energy, and Draw only calls the base Draw.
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
    class Health : Energy
    {
        /// <summary>
        /// Coordinates the effect specific to the Health
        /// </summary>
        /// <param name="position">Position to draw</param>
        public Health(Game game, GameplayScreen gamePlayScreen, Texture2D texture, Vector2 position,Point point)
            : base(game, gamePlayScreen, texture, position,point)
        {

        }
        /// <summary>
        /// Overriding only to forward keeps Health's rendering identical to Energy's.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            base.Draw(gameTime);
        }

    }
}
