using Microsoft.Xna.Framework;

namespace Quarriers
{
    /// <summary>
    /// Which probe points of a rectangle (GameplayScreen.GetCollisionDirection) lie in a block:
    /// the four corners and the top and bottom middles, with the rectangle of the block each
    /// corner hit.
    /// </summary>
    public struct ValidDirection
    {
        public bool Up, Down, LeftUp, LeftDown, RightUp, RightDown;
        public Rectangle CollisionLeftUp, CollisionLeftDown, CollisionRightUp, CollisionRightDown;

        /// <summary>
        /// The block of the last hit marked, whatever its direction.
        /// </summary>
        public Rectangle CollisionRect;

        /// <summary>
        /// Every direction starts as the given value; no block rectangle is recorded yet.
        /// </summary>
        public ValidDirection(bool valid)
        {
            Up = Down = LeftUp = LeftDown = RightUp = RightDown = valid;
            CollisionLeftUp = CollisionLeftDown = CollisionRightUp = CollisionRightDown = CollisionRect = Rectangle.Empty;
        }

        /// <summary>
        /// Marks the direction whose probe hit blockRect and records that block.
        /// </summary>
        public void SetValid(WalkingDirection direction, Rectangle blockRect)
        {
            switch (direction)
            {
                case WalkingDirection.Up:
                    Up = true;
                    break;
                case WalkingDirection.Down:
                    Down = true;
                    break;
                case WalkingDirection.LeftUp:
                    LeftUp = true;
                    CollisionLeftUp = blockRect;
                    break;
                case WalkingDirection.LeftDown:
                    LeftDown = true;
                    CollisionLeftDown = blockRect;
                    break;
                case WalkingDirection.RightUp:
                    RightUp = true;
                    CollisionRightUp = blockRect;
                    break;
                case WalkingDirection.RightDown:
                    RightDown = true;
                    CollisionRightDown = blockRect;
                    break;
            }
            CollisionRect = blockRect;
        }
    }
}
