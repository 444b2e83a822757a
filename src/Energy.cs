/*
 * Models a pickup that carries a count (bulletNum) and is drawn from a two-frame texture.
 * Drop(bottom, list) settles it cell by cell through air blocks and merges its count into another
 * Energy it lands on. Drop(TimeSpan) arms a delayed smooth fall that Update then applies every
 * frame. Draw reads the same bulletNum to pick the frame and the label. While the gameplay screen
 * is inactive, both Update and Draw skip their own work and only call the base.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Quarriers
{
    public class Energy : TexturedDrawableGameComponent
    {
        public bool IsOverlap { get; set; }
        public float DropSpeed { get { return dropSpeed; } }
        public Point DefaultPoint { get { return defaultPoint; } }

        /// <summary>
        /// A value above 10 written through this property wraps to 1, so 11 becomes 1. The merge in
        /// Drop adds to the field directly, so a count above 10 can only arise there, and Draw then
        /// shows the second frame.
        /// </summary>
        public int BulletNum
        {
            get { return bulletNum; }
            set { bulletNum = value;
            if (bulletNum > 10)
                bulletNum = 1;
            }
        }

        /// <summary>
        /// Floor on which the item can be claimed. FloorEnd serves as the cleared state that Taken
        /// restores.
        /// </summary>
        public FloorIndex floorIndex = FloorIndex.FloorEnd;

        /// <summary>
        /// Delay left before the armed fall starts. It counts down in Update only while the screen
        /// is active.
        /// </summary>
        TimeSpan dropTimer = TimeSpan.Zero;

        protected Point defaultPoint = Point.Zero;

        int bulletNum = 10;

        /// <summary>
        /// The hit box covers one frame. The texture holds two frames side by side, so the width is
        /// half the texture width, anchored at the item's top-left world position.
        /// </summary>
        public override Rectangle Bounds
        {
            get
            {
                // return an empty rectangle if we don't have a texture to
                // determine the size from
                if (texture == null)
                    return new Rectangle();

                return new Rectangle((int)position.X, (int)position.Y,
                    texture.Width / 2, texture.Height);
            }
        }

        public Energy(Game game, GameplayScreen gamePlayScreen,
            Texture2D texture, Vector2 position, Point point) :
            base(game, gamePlayScreen)
        {
            this.texture = texture;
            this.position = position;
            // World units moved per Update once a timed drop starts: at this value, 10 updates
            // move the item 28 units.
            dropSpeed = 2.8f;
            isDrop = false;
            defaultPoint = point;
            IsOverlap = false;
        }
        public override void Update(GameTime gameTime)
        {
            // While the screen is inactive the drop timer and position both freeze, so a pause
            // does not use up the delay.
            if (!gamePlayScreen.IsActive)
            {
                base.Update(gameTime);
                return;
            }

            if (dropTimer > TimeSpan.Zero)
                dropTimer -= gameTime.ElapsedGameTime;

            // The fall adds a fixed step per Update call, not per elapsed time, so its real speed
            // follows the update rate.
            if (isDrop && dropTimer <= TimeSpan.Zero)
                position.Y += dropSpeed;

            DrawOrder = 1;
            base.Update(gameTime);
        }

        public override void Draw(GameTime gameTime)
        {

            if (!gamePlayScreen.IsActive || !gamePlayScreen.IsStarted)
            {
                base.Draw(gameTime);
                return;
            }

            scaledSpriteBatch.Begin();

            // Converts the world position to screen space for the view this item belongs to. Items
            // outside the 0 to 720 vertical range are skipped, but Begin and End still run.
            Vector2 pos = gamePlayScreen.GetDisplayPosition(position, isSecond);

            if (0 <= pos.Y && pos.Y < 720f)
            {
                // Health uses the whole texture as a single frame. Other items use frame 0, or
                // frame 1 (the right half) when the count is above 10; a 64-wide texture gives a
                // 32-wide source at x 32 for frame 1.
                float frameWidth = texture.Width / 2;
                if (this is Health)
                    frameWidth = texture.Width;

                int frame = 0;
                if (bulletNum > 10)
                    frame = 1;

                Rectangle srcRect = new Rectangle(frame * (int)frameWidth, 0, (int)frameWidth, texture.Height);
                scaledSpriteBatch.Draw(texture, pos,
                    srcRect, Color.White,
                    0f, Vector2.Zero, 1.0f, SpriteEffects.None, 0f);

                // Label visibility is decided per view: IsDispInformation[0] governs the first
                // view and [1] the second.
                bool isInfoShown = true;
                if (!isSecond && !gamePlayScreen.IsDispInformation[0])
                    isInfoShown = false;
                if (isSecond && !gamePlayScreen.IsDispInformation[1])
                    isInfoShown = false;

                if (bulletNum > 0 && !(this is Health))
                {
                    if (isInfoShown)
                    {
                        // Centres the count above the sprite. With a frame width of 32 and a text
                        // width of 10, x is pos.X + 16 - 5, and y is 20 units higher.
                        string str = bulletNum.ToString();
                        float halfStrWidth = gamePlayScreen.font14px.MeasureString(str).X / 2f;
                        scaledSpriteBatch.DrawString(gamePlayScreen.font14px,
                        str, new Vector2(pos.X + (frameWidth / 2f - halfStrWidth), pos.Y - 20f), Color.White);
                    }
                }
            }

            scaledSpriteBatch.End();
            base.Draw(gameTime);
        }

        /// <summary>
        /// 下が空気ブロックの間、下に落とします
        /// </summary>
        /// <returns>エナジーアイテムとオーバーラップした場合はtrue</returns>
        public bool Drop(float bottom, List<Energy> list)
        {
            return Drop(bottom, list, false);
        }

        /// <summary>
        /// Moves the item down one wallHeight per step while the cell just below is air and not
        /// past bottom, for at most 200 steps. With Y 100, wallHeight 40 and bottom 300, it probes
        /// 140, 180 and so on until it meets a non-air block or a probe above 300. It tests overlap
        /// only if it moved or check is true. The first other Energy whose Bounds collide gains
        /// this item's count, the sound plays and the method returns true, while this item's own
        /// count is left as it was.
        /// </summary>
        public bool Drop(float bottom, List<Energy> list, bool check)
        {
            bool isDropped = false;
            bool isOverlap = false;

            //y 最大200と制限
            for (int i = 0; i < 200; i++)
            {
                Vector2 vec = new Vector2(position.X, position.Y + gamePlayScreen.wallHeight);
                if (vec.Y > bottom)
                    break;

                BlockKind kind = gamePlayScreen.GetBlockKind(vec);
                if (kind != BlockKind.空気)
                    break;

                //落とす
                position.Y += gamePlayScreen.wallHeight;

                if (!isDropped)
                    isDropped = true;
            }

            if (isDropped || check)
            {
                foreach (Energy other in list)
                {
                    // Skips itself by reference, so its own Bounds never count as an overlap.
                    if (other == this) continue;

                    if (other.Bounds.HasCollision(Bounds))
                    {
                        isOverlap = true;
                        other.bulletNum += bulletNum;
                        AudioManager.PlaySound("EnergyLost");
                        break;
                    }

                }
            }

            return isOverlap;
        }


        /// <summary>
        /// Returns true once for a matching floor and resets floorIndex. A repeat call with the
        /// same floor therefore returns false, unless that floor is FloorEnd itself.
        /// </summary>
        public bool Taken(FloorIndex floor)
        {
            if (floorIndex == floor)
            {
                floorIndex = FloorIndex.FloorEnd;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Arms the smooth fall that Update starts applying once dropTime has elapsed.
        /// </summary>
        public void Drop(TimeSpan dropTime)
        {
            isDrop = true;
            dropTimer = dropTime;
        }

        /// <summary>
        /// Places the item so its bottom edge rests on dropPositionY; the texture must already be
        /// set.
        /// </summary>
        public void SetDropPosition(int dropPositionY)
        {
            position.Y = dropPositionY - texture.Height;
        }

    }
}
