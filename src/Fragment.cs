/*
 * Plays a short burst effect. Four rotated pieces, cut from one cell of a strip texture, spread
 * sideways from a tile position and fall. After two seconds the component removes itself from
 * Game.Components. The constructor turns the tile Point into a position using the wall size, and
 * LoadContent lays out the pieces and gives each a random speed, so it must run before Update or
 * Draw reads those arrays. While the gameplay screen is inactive, Update and Draw only make the
 * base call, which also pauses the lifetime clock.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Media;


namespace Quarriers
{
    /// <summary>
    /// A kind's ordinal selects its texture cell. Draw clips at x = texture height × ordinal, so
    /// Red (3) in a strip 32 pixels high starts at x 96.
    /// </summary>
    public enum FragmentKind
    {
        Quarrying,
        Green,
        Yellow,
        Red,
        Frame,
        Block,
        FireBall,
    };

    public class Fragment : TexturedDrawableGameComponent
    {
        #region Fields

        /// <summary>
        /// Length of the lifetime. IsGone and the removal in Update both compare lifeTime against
        /// it.
        /// </summary>
        readonly TimeSpan lifeTimeInterval = TimeSpan.FromSeconds(2);
        TimeSpan lifeTime;
        FragmentKind fragmentKind;
        Random random = new Random();
        Vector2[] fragmentsPosition;//破片の位置
        Vector2[] fragmentsSpeed;//破片の移動速度
        float[] fragmentsRotation;//破片の回転
        /// <summary>
        /// lifeTime counts up from zero, so this is true once it reaches lifeTimeInterval.
        /// </summary>
        public bool IsGone {
            get {
                return lifeTime >= lifeTimeInterval;// 寿命が尽きているかどうか
            }
        }
        #endregion
        #region Initialization

        public Fragment(Game game, GameplayScreen gameplayScreen, Texture2D texture, FragmentKind kind, Point point, bool isSecond)
            : base(game, gameplayScreen)
        {
            this.texture = texture;
            
            // point is in tiles: point (3, 2) with walls 32 wide and 32 high places the effect at
            // (96, 64).
            position = new Vector2(gameplayScreen.wallWidth * point.X, gameplayScreen.wallHeight * point.Y);
            
            lifeTime = TimeSpan.Zero;
            
            DrawOrder = int.MaxValue - 15;           

            IsSecond = isSecond;
            fragmentKind = kind;
        }

        protected override void LoadContent()
        {
            // The pieces sit in two columns half a wall width apart and two rows a full wall width
            // apart (tileWidth × 2).
            float tileWidth = gamePlayScreen.wallWidth / 2f;
            fragmentsPosition = new Vector2[]{
                new Vector2(position.X,position.Y),
                new Vector2(position.X+tileWidth,position.Y),
                new Vector2(position.X,position.Y+tileWidth * 2),
                new Vector2(position.X+tileWidth,position.Y+tileWidth * 2),
            };
            // random.Next(1, 30) yields 1 to 29, giving horizontal speeds of 0.1 to 2.9 per frame,
            // and vertical speeds are -1 or -2. FireBall caps horizontal speed at 2.8 and widens
            // vertical speed to -1 through -3.
            int horizontalSpeedBound = 30;
            int verticalSpeedBound = 3;
            if (fragmentKind == FragmentKind.FireBall) {
                horizontalSpeedBound = 29;
                verticalSpeedBound = 4;
            }
            // Pieces 0 and 2 move left, and pieces 1 and 3 move right.
            fragmentsSpeed = new Vector2[]{
                new Vector2(-0.1f * random.Next(1, horizontalSpeedBound), -1 * random.Next(1, verticalSpeedBound)),
                new Vector2(0.1f * random.Next(1, horizontalSpeedBound), -1 * random.Next(1, verticalSpeedBound)),
                new Vector2(-0.1f * random.Next(1, horizontalSpeedBound), -1 * random.Next(1, verticalSpeedBound)),
                new Vector2(0.1f * random.Next(1, horizontalSpeedBound), -1 * random.Next(1, verticalSpeedBound)),
            };
            // Each piece keeps a fixed rotation of 0, 90, 270 or 180 degrees.
            fragmentsRotation = new float[]{
                MathHelper.ToRadians(0),
                MathHelper.ToRadians(90),
                MathHelper.ToRadians(270),
                MathHelper.ToRadians(180),
            };
            base.LoadContent();
        }
        #endregion

        #region Update and Draw
        public override void Update(GameTime gameTime)
        {
            if (!gamePlayScreen.IsActive) {
                base.Update(gameTime);
                return;
            }
            //経過時間を加算する
            lifeTime += gameTime.ElapsedGameTime;
            //寿命に達したら消す
            if (lifeTime >= lifeTimeInterval) {
                // After removal this component is no longer updated by the game, so it stays gone.
                Game.Components.Remove(this);
                base.Update(gameTime);
                return;
            }
            //経過時間を200分の一秒分のfloatに変換する
            float elapsedTime = (float)lifeTime.TotalMilliseconds / 200f;
            //エフェクトの破片を再座標を移動
            for (int i = 0; i < 4; i++) {
                // X moves by a fixed step each frame, but the Y step uses the total lifetime t (ms
                // / 200), so it grows every frame. With Speed.Y -2 at 400 ms, t is 2 and Y changes
                // by -(-4 - 8) = +12.
                fragmentsPosition[i].X = fragmentsPosition[i].X + fragmentsSpeed[i].X;
                fragmentsPosition[i].Y = fragmentsPosition[i].Y - ((fragmentsSpeed[i].Y * elapsedTime) - ((2 * elapsedTime) * elapsedTime));
            }
            base.Update(gameTime);
        }
        public override void Draw(GameTime gameTime)
        {
            if (!gamePlayScreen.IsActive) {
                base.Draw(gameTime);
                return;
            }
            scaledSpriteBatch.Begin();

            // Cells are square, since their width is the texture height.
            int clipWidth = texture.Height;
            Rectangle clip = new Rectangle(clipWidth * (int)fragmentKind, 0,
                clipWidth, texture.Height);

            //目標地点でそれを描く
            for (int i = 0; i < 4; i++) {
                // Piece positions are in world coordinates and are converted for this screen every
                // frame through GetDisplayPosition with IsSecond.
                Vector2 fragmentPosition = gamePlayScreen.GetDisplayPosition(fragmentsPosition[i], IsSecond);

                // Each piece rotates around its top-left corner, because the origin is
                // Vector2.Zero.
                scaledSpriteBatch.Draw(texture, fragmentPosition, clip, Color.White, 
                    fragmentsRotation[i], Vector2.Zero, 1, SpriteEffects.None, 0);
            }

            scaledSpriteBatch.End();

        }
        private Vector2 GetRandomOffset()
        {
            // random.Next(2) is 0 or 1, so each component is -2 or -1.
            return new Vector2((float)(random.Next(2) - 2), (float)(random.Next(2) - 2));
        }
        #endregion
    }
}
