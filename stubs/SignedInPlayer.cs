// Stand-in for the player's sign-in to the online service (XNA's SignedInGamer in GamerServices,
// which MonoGame lacks). Nobody is ever signed in here, so high scores take the local path.
namespace Quarriers
{
    /// <summary>
    /// The signed-in player, of whom there is none.
    /// </summary>
    public static class SignedInPlayer
    {
        /// <summary>
        /// False: nobody is signed in to post high scores online.
        /// </summary>
        public static bool IsSignedInOnline
        {
            get { return false; }
        }

        /// <summary>
        /// Empty: nobody is signed in, so there is no name.
        /// </summary>
        public static string Name
        {
            get { return string.Empty; }
        }
    }
}
