using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Quarriers
{
    /// <summary>
    /// The game: a 1280x720 window whose screens are run by the ScreenManager. It starts on
    /// the title background with the "press start" screen.
    /// </summary>
    public class QuarriersGame : Game
    {
        #region Fields

        GraphicsDeviceManager graphics;
        ScreenManager screenManager;

        #endregion

        #region Initialization

        /// <summary>
        /// The main game constructor.
        /// </summary>
        public QuarriersGame()
        {
            Content.RootDirectory = "Content";

            graphics = new GraphicsDeviceManager(this);
            graphics.PreferredBackBufferWidth = 1280;
            graphics.PreferredBackBufferHeight = 720;

            // The mouse walks, aims and edits, so the pointer is shown.
            IsMouseVisible = true;

            // Create the screen manager component.
            screenManager = new ScreenManager(this);

            Components.Add(screenManager);
        }

        /// <summary>
        /// Registers the shared sprite batch, starts the audio manager, loads the save data
        /// and adds the first screens, before the components load their content.
        /// </summary>
        protected override void Initialize()
        {
            Services.AddService(typeof(ScaledSpriteBatch), new ScaledSpriteBatch(GraphicsDevice));

            AudioManager.Initialize(this);

            // MainMenuScreen reads the save data before it loads anything, and StartScreen
            // passes by itself once it is loaded.
            HighScoreScreen.LoadHighscores(PlayerIndex.One);

            screenManager.AddScreen(new BackgroundScreen("titleScreen"), null);
            screenManager.AddScreen(new StartScreen(), null);

            base.Initialize();
        }

        #endregion

        #region Draw

        /// <summary>
        /// This is called when the game should draw itself.
        /// </summary>
        protected override void Draw(GameTime gameTime)
        {
            graphics.GraphicsDevice.Clear(Color.Black);

            // The real drawing happens inside the screen manager component.
            base.Draw(gameTime);
        }

        #endregion
    }

    #region Entry Point

    /// <summary>
    /// The main entry point for the game.
    /// </summary>
    static class Program
    {
        static void Main()
        {
            using (var game = new QuarriersGame())
            {
                game.Run();
            }
        }
    }

    #endregion
}
