/*
 * Groups networking helpers as static members: a settable NetworkSession, a sign-in call that
 * reports failure without signing anyone in, and a check that sorts session types into local and
 * online ones.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;

namespace Quarriers
{
    /// <summary>
    /// Placeholder for networking concerns.
    /// </summary>
    public class NetworkGameComponent
    {
        /// <summary>
        /// Exposes the NetworkSession in this session.
        /// </summary>
        public static NetworkSession NetworkSession
        { get; set; }


        /// <summary>
        /// Singleton instance of the NetworkGameComponent.
        /// </summary>
        private static NetworkGameComponent singletonInstance;
        public static NetworkGameComponent Instance { get { return singletonInstance; } }

        public NetworkGameComponent(Game game)
        { }

        public static void Initialize(Game game)
        {

        }

        /// <summary>
        /// サインインは行わず、常にfalseを返します。
        /// </summary>
        /// <param name="index">サインインしたいプレイヤー</param>
        /// <returns>常にfalse</returns>
        public static bool SignIn(PlayerIndex index)
        {
            bool signedIn = false;
            return signedIn;
        }

        public static void CreateSession()
        {

        }

        public void Update(GameTime gameTime)
        {

        }

        /// <summary>
        /// オンラインのセッションならtrue、それ以外ならfalse
        /// </summary>
        /// <param name="sessionType"></param>
        /// <returns></returns>
        public static bool IsOnlineSessionType(NetworkSessionType sessionType)
        {
            // Local and SystemLink give false, and PlayerMatch and Ranked give true; each pair
            // shares one return by falling through its empty first label.
            switch (sessionType)
            {
                case NetworkSessionType.Local:
                case NetworkSessionType.SystemLink:
                    // ネットワークゲームではない
                    return false;
                case NetworkSessionType.PlayerMatch:
                case NetworkSessionType.Ranked:
                    // オンラインゲーム
                    return true;
            }
            // Any other value, such as an integer cast to NetworkSessionType outside the four
            // listed members, reaches this line and throws NotSupportedException rather than
            // returning a guess.
            throw new System.NotSupportedException();
        }
    }
}
