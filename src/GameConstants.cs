/*
 * Collects shared game-wide numbers: compile-time constants for block and frame sizes, player
 * counts and field indices, plus static fields for jump speeds and the goal line that, unlike the
 * constants, can be changed at run time.
 */
using Microsoft.Xna.Framework;

namespace Quarriers
{

    /// <summary>
    /// Global constants used by many parts of our game.
    /// </summary>
    public class GameConstants
    {
        public const int BlockSizeX = 20;
        public const int BlockSizeY = 12;
        public const int NormalFrameSize = 20;

        public const int OnePlayer = 1;
        public const int TwoPlayer = 2;

        public const int FieldPlayer = 0;
        public const int FieldFrame = 1;
        public const int FieldSwap = 2;
        public const int FieldColor = 3;

        public const int BlockPixel = 48;

        public static float JumpSpeedLong = 4.07f;
        public static float JumpSpeedShort = 3.40f;
        
        public static int GoalLine = 8;
        
    }
}
