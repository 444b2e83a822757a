using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Quarriers
{
	/// <summary>
	/// Sprite-sheet animation: plays a run of the sheet's frames at a frame interval, drawn with a
	/// tint (baseColor) and an offset. GameplayScreen loads one per Definition of
	/// AnimationsDefinition.xml, and every Creature plays its own sheet with one.
	/// </summary>
	public class ScaledAnimation
	{
		#region スプライトシート用追加フィールド

        //タイルシート用テクスチャの取得
        private Texture2D sheetTexture;
        public Texture2D AnimationCharacter
        {
            get { return sheetTexture; }
        }

        //フレームシートのサイズ
        private Point sheetSize;
        /// <summary>
        /// Total cells in the sheet. With the 8x8 sheet of Creature this is 64.
        /// </summary>
        public int FrameCount
        {
            get { return sheetSize.X * sheetSize.Y; }
        }

        //オフセット値
        public Vector2 Offset
        {
            get;
            set;
        }

        //フレーム番号
        public Point currentFrame;
        /// <summary>
        /// Cells are numbered row by row. On an 8-wide sheet, frame (X 2, Y 3) is index 3*8+2 = 26.
        /// </summary>
        public int FrameIndex
        {
            get { return sheetSize.X * currentFrame.Y + currentFrame.X; }
            set
            {
                if (value >= sheetSize.X * sheetSize.Y + 1)
                {
                    currentFrame.X = 0;
                    currentFrame.Y = 0;
                }
                // Splits the index back into row and column. sheetSize.X must be non-zero before
                // the first assignment, or the division throws.
                currentFrame.Y = value / sheetSize.X;
                currentFrame.X = value % sheetSize.X;
            }
        }
        public Point frameSize;

        //アニメーションの開始フレームと終了フレーム
        private int startFrameMain, endFrameMain;

		/// <summary>
        /// アニメーション実行するかどうか
        /// </summary>
        private bool isLoop;

		/// <summary>
		/// 実行したかどうか
		/// </summary>
		public bool animationEnd=false;

		/// <summary>
		/// 再生するかどうか
		/// </summary>
		public bool IsActive { get; private set; }

		/// <summary>
		/// 描画色
		/// </summary>
		public Color baseColor = Color.White;

		/// <summary>
		/// 時間間隔
		/// </summary>
		private TimeSpan timeInterval = TimeSpan.Zero;

		/// <summary>
		/// フレーム更新時間
		/// </summary>
		protected TimeSpan FrameTimer = TimeSpan.Zero;

		#endregion

        /// <summary>
        /// A sheet of sheetSize cells of frameSize each, as AnimationsDefinition.xml gives them.
        /// Nothing plays until PlayFromFrameIndex or SetSubAnimation.
        /// </summary>
        public ScaledAnimation(Texture2D frameSheet, Point size, Point frameSheetSize)
        {
            sheetTexture = frameSheet;
            frameSize = size;
            sheetSize = frameSheetSize;
        }

		#region スプライトシート読み込み

        /// <summary>
        /// アニメーション更新
        /// </summary>
		public void Update(GameTime gameTime, bool isInMotion)
		{
			this.Update(gameTime, isInMotion, false);
		}

		/// <summary>
		/// アニメーション更新
		/// </summary>
		/// <param name="gameTime"></param>
		/// <param name="isInMotion"></param>
		/// <param name="runSubAnimation"></param>
		public void Update(GameTime gameTime, bool isInMotion, bool runSubAnimation)
        {

			// A one-shot animation stops on its last frame, endFrameMain - 1, and raises
			// animationEnd. It does not step any further.
			if( !isLoop && FrameIndex >= endFrameMain - 1 )
			{
				if( !animationEnd )
				{
					animationEnd = true;
				}
				return;
			}

            if (IsActive)
            {
				//前回とゲームタイムの時間を比べて、
				FrameTimer -= gameTime.ElapsedGameTime;
				//フレームタイマーが０以下になったら
				if (FrameTimer <= TimeSpan.Zero)
                {
                    // The timer restarts from timeInterval. With a zero interval the frame
                    // advances on every update.
                    FrameTimer = timeInterval;
					FrameIndex ++;
					// フレームインデックスが終了値で、ループ中であれば
					if( FrameIndex >= endFrameMain && isLoop )
					{
						FrameIndex = startFrameMain;
					}
                }
            }
        }
		/// <summary>
		/// Spriteを描画
		/// </summary>
		/// <param name="spriteBatch"></param>
		/// <param name="position"></param>
		/// <param name="spriteEffect"></param>
		public void Draw(ScaledSpriteBatch spriteBatch, Vector2 position, SpriteEffects spriteEffect)
        {
            Draw(spriteBatch, position, 0.0f, 1.0f, spriteEffect);
        }
		/// <summary>
		/// Spriteを描画
		/// </summary>
		/// <param name="spriteBatch"></param>
		/// <param name="position"></param>
		/// <param name="scale"></param>
		/// <param name="spriteEffect"></param>
        public void Draw(ScaledSpriteBatch spriteBatch, Vector2 position, float scale, SpriteEffects spriteEffect)
        {
            Draw(spriteBatch, position, 0.0f, Vector2.Zero, scale, spriteEffect);
		}
		/// <summary>
		/// Spriteを描画
		/// </summary>
		/// <param name="spriteBatch"></param>
		/// <param name="position"></param>
		/// <param name="rotation"></param>
		/// <param name="scale"></param>
		/// <param name="spriteEffect"></param>
        public void Draw(ScaledSpriteBatch spriteBatch, Vector2 position, float rotation, float scale, SpriteEffects spriteEffect)
        {
            Draw(spriteBatch, position, rotation, Vector2.Zero, scale, spriteEffect);
        }
		/// <summary>
		/// Spriteを描画
		/// </summary>
		/// <param name="spriteBatch"></param>
		/// <param name="position"></param>
		/// <param name="rotation"></param>
		/// <param name="origin"></param>
		/// <param name="scale"></param>
		/// <param name="spriteEffect"></param>
        public void Draw(ScaledSpriteBatch spriteBatch, Vector2 position, float rotation, Vector2 origin, float scale, SpriteEffects spriteEffect)
        {
            Point now = currentFrame;
            // The source cell is picked by column and row using frameSize, which Creature widens
            // by 2 pixels, so the 2-pixel margins line up across the sheet.
            Rectangle drawRect = new Rectangle(frameSize.X * now.X, frameSize.Y * now.Y, frameSize.X, frameSize.Y);
            spriteBatch.Draw(sheetTexture, position + Offset, 
                drawRect, baseColor, rotation, origin, scale, spriteEffect, 0);
        }

		public void PlayFromFrameIndex(int frameIndex, int frameNum, bool loop)
        {
            startFrameMain = frameIndex;
            // endFrameMain is one past the last frame. A count of 2 from frame 0 covers frames 0
            // and 1.
            endFrameMain = frameIndex + frameNum;
            FrameIndex = frameIndex;
			FrameNum = frameNum;
			IsActive = true;
            isLoop = loop;
			animationEnd=false;
            // A zero timer makes the next update advance straight away, skipping the first wait.
            FrameTimer = TimeSpan.Zero;
        }
		
		/// <summary>
		/// フレーム数
		/// </summary>
		public int FrameNum { get; private set; }	
		/// <summary>
		/// 何インターバル毎にコマを送るか
		/// </summary>
		/// <param name="interval"></param>
		public void SetFrameInterval(TimeSpan interval)
        {
            timeInterval = interval;
        }

		/// <summary>
		/// Plays startFrame to endFrame (both included) in a loop. An endFrame before startFrame
		/// holds startFrame, as Player does for its jump, push and aim frames.
		/// </summary>
		public void PlayFromFrameIndex(int startFrame, int endFrame)
		{
			PlayFromFrameIndex(startFrame, endFrame, startFrame);
		}

		/// <summary>
		/// Plays startFrame to endFrame (both included), then loops from loopFrame to endFrame.
		/// With loopFrame equal to endFrame the last frame is held.
		/// </summary>
		public void PlayFromFrameIndex(int startFrame, int endFrame, int loopFrame)
		{
			PlayFromFrameIndex(startFrame, endFrame - startFrame + 1, true);
			startFrameMain = loopFrame;
		}

		/// <summary>
		/// The frames an animation of AnimationsDefinition.xml plays by itself (its SubDefinition).
		/// </summary>
		public void SetSubAnimation(int startFrame, int endFrame)
		{
			PlayFromFrameIndex(startFrame, endFrame);
		}

		#endregion
	}
}
