using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Quarriers
{
    /// <summary>
    /// The screen manager is a component which manages one or more GameScreen
    /// instances. It maintains a stack of screens, calls their Update and Draw
    /// methods at the appropriate times, and automatically routes input to the
    /// topmost active screen. It also holds what the screens share: the sprite
    /// batch, the menu fonts, the button background, the difficulty, the language,
    /// and the trial and sign-in answers.
    /// </summary>
    public class ScreenManager : DrawableGameComponent
    {
        #region Fields

        List<GameScreen> screens = new List<GameScreen>();
        List<GameScreen> screensToUpdate = new List<GameScreen>();

        InputState input = new InputState();

        ScaledSpriteBatch spriteBatch;
        SpriteFont menuFont;
        SpriteFont titleFont;
        Texture2D buttonBackground;

        bool isInitialized;

        #endregion

        #region Properties

        /// <summary>
        /// A default SpriteBatch shared by all the screens: the game's ScaledSpriteBatch
        /// service. This saves each screen having to bother creating their own local instance.
        /// </summary>
        public ScaledSpriteBatch SpriteBatch
        {
            get { return spriteBatch; }
        }

        /// <summary>
        /// The font of the menu entries and menu labels (Fonts/MenuFont).
        /// </summary>
        public SpriteFont MenuFont
        {
            get { return menuFont; }
        }

        /// <summary>
        /// The font of the menu titles (Fonts/TitleFont).
        /// </summary>
        public SpriteFont TitleFont
        {
            get { return titleFont; }
        }

        /// <summary>
        /// The menu button texture (Textures/ButtonBackground); the menus lay out their rows
        /// by its size.
        /// </summary>
        public Texture2D ButtonBackground
        {
            get { return buttonBackground; }
        }

        /// <summary>
        /// The difficulty of the stage being played.
        /// </summary>
        public DifficultyMode Difficulty { get; set; }

        /// <summary>
        /// The language of the saved configuration (0 English, 1 Japanese).
        /// </summary>
        public Language language
        {
            get { return (Language)HighScoreScreen.saveData.config.language; }
        }

        /// <summary>
        /// True while the game has not been bought (the trial stand-in in stubs/).
        /// </summary>
        public bool IsTrialPC
        {
            get { return TrialMode.IsTrial; }
        }

        /// <summary>
        /// True when a signed-in player can post high scores online (the sign-in stand-in in
        /// stubs/ has nobody signed in).
        /// </summary>
        public bool IsOnlineHiscore
        {
            get { return SignedInPlayer.IsSignedInOnline; }
        }

        /// <summary>
        /// The name of the signed-in player (the sign-in stand-in in stubs/).
        /// </summary>
        public string PlayerName
        {
            get { return SignedInPlayer.Name; }
        }

        #endregion

        #region Initialization

        /// <summary>
        /// Constructs a new screen manager component.
        /// </summary>
        public ScreenManager(Game game)
            : base(game)
        {
        }

        /// <summary>
        /// Initializes the screen manager component.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();

            isInitialized = true;
        }

        /// <summary>
        /// Load your graphics content.
        /// </summary>
        protected override void LoadContent()
        {
            spriteBatch = (ScaledSpriteBatch)Game.Services.GetService(typeof(ScaledSpriteBatch));
            menuFont = Game.Content.Load<SpriteFont>("Fonts/MenuFont");
            titleFont = Game.Content.Load<SpriteFont>("Fonts/TitleFont");
            buttonBackground = Game.Content.Load<Texture2D>("Textures/ButtonBackground");

            // Tell each of the screens to load their content.
            foreach (GameScreen screen in screens)
            {
                screen.LoadContent();
            }
        }

        /// <summary>
        /// Unload your graphics content.
        /// </summary>
        protected override void UnloadContent()
        {
            // Tell each of the screens to unload their content.
            foreach (GameScreen screen in screens)
            {
                screen.UnloadContent();
            }
        }

        #endregion

        #region Update and Draw

        /// <summary>
        /// Allows each screen to run logic.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            // Read the keyboard, mouse and gamepads.
            input.Update(null);

            // Make a copy of the master screen list, to avoid confusion if
            // the process of updating one screen adds or removes others.
            screensToUpdate.Clear();

            foreach (GameScreen screen in screens)
                screensToUpdate.Add(screen);

            bool otherScreenHasFocus = false;
            bool coveredByOtherScreen = false;

            // Loop as long as there are screens waiting to be updated.
            while (screensToUpdate.Count > 0)
            {
                // Pop the topmost screen off the waiting list.
                GameScreen screen = screensToUpdate[screensToUpdate.Count - 1];

                screensToUpdate.RemoveAt(screensToUpdate.Count - 1);

                // Update the screen.
                screen.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

                if (screen.ScreenState == ScreenState.TransitionOn ||
                    screen.ScreenState == ScreenState.Active)
                {
                    // If this is the first active screen we came across,
                    // give it a chance to handle input.
                    if (!otherScreenHasFocus)
                    {
                        screen.HandleInput(gameTime, input);

                        otherScreenHasFocus = true;
                    }

                    // If this is an active non-popup, inform any subsequent
                    // screens that they are covered by it.
                    if (!screen.IsPopup)
                        coveredByOtherScreen = true;
                }
            }
        }

        /// <summary>
        /// Tells each screen to draw itself, bottom-up.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            foreach (GameScreen screen in screens)
            {
                if (screen.ScreenState == ScreenState.Hidden)
                    continue;

                screen.Draw(gameTime);
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Adds a new screen to the screen manager.
        /// </summary>
        public void AddScreen(GameScreen screen, PlayerIndex? controllingPlayer)
        {
            screen.ControllingPlayer = controllingPlayer;
            screen.ScreenManager = this;
            screen.IsExiting = false;

            // If we have a graphics device, tell the screen to load content.
            if (isInitialized)
            {
                screen.LoadContent();
            }

            screens.Add(screen);
        }

        /// <summary>
        /// Removes a screen from the screen manager. You should normally
        /// use GameScreen.ExitScreen instead of calling this directly, so
        /// the screen can gradually transition off rather than just being
        /// instantly removed.
        /// </summary>
        public void RemoveScreen(GameScreen screen)
        {
            // If we have a graphics device, tell the screen to unload content.
            if (isInitialized)
            {
                screen.UnloadContent();
            }

            screens.Remove(screen);
            screensToUpdate.Remove(screen);
        }

        /// <summary>
        /// Expose an array holding all the screens. We return a copy rather
        /// than the real master list, because screens should only ever be added
        /// or removed using the AddScreen and RemoveScreen methods.
        /// </summary>
        public GameScreen[] GetScreens()
        {
            return screens.ToArray();
        }

        #endregion
    }
}
