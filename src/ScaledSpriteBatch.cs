using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Quarriers
{
    /// <summary>
    /// The game's SpriteBatch. The code lays the screen out for 1280x720; ScaleVector tells how
    /// much larger or smaller the window is.
    /// </summary>
    public class ScaledSpriteBatch : SpriteBatch
    {
        public ScaledSpriteBatch(GraphicsDevice graphicsDevice)
            : base(graphicsDevice)
        {
        }

        /// <summary>
        /// Window size over 1280x720: (1, 1) in a 1280x720 window.
        /// </summary>
        public Vector2 ScaleVector
        {
            get
            {
                PresentationParameters pp = GraphicsDevice.PresentationParameters;
                return new Vector2(pp.BackBufferWidth / 1280f, pp.BackBufferHeight / 720f);
            }
        }
    }
}
