/*
 * Holds static state for two on-screen thumbsticks. Each stick has a nullable centre that can only
 * be assigned from inside this class, and a direction vector that callers read. Each direction
 * getter checks its centre first and returns Vector2.Zero when no centre is set.
 */
#region Using Statements
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
#endregion

namespace Quarriers
{
    /// <summary>
    /// Helper class represents a virtual thumbstick on the screen.
    /// </summary>
    public static class VirtualThumbsticks
    {
        #region Properties

        /// <summary>
        /// Null means the left stick is inactive; LeftThumbstick tests HasValue before doing
        /// anything else.
        /// </summary>
        public static Vector2? LeftThumbstickCenter
        {
            get;
            private set;
        }

        /// <summary>
        /// Null means the right stick is inactive; RightThumbstick checks it in the same way.
        /// </summary>
        public static Vector2? RightThumbstickCenter
        {
            get;
            private set;
        }

        /// <summary>
        /// Currently always returns Vector.Zero.
        /// </summary>
        public static Vector2 LeftThumbstick
        {
            get
            {
                if (!LeftThumbstickCenter.HasValue)
                    return Vector2.Zero;
                return Vector2.Zero;
            }
        }

        /// <summary>
        /// Currently always returns Vector.Zero.
        /// </summary>
        public static Vector2 RightThumbstick
        {
            get
            {
                if (!RightThumbstickCenter.HasValue)
                    return Vector2.Zero;
                return Vector2.Zero;
            }
        }
        #endregion

        public static void Update(InputState input)
        {

        }
    }
}
