/*
 * Models one breakable block that crumbles and then falls. Update steps a four-stage crumble
 * animation every 0.2 seconds from the moment of construction. After the last stage it sets
 * isDrop, so the block slides down by dropSpeed each frame until something outside sets
 * IsFallenCollision. Crush halves that fall speed for a given interval. Draw cuts the current
 * frame out of a five-frame horizontal strip, or draws the whole texture for a rock, and the depth
 * order follows the block's bottom edge so lower blocks draw over higher ones.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;
using System.IO.IsolatedStorage;
using System.Xml.Linq;
using Microsoft.Xna.Framework.GamerServices;
using System.Windows;

namespace Quarriers
{
    /// <summary>
    /// This is a game component that implements IUpdateable.
    /// </summary>
    public class Block : TexturedDrawableGameComponent
    {
        const int directionNum = 8;


        //アニメーションフレームのカウント用
        private int frameCount;

        //切り崩しの継続アニメーションの設定用のインターバル
        TimeSpan frameTimer = TimeSpan.FromSeconds(0.2);

        /// <summary>
        /// Remaining slow-fall time set by Crush; it only counts down while the block is actually
        /// falling, so a crush set before the drop starts waits for it.
        /// </summary>
        TimeSpan crushTimer = TimeSpan.Zero;

        //継続アニメーションが終わったかどうかの判断用フラグ
        private bool isCutOff;

        private bool noDrop;

        /// <summary>
        /// Gets this block's collision rectangle
        /// </summary>
        public override Rectangle Bounds
        {
            get
            {
                // With no texture the block has an empty rectangle and so collides with nothing.
                if (texture == null) return new Rectangle();
                // A rock texture is a single image, so its bounds use the full width.
                if (IsRock) return new Rectangle((int)position.X, (int)position.Y, texture.Width, texture.Height);

                // Other textures are strips of five equal frames, so one frame is a fifth of the
                // width; a 240-pixel strip gives 48-pixel bounds.
                return new Rectangle((int)position.X, (int)position.Y, texture.Width / 5, texture.Height);
            }
        }

        public bool IsCutOff
        {
            get
            {
                return isCutOff;
            }
        }

        public bool NoDrop
        {
            get
            {
                return noDrop;
            }
        }


        /// <summary>
        /// 力を貯め込んでいる岩かどうかの判定用。力を貯める岩を作る場合、画像の横幅を48[pixcel]にこだわっている。
        /// </summary>
        public bool IsRock
        {
            get
            {
                if (texture != null)
                {
                    // Only the texture width decides this, so any 48-pixel-wide texture counts as
                    // a rock.
                    if (texture.Width == 48) return true;
                }

                return false;
            }
        }

        /// <summary>
        /// Set from outside the class; while true, Update stops moving a dropping block.
        /// </summary>
        public bool IsFallenCollision
        {
            get;
            set;
        }

        public Block(Game game, GameplayScreen gamePlayScreen, Texture2D texture, Vector2 position,bool isCutOff,bool noDrop,bool isSecond)
            : base(game, gamePlayScreen)
        {
            this.texture = texture;
            this.position = position;
            this.isDrop = false;
            this.isCutOff = isCutOff;
            this.noDrop = noDrop;
            this.isSecond = isSecond;

            // Rocks have no crumble strip, so they are marked cut off from the start and are drawn
            // whole.
            if (IsRock) this.isCutOff = true;

        }

        public override void Update(GameTime gameTime)
        {

            // While the screen is inactive the timers stand still, freezing both the crumble and
            // the fall.
            if (!gamePlayScreen.IsActive)
            {
                base.Update(gameTime);
                return;
            }

            if (isDrop && !IsFallenCollision)
            {
                // With no crush pending the block falls at full dropSpeed; during a crush it falls
                // at half speed, e.g. 4 then 2 pixels per frame.
                if (crushTimer <= TimeSpan.Zero)
                {
                    position.Y += dropSpeed;
                }
                else
                {
                    position.Y += dropSpeed / 2;
                    crushTimer -= gameTime.ElapsedGameTime;
                }
            }

            // frameTimer starts at 0.2 s, so frames 1 to 4 follow at 0.2 s steps and the drop
            // begins about 0.8 s after construction; at frameCount 4 the timer is left at or below
            // zero and the block stops counting.
            if (frameTimer > TimeSpan.Zero)
            {
                frameTimer -= gameTime.ElapsedGameTime;
                if (frameTimer <= TimeSpan.Zero && frameCount < 4)
                {
                    frameTimer = TimeSpan.FromSeconds(0.2);
                    frameCount++;
                    // Reaching the last stage starts the fall and marks the block cut off, so Draw
                    // shows frame 4 from then on.
                    if (frameCount >= 4)
                    {
                        isDrop = true;
                        if (isCutOff == false)
                        {
                            isCutOff = true;
                        }
                    }
                }
            }

            // The depth is the bottom edge in scaled screen units, i.e. Y plus the texture height
            // times both scale factors.
            base.DrawOrder = (int)(position.Y + texture.Height * gamePlayScreen.ScreenManager.SpriteBatch.ScaleVector.Y * gamePlayScreen.safeScale.Y);
        }

        public override void Draw(GameTime gameTime)
        {
            if (!gamePlayScreen.IsActive || !gamePlayScreen.IsStarted)
            {
                base.Draw(gameTime);
                return;
            }

            scaledSpriteBatch.Begin();
            Vector2 displayPosition = gamePlayScreen.GetDisplayPosition(position,isSecond);

            if (IsRock)
            {
                scaledSpriteBatch.Draw(texture, displayPosition, Color.White);
            }
            else
            {
                // frameCount runs 0 to 4, and a block already cut off always shows frame 4, the
                // fifth cell of the strip.
                int frame = frameCount;
                if (isCutOff)
                {
                    frame = 4;
                }
                // The source x is the frame width times the frame index; with 48-pixel frames,
                // frame 4 starts at x = 192.
                Rectangle srcRect = new Rectangle(Bounds.Width * frame, 0, Bounds.Width, Bounds.Height);
                scaledSpriteBatch.Draw(texture, displayPosition, srcRect, Color.White);
            }
            scaledSpriteBatch.End();
        }

        /// <summary>
        /// Maps a walking direction to a unit step on each axis; diagonals are not normalised, so
        /// their length is about 1.41.
        /// </summary>
        public Vector2 GetVelocityVector(WalkingDirection dir)
        {
            Vector2 vec;
            switch (dir)
            {
                case WalkingDirection.Down:
                    vec = new Vector2(0, 1f);
                    break;

                case WalkingDirection.Up:
                    vec = new Vector2(0, -1f);
                    break;

                case WalkingDirection.Left:
                    vec = new Vector2(-1f, 0);

                    break;

                case WalkingDirection.Right:
                    vec = new Vector2(1f, 0);
                    break;

                case WalkingDirection.LeftDown:
                    vec = new Vector2(-1f, 1f);
                    break;

                case WalkingDirection.RightDown:
                    vec = new Vector2(1f, 1f);
                    break;

                case WalkingDirection.LeftUp:
                    vec = new Vector2(-1f, -1f);
                    break;

                case WalkingDirection.RightUp:
                    vec = new Vector2(1f, -1f);
                    break;
                // None and any other value with no case here throw instead of returning a zero
                // vector.
                default:
                    throw new System.InvalidOperationException("Determining the vector for an invalid walking direction");


            }

            return vec;

        }

        public void SetPosition(Vector2 pos)
        {
            position = pos;
        }

        /// <summary>
        /// Replaces any pending crush time rather than adding to it.
        /// </summary>
        public void Crush(TimeSpan crushInterval)
        {
            crushTimer = crushInterval;
        }



    }


}
