/*
 * Models a fired projectile as a drawable game component. The constructor turns an aim vector into
 * a per-frame velocity, Update adds that velocity to the position each frame while isShooting is
 * set and derives the draw order from the height, and Draw renders a 10 by 10 region of the
 * texture at the screen position the gameplay screen maps it to. A separate eight-way direction
 * field drives the collision lookahead in NextBounds and the bouncing. HitAround finds which side
 * of a rectangle the bullet touches, HitObject asks IsCollision for the wall side, and
 * GetReturnDirection maps the old direction and that side to a new one.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace Quarriers
{
    public class Bullet : TexturedDrawableGameComponent
    {
        /// <summary>
        /// While true, Update moves the bullet and Draw renders it; clearing it freezes and hides
        /// the bullet without removing the component.
        /// </summary>
        public bool isShooting;
        /// <summary>
        /// Starts at 50 for every bullet; nothing in this class reads or changes it.
        /// </summary>
        public int OffensiveStrength = 50;
        public int NoiseVolume;
        /// <summary>
        /// Pixels added to position on each active Update call; only the constructor assigns it in
        /// this class.
        /// </summary>
        public Vector2 velocity;
        public bool isEnableGet = true;
        /// <summary>
        /// The creature passed to the constructor as the shooter.
        /// </summary>
        public Creature whoDid;
        /// <summary>
        /// Eight-way heading read by NextBounds, HitObject and GetReturnDirection; the constructor
        /// does not set it, so it holds the enum's default until HitObject or a caller assigns it.
        /// </summary>
        public WalkingDirection direction;
        public bool isPoison;

        /// <summary>
        /// 次フレームの当たり判定範囲を取得
        /// </summary>
        public Rectangle NextBounds
        {
            get
            {
                // Cardinal directions shift by 10 units and diagonals by 8 on each axis, each
                // multiplied by the sprite batch scale and the screen's safe scale on that axis.
                // With both scales at 1 and direction RightUp, Bounds at (100, 200) gives (108,
                // 192).
                Vector2 nextPoint = Vector2.Zero;
                if (this.direction == WalkingDirection.Up)
                {
                    nextPoint.Y -= 10f * scaledSpriteBatch.ScaleVector.Y * gamePlayScreen.safeScale.Y;
                }
                else if (this.direction == WalkingDirection.Down)
                {
                    nextPoint.Y += 10f * scaledSpriteBatch.ScaleVector.Y * gamePlayScreen.safeScale.Y;
                }
                else if (this.direction == WalkingDirection.Right)
                {
                    nextPoint.X += 10f * scaledSpriteBatch.ScaleVector.X * gamePlayScreen.safeScale.X;
                }
                else if (this.direction == WalkingDirection.Left)
                {
                    nextPoint.X -= 10f * scaledSpriteBatch.ScaleVector.X * gamePlayScreen.safeScale.X;
                }
                else if (this.direction == WalkingDirection.RightUp)
                {
                    nextPoint.X += 8f * scaledSpriteBatch.ScaleVector.X * gamePlayScreen.safeScale.X;
                    nextPoint.Y -= 8f * scaledSpriteBatch.ScaleVector.Y * gamePlayScreen.safeScale.Y;
                }
                else if (this.direction == WalkingDirection.RightDown)
                {
                    nextPoint.X += 8f * scaledSpriteBatch.ScaleVector.X * gamePlayScreen.safeScale.X;
                    nextPoint.Y += 8f * scaledSpriteBatch.ScaleVector.Y * gamePlayScreen.safeScale.Y;
                }
                else if (this.direction == WalkingDirection.LeftUp)
                {
                    nextPoint.X -= 8f * scaledSpriteBatch.ScaleVector.X * gamePlayScreen.safeScale.X;
                    nextPoint.Y -= 8f * scaledSpriteBatch.ScaleVector.Y * gamePlayScreen.safeScale.Y;
                }
                else if (this.direction == WalkingDirection.LeftDown)
                {
                    nextPoint.X -= 8f * scaledSpriteBatch.ScaleVector.X * gamePlayScreen.safeScale.X;
                    nextPoint.Y += 8f * scaledSpriteBatch.ScaleVector.Y * gamePlayScreen.safeScale.Y;
                }

                // A direction not listed, such as None, leaves the offset at zero and returns
                // Bounds unchanged; the size is never altered, and the int cast truncates toward
                // zero.
                return new Rectangle((int)(this.Bounds.X + nextPoint.X), (int)(this.Bounds.Y + nextPoint.Y), this.Bounds.Width, this.Bounds.Height);
            }
        }

        /// <summary>
        /// 当たり判定取得
        /// </summary>
        public override Rectangle CentralCollisionArea
        {
            get
            {
                Rectangle rect = this.Bounds;
                // Keeps the full width and 80 percent of the height, centred vertically. A 10 by
                // 10 Bounds at (0, 0) gives (0, 1, 10, 8); integer division drops fractions, so a
                // height of 15 gives 12 with an offset of 1.
                int height = rect.Height * 8 / 10;
                int width = rect.Width;
                int y = (rect.Height - height) / 2;
                // x is always 0 because width equals the full width.
                int x = (rect.Width - width) / 2;

                return new Rectangle(rect.X + x, rect.Y + y, width, height);
            }
        }

        //コンストラクタ
        public Bullet(Game game, GameplayScreen gamePlayScreen, Texture2D texture, Vector2 position, Vector2 directionVector, Creature who, bool isSecond)
            : base(game, gamePlayScreen)
        {
            this.texture = texture;
            this.position = position;
            this.whoDid = who;
            this.NoiseVolume = 15;
            this.isShooting = true;
            // Stored for Draw, which passes it to GetDisplayPosition to choose where the bullet
            // appears.
            this.isSecond = isSecond;
            // Only the branch with a nonzero Y part uses this; the other branch scales the vector
            // by 5 instead.
            double speed = 10.0; //弾の速さ

            // x,Yのいずれかにベロシティをかける
            if (directionVector.Y != 0)
            {
                // velocityY is the Y part of a vector of length speed along directionVector: |speed*Y| /
                // |directionVector|. For directionVector (3, -4), velocityY = sqrt(100*16/25) = 8.
                double velocityY = Math.Sqrt(speed * speed * directionVector.Y * directionVector.Y / (directionVector.X * directionVector.X + directionVector.Y * directionVector.Y));
                // The X part keeps the same X:Y ratio. For (3, -4), velocityX = 3*8/-4 = -6.
                double velocityX = directionVector.X * velocityY / directionVector.Y;

                // The root and the division can leave either part with the wrong sign, so each one
                // is forced to the sign of directionVector. (3, -4) ends as (6, -8), which has length 10.
                if (directionVector.X < 0 && velocityX > 0 || directionVector.X > 0 && velocityX < 0)
                {
                    velocityX = velocityX * -1;
                }

                if (directionVector.Y < 0 && velocityY > 0 || directionVector.Y > 0 && velocityY < 0)
                {
                    velocityY = velocityY * -1;
                }

                velocity = new Vector2((float)velocityX, (float)velocityY);
            }
            else
            {
                // With no Y part the vector is only scaled, not normalized, so the speed is 5
                // times |directionVector.X|. (2, 0) gives (10, 0), and a zero directionVector leaves the bullet
                // still.
                velocity = directionVector * 5f;
            }
        }

        //弾の挙動
        public override void Update(GameTime gameTime)
        {
            // While the screen is inactive the bullet neither moves nor updates its draw order,
            // but base.Update still runs.
            if (!gamePlayScreen.IsActive)
            {
                base.Update(gameTime);
                return;
            }

            if (this.isShooting)
            {
                // The step is fixed per call and not scaled by elapsed time, so the bullet's speed
                // follows the update rate.
                position += velocity;
            }

            // A larger Y gives a larger DrawOrder, and components with a larger DrawOrder draw
            // later, so bullets lower on the screen draw over those above them; the sum is
            // truncated to int.
            DrawOrder = (int)(position.Y + 80f * gamePlayScreen.ScreenManager.SpriteBatch.ScaleVector.Y * gamePlayScreen.safeScale.Y);
            base.Update(gameTime);
        }

        public void HitObject(Rectangle rect)
        {
            // step is a sign per axis for the current heading, with diagonals as (±1, ±1), so the
            // probe runs from 20 steps behind position to 20 steps ahead and a diagonal probe
            // spans 40 units on each axis.
            Vector2 step = GetVelocity(direction);
            WalkingDirection wallDirection = IsCollision(position - (step * 20f), position + (step * 20f), rect);
            // When no usable side comes back the result is None and the direction stays as it was.
            WalkingDirection dir = GetReturnDirection(direction, wallDirection);
            if (dir != WalkingDirection.None)
            {
                direction = dir;
            }
        }

        /// <summary>
        /// 跳ね返り方向の計算方法
        /// </summary>
        /// <param name="dir"></param>
        /// <param name="wallDirection"></param>
        /// <returns></returns>
        public WalkingDirection GetReturnDirection(WalkingDirection dir, WalkingDirection wallDirection)
        {
            // Cardinal headings always reverse, whatever wallDirection is. Diagonals flip only the
            // axis facing the wall: an Up or Down wall flips the vertical part and a Left or Right
            // wall the horizontal part, so RightUp against an Up wall becomes RightDown. Any other
            // wallDirection leaves None.
            WalkingDirection newdir = WalkingDirection.None;
            if (dir == WalkingDirection.Up)
            {
                newdir = WalkingDirection.Down;
            }
            else if (dir == WalkingDirection.Down)
            {
                newdir = WalkingDirection.Up;
            }
            else if (dir == WalkingDirection.Right)
            {
                newdir = WalkingDirection.Left;
            }
            else if (dir == WalkingDirection.Left)
            {
                newdir = WalkingDirection.Right;
            }
            else if (direction == WalkingDirection.RightUp)
            {
                if (wallDirection == WalkingDirection.Down || wallDirection == WalkingDirection.Up)
                {
                    newdir = WalkingDirection.RightDown;
                }
                if (wallDirection == WalkingDirection.Left || wallDirection == WalkingDirection.Right)
                {
                    newdir = WalkingDirection.LeftUp;
                }
            }
            else if (direction == WalkingDirection.RightDown)
            {
                if (wallDirection == WalkingDirection.Down || wallDirection == WalkingDirection.Up)
                {
                    newdir = WalkingDirection.RightUp;
                }
                if (wallDirection == WalkingDirection.Left || wallDirection == WalkingDirection.Right)
                {
                    newdir = WalkingDirection.LeftDown;
                }
            }
            else if (direction == WalkingDirection.LeftUp)
            {
                if (wallDirection == WalkingDirection.Down || wallDirection == WalkingDirection.Up)
                {
                    newdir = WalkingDirection.LeftDown;
                }
                if (wallDirection == WalkingDirection.Left || wallDirection == WalkingDirection.Right)
                {
                    newdir = WalkingDirection.RightUp;
                }
            }
            else if (direction == WalkingDirection.LeftDown)
            {
                if (wallDirection == WalkingDirection.Down || wallDirection == WalkingDirection.Up)
                {
                    newdir = WalkingDirection.LeftUp;
                }
                if (wallDirection == WalkingDirection.Left || wallDirection == WalkingDirection.Right)
                {
                    newdir = WalkingDirection.RightDown;
                }
            }

            return newdir;
        }

        /// <summary>
        /// Returns a sign per axis, not a unit vector: diagonals have length about 1.41, and None
        /// or any unlisted value gives zero, which collapses HitObject's probe to a single point.
        /// </summary>
        private Vector2 GetVelocity(WalkingDirection dir)
        {
            Vector2 velocity = Vector2.Zero;
            if (dir == WalkingDirection.Up)
            {
                velocity.Y = -1;
            }
            if (dir == WalkingDirection.Down)
            {
                velocity.Y = 1;
            }
            if (dir == WalkingDirection.Right)
            {
                velocity.X = 1;
            }
            if (dir == WalkingDirection.Left)
            {
                velocity.X = -1;
            }

            if (dir == WalkingDirection.RightUp)
            {
                velocity.Y = -1;
                velocity.X = 1;
            }
            if (dir == WalkingDirection.RightDown)
            {
                velocity.Y = 1;
                velocity.X = 1;
            }
            if (dir == WalkingDirection.LeftUp)
            {
                velocity.X = -1;
                velocity.Y = -1;
            }
            if (dir == WalkingDirection.LeftDown)
            {
                velocity.X = -1;
                velocity.Y = 1;
            }

            return velocity;
        }

        public void HitAround(Rectangle rect)
        {
            // Four 20-pixel strips hug the outside of rect (above, left, right and below), each as
            // long as the side it touches.
            Rectangle[] rects =
            {
                new Rectangle(rect.X, rect.Y - 20, rect.Width, 20), //上
                new Rectangle(rect.X - 20, rect.Y, 20, rect.Height),// 左
                new Rectangle(rect.X + rect.Width, rect.Y, 20, rect.Height), //右
                new Rectangle(rect.X, rect.Y + rect.Height, rect.Width, 20)// 下
            };

            // Strips are checked in that order and only the first one that overlaps Bounds goes to
            // HitObject, so a bullet at a corner bounces off one side per call; if none overlaps,
            // nothing changes.
            for (int i = 0; i < 4; i++)
            {
                if (ExtensionMethods.HasCollision(this.Bounds, rects[i]))
                {
                    HitObject(rects[i]);
                    return;
                }
            }
        }

        //弾の描画
        public override void Draw(GameTime gameTime)
        {
            // Nothing is drawn until the screen is both active and started; base.Draw still runs
            // on both paths.
            if (!gamePlayScreen.IsActive || !gamePlayScreen.IsStarted)
            {
                base.Draw(gameTime);
                return;
            }

            scaledSpriteBatch.Begin();
            if (isShooting)
            {
                // Only the 10 by 10 region at the texture's top-left is drawn, untinted, at the
                // position the gameplay screen maps from position and isSecond.
                Rectangle bulletRectangle = new Rectangle(0, 0, 10, 10);
                Vector2 bulletPosition = gamePlayScreen.GetDisplayPosition(position, isSecond);
                scaledSpriteBatch.Draw(texture, bulletPosition, bulletRectangle, Color.White);
            }
            scaledSpriteBatch.End();
            base.Draw(gameTime);
        }
    }
}
