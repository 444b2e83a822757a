// Stand-in for the store's trial check (XNA's Guide.IsTrialMode in GamerServices, which MonoGame
// lacks). This build is never bought, so it always answers "trial". Nothing in the game, no start
// option, setting or file makes it the full game; only a test's own call to SetFullGameForTest can.
namespace Quarriers
{
    /// <summary>
    /// Answers whether the game is the unpaid trial.
    /// </summary>
    public static class TrialMode
    {
        static bool isTrial = true;

        /// <summary>
        /// True: the game has not been bought.
        /// </summary>
        public static bool IsTrial
        {
            get { return isTrial; }
        }

        /// <summary>
        /// For tests only: true makes the game the full version, false the trial again.
        /// </summary>
        public static void SetFullGameForTest(bool fullGame)
        {
            isTrial = !fullGame;
        }
    }
}
