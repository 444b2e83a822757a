/*
 * Base class for list menus. Subclasses fill MenuEntries and may set selectedEntry. HandleInput
 * moves the selection with wrap-around and sends confirm presses to the chosen entry. Update and
 * Draw pass each entry whether it is highlighted, and Draw also renders the title near the centre.
 * Back calls OnCancel, which closes the screen unless a subclass overrides it.
 * UpdateMenuEntryLocations is a layout helper that stacks the entries, centres them and slides
 * them during transitions.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Quarriers
{
    /// <summary>
    /// Base class for menu screens. The menu screen displays a list of menu options 
    ///  with support for highlighting a currently selected entry and tracking user 
    ///  input through the menu.
    /// </summary>
    abstract class MenuScreen : GameScreen
    {
        // List of menu entries that can be navigated through with user input
        private List<MenuEntry> menuEntries = new List<MenuEntry>();
        /// <summary>
        /// Subclasses add entries here. List order is both the index used by selectedEntry and the
        /// navigation order.
        /// </summary>
        protected IList<MenuEntry> MenuEntries
        {
            get { return menuEntries; }
        }

        // The title of this screen, displayed at the top of the menu
        private string menuTitle;

        // Allows hit detection for menu entries
        protected virtual Rectangle GetMenuEntryHitBounds(MenuEntry entry)
        {
            // By default an entry is hit-tested against its own Bounds; subclasses can override
            // this to return other bounds.
            return entry.Bounds;
        }

        // Padding between menu entries
        private const int menuEntryPadding = 35;

        // Is the menu horizontal?
        public bool Horizontally = false;

        /// <summary>
        /// Index of the highlighted entry. With a non-empty list, HandleInput keeps it between 0
        /// and Count-1 by wrapping.
        /// </summary>
        protected int selectedEntry = 0;

        public MenuScreen(string menuTitle)
        {
            this.menuTitle = menuTitle;

            // Half-second transitions drive TransitionPosition, which the layout slide and the
            // title offset use.
            TransitionOnTime = TimeSpan.FromSeconds(0.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);
        }

        public override void HandleInput(GameTime gameTime, InputState input)
        {
            PlayerIndex playerIndex;

            // Cancel?
            if (input.IsNewButtonPress(Buttons.Back, ControllingPlayer, out playerIndex))
                OnCancel(playerIndex);

            // Move the selected entry?
            if (!Horizontally)
            {
                // The else-if pairs move the selection at most one step per call. With 9 entries,
                // up from 0 wraps to 8 and down from 8 wraps to 0. With an empty list, up leaves
                // the index at -1, which OnSelectEntry's range check ignores.
                if (input.IsMenuUp(ControllingPlayer))
                {
                    selectedEntry--;

                    if (selectedEntry < 0)
                        selectedEntry = menuEntries.Count - 1;

                    AudioManager.PlaySound("Select");
                }
                else if (input.IsMenuDown(ControllingPlayer))
                {
                    selectedEntry++;

                    if (selectedEntry >= menuEntries.Count)
                        selectedEntry = 0;

                    AudioManager.PlaySound("Select");
                }
            }
            else
            {
                if (input.IsMenuLeft(ControllingPlayer))
                {
                    selectedEntry--;

                    if (selectedEntry < 0)
                        selectedEntry = menuEntries.Count - 1;

                    AudioManager.PlaySound("Select");
                }
                else if (input.IsMenuRight(ControllingPlayer))
                {
                    selectedEntry++;

                    if (selectedEntry >= menuEntries.Count)
                        selectedEntry = 0;

                    AudioManager.PlaySound("Select");
                }
            }

            // Enter, Space, Start or A confirms. The || chain stops at the first match, so
            // playerIndex comes from that input. Back is checked earlier, so Back and a confirm in
            // the same frame both run.
            if (input.IsNewKeyPress(Keys.Enter, ControllingPlayer, out playerIndex)
                || input.IsNewKeyPress(Keys.Space, ControllingPlayer, out playerIndex)
                || input.IsNewButtonPress(Buttons.Start, ControllingPlayer, out playerIndex)
                || input.IsNewButtonPress(Buttons.A, ControllingPlayer, out playerIndex))
                OnSelectEntry(selectedEntry, playerIndex);
        }

        // This virtual method is called when the user selects a menu entry.
        protected virtual void OnSelectEntry(int entryIndex, PlayerIndex playerIndex)
        {
            // An out-of-range index, such as -1 on an empty list, selects nothing.
            if (0 <= entryIndex && entryIndex < menuEntries.Count)
            {
                menuEntries[entryIndex].OnSelectEntry(playerIndex);
            }
        }

        // This virtual method is called when the user cancel menu.
        protected virtual void OnCancel(PlayerIndex playerIndex)
        {
            // By default, cancelling simply closes this screen.
            ExitScreen();
        }

        // This method is called when the user cancel menu.
        protected void OnCancel(object sender, PlayerIndexEventArgs e)
        {
            // The event-handler signature lets a MenuEntry's Selected event be wired straight to
            // cancel.
            OnCancel(e.PlayerIndex);
        }

        // Use to animate menu entries for appearance and removing
        protected virtual void UpdateMenuEntryLocations()
        {
            // Squaring the transition position eases the slide. At 0.5 the effect is 0.25, which
            // moves entries 64 pixels left while transitioning on, or 128 pixels right otherwise.
            float effect = (float)Math.Pow(TransitionPosition, 2);
            // The start Y is half the window height minus the first entry's height and 70 pixels
            // per entry. A 720-high window, 30-high entries and 9 entries give -300. The method
            // reads menuEntries[0], so the list must not be empty.
            Vector2 position = new Vector2(
                0f,
                ScreenManager.Game.Window.ClientBounds.Height / 2 - (menuEntries[0].GetHeight(this) + ((menuEntries.Count) * (menuEntryPadding << 1)))
                );

            for(int i = 0; i < menuEntries.Count; i++)
            {
                MenuEntry entry = menuEntries[i];

                // Each entry is centred horizontally on its own width before the transition shift
                // is applied.
                position.X = ScreenManager.GraphicsDevice.Viewport.Width / 2 - entry.GetWidth(this) / 2;

                if (ScreenState == ScreenState.TransitionOn)
                    position.X -= effect * 256;
                else
                    position.X += effect * 512;

                entry.Position = position;

                // Each row steps down by the entry's height plus twice the padding, which is 70
                // pixels.
                position.Y += entry.GetHeight(this) + (menuEntryPadding << 1);
            }
        }

        // Updates the menu.
        public override void Update(GameTime gameTime, bool otherScreenHasFocus,
                                                       bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            for (int i = 0; i < menuEntries.Count; i++)
            {
                // An entry is highlighted only while this screen is active, so a covered menu
                // shows none.
                bool isSelected = IsActive && (i == selectedEntry);

                menuEntries[i].Update(this, isSelected, gameTime);
            }
        }

        // Draws the menu.
        public override void Draw(GameTime gameTime)
        {
            GraphicsDevice graphics = ScreenManager.GraphicsDevice;
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            SpriteFont font = ScreenManager.TitleFont;

            spriteBatch.Begin();

            for (int i = 0; i < menuEntries.Count; i++)
            {
                MenuEntry menuEntry = menuEntries[i];

                bool isSelected = IsActive && (i == selectedEntry);

                menuEntry.Draw(this, isSelected, gameTime);
            }

            // The title rises by up to 100 pixels as the transition goes off, following the same
            // squared curve as the entries.
            float transitionOffset = (float)Math.Pow(TransitionPosition, 2);

            Vector2 position = new Vector2(graphics.Viewport.Width / 2, graphics.Viewport.Height / 2 - 50);
            // Using half the measured text size as the origin centres the title on the position.
            Vector2 origin = font.MeasureString(menuTitle) / 2;
            // A cream colour is multiplied by TransitionAlpha so the title fades in step with the
            // screen.
            Color color = new Color(255, 255, 200) * TransitionAlpha;
            float scale = 1.25f;

            position.Y -= transitionOffset * 100;

            spriteBatch.DrawString(font, menuTitle, position, color, 0, origin, scale, SpriteEffects.None, 0);

            spriteBatch.End();
        }
    }
}
