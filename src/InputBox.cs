/*
 * Draws and drives a name-entry box. The player edits one character at a time by moving a
 * highlight over a four-row grid of selectable characters, and each grid move writes the
 * highlighted character over the one under the text cursor. HandleInput turns stick, pad and key
 * presses into grid moves, cursor advances, deletions and a final confirm, and it returns the name
 * only on confirm. Update animates the blinking cursor and LoadContent sizes the panel to the
 * grid. Draw renders the panel, grid, text, cursor and a language-specific guide until the name is
 * confirmed.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace Quarriers
{
    class InputBox : DrawableGameComponent
    {
        /// <summary>
        /// Fade timer for the cursor, moving between zero and cursorInterval. fadeAlpha is its
        /// fraction of that interval.
        /// </summary>
        System.TimeSpan cursorTimer = System.TimeSpan.Zero;
        System.TimeSpan cursorInterval = System.TimeSpan.FromSeconds(0.5);
        System.TimeSpan stickRepeatWait = System.TimeSpan.FromSeconds(0.5);
        System.TimeSpan stickRepeatTimer = System.TimeSpan.Zero;
        float fadeAlpha = 1.0f;
        bool isFadingOut = true;
        bool isDispCursor = true;
        /// <summary>
        /// The cursor reaches index 14 at most, which caps the name at 15 characters.
        /// </summary>
        const int inputMax = 15;
        /// <summary>
        /// Number of grid rows. With the 63 characters of selectStr, each row holds 16 positions
        /// (63 / 4 = 15, plus one for the remainder), so the last row has 15.
        /// </summary>
        int LineNum = 4;
        /// <summary>
        /// Underscore is the last entry (index 62) and stands for a space in the returned name.
        /// </summary>
        string selectStr = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789_";
        SpriteFont drawFont;
        string inputString;
        Vector2 position;
        Texture2D texture, inputGuideTexture;

        /// <summary>
        /// Index into inputString of the character being edited.
        /// </summary>
        int cursorPosition = 0;
        /// <summary>
        /// Index into selectStr of the highlighted grid character.
        /// </summary>
        int selectIndex = 0;
        float textureX;
        int textureDisplayWidth;

        //プレイヤーインデックス
        public PlayerIndex? ControllingPlayer
        {
            get { return controllingPlayer; }
            internal set { controllingPlayer = value; }
        }

        public bool IsDispCursor
        {
            get { return isDispCursor; }
            set { isDispCursor = value; }
        }

        PlayerIndex? controllingPlayer;
        Language language;

        public InputBox(Game game, Vector2 pos, string playerName, SpriteFont font,
                        PlayerIndex? playerIndex, Language lang) :
            base(game)
        {
            position = pos;
            //デフォルトのプレイヤー名
            inputString = playerName; 
            drawFont = font;
            textureX = pos.X;
            controllingPlayer = playerIndex;
            language = lang;

        }
        protected override void LoadContent()
        {
            texture = Game.Content.Load<Texture2D>("Textures/InputBox");
            inputGuideTexture = Game.Content.Load<Texture2D>("Textures/InputGuidePC");

            // Starts the highlight on the first character of the default name when selectStr
            // contains it. A character outside selectStr, such as a space, leaves the highlight at
            // 0.
            int gridIndex = 0;
            if (cursorPosition < inputString.Length)
                gridIndex = selectStr.IndexOf(inputString[cursorPosition].ToString());

            if (selectIndex != gridIndex && gridIndex >= 0)
                selectIndex = gridIndex;

            int len = selectStr.Length;

            int rowLength = len / LineNum;
            if (len % LineNum != 0)
                rowLength++;

            ScaledSpriteBatch spriteBatch = (ScaledSpriteBatch)Game.Services.GetService(typeof(ScaledSpriteBatch));
            Vector2 size = drawFont.MeasureString("_") * spriteBatch.ScaleVector;
            // Draw spaces the columns at 2x the glyph width, and so does the panel.
            size.X = size.X * 2f;

            // The panel is 16 columns at twice the scaled underscore width, widened to the guide
            // image if that is wider; a 10-unit glyph gives 320.
            textureDisplayWidth = (int)(size.X * rowLength);
            if (textureDisplayWidth < inputGuideTexture.Width)
                textureDisplayWidth = inputGuideTexture.Width;

            base.LoadContent();
        }

        public override void Update(GameTime gameTime)
        {
            if (IsDispCursor)
            {
                if (isFadingOut)
                {
                    // The timer counts down to zero, then back up to cursorInterval, so fadeAlpha
                    // stays between 0 and 1.
                    cursorTimer -= gameTime.ElapsedGameTime;
                    if (cursorTimer <= System.TimeSpan.Zero)
                        isFadingOut = false;

                }
                else
                {
                    cursorTimer += gameTime.ElapsedGameTime;
                    if (cursorTimer >= cursorInterval)
                        isFadingOut = true;

                }

                // With the 0.5 s interval, a timer at 0.25 s gives an alpha of 0.5. One fade out
                // plus one fade in takes about a second.
                fadeAlpha = (float)cursorTimer.Ticks / cursorInterval.Ticks;
            }
        }

        public string HandleInput(GameTime gameTime, InputState input)
        {
            if (input == null)
                throw new ArgumentNullException("input");

            // A nonzero virtual thumbstick value skips the gamepad stick read below.
            Vector2 leftStick = VirtualThumbsticks.LeftThumbstick;
            PlayerIndex playerIndex;
            int len = selectStr.Length;

            int rowLength = len / LineNum;
            if (len % LineNum != 0)
                rowLength++;

            //タイマの更新
            if (stickRepeatTimer > System.TimeSpan.Zero)
                stickRepeatTimer -= gameTime.ElapsedGameTime;

            bool isLeft = false;
            bool isRight = false;
            bool isUp = false;
            bool isDown = false;

            if (leftStick == Vector2.Zero)
            {
                leftStick = input.LeftThumbstick(ControllingPlayer, out playerIndex);
                // Flips Y so that negative means up, as in screen coordinates, which the isUp and
                // isDown tests below rely on.
                leftStick *= new Vector2(1f, -1f);

                // Holding the stick moves once, then again each time the 0.5 s repeat timer runs
                // out. The larger axis decides the direction, so a diagonal counts as a single
                // move.
                if (leftStick != Vector2.Zero && stickRepeatTimer <= System.TimeSpan.Zero)
                {
                    stickRepeatTimer = stickRepeatWait;
                    if (Math.Abs(leftStick.X) > Math.Abs(leftStick.Y))
                    {
                        if (leftStick.X > 0f)
                            isRight = true;
                        if (leftStick.X < 0f)
                            isLeft = true;
                    }
                    else
                    {
                        if (leftStick.Y < 0f)
                            isUp = true;
                        if (leftStick.Y > 0f)
                            isDown = true;
                    }
                }
            }

            // The shift keys step the selection just as the arrow keys do.
            if (input.IsNewKeyPress(Keys.RightShift, ControllingPlayer, out playerIndex) ||
                input.IsNewKeyPress(Keys.Right, ControllingPlayer, out playerIndex))
                isRight = true;
            if (input.IsNewKeyPress(Keys.LeftShift, ControllingPlayer, out playerIndex) ||
                input.IsNewKeyPress(Keys.Left, ControllingPlayer, out playerIndex))
                isLeft = true;
            if (input.IsNewKeyPress(Keys.Up, ControllingPlayer, out playerIndex))
                isUp = true;
            if (input.IsNewKeyPress(Keys.Down, ControllingPlayer, out playerIndex))
                isDown = true;


            if (isRight)
            {
                // Re-reads the character under the cursor first, so the step starts from what is
                // shown there even after the cursor has moved. 'Z' (25) becomes 'a' (26), and '_'
                // (62) wraps to 'A' (0).
                if (inputString.Length > 0)
                {
                    int gridIndex = selectStr.IndexOf(inputString[cursorPosition].ToString());
                    if (selectIndex != gridIndex && gridIndex >= 0)
                        selectIndex = gridIndex;

                    selectIndex++;
                    if (selectIndex >= len)
                        selectIndex = 0;

                    inputString = inputString.Remove(cursorPosition, 1);
                    inputString = inputString.Insert(cursorPosition, selectStr[selectIndex].ToString());
                }
                else
                {
                    if (0 <= selectIndex && selectIndex < len)
                        inputString = selectStr[selectIndex].ToString();
                }

            }
            if (isLeft)
            {
                // Mirrors Right: 'b' (27) becomes 'a' (26), and 'A' (0) wraps to '_' (62).
                if (inputString.Length > 0)
                {
                    int gridIndex = selectStr.IndexOf(inputString[cursorPosition].ToString());
                    if (selectIndex != gridIndex && gridIndex >= 0)
                        selectIndex = gridIndex;

                    selectIndex--;
                    if (selectIndex < 0)
                        selectIndex = len - 1;

                    inputString = inputString.Remove(cursorPosition, 1);
                    inputString = inputString.Insert(cursorPosition, selectStr[selectIndex].ToString());
                }
                else
                {
                    if (0 <= selectIndex && selectIndex < len)
                        inputString = selectStr[selectIndex].ToString();
                }
            }
            // Up, Down, Space and Delete read the character under the cursor, so an empty name
            // first takes the selected character, as Left and Right do.
            if (inputString.Length == 0)
                inputString = selectStr[selectIndex].ToString();
            if (isUp)
            {
                int gridIndex = selectStr.IndexOf(inputString[cursorPosition].ToString());

                if (selectIndex != gridIndex && gridIndex >= 0)
                    selectIndex = gridIndex;

                // Up and down move one row (rowLength positions) and stop at the grid edge instead of
                // wrapping.
                if (selectIndex - rowLength >= 0)
                    selectIndex -= rowLength;

                inputString = inputString.Remove(cursorPosition, 1);
                inputString = inputString.Insert(cursorPosition, selectStr[selectIndex].ToString());
            }
            if (isDown)
            {
                int gridIndex = selectStr.IndexOf(inputString[cursorPosition].ToString());

                if (selectIndex != gridIndex && gridIndex >= 0)
                    selectIndex = gridIndex;

                // For example, 'A' (0) goes to 'Q' (16), while 'y' (50) stays because 66 is past
                // the end.
                if (selectIndex + rowLength < len)
                    selectIndex += rowLength;


                inputString = inputString.Remove(cursorPosition, 1);
                inputString = inputString.Insert(cursorPosition, selectStr[selectIndex].ToString());
            }

            //単語の追加
            if (input.IsNewButtonPress(Buttons.A, ControllingPlayer, out playerIndex) ||
                input.IsNewKeyPress(Keys.Space, ControllingPlayer, out playerIndex))
            {

                // Space or A advances the cursor, and when the cursor moves past the end of the
                // text it appends the highlighted character. At index 14 the cursor stops and
                // nothing is appended; the highlight then jumps to the character under the cursor.
                if (cursorPosition < inputMax - 1)
                    cursorPosition++;


                if (cursorPosition >= inputString.Length)
                {
                    string str = selectStr[selectIndex].ToString();
                    // An appended underscore is stored as a real space. selectStr does not contain
                    // a space, so the highlight stays where it was.
                    if (str == "_")
                        str = " ";

                    inputString += str;
                }

                int gridIndex = selectStr.IndexOf(inputString[cursorPosition].ToString());
                if (selectIndex != gridIndex && gridIndex >= 0)
                    selectIndex = gridIndex;
            }

            //単語の取り消し
            if (input.IsNewButtonPress(Buttons.X, ControllingPlayer, out playerIndex) ||
                input.IsNewKeyPress(Keys.Delete, ControllingPlayer, out playerIndex))
            {
                // Removes the character under the cursor and steps the cursor back one, but never
                // removes the last remaining character. The text therefore stays non-empty and
                // inputString[cursorPosition] stays valid.
                if (inputString.Length > 1)
                {
                    inputString = inputString.Remove(cursorPosition, 1);
                    if (cursorPosition >= 1)
                        cursorPosition--;
                }

                int gridIndex = selectStr.IndexOf(inputString[cursorPosition].ToString());
                if (selectIndex != gridIndex && gridIndex >= 0)
                    selectIndex = gridIndex;
            }

            //入力終了
            if (input.IsNewButtonPress(Buttons.Start, ControllingPlayer, out playerIndex) ||
                input.IsNewKeyPress(Keys.Enter, ControllingPlayer, out playerIndex))
            {
                // Hides the box. Draw returns early from then on. A "_" picked with the arrows
                // is a space, as one added with Space is.
                isDispCursor = false;
                return inputString.Replace('_', ' ');
            }
            input.IsNewButtonPress(Buttons.B, ControllingPlayer, out playerIndex);
            // An empty string means the name is not confirmed yet; the name itself is returned
            // only on Start or Enter.
            return string.Empty;
        }

        public override void Draw(GameTime gameTime)
        {
            if (!isDispCursor) return;

            ScaledSpriteBatch spriteBatch =
                (ScaledSpriteBatch)Game.Services.GetService(typeof(ScaledSpriteBatch));

            int width = (int)(texture.Width * spriteBatch.ScaleVector.X);
            int height = (int)(texture.Height * spriteBatch.ScaleVector.Y);

            spriteBatch.Begin();

            int len = selectStr.Length;

            int rowLength = len / LineNum;
            if (len % LineNum != 0)
                rowLength++;

            Vector2 size = drawFont.MeasureString("_") * spriteBatch.ScaleVector;
            size.X = size.X * 2f;

            // The panel goes one text line plus 5 units below the name. When the name sits lower
            // than 400 scaled units, the panel goes the same distance above it instead.
            Vector2 panelPosition = new Vector2(position.X, position.Y + size.Y + 5f);

            if (position.Y > (400f * spriteBatch.ScaleVector.Y)) 
                panelPosition.Y = panelPosition.Y - (texture.Height * spriteBatch.ScaleVector.Y + (size.Y + 5f));

            // Stretched to the width computed in LoadContent, so LoadContent must run before the
            // first Draw.
            spriteBatch.Draw(texture,
                new Rectangle((int)panelPosition.X, (int)panelPosition.Y, textureDisplayWidth, height),
                null,
                Color.White);

            int charIndex = 0;
            // Lays out selectStr row by row. charIndex is the index into selectStr, and it matches
            // selectIndex for the highlight.
            for (int i = 0; i < LineNum; i++)
            {
                for (int j = 0; j < rowLength; j++)
                {
                    Color color = Color.LightBlue;
                    if (charIndex == selectIndex)
                        color = Color.Yellow;
                    spriteBatch.DrawString(drawFont, selectStr[charIndex].ToString(),
                        new Vector2(textureX + (j * size.X), panelPosition.Y + (i * size.Y)), color);
                    charIndex++;
                    if (charIndex >= len)
                        break;
                }
                if (charIndex >= len)
                    break;
            }

            string drawString = "";

            drawString = inputString;

            spriteBatch.DrawString(drawFont, drawString, position, Color.White);

            // The cursor x is the scaled width of the text before it. cursorPosition never exceeds
            // the text length, so Substring stays in range.
            string textBeforeCursor = inputString.Substring(0, cursorPosition);
            Vector2 cursorOffset = drawFont.MeasureString(textBeforeCursor) * spriteBatch.ScaleVector;

            //カーソルの描画
            spriteBatch.DrawString(drawFont, "_", new Vector2(position.X + cursorOffset.X, position.Y + 5), Color.White * fadeAlpha);

            // The guide image holds two bands stacked vertically: the top one for other languages
            // and the bottom one for Japanese. It is placed below the four grid rows.
            width = inputGuideTexture.Width;
            height = inputGuideTexture.Height / 2;
            int guideBand = 0;
            if (language == Language.Japanese) guideBand = 1;

            spriteBatch.Draw(inputGuideTexture,
                            new Rectangle((int)textureX, (int)(panelPosition.Y + (4f* size.Y)), width, height),
                            new Rectangle(0, height * guideBand, width, height),
                            Color.White);

            spriteBatch.End();
        }
    }
}
