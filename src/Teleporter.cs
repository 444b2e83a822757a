using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Quarriers
{
    /// <summary>
    /// The goal of a tutorial floor and of an edited map. Each battery collected adds to
    /// BatteryNum; a player standing on it when BatteryNum equals RequiredNum teleports away
    /// (GameplayScreen.HandleGetEnergy).
    /// </summary>
    public class Teleporter : Energy
    {
        /// <summary>
        /// Batteries needed (the low nibble of the 0x9N map cell).
        /// </summary>
        public int RequiredNum { get; set; }

        /// <summary>
        /// Batteries collected so far.
        /// </summary>
        public int BatteryNum { get; set; }

        public Teleporter(Game game, GameplayScreen gamePlayScreen, Texture2D texture, Vector2 position, Point point)
            : base(game, gamePlayScreen, texture, position, point)
        {
        }

        /// <summary>
        /// Moves the teleporter to a new cell (the editor places only one).
        /// </summary>
        public void SetPosition(Vector2 position, Point point)
        {
            this.position = position;
            this.defaultPoint = point;
        }

        public override void Draw(GameTime gameTime)
        {
            if (!gamePlayScreen.IsActive || !gamePlayScreen.IsStarted)
            {
                base.Draw(gameTime);
                return;
            }
            scaledSpriteBatch.Begin();
            Vector2 displayPosition = gamePlayScreen.GetDisplayPosition(position, isSecond);
            if (0 <= displayPosition.Y && displayPosition.Y < 720)
            {
                // Two frames side by side, like Energy: the second shows that every battery is in.
                int frame = 0;
                if (BatteryNum == RequiredNum)
                    frame = 1;
                Rectangle srcRect = new Rectangle(frame * Bounds.Width, 0, Bounds.Width, Bounds.Height);
                scaledSpriteBatch.Draw(texture, displayPosition, srcRect, Color.White);
            }
            scaledSpriteBatch.End();
        }
    }
}
