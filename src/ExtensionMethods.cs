/*
 * Small helpers turn a Rectangle's top-left corner or a Point into a Vector2, test two rectangles
 * for overlap through Rectangle.Intersects, and give an OrderKind as a byte.
 */
using Microsoft.Xna.Framework;
namespace Quarriers
{
    public static class ExtensionMethods
    {
        public static Vector2 GetVector(this Rectangle rect)
        {
            return new Vector2(rect.X, rect.Y);
        }
        public static Vector2 GetVector(this Point point)
        {
            return new Vector2(point.X, point.Y);
        }
        public static bool HasCollision(this Rectangle first, Rectangle second)
        {

            return first.Intersects(second);
        }
        /// <summary>
        /// The kind as the byte a floor matrix cell holds.
        /// </summary>
        public static byte GetByte(this OrderKind kind)
        {
            // A plain cast, so the byte is the enum member's numeric value.
            return (byte)kind;
        }
    }
}
