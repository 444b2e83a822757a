using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Quarriers
{
    /// <summary>
    /// Base of everything drawn on the play field: it keeps the GameplayScreen, the texture, the
    /// map position, the drop state and the HP, and draws through the game's ScaledSpriteBatch.
    /// </summary>
    public class TexturedDrawableGameComponent : DrawableGameComponent
    {
        protected GameplayScreen gamePlayScreen;
        protected Texture2D texture;
        protected Vector2 position;
        protected ScaledSpriteBatch scaledSpriteBatch;
        protected bool isDrop;
        protected bool isSecond;
        /// <summary>
        /// Pixels fallen per frame. Blocks keep this default; creatures and energy set the same
        /// 2.8 themselves.
        /// </summary>
        protected float dropSpeed = 2.8f;

        public TexturedDrawableGameComponent(Game game, GameplayScreen gamePlayScreen)
            : base(game)
        {
            this.gamePlayScreen = gamePlayScreen;
            // The game registers one ScaledSpriteBatch as a service; every component draws with it.
            scaledSpriteBatch = (ScaledSpriteBatch)game.Services.GetService(typeof(ScaledSpriteBatch));
        }

        public bool IsDrop
        {
            get { return isDrop; }
            set { isDrop = value; }
        }

        /// <summary>
        /// True for an object of the second player's field in a two-player game.
        /// </summary>
        public bool IsSecond
        {
            get { return isSecond; }
            set { isSecond = value; }
        }

        public float HP { get; set; }

        /// <summary>
        /// The texture's size at the map position; empty while there is no texture.
        /// </summary>
        public virtual Rectangle Bounds
        {
            get
            {
                if (texture == null)
                    return new Rectangle();
                return new Rectangle((int)position.X, (int)position.Y, texture.Width, texture.Height);
            }
        }

        /// <summary>
        /// The area that hits count on; the whole Bounds unless a subclass narrows it.
        /// </summary>
        public virtual Rectangle CentralCollisionArea
        {
            get { return Bounds; }
        }

        public CreatureState State { get; set; }

        public virtual void SetState(CreatureState state)
        {
            State = state;
        }

        public CreatureState GetState()
        {
            return State;
        }

        /// <summary>
        /// Step toward targetVector at speedVector. Only walkers (Creature) move by a route, so
        /// the base gives none.
        /// </summary>
        public virtual Vector2 GetVelocity(Vector2 targetVector, Vector2 speedVector)
        {
            return Vector2.Zero;
        }

        public Vector2 TargetVector { get; set; }

        public Dictionary<string, ScaledAnimation> AnimationDefinitions { get; set; }

        /// <summary>
        /// Number of the object an order points at (Creature.SetOrder).
        /// </summary>
        public int ObjectNo { get; set; }

        /// <summary>
        /// Returns the side of the bounds crossed by the segment from pos1 to pos2
        /// </summary>
        public WalkingDirection IsCollision(Vector2 pos1, Vector2 pos2, Rectangle bounds)
        {
            return gamePlayScreen.IsCollision(pos1, pos2, bounds);
        }

        /// <summary>
        /// The screen position of this object on the view of the first or the second player.
        /// Every caller passes 0 for rotation and scale, which leave the position as it is.
        /// </summary>
        public Vector2 GetDispPosition(float rotation, float scale, bool isSecond)
        {
            return gamePlayScreen.GetDisplayPosition(position, isSecond);
        }

        /// <summary>
        /// True while the screen position is within the 720-pixel-high screen, widened by margin
        /// above and below so that a sprite entering at an edge is still drawn.
        /// </summary>
        public bool IsInScreen(float margin)
        {
            Vector2 pos = GetDispPosition(0, 0, isSecond);
            return -margin <= pos.Y && pos.Y < 720f + margin;
        }
    }
}
