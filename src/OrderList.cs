/*
 * Keeps the editor's item palette: a list of Items, one per OrderKind with a count, plus the
 * selected index and a free-moving cursor. Add and Remove maintain the counts and keep the
 * selection on the same kind where they can. HandleInput moves the selection and cursor from pad,
 * keyboard shift and mouse input. It returns the block cell the player picked, or Point.Zero when
 * nothing was picked, using GameplayScreen.GetBlockPoint for the conversion. Draw shows the
 * palette strip and cursor only while IsAppear is set and the gameplay screen is active and
 * started.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace Quarriers
{       
    #region OrderList
    public class OrderList : TexturedDrawableGameComponent
    {
        /// <summary>
        /// Passed as the first Item argument for Block and HardBlock entries.
        /// </summary>
        public const float PoisonDamage = 100.0f;
        SpriteFont font14px;

        /// <summary>
        /// Starts at 1, not 0, here and again in the constructor.
        /// </summary>
        int itemIndex = 1;

        List<Item> items = new List<Item>(); 
        Vector2 cursorPosition;
        /// <summary>
        /// Holds the last wheel reading, so each change counts as one step whatever its size.
        /// </summary>
        int lastScrollWheelValue = 0;


        public int ItemIndex
        {
            get { return itemIndex; }
            // Out-of-range values are clamped without the select sound. With an empty list,
            // ItemNum - 1 makes the index -1.
            set
            {
                if (value < 0)
                {
                    this.itemIndex = 0;
                    return;
                }
                if (value >= this.ItemNum)
                {
                    this.itemIndex = this.ItemNum - 1;
                    return ;
                }
                this.itemIndex = value;
                AudioManager.PlaySound("Select");
            }
        }
        public bool IsAppear { get; set; }
        public int ItemNum
        {
            get { return this.items.Count; }
        }

        public Vector2 Position  // position
        {
            get { return this.position; }
            set { this.position = value; }
        }

        public bool hasChainMail;
        public OrderList(Game game, GameplayScreen gamePlayScreen, Texture2D texture, Vector2 position) 
            : base(game, gamePlayScreen)
        {
            this.texture = texture;
            this.position = position;
            this.itemIndex = 1;
            this.IsAppear = false;
            // The cursor starts at the viewport centre, though HandleInput and DrawCursor read it
            // as a game position.
            cursorPosition = new Vector2(gamePlayScreen.ScreenManager.SpriteBatch.GraphicsDevice.Viewport.Width / 2,
                        gamePlayScreen.ScreenManager.SpriteBatch.GraphicsDevice.Viewport.Height / 2);

        }
        protected override void LoadContent()
        {
            this.font14px = Game.Content.Load<SpriteFont>("Fonts/GameScreenFont14px");
            base.LoadContent();
        }
        public override void Update(GameTime gameTime)
        {
            if (this.gamePlayScreen.IsActive == false)
            {
                base.Update(gameTime);
                return;
            }

            base.Update(gameTime);
        }

        public Point HandleInput(InputState input, PlayerIndex? playerIndex)
        {
            Point targetPosition = Point.Zero;
                    
            if (input.IsShiftLeft(playerIndex))
            {
                this.ItemIndex--;
            }

            if (input.IsShiftRight(playerIndex))
            {
                this.ItemIndex++;
            }

            // For MouseWheel//
            if (lastScrollWheelValue != input.CurrentMouseState.ScrollWheelValue)
            {
                // A lower wheel value means a downward turn and moves the selection one item
                // right.
                if (lastScrollWheelValue > input.CurrentMouseState.ScrollWheelValue) // Rotate to Down
                {
                    this.ItemIndex++;
                }
                if (lastScrollWheelValue < input.CurrentMouseState.ScrollWheelValue) // Rotate to Up
                {
                    this.ItemIndex--;
                }
                lastScrollWheelValue = input.CurrentMouseState.ScrollWheelValue;
            }

            Vector2 thumbstick;
            PlayerIndex playerIndexOption;

            // Stick Y is flipped because stick-up is positive while screen Y grows downward.
            thumbstick = input.LeftThumbstick(playerIndex, out playerIndexOption) * new Vector2(1,-1);
            if (thumbstick != Vector2.Zero)
            {
                // The cursor moves 12 pixels per call at full deflection.
                Vector2 futurePosition = cursorPosition + (thumbstick * 12);
                Point futurePoint = gamePlayScreen.GetBlockPoint(futurePosition);

                // A move is accepted only inside columns 0-19 and rows 1-10. An off-map point
                // becomes Point.Zero, row 0, and is rejected.
                if (futurePoint.X >= 0 && futurePoint.X < 20 
                    && futurePoint.Y >= 1 && futurePoint.Y < 11)
                {
                    cursorPosition = futurePosition;
                }
            }

            if (input.IsNewButtonPress(Buttons.A, playerIndex, out playerIndexOption))
            {
                targetPosition = gamePlayScreen.GetBlockPoint(cursorPosition);
            }

            
            // A mouse release overrides an A press made in the same call. The mouse is made
            // relative to DispLeftUp before conversion.
            if (input.IsMouseLeftReleased() != Vector2.Zero) // For Mouse
            {
                targetPosition = gamePlayScreen.GetBlockPoint(new Vector2(input.CurrentMouseState.X - gamePlayScreen.DispLeftUp.X,
                                                                        input.CurrentMouseState.Y - gamePlayScreen.DispLeftUp.Y));
            }
            
            return targetPosition;
        }

        public override void Draw(GameTime gameTime)
        {
            if (this.gamePlayScreen.IsActive == false
                 || this.gamePlayScreen.IsStarted == false)
            {
                base.Draw(gameTime);
                return;
            }
 
            // items.Count < itemIndex still lets itemIndex equal Count through. In that case no
            // slot is highlighted, because j never reaches it.
            if (this.itemIndex < 0 || items.Count < itemIndex || IsAppear == false)
            {
                base.Draw(gameTime);
                return;
            }
           

            this.scaledSpriteBatch.Begin();
            int j = 0;
            int size = 48;

            foreach (Item item in this.items)
            {
                // The icon column is the kind's value divided by 16. A kind of 32 takes column 2,
                // the 48-pixel tile at X 96 of the strip.
                int i = (int)item.Kind / 16;
                this.scaledSpriteBatch.Draw(
                    this.texture,
                    new Vector2(
                        this.position.X + size * j,
                        this.position.Y),
                    new Rectangle(
                        size * (i),
                        0,
                        size,
                        size),
                    Color.White);

                // The selected slot gets the overlay from tile column 14 (X 672) drawn over its
                // icon.
                if (this.itemIndex == j)
                {
                    this.scaledSpriteBatch.Draw(
                    this.texture,
                    new Vector2(
                        this.position.X + size * j,
                        this.position.Y),
                    new Rectangle(
                        size * 14,
                        0,
                        size,
                        size),
                    Color.White);
                }
                j++;
            }
            this.DrawCursor(scaledSpriteBatch);
            this.scaledSpriteBatch.End();
            base.Draw(gameTime);
        }
        private void DrawCursor(ScaledSpriteBatch spriteBatch)
        {
            // The cursor snaps to its block cell and is drawn with the same column-14 overlay at
            // 48-pixel spacing from DispLeftUp.
            Point cursorPoint = gamePlayScreen.GetBlockPoint(cursorPosition);
            int size = 48;
            this.scaledSpriteBatch.Draw(
                    this.texture,
                    new Vector2(
                        gamePlayScreen.DispLeftUp.X + cursorPoint.X*size,
                        gamePlayScreen.DispLeftUp.Y + cursorPoint.Y*size),
                    new Rectangle(
                        size * 14,
                        0,
                        size,
                        size),
                    Color.White);
        }

        /// <summary>
        /// A kind already present only gains a count. A new kind is appended with constructor
        /// values chosen per kind, and a kind with no branch below is not added at all.
        /// </summary>
        public void Add(OrderKind kind)
        {
            int i = 0;
            for (i = 0; i < items.Count; i++)
            {
                if (items[i].Kind == kind)
                {
                    items[i].Count++;
                    break;
                }
            }
            // i equals Count only when the loop ran to the end without finding the kind.
            if (i == items.Count)
            {
                if (kind == OrderKind.Player)
                {
                    items.Add(new Item(10, 10 * 10, 0, kind ,string.Empty));

                }
                else if (kind == OrderKind.Teleporter)
                {
                    items.Add(new Item(30, 30 * 10 + 100, 15, kind, "Attack"));//Teleport

                }
                else if (kind == OrderKind.Battery)
                {
                    items.Add(new Item(0, 0, 0, kind, string.Empty));
                }
                else if (kind == OrderKind.Energy)
                {
                    items.Add(new Item(0, 0, 0, kind, string.Empty));
                }
                else if (kind == OrderKind.Monster)
                {
                    items.Add(new Item(0, 0, 0, kind, string.Empty));
                }
                else if (kind == OrderKind.Block)
                {
                    items.Add(new Item(OrderList.PoisonDamage, 0, 0, kind, string.Empty));

                }
                else if (kind == OrderKind.HardBlock)
                {
                    items.Add(new Item(OrderList.PoisonDamage, 0, 15, kind, string.Empty));
                }
                else if (kind == OrderKind.None)
                {
                    items.Add(new Item(0, 0, 0, kind, string.Empty));
                }
                else if (kind == OrderKind.Rock)
                {
                    items.Add(new Item(0, 0, 0, kind, string.Empty));
                }
                else if (kind == OrderKind.Increase)
                {
                    items.Add(new Item(0, 0, 0, kind, string.Empty));
                }
            }
        }
        /// <summary>
        /// Takes one unit of the kind, and removes the entry when its count is 1 or less. When an
        /// entry is removed, the selection is kept on the same kind where possible.
        /// </summary>
        public void Remove(OrderKind kind)
        {
            int count = items.Count;

            // Captured before removal so the selection can follow its kind after the list shifts.
            OrderKind selectedKind = GetCurItemKind();
            for (int i = 0; i < count; i++)
            {
                if (items[i].Kind == kind)
                {
                    if (items[i].Count > 1)
                    {
                        items[i].Count--;
                    }
                    else
                    {
                        items.RemoveAt(i);
                        // If the removed entry was selected, selection moves one slot left,
                        // staying at 0.
                        if (this.itemIndex == i)
                        {
                            if (itemIndex > 0)
                            {
                                this.itemIndex--;
                            }
                            break;
                        }
                        else
                        {
                            // Otherwise the previously selected kind is found again. For example,
                            // in [A, B, C] with C at 2, removing A finds C at 1.
                            for (int j = 0; j < items.Count; j++)
                            {
                                if (selectedKind == items[j].Kind)
                                {
                                    this.itemIndex = j;
                                    break;
                                }
                            }
                        }
                    }
                    break;
                }
            }
        }
        /// <summary>
        /// An out-of-range index yields a fresh None item instead of null.
        /// </summary>
        public Item GetCurItem()
        {
            if (0 <= itemIndex && itemIndex < this.items.Count)
            {
                return this.items[itemIndex];
            }
            return new Item(0, 0, 0, OrderKind.None, string.Empty);
        }
        public OrderKind GetCurItemKind()
        {
            return this.GetCurItem().Kind;
        }

        public void SetScreen(GameplayScreen screen)
        {
            this.gamePlayScreen = screen;
        }

        /// <summary>
        /// True on the first entry whose GetKind matches.
        /// </summary>
        public bool HasItem(OrderKind kind)
        {
            foreach (Item item in items)
            {
                if (item.GetKind() == kind)
                {
                    return true;
                }
            }
            return false;
        }
        public void SetPoison(bool isPoison)
        {
            foreach (Item item in items)
            {
                item.isPoison = isPoison;
            }
        }
         /// <summary>
         /// Only the first matching entry is set. Add keeps one entry per kind, so there is
         /// normally only one.
         /// </summary>
         public void SetPoison(bool isPoison,OrderKind kind)
        {
            foreach (Item item in items)
            {
                if(item.GetKind() == kind)
                {
                item.isPoison= isPoison;
                break;
                }
            }
        }

         /// <summary>
         /// An absent kind reports false.
         /// </summary>
         public bool IsPoison(OrderKind kind)
         {
             foreach (Item item in items)
             {
                 if (item.Kind == kind)
                 {
                     return item.isPoison;
                 }
             }
             return false;
         }

        /// <summary>
        /// Splits the stick range [-1, 1) into one equal slice per item and selects the slice
        /// stickX falls in. It writes the field directly, so there is no clamp or sound.
        /// </summary>
        public void SelectItem(float stickX)
        {
            // With 4 items each slice is 0.5 wide, so stickX 0.1 selects item 2. A stickX of
            // exactly 1.0 matches no slice and leaves the selection unchanged.
            float widthOfItem = 2.0f / items.Count;
            for (int i = 0; i < items.Count; i++)
            {
                if ((-1.0f + i * widthOfItem) <= stickX && stickX < (-1.0f + (i + 1) * widthOfItem))
                {
                    itemIndex = i;
                    return;
                }
            }
        }
#endregion

    }
}
