/*
 * Shows a centred message of one or two lines, with an optional box background and guide image,
 * plus an optional full-screen frame texture, drawn near the top of the order. SetString fills in
 * the text, font and display options. Draw reads drawFont only while the message is enabled, and
 * SetString always sets the font when it enables one. With a non-zero display time, Update counts
 * down, fades the text if asked, and disables the message when time runs out. HandleInput
 * dismisses an enabled message and reports true only for a confirm press. The frame overlay
 * depends only on IsDispFrame, not on whether a message is enabled.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;

namespace Quarriers
{
    public class Message : DrawableGameComponent
    {
        #region Fields

        Texture2D texture;
        Texture2D yesNoTexture;
        Texture2D yesNoReplayTexture;
        Texture2D messageBoxTexture;
        SpriteFont drawFont;
        /// <summary>
        /// Two lines. The constructor sets both to empty, so Draw skips a line that was never set.
        /// </summary>
        string[] drawString = new string[2];
        bool isBackGround;
        bool isFadingOut;
        public bool IsDispFrame;
        public bool isEnable;
        private PlayerIndex? controllingPlayer;
        public PlayerIndex? ControllingPlayer {
            get {
                return controllingPlayer;
            }
            internal set {
                controllingPlayer = value;
            }
        }
        /// <summary>
        /// dispTimer holds the remaining display time and dispInterval the full span. A zero
        /// dispInterval means the message never times out.
        /// </summary>
        private TimeSpan dispTimer = TimeSpan.Zero;
        private TimeSpan dispInterval = TimeSpan.Zero;
        /// <summary>
        /// Multiplies the text colour; 1 is fully opaque.
        /// </summary>
        private float fadeAlpha = 1f;
        #endregion


        #region Initialization


        public Message(Game game, Texture2D texture)
            : base(game)
        {
            this.texture = texture;

            DrawOrder = int.MaxValue - 20;

            isEnable = false;
            drawString[0] = "";
            drawString[1] = "";
        }
        protected override void LoadContent()
        {
            yesNoTexture = Game.Content.Load<Texture2D>("Textures/messageBoxGuidePC");
            yesNoReplayTexture = Game.Content.Load<Texture2D>("Textures/messageBoxGuideReplay");
            messageBoxTexture = Game.Content.Load<Texture2D>("Textures/Message");
            
            base.LoadContent();
        }
        #endregion

        #region Update and Draw
        public override void Update(GameTime gameTime)
        {
            if (dispTimer > TimeSpan.Zero) {
                dispTimer -= gameTime.ElapsedGameTime;
                if (isFadingOut) {
                    // While fading, alpha is the remaining ticks over the total ticks: 0.5 s left
                    // of 2 s gives 0.25.
                    fadeAlpha = (float)dispTimer.Ticks / (float)dispInterval.Ticks;
                }
            } else if ((dispInterval > TimeSpan.Zero) && isEnable) {
                // A timed message is switched off once its time is up. An untimed one
                // (dispInterval zero) stays until input or SetString hides it.
                isEnable = false;
            }

            base.Update(gameTime);
        }
        public bool HandleInput(GameTime gameTime, InputState input)
        {
            if (input == null)
                throw new ArgumentNullException("input");

            // Look up inputs
            if (isEnable) {
                //上位指定
                if (input.IsPauseGame(null)) {
                    // Pause and cancel both hide the message but fall through, so the method still
                    // returns false for them.
                    isEnable = false;
                }

                // Is the user canceling this menu?
                if (input.IsCancel(ControllingPlayer)) {
                    isEnable = false;
                }
                PlayerIndex playerIndex;
                // Enter or the A button confirms. The message hides and true is returned, the only
                // way to get true.
                if (input.IsNewKeyPress(Keys.Enter, ControllingPlayer, out playerIndex) ||
                    input.IsNewButtonPress(Buttons.A, ControllingPlayer, out playerIndex)) {
                    isEnable = false;
                    return true;
                }

            }
            // A disabled message ignores input and returns false.
            return false;
        }

        public override void Draw(GameTime gameTime)
        {

            // The sprite batch is looked up from Game.Services on every Draw.
            ScaledSpriteBatch scaledSpriteBatch = (ScaledSpriteBatch)Game.Services.GetService(typeof(ScaledSpriteBatch));

            scaledSpriteBatch.Begin();
            if (isEnable) {
                float width = messageBoxTexture.Width;
                // The box is five times the height of the first line, so text 24 pixels high gives
                // a box 120 high.
                float height = drawFont.MeasureString(drawString[0]).Y * 5;//5行ｽﾍｰｻ 
                float screenCenterWidth, screenCenterHeight;
                Vector2 MessagePosition;
                screenCenterWidth = scaledSpriteBatch.GraphicsDevice.Viewport.Width / 2;
                screenCenterHeight = scaledSpriteBatch.GraphicsDevice.Viewport.Height / 2;

                // The box is centred in the viewport. A 1280×720 viewport with a box 600 wide and
                // 120 high puts its top-left corner at (340, 300).
                MessagePosition = new Vector2(screenCenterWidth - width / 2, screenCenterHeight - height / 2);
                // テクスチャの表示
                if (isBackGround) {
                    Rectangle rectTex = new Rectangle((int)MessagePosition.X, (int)MessagePosition.Y, (int)width, (int)height);
                    scaledSpriteBatch.Draw(messageBoxTexture, rectTex, Color.White);
                }
                for (int i = 0; i < 2; i++) {
                    if (drawString[i] != string.Empty) {
                        // Each line is centred on its own width. Line i is drawn 30 pixels below
                        // the box top plus i line heights, so with the numbers above the lines
                        // land at y 330 and 354.
                        Vector2 offset = drawFont.MeasureString(drawString[i]);
                        scaledSpriteBatch.DrawString(drawFont, drawString[i],
                            new Vector2(screenCenterWidth - offset.X / 2, MessagePosition.Y + 30 + (offset.Y * i)),
                            Color.White * fadeAlpha);
                    }
                }

                //yesなら
                if (isBackGround) {
                    // The guide is chosen by an exact comparison of the first line with this
                    // English sentence. Any other text gets the replay guide, drawn flush with the
                    // box bottom instead of 20 pixels above it.
                    if (drawString[0] == "Would you like to replace the existing data?") {
                        Vector2 position = new Vector2(screenCenterWidth - (yesNoTexture.Width / 2), MessagePosition.Y + height - yesNoTexture.Height - 20);
                        scaledSpriteBatch.Draw(yesNoTexture, position, Color.White);
                    } else {
                        Vector2 position = new Vector2(screenCenterWidth - (yesNoReplayTexture.Width / 2), MessagePosition.Y + height - yesNoReplayTexture.Height);
                        scaledSpriteBatch.Draw(yesNoReplayTexture, position, Color.White);
                    }
                }
            }

            //フレームの表示
            if (IsDispFrame) {
                // The frame texture is stretched over the whole viewport, with no source
                // rectangle.
                scaledSpriteBatch.Draw(texture, scaledSpriteBatch.GraphicsDevice.Viewport.Bounds,
                    null, Color.White, 0f, Vector2.Zero, SpriteEffects.None, 0f);
            }
            
            scaledSpriteBatch.End();
            
            base.Draw(gameTime);
        }
        #endregion

        #region SetString
        public void SetString(bool enable, string str, string str2, SpriteFont font, bool backGround) {
            // Short form with no timeout and no fade.
            SetString(enable, str, str2, font, backGround, TimeSpan.Zero, false);
        }
        public void SetString(bool enable, string str1, string str2, SpriteFont font, bool backGround, TimeSpan dispTime, bool fadeOut) {
            isEnable = enable;
            
            // With enable false only isEnable changes, and the text, font and timers keep their
            // old values.
            if (isEnable) {
                drawString[0] = str1;
                drawFont = font;
                isBackGround = backGround;
                // A null second line becomes empty, so Draw skips it.
                if (str2 != null) {
                    drawString[1] = str2;
                } else {
                    drawString[1] = string.Empty;
                }
                isFadingOut = fadeOut;
                fadeAlpha = 1f;
                dispInterval = dispTime;
                // A zero dispTime leaves dispTimer as it was. dispInterval still becomes zero, so
                // Update will not hide the message when the timer runs out.
                if (dispTime != TimeSpan.Zero) {
                    dispTimer = dispTime;
                }
            }
        }

        #endregion
    }
}
