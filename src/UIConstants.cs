namespace Quarriers
{
    /// <summary>
    /// Offsets of the spray from the player's position for each aim (Player.DetermineDirection).
    /// Left is subtracted by the caller, Up is added, so Up is negative.
    /// </summary>
    public static class UIConstants
    {
        public const float SprayRightOffset = 24f;
        public const float SprayLeftOffset = 24f;
        public const float SprayUpOffset = -24f;
        public const float SprayDownOffset = 24f;
        public const float SprayMiddleOffset = 0f;
    }
}
